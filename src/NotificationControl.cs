/*
 * Shows queued text notifications one at a time on a single panel. NotificationConfig keeps a
 * static first-in, first-out list that any code can add to through createNotification, and
 * NotificationControl polls it every frame. Update runs a cycle: idle takes the next entry and
 * brings the panel in, show keeps it up for that entry's time, and wait holds for WAIT_TIME after
 * dismissal before returning to idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationConfig
{
	
	//store the notification
	private static List<NotificationConfig> _list = new List<NotificationConfig>();
	
	//The seconds for the popup to move away
	public float _time;
	public string _message;
	
	public NotificationConfig(float time, string message)
	{
		this._time = time;
		this._message = message;
		
	}
	
	//get the next notification
	public static NotificationConfig next()
	{
		// Removes and returns the oldest entry, or null when the list is empty; the list is
		// static, so entries queued while no NotificationControl exists wait for one to appear.
		if(_list.Count>0)
		{
			NotificationConfig notification = _list[0];
			_list.RemoveAt(0);
			return notification;
		}
		return null;
	}		
	
	//create a new notification
	public static void createNotification(string message, float time)
	{
		_list.Add(new NotificationConfig(time,message));
	}
	
	
}

/*
 * the notification
 */
public class NotificationControl : MonoBehaviour
{
	//the message text
	public SpriteText _messageText;
	//the root screen, for bring in and out
	public UIPanel _panel;
	
	//the wait time between two notifications
	private const float WAIT_TIME = 0.5f;
	//the time spent
	private float _time;
	//the total show time for each notification, unit is second
	private float _showTime;
	//the step
	private NotificationStep _step;
	
	
	//instance
	private static NotificationControl _instance = null;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before any notification object wakes
	/// and after the current one is destroyed.
	/// </summary>
	public static NotificationControl Instance
	{
		get
		{
			return _instance;
		}
	}

	// Use this for initialization
	void Awake ()
	{
		//init
		_instance = this;
		_step = NotificationStep.E_IDLE_NS;
	}
	
	void Start ()
	{
	}
	
	void OnDestroy()
	{
		_instance = null;
	}	

	// Update is called once per frame
	void Update ()
	{
		//just delay to remove the notification
		if(_step==NotificationStep.E_SHOW_NS)
		{
			_time += Time.deltaTime;
			//distory the notification after the showTime
			if(_time > _showTime)
			{
				hide();
			}
		}
		//try to get next notification
		else if(_step==NotificationStep.E_IDLE_NS)
		{
			NotificationConfig config = NotificationConfig.next();
			if(null != config)
			{
				//set the content and display
				_showTime = config._time;
				_messageText.Text = config._message;
				show();
				
			}
		}
		//have to wait
		else if(_step==NotificationStep.E_WAIT_NS)
		{
			_time += Time.deltaTime;
			// This gap keeps back-to-back notifications apart: two queued entries of 2 seconds
			// each appear about 2.5 seconds apart.
			if(_time > WAIT_TIME)
			{
				_step = NotificationStep.E_IDLE_NS;
			}
		}
	}
	
	public void show()
	{
		_panel.BringIn();
		_step = NotificationStep.E_SHOW_NS;
		_time = 0;	//reset the time
	}
	
	public void hide()
	{
		_panel.Dismiss();
		_step = NotificationStep.E_WAIT_NS;
		_time = 0;	//reset the time
	}
	
	
}
