/*
 * The combat message line ("The door is open!", "Your friend has fallen!" ...). Messages wait in
 * a queue and show one at a time, each for its interval (SHOW_INTERVAL seconds unless given);
 * an urgent one jumps the queue and replaces the message on screen. ShowMessageNoName shows a
 * message given as a string id.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageController : MonoBehaviour
{
	public float SHOW_INTERVAL = 2.0f;
	public SpriteText _messageText;

	private class Message
	{
		public string _text;
		public float _interval;
	}

	private static MessageController _instance = null;

	private LinkedList<Message> _queue = new LinkedList<Message>();
	private string _currentMessage = string.Empty;
	private float _timeLeft = 0.0f;

	public static MessageController Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(MessageController)) as MessageController;
				if (_instance == null)
				{
					_instance = new GameObject("MessageController").AddComponent<MessageController>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// The message on screen, or empty.
	/// </summary>
	public string CurrentMessage
	{
		get { return _currentMessage; }
	}

	void Awake()
	{
		_instance = this;
		SetText(string.Empty);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void AddMessage(string text)
	{
		AddMessage(text, SHOW_INTERVAL, false);
	}

	public void AddMessage(string text, float interval, bool urgent)
	{
		Message message = new Message();
		message._text = text;
		message._interval = interval;
		if (urgent)
		{
			_queue.AddFirst(message);
			ShowNext();
		}
		else
		{
			_queue.AddLast(message);
			if (_currentMessage == string.Empty)
			{
				ShowNext();
			}
		}
	}

	/// <summary>
	/// stringId is looked up in the strings table; with args it is a format for them.
	/// </summary>
	public void ShowMessageNoName(float interval, bool urgent, string stringId, string[] args)
	{
		string text = LanguageTextManager.GetString(stringId);
		if (args != null && args.Length > 0)
		{
			text = string.Format(text, args);
		}
		AddMessage(text, interval, urgent);
	}

	void Update()
	{
		if (_currentMessage == string.Empty)
		{
			return;
		}
		_timeLeft -= Time.deltaTime;
		if (_timeLeft <= 0.0f)
		{
			ShowNext();
		}
	}

	private void ShowNext()
	{
		if (_queue.Count == 0)
		{
			_currentMessage = string.Empty;
			SetText(string.Empty);
			return;
		}
		Message message = _queue.First.Value;
		_queue.RemoveFirst();
		_currentMessage = message._text;
		_timeLeft = message._interval;
		SetText(message._text);
	}

	private void SetText(string text)
	{
		if (_messageText != null)
		{
			_messageText.Text = text;
		}
	}
}
