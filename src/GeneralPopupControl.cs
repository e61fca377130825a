/*
 * Drives one reusable dialog that can show a main message, optional upper and lower lines, an item
 * count, one item icon and up to four buttons (left, middle, right, close). Each ConfigPopUp
 * overload sets every element it controls, so an earlier use leaves no text, icon or button
 * behind; elements an overload takes no argument for are blanked or hidden. Buttons are wired
 * through EZ GUI's scriptWithMethodToInvoke and methodToInvoke, so a click calls the named method
 * on the given script. The icon sits under _itemIconAnchor as a child named "icon", and each
 * overload finds and removes the previous one by that name.
 */
using UnityEngine;

public class GeneralPopupControl : MonoBehaviour
{
	public SpriteText _message;
	public SpriteText _upperMessage;
	public SpriteText _lowerMessage;
	public SpriteText _itemCountText;
	public Transform _itemIconAnchor;
	public UIButton _actionButton;	//the middle button
	public UIButton _leftButton;
	public UIButton _rightButton;
	public UIButton _closeButton;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Single-button form: the middle button is always shown with the given label and callback, and
	/// the left, right and close buttons are always both hidden and disabled.
	/// </summary>
	public void ConfigPopUp(string message, string buttonText, MonoBehaviour script, string method)
	{
		_message.Text = message;
		_actionButton.Text = buttonText;
		_actionButton.scriptWithMethodToInvoke = script;
		_actionButton.methodToInvoke = method;
		_actionButton.Hide(false);
		_actionButton.controlIsEnabled = true;
		
		// This overload takes no secondary texts, so they are cleared; otherwise text from the
		// previous configuration would stay on screen.
		_upperMessage.Text = string.Empty;
		_lowerMessage.Text = string.Empty;
		_itemCountText.Text = string.Empty;
		
		//hide the items
		Transform oldIconTransform = _itemIconAnchor.FindChild("icon");
		if(null != oldIconTransform)
		{
			// Unity carries out Destroy only at the end of the frame, so detaching first means
			// FindChild("icon") no longer finds the dying icon if another configuration runs in
			// the same frame.
			oldIconTransform.parent = null;
			Destroy(oldIconTransform.gameObject);
		}
		
		
		_leftButton.Hide(true);
		_leftButton.controlIsEnabled = false;
		
		_rightButton.Hide(true);
		_rightButton.controlIsEnabled = false;
		
		_closeButton.Hide(true);  
		_closeButton.controlIsEnabled = false;  
			
	}
	
	/// <summary>
	/// Like the single-button form, but a null midButtonConfig hides the middle button and a
	/// non-null closeButtonConfig shows the close button with its callback; the close button's text
	/// is left unchanged.
	/// </summary>
	public void ConfigPopUp(string message, ButtonConfig midButtonConfig, ButtonConfig closeButtonConfig)
	{
		_message.Text = message;
		if(null != midButtonConfig)
		{
			_actionButton.Text = midButtonConfig._text;
			_actionButton.scriptWithMethodToInvoke = midButtonConfig.script;
			_actionButton.methodToInvoke = midButtonConfig._method;
			_actionButton.Hide(false);
			_actionButton.controlIsEnabled = true;
		}
		else
		{
			_actionButton.Text = string.Empty;
			_actionButton.Hide(true);
			_actionButton.controlIsEnabled = false;
		}
		
		
		_upperMessage.Text = string.Empty;
		_lowerMessage.Text = string.Empty;
		_itemCountText.Text = string.Empty;
		
		//hide the items
		Transform oldIconTransform = _itemIconAnchor.FindChild("icon");
		if(null != oldIconTransform)
		{
			oldIconTransform.parent = null;
			Destroy(oldIconTransform.gameObject);
		}
		
		
		_leftButton.Hide(true);
		_leftButton.controlIsEnabled = false;
		
		_rightButton.Hide(true);
		_rightButton.controlIsEnabled = false;

		
		if(null != closeButtonConfig)
		{
			_closeButton.Hide(false);
			_closeButton.controlIsEnabled = true;
			_closeButton.scriptWithMethodToInvoke = closeButtonConfig.script;
			_closeButton.methodToInvoke = closeButtonConfig._method;
		}
		else
		{
			_closeButton.Hide(true);
			_closeButton.controlIsEnabled = false;
		}
		
		
		
	}
	
	/// <summary>
	/// Message-only form: every button is hidden and disabled, so the dialog offers no input of its
	/// own and closing it is up to the caller.
	/// </summary>
	public void ConfigPopUp(string message)
	{
		_message.Text = message;
		
		_actionButton.Text = string.Empty;
		_actionButton.Hide(true);
		_actionButton.controlIsEnabled = false;

		
		_upperMessage.Text = string.Empty;
		_lowerMessage.Text = string.Empty;
		_itemCountText.Text = string.Empty;
		
		//hide the items
		Transform oldIconTransform = _itemIconAnchor.FindChild("icon");
		if(null != oldIconTransform)
		{
			oldIconTransform.parent = null;
			Destroy(oldIconTransform.gameObject);
		}
		
		
		_leftButton.Hide(true);
		_leftButton.controlIsEnabled = false;
		
		_rightButton.Hide(true);
		_rightButton.controlIsEnabled = false;
		
		_closeButton.Hide(true); 
		_closeButton.controlIsEnabled = false;   
			
	}
	
	/// <summary>
	/// Full form: each text comes from its argument, and each of the four buttons is shown when its
	/// ButtonConfig is non-null, or hidden with its label cleared when null. For example, passing
	/// only buttonLeft and closeButton gives a dialog with a left and a close button and no middle
	/// or right button.
	/// </summary>
	public void ConfigPopUp(string upperMessage,string midMessage, string lowMessage, string itemCount, GameObject itemIcon, 
							ButtonConfig buttonLeft, ButtonConfig buttonMid, ButtonConfig buttonRight, ButtonConfig closeButton)
	{
		_upperMessage.Text = upperMessage;
		_message.Text = midMessage;
		_lowerMessage.Text = lowMessage;
		_itemCountText.Text = itemCount;
		
		//hide the items
		Transform oldIconTransform = _itemIconAnchor.FindChild("icon");
		if(null != oldIconTransform)
		{
			oldIconTransform.parent = null;
			Destroy(oldIconTransform.gameObject);
		}
		
		// The passed object is reparented, not copied, so the popup takes it over: it is renamed
		// "icon" and the next configuration call destroys it.
		if(null != itemIcon)
		{
			Transform iconTransform = itemIcon.transform;
			iconTransform.name = "icon";
			iconTransform.parent = _itemIconAnchor;
			iconTransform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);			
		}
		
		
		if(null != buttonLeft)
		{
			SetupButton(_leftButton, buttonLeft);
			_leftButton.controlIsEnabled = true;
			_leftButton.Hide(false);
		}
		else
		{
			_leftButton.Text = string.Empty;
			_leftButton.controlIsEnabled = false;
			_leftButton.Hide(true);
		}
		
		if(null != buttonMid)
		{
			SetupButton(_actionButton, buttonMid);
			_actionButton.controlIsEnabled = true;
			_actionButton.Hide(false);
		}
		else
		{
			_actionButton.Text = string.Empty;
			_actionButton.controlIsEnabled = false;
			_actionButton.Hide(true);
		}
		
	
		if(null != buttonRight)
		{
			SetupButton(_rightButton, buttonRight);
			_rightButton.controlIsEnabled = true;
			_rightButton.Hide(false);
		}
		else
		{
			_rightButton.Text = string.Empty;
			_rightButton.controlIsEnabled = false;
			_rightButton.Hide(true);
		}
		
		if(null != closeButton)
		{
			SetupButton(_closeButton, closeButton);
			_closeButton.controlIsEnabled = true;
			_closeButton.Hide(false);
		}
		else
		{
			_closeButton.Text = string.Empty;
			_closeButton.controlIsEnabled = false;
			_closeButton.Hide(true);
		}
		
		
	}
	
	
	
	/// <summary>
	/// Copies only the label and callback; callers set visibility and the enabled state themselves.
	/// </summary>
	private void SetupButton(UIButton button, ButtonConfig config)
	{
		button.Text = config._text;
		button.scriptWithMethodToInvoke = config.script;
		button.methodToInvoke = config._method;
	}
	
	/// <summary>
	/// Changes only the main message and leaves buttons, icon and other texts as they were
	/// configured.
	/// </summary>
	public void SetMidText(string text)
	{
		_message.Text =text;
	}
}
