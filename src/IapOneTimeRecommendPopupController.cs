/*
 * Fills and toggles a scene-resident offer popup for a single store pack: two buttons with
 * caller-supplied callbacks, the pack name, its currency content, a time-limit line and a cloned
 * pack icon. Callers reach it through Instance, call Setup with the pack's StoreData, then Show,
 * and later Close, which brings the panel in and dismisses it.
 */
using UnityEngine;

public class IapOneTimeRecommendPopupController :  MonoBehaviour{
	
	public UIPanel _panel;
	public UIButton _leftButton;
	public UIButton _rightButton;
	public SpriteText _packNameText;
	public SpriteText _packContentText;
	public SpriteText _descText;
	public SpriteText _timeCountDownText;
	public Transform _iconAnchor;
	
	static IapOneTimeRecommendPopupController _instance = null;
	public static IapOneTimeRecommendPopupController Instance{
		get{
			// The second test uses Unity's object truth check, so a cached instance that has been
			// destroyed also triggers a fresh FindObjectOfType search; the result is null if the
			// scene has none.
			if(IapOneTimeRecommendPopupController._instance == null || !IapOneTimeRecommendPopupController._instance)
			{
				IapOneTimeRecommendPopupController._instance = FindObjectOfType(typeof(IapOneTimeRecommendPopupController)) as IapOneTimeRecommendPopupController;
			}
			return IapOneTimeRecommendPopupController._instance;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Setup(ButtonConfig leftConfig, ButtonConfig rightConfig,StoreData recommendIapStoreData)
	{
		_leftButton.scriptWithMethodToInvoke = leftConfig.script;
		_leftButton.methodToInvoke = leftConfig._method;
		_leftButton.Text = leftConfig._text;
		
		_rightButton.scriptWithMethodToInvoke = rightConfig.script;
		_rightButton.methodToInvoke = rightConfig._method;
		_rightButton.Text = rightConfig._text;
		
		_packNameText.Text = LanguageTextManager.GetString(recommendIapStoreData._displayName);
		string content = string.Empty;
		// The gems text wins whenever _hcCount is positive; the coins text is used only when
		// _hcCount is not positive and _scCount is, and content stays empty if neither is
		// positive.
		if(recommendIapStoreData.IapCost._hcCount>0){
			content = LanguageTextManager.GetString("IDS_NAME_GEMS");
		}else if(recommendIapStoreData.IapCost._scCount >0){
			
			content = LanguageTextManager.GetString("IDS_NAME_COINS");
		}
		
		int count = recommendIapStoreData.IapCost._hcCount+recommendIapStoreData.IapCost._scCount;
		string countStr = StringUtils.GetSplitNumberString(count);
			
		// content serves as the localized format string and receives the summed count, e.g.
		// _hcCount 0 and _scCount 5000 give the coins text filled with the split-formatted 5000.
		_packContentText.Text = string.Format(content, countStr);
		
		
		_timeCountDownText.Text = LanguageTextManager.GetString("IDS_LIMIT") + TimeUtils.GetTimeStringForIapCountDown(recommendIapStoreData._justOneTimeRecommendIapDuration);
		
		
		_descText.Text = LanguageTextManager.GetString("IDS_RECOMMEND_IAP_POPUP_TIME_LIMIT");
		
		
		Transform oldIconTransform = _iconAnchor.Find("icon");
		if(null != oldIconTransform)
		{
			Destroy(oldIconTransform.gameObject);
		}
		
		// A fresh copy of StoreIcon is made on every Setup; naming it "icon" lets the next call
		// find and destroy it.
		GameObject packIcon = Instantiate(recommendIapStoreData.StoreIcon) as GameObject;
		packIcon.name = "icon";
		packIcon.transform.parent = _iconAnchor;
		packIcon.transform.localPosition = new Vector3(0.0f,0.0f,-1.0f); 
	}
	
	public void Show()
	{
		_panel.BringIn();
	}
	
	public void Close()
	{
		_panel.Dismiss();
	}
}
