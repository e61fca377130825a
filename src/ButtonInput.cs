/*
 * Connects the on-screen EZ GUI combat buttons to gameplay listeners. Start launches a coroutine
 * that checks the attack, three skill and special buttons every 0.02 s and turns each change in
 * pressed state into a press or release event. The power, power2, bag and pause buttons report
 * only a press, and they do it from their EZ GUI release callbacks. Every event passes through
 * ButtonAction, which drops presses while input or a tutorial block forbids them and then calls
 * the ButtonPressAction chain filled by ConnectionFunction. ForceLockButton can lock the SKILL2
 * button for a countdown, and while that lock holds, SetButtonState leaves SKILL2 alone.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ButtonInput : MonoBehaviour
{
    /// <summary>
    /// SKILL_DASH and MAX match no button in this class, so every lookup below ignores them.
    /// </summary>
    public enum BUTTONID : int
    {
        ATTACK = 0,
        SKILL1 = 1,
        SKILL2 = 2,
        SKILL3 = 3,
        POWER = 4,
        POWER2 = 5,
        BAG = 6,
        PAUSE = 7,
        SKILL_DASH = 8,
        SPECIAL = 9,
        MAX    =10
    }
	
    /// <summary>
    /// Fixed mapping used everywhere below: _button0 ATTACK, _button1 to _button3 SKILL1 to SKILL3,
    /// _button4 POWER, _button5 POWER2, _button6 BAG, _button7 PAUSE, _button8 SPECIAL.
    /// </summary>
    public UIButton 		_button0;
    public UIButton 		_button1;
    public UIButton			_button2;
	public UIButton			_button3;
    public UIButton 		_button4;
    public UIButton         _button5;
    public UIButton         _button6;
    public UIButton         _button7;
    public UIButton         _button8;
	/// <summary>
	/// Each icon is paired with a count text, and SetHCIconState shows one of the pair and hides
	/// the other.
	/// </summary>
	public PackedSprite		_hcIcon1;
	public PackedSprite		_hcIcon2;
	public SpriteText		_hpCount;
	public SpriteText		_rageCount;
    public SpriteText       _chargeCDTime;
    public PackedSprite     _chargeCDMask;
    public SpriteText       _specialCDTime;
    public PackedSprite     _specialCDMask;
    /// <summary>
    /// The defense countdown text and mask are driven by LockButtonSecond and cleared in Start.
    /// </summary>
    public SpriteText       _defenseCDTime;
    public PackedSprite     _defenseCDMask;
    public GameObject 		_particle;
    public GameObject       _blockArrow;
    /// <summary>
    /// Holds only the most recent arrow, because each ShowArrow call overwrites this reference and
    /// DestroyArrow removes only what it points to.
    /// </summary>
    private GameObject      _blockArrowObj;

    public delegate void ButtonPress(bool isPress, BUTTONID buttonId);
    /// <summary>
    /// Last pressed state seen by CheckButtonState for each checked button, so an event fires only
    /// when that state changes.
    /// </summary>
    private bool _latsActive0;
    private bool _latsActive1;
    private bool _latsActive2;
    private bool _latsActive3;
    private bool _latsActive8;
    /// <summary>
    /// True while LockButtonSecond runs for SKILL2; SetButtonState then skips that button.
    /// </summary>
    private bool _forceLock2;
	/// <summary>
	/// Handle written by InitPlayer in PlayParticle; StopPartilce stops only the latest particle.
	/// </summary>
	private int  _pid;
	
    public ButtonPress ButtonPressAction;

    /// <summary>
    /// The hp and mana flags drive _button4 and _button5, the POWER and POWER2 buttons.
    /// </summary>
    public void SetHudState(HudState hudState)
    {
        _button0.gameObject.SetActiveRecursively(hudState._attack);
        _button1.gameObject.SetActiveRecursively(hudState._skill_1);
        _button2.gameObject.SetActiveRecursively(hudState._skill_2);
        _button3.gameObject.SetActiveRecursively(hudState._skill_3);
        _button4.gameObject.SetActiveRecursively(hudState._hp);
        _button5.gameObject.SetActiveRecursively(hudState._mana);
        _button6.gameObject.SetActiveRecursively(hudState._bag);
        _button7.gameObject.SetActiveRecursively(hudState._pause);
        _button8.gameObject.SetActiveRecursively(hudState._special);
    }

    void OnDestroy()
    {
        // Clears every subscriber so no listener is called through this component after it is
        // destroyed.
        ButtonPressAction = null;
    }

    /// <summary>
    /// The attribute lets this method be run from the component's Inspector context menu.
    /// </summary>
    [ContextMenu("ShowBlockArrow")]
    public void ShowBlockArrow()
    {
        ShowArrow(BUTTONID.SKILL2);
    }

    public void DestroyBlockArrow()
    {
        DestroyArrow();
    }

    public void DestroyArrow()
    {
        if (_blockArrowObj != null)
        {
            Object.Destroy(_blockArrowObj);
        }
    }

    /// <summary>
    /// Only SKILL1 to SKILL3 get an arrow, and any other id does nothing; the arrow is placed 125
    /// world units above the button.
    /// </summary>
    public void ShowArrow(BUTTONID id)
    {
        UIButton button = null;
        if (id == BUTTONID.SKILL1)
            button = _button1;
        else if (id == BUTTONID.SKILL2)
            button = _button2;
        else if (id == BUTTONID.SKILL3)
            button = _button3;

        if (button != null)
        {
            _blockArrowObj = Object.Instantiate(_blockArrow) as GameObject;
            _blockArrowObj.transform.position = button.gameObject.transform.position + new Vector3(0f, 125f, 0f);
        }
    }

    public void PlayParticle(BUTTONID buttonId)
    {
        // For ids other than ATTACK and SKILL1 to SKILL3, the effect plays at the world origin.
        Vector3 pos = Vector3.zero;
        if (buttonId == BUTTONID.SKILL1)
        {
            pos = _button1.transform.position;
        }
        else if (buttonId == BUTTONID.SKILL2)
        {
            pos = _button2.transform.position;
        }
        else if (buttonId == BUTTONID.SKILL3)
        {
            pos = _button3.transform.position;
        }
        else if (buttonId == BUTTONID.ATTACK)
        {
            pos = _button0.transform.position;
        }
        // Moving z by -1 puts the effect just in front of the button.
        pos += new Vector3(0, 0, -1f);
        ParticleManager.Instance.InitPlayer(_particle, -1, ref pos, out _pid);
        ParticleManager.Instance.PlayDirectly(_pid);
    }

    public void StopPartilce()
    {
        ParticleManager.Instance.StopParticle(_pid, 0f);
    }

    /// <summary>
    /// Only SKILL2 is handled. The button is disabled before _forceLock2 is set, and the flag is
    /// cleared before it is re-enabled, because SetButtonState ignores SKILL2 while the flag is
    /// true. For time 3.0 the text shows 3 while the remaining time is in (2,3], then 2, then 1.
    /// The loop ends once the remaining time is no more than one frame's delta.
    /// </summary>
    IEnumerator LockButtonSecond(BUTTONID bid, float time)
    {
        if (bid == BUTTONID.SKILL2)
        {
            CombatController.Instance._buttonInput._defenseCDMask.renderer.enabled = true;
            this.SetButtonState(bid, false);
            _forceLock2 = true;
            while (time > Time.deltaTime)
            {
                time -= Time.deltaTime;
                CombatController.Instance._buttonInput._defenseCDTime.Text = ((int)(time + 1)).ToString();
                yield return null;
            }
            time = 0f;
            _forceLock2 = false;
            this.SetButtonState(bid, true);

            // Clears the countdown text only if something is shown, then hides the mask so the
            // button looks ready again.
            if (CombatController.Instance._buttonInput._defenseCDTime.Text.Length > 0)
            {
                CombatController.Instance._buttonInput._defenseCDTime.Text = string.Empty;
            }
            CombatController.Instance._buttonInput._defenseCDMask.renderer.enabled = false;
        }
    }

    public void ForceLockButton(BUTTONID bid, float time)
    {
         StartCoroutine(LockButtonSecond(bid,time));
    }

    /// <summary>
    /// Turns the whole GameObject on or off, which hides the button. SetButtonState below only
    /// changes whether the button takes input. SetActiveRecursively is called only when the state
    /// actually changes.
    /// </summary>
    public void SetButtonActive(BUTTONID id, bool active)
    {
        UIButton button = null;
        if (id == BUTTONID.SKILL1)
            button = _button1;
        else if (id == BUTTONID.SKILL2)
            button = _button2;
        else if (id == BUTTONID.SKILL3)
            button = _button3;
        else if (id == BUTTONID.ATTACK)
            button = _button0;
        else if (id == BUTTONID.POWER)
            button = _button4;
        else if (id == BUTTONID.POWER2)
            button = _button5;
        else if (id == BUTTONID.BAG)
            button = _button6;
        else if (id == BUTTONID.PAUSE)
            button = _button7;
        else if (id == BUTTONID.SPECIAL)
            button = _button8;

        if (button != null)
        {
            if (button.gameObject.active != active)
            {
                button.gameObject.SetActiveRecursively(active);
            }
        }
    }

    /// <summary>
    /// While _forceLock2 is set, SKILL2 leaves button null, so a caller cannot re-enable it during
    /// the countdown.
    /// </summary>
    public void SetButtonState(BUTTONID id, bool active)
    {
        UIButton button = null;
        if (id == BUTTONID.SKILL1)
            button = _button1;
        else if (id == BUTTONID.SKILL2 && !_forceLock2)
            button = _button2;
        else if (id == BUTTONID.SKILL3)
            button = _button3;
        else if (id == BUTTONID.ATTACK)
            button = _button0;
        else if (id == BUTTONID.POWER)
            button = _button4;
        else if (id == BUTTONID.POWER2)
            button = _button5;
        else if (id == BUTTONID.BAG)
            button = _button6;
        else if (id == BUTTONID.PAUSE)
            button = _button7;
        else if (id == BUTTONID.SPECIAL)
            button = _button8;

        if (button != null)
        {
            button.controlIsEnabled = active;
        }
    }

    /// <summary>
    /// Listeners are added with +=, so several can subscribe; they are all removed together in
    /// OnDestroy.
    /// </summary>
    public void ConnectionFunction(ButtonInput.ButtonPress bp)
    {
        ButtonPressAction += bp;
    }

    /// <summary>
    /// The input and tutorial gates drop only presses, and releases always reach listeners, so a
    /// hold that began earlier still ends. After the listeners run, an ATTACK press reports 1 to
    /// the tutorial and a SKILL1 press reports 2.
    /// </summary>
    public void ButtonAction(bool isPress, BUTTONID buttonId)
    {
        Logger.log(LOG_TYPE.AllInput, isPress + " " + buttonId);
        if (!CombatController.Instance.PlayerAcceptInput)
        {
            if (isPress)
            {
                return;
            }
        }
        
        if (!TutorialManager.Instance.IsTutorialBlockFinish)
        {
            if (TutorialManager.Instance.IsTutorialBlock)
            {
                if (isPress)
                    return;
            }
        }

        if (ButtonPressAction != null)
        {
            ButtonPressAction(isPress, buttonId);
        }
        if (isPress)
        {
            if (buttonId == BUTTONID.ATTACK)
            {
                TutorialManager.Instance.OnPressButton(1);
            }
            else if (buttonId == BUTTONID.SKILL1)
            {
                TutorialManager.Instance.OnPressButton(2);
            }
        }


    }

    /// <summary>
    /// MoveIn sets z to 200 and MoveOut sets z to -200; x and y stay the same.
    /// </summary>
    public void MoveIn()
    {
        Vector3 pos = this.transform.position;
        pos.z = 200;
        this.transform.position = pos;

    }

    public void MoveOut()
    {
        Vector3 pos = this.transform.position;
        pos.z = -200;
        this.transform.position = pos;
    }

    /// <summary>
    /// During a tutorial block, holding _button2 calls PressBlockButton every frame, apart from the
    /// press events that ButtonAction sends.
    /// </summary>
    public void Update()
    {
	    if (TutorialManager.Instance.IsTutorialBlock && this._button2.controlState == UIButton.CONTROL_STATE.PRESSED)
        {
            CombatController.Instance.PressBlockButton();
        }
    }

	/// <summary>
	/// id 0 handles the hp icon and drug count 0, and id 1 handles the rage icon and drug count 1.
	/// With hide true the icon is hidden and the count is shown with a fresh value. Any other id
	/// does nothing.
	/// </summary>
	public void SetHCIconState(int id, bool hide)
	{
		if(id==0)
		{
			this._hcIcon1.Hide(hide);
			this._hpCount.Hide(!hide);
			if(hide)
			{
				this._hpCount.Text = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0).ToString();
			}
		}
		else if(id==1)
		{
			this._hcIcon2.Hide(hide);
			this._rageCount.Hide(!hide);
			if(hide)
			{
				this._rageCount.Text = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(1).ToString();
			}
		}
	}
	
	/// <summary>
	/// All four icons and counts start hidden until SetHCIconState shows one of each pair.
	/// </summary>
	void Awake()
	{
		this._hcIcon1.Hide(true);
		this._hcIcon2.Hide(true);
		this._hpCount.Hide(true);
		this._rageCount.Hide(true);

        AdjustButtonSizeAndPos();
	}
    
    /// <summary>
    /// On screens wider than 1000 pixels the attack button grows to 135x135 and the four main
    /// buttons get fixed local x and y values while keeping their z. Narrower screens keep the
    /// scene layout.
    /// </summary>
    void AdjustButtonSizeAndPos()
    {
        if(Screen.width>1000)
        {
            //_button0,_button1,_button2,_button3
            this._button0.SetSize(135, 135);
            Vector3 position = this._button0.gameObject.transform.localPosition;
            position.x = -95;
            position.y = 95;
            this._button0.gameObject.transform.localPosition = position;

            position = this._button1.gameObject.transform.localPosition;
            position.x = -175;
            position.y = 175;
            this._button1.gameObject.transform.localPosition = position;

            position = this._button2.gameObject.transform.localPosition;
            position.x = -70;
            position.y = 210;
            this._button2.gameObject.transform.localPosition = position;

            position = this._button3.gameObject.transform.localPosition;
            position.x = -210;
            position.y = 70;
            this._button3.gameObject.transform.localPosition = position;
        }
    }

    /// <summary>
    /// Resets the pressed-state latches before polling starts, so the first check reports only
    /// buttons that are actually held.
    /// </summary>
    void Start()
    {
        _latsActive0 = false;
        _latsActive1 = false;
        _latsActive2 = false;
        _latsActive3 = false;
        _forceLock2 = false;

        StartCoroutine(CheckButtonState());
        // EZ GUI calls methodToInvoke by name on scriptWithMethodToInvoke. The checked buttons get
        // an empty handler because their events come from polling. The other four send a press
        // from their release callback and never send a release.
        _button0.scriptWithMethodToInvoke = this;
        _button0.methodToInvoke = "OnReleaseDoNothing";

        _button1.scriptWithMethodToInvoke = this;
        _button1.methodToInvoke = "OnReleaseDoNothing";

        _button2.scriptWithMethodToInvoke = this;
        _button2.methodToInvoke = "OnReleaseDoNothing";

        _button3.scriptWithMethodToInvoke = this;
        _button3.methodToInvoke = "OnReleaseDoNothing";

        _button4.scriptWithMethodToInvoke = this;
        _button4.methodToInvoke = "OnReleaseInPowerButton";

        _button5.scriptWithMethodToInvoke = this;
        _button5.methodToInvoke = "OnReleaseInPower2Button";

        _button6.scriptWithMethodToInvoke = this;
        _button6.methodToInvoke = "OnReleaseInBagButton";

        _button7.scriptWithMethodToInvoke = this;
        _button7.methodToInvoke = "OnReleaseInPauseButton";

        _button8.scriptWithMethodToInvoke = this;
        _button8.methodToInvoke = "OnReleaseDoNothing";

        _chargeCDMask.renderer.enabled = false;
        _chargeCDTime.Text = string.Empty;

        _defenseCDMask.renderer.enabled = false;
        _defenseCDTime.Text = string.Empty;
    }

    #region UIButton Release funciton

    /// <summary>
    /// Empty on purpose, so the checked buttons send no extra event through EZ GUI.
    /// </summary>
    public void OnReleaseDoNothing()
    {

    }

    public void OnReleaseInPowerButton()
    {
        ButtonAction(true, BUTTONID.POWER);
    }

    public void OnReleaseInPower2Button()
    {
        ButtonAction(true, BUTTONID.POWER2);
    }

    public void OnReleaseInBagButton()
    {
        ButtonAction(true, BUTTONID.BAG);
    }

    public void OnReleaseInPauseButton()
    {
        ButtonAction(true, BUTTONID.PAUSE);
    }

    #endregion
	
	/// <summary>
	/// Loops for as long as the coroutine runs. For example, if attack is held, the first check
	/// finds PRESSED against a false latch and sends ButtonAction(true, ATTACK). Later checks see
	/// no change and send nothing, and releasing the button sends ButtonAction(false, ATTACK).
	/// </summary>
	IEnumerator CheckButtonState()
	{
        while (true)
        {
            bool isActive = false;
            if (_button0.controlState == UIButton.CONTROL_STATE.PRESSED)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
            if (_latsActive0 != isActive)
            {
                _latsActive0 = isActive;
                ButtonAction(_latsActive0, BUTTONID.ATTACK);
            }

            if (_button1.controlState == UIButton.CONTROL_STATE.PRESSED)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }

            if (_latsActive1 != isActive)
            {
                _latsActive1 = isActive;
                ButtonAction(_latsActive1, BUTTONID.SKILL1);
            }

            if (_button2.controlState == UIButton.CONTROL_STATE.PRESSED)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }

            if (_latsActive2 != isActive)
            {
                _latsActive2 = isActive;
                ButtonAction(_latsActive2, BUTTONID.SKILL2);
            }

            if (_button3.controlState == UIButton.CONTROL_STATE.PRESSED)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
            if (_latsActive3 != isActive)
            {
                _latsActive3 = isActive;
                ButtonAction(_latsActive3, BUTTONID.SKILL3);
            }

            if (_button8.controlState == UIButton.CONTROL_STATE.PRESSED)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
            if (_latsActive8 != isActive)
            {
                _latsActive8 = isActive;
                ButtonAction(_latsActive8, BUTTONID.SPECIAL);
            }

            // A fixed 0.02 s step, so a press shorter than one step can be missed.
            yield return new WaitForSeconds(0.02f);
        }
    }
}
