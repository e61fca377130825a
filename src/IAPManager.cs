/*
 * Runs in-app purchasing for the game as a single Unity component reached through Instance: at
 * start it loads the purchasable store entries, starts the billing plugins and decides whether to
 * restore past transactions. The purchase flow runs from BuyProduct, which sends the request and
 * shows a loading popup, to the string callbacks onRequestPurchaseResponse and
 * onPurchaseStateChange, which end the flow through HandlePurchaseSuccess or a failure popup.
 * Update watches a pending purchase and times it out. The one shared piece of state is
 * _isPurchaseTransactionning, set by BuyProduct and cleared by the callbacks or the timeout.
 * Separate helpers build the recommended-product popups whose buttons call back into this object
 * by method name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using static AJavaTools;
using static AStats;
using static AAds;
using PlayHaven;
using UnityEngine;

public class IAPManager : MonoBehaviour
{
	/// <summary>
	/// Seconds between passes of the out-of-combat branch of Update.
	/// </summary>
	private const float UPDATE_TIME = 3f;
	/// <summary>
	/// Counted in Update passes, not seconds: out of combat a pass happens every UPDATE_TIME
	/// seconds, so the popup times out on the twelfth pass, about 36 seconds after the purchase
	/// starts.
	/// </summary>
	private const int TIMEOUT_TIME = 10;
	
	/// <summary>
	/// Whole store table for the current language; kept so ClearStoreDataList can release icons.
	/// </summary>
	private StoreDataList _storeDataList = null;
	/// <summary>
	/// Purchasable entries keyed by lowercase product id. It stays null until InitIapStoreData
	/// finishes, so every lookup through it depends on that coroutine having completed.
	/// </summary>
	private Dictionary<string, StoreData> _iapStoreData = null;
	/// <summary>
	/// Products checked by IsProductValid and GetProductPriceStr; while it is null they return
	/// false and an empty string.
	/// </summary>
	private CInAppPurchaseProduct[] _validProductList = null;
	
	/// <summary>
	/// Counter for the pending-purchase timeout. Its unit depends on the Update branch: frames
	/// while in combat pause, UPDATE_TIME ticks otherwise.
	/// </summary>
	private int _timeOut = 0;
	/// <summary>
	/// Accumulates Time.deltaTime so the out-of-combat branch runs every UPDATE_TIME seconds.
	/// </summary>
	private float _time = 0;
	/// <summary>
	/// Time.realtimeSinceStartup at the last BuyProduct; the Callback_ methods report elapsed
	/// seconds from it.
	/// </summary>
	private float _iapTime = 0.0f;
	/// <summary>
	/// Static gate for Update; while false no polling or timeout handling happens.
	/// </summary>
	public static bool _isIapOn = false;
	private bool _isSymbolSent = false;	
	/// <summary>
	/// True from BuyProduct until a callback or the timeout ends the purchase.
	/// </summary>
	public bool _isPurchaseTransactionning = false;
	/// <summary>
	/// Set by ShowIapPurchaseConfirmHc/Sc and read by BuyPreferedProduct and BuyPreferedProduct2
	/// when a popup button is tapped.
	/// </summary>
	private string _preferedIapProductId = null;
	private string _preferedIapProductId2 = null;
	/// <summary>
	/// Set by TryShowIapOneTimeRecommend so the popup's buy button knows which product to purchase.
	/// </summary>
	private string _oneTimeRecommendIapId = null;
	public IapPopupDataBase _iapPopupDataBase;
	public IapOneTimeRecommendDataBase _iapOneTimeRecommendDataBase;
	private static IAPManager _instance = null;
	/// <summary>
	/// Passed to the billing plugin at start and used as the canonical spelling when matching
	/// callback ids. Each entry pairs by index with IAP_USD_LIST, and both arrays hold 20 values.
	/// </summary>
	private string[] IAP_PRODUCT_LIST = {
		"com.zenmetor.ewarriors2.HC_10", "com.zenmetor.ewarriors2.HC_20", "com.zenmetor.ewarriors2.HC_30",
		"com.zenmetor.ewarriors2.HC_40", "com.zenmetor.ewarriors2.HC_50", "com.zenmetor.ewarriors2.HC_60",
		"com.zenmetor.ewarriors2.SC_10", "com.zenmetor.ewarriors2.SC_20", "com.zenmetor.ewarriors2.SC_30",
		"com.zenmetor.ewarriors2.SC_40", "com.zenmetor.ewarriors2.SC_50", "com.zenmetor.ewarriors2.SC_60",
		"com.zenmetor.ewarriors2.HC_70", "com.zenmetor.ewarriors2.HC_80", "com.zenmetor.ewarriors2.HC_90", 
		"com.zenmetor.ewarriors2.HC_100", "com.zenmetor.ewarriors2.HC_110", 
		"com.zenmetor.ewarriors2.HC_120", "com.zenmetor.ewarriors2.HC_130", "com.zenmetor.ewarriors2.HC_140", 
	};
	
	/// <summary>
	/// Parallel to IAP_PRODUCT_LIST: entry i belongs to product i, so the two arrays must be
	/// changed together.
	/// </summary>
	private int[] IAP_USD_LIST = { 
		199, 499, 999, 1999, 4999, 9999, 
		199, 499, 999, 1999, 4999, 9999,
		99, 199, 1999, 4999, 9999,
		1999, 4999, 9999
	};
	
	/// <summary>
	/// Linear search for the index of iapId, returning the IAP_USD_LIST value at the same index.
	/// For example, the thirteenth product id returns 99. The comparison is case-sensitive, and an
	/// unknown id returns 0.
	/// </summary>
	public int getIapDollar(string iapId)
	{
		for(int i = 0; i < IAP_PRODUCT_LIST.Length; i++)
		{
			if(IAP_PRODUCT_LIST[i].CompareTo(iapId) == 0)
			{
				return IAP_USD_LIST[i];
			}
		}
		return 0;
	}
		
	public static IAPManager Instance
	{
		get
		{
			// The second test uses Unity's overloaded bool, which catches a component that has
			// been destroyed but is not yet null.
			if( _instance == null || !_instance )
			{
				// Finds the component in the scene; the result is null if none exists.
				_instance = FindObjectOfType(typeof(IAPManager)) as IAPManager;
			}
			return _instance;
		}
	}
	
	private void OnDestroy()
	{
		// Shuts down the plugin and clears the static, so the next Instance access searches the
		// scene again.
		AInAppPurchase.Destroy();
		_instance = null;
	}
	
	// Use this for initialization
	void Start()
	{
		Logger.log(LOG_TYPE.StoreData, "============ IAP ============= init");	
		// Runs as a coroutine because the store table may not be ready yet; _iapStoreData stays
		// null until it finishes.
		StartCoroutine(InitIapStoreData());
		ICInAppPurchase.GetInstance().Init(IAP_PRODUCT_LIST);
		
		// The plugin is given this object's name; the private on... methods below take one string
		// each, the form in which Unity delivers messages sent to a named object.
		AInAppPurchase.Init(gameObject.name);
		
			// The stored flag and timestamp decide whether the double-coin state can be trusted
			// without asking the store again. On a first launch the flag is cleared and a restore
			// is always requested.
			if(AJavaTools.Util.IsFirstLaunch())
			{
				PlayerPrefs.SetString("AndroidLastRestoreTransactionRequestTime", DateTime.Now.ToString());
				
				// they've never restored before, they should do it once just for their backwards compatibility.
				PlayerPrefs.SetString("AndroidLastRecordedDoubleCoinFlag", "false");
				AInAppPurchase.RestoreTransactions();
			}
			else
			{
				// The stored value is written back unchanged, so the seven-day window counts from
				// the last time the timestamp was set: on first launch or when the double-coin
				// subscription is bought in onPurchaseStateChange. DateTime.Now.ToString and
				// Convert.ToDateTime both use the current culture.
				string lastTransactionRequestTime = PlayerPrefs.GetString("AndroidLastRestoreTransactionRequestTime", DateTime.Now.ToString());
			
				PlayerPrefs.SetString("AndroidLastRestoreTransactionRequestTime", lastTransactionRequestTime);
			
				DateTime lastTransactionRequestDateData = Convert.ToDateTime(lastTransactionRequestTime);
				double durationinDays = (DateTime.Now - lastTransactionRequestDateData).TotalDays;
			
				// For example, a timestamp from 3 days ago with flag "true" keeps double coin on
				// without a restore, while 8 days ago clears it and asks the store to restore, so
				// a live subscription can set it again.
				if(durationinDays > 7 || PlayerPrefs.GetString("AndroidLastRecordedDoubleCoinFlag", "false") == "false")
				{
					GameManager.Instance.forceDoubleCoin = false;
				
					PlayerPrefs.SetString("AndroidLastRecordedDoubleCoinFlag", "false");
				
					AInAppPurchase.RestoreTransactions();
				}
				else if(PlayerPrefs.GetString("AndroidLastRecordedDoubleCoinFlag") == "true")
				{
					GameManager.Instance.forceDoubleCoin = true;
				}
			}		
	}
	
	private IEnumerator InitIapStoreData()
	{
		// Polls once per frame until the store manager reports ready.
		while(!StoreDataManager.Instance.IsReady)
		{
			yield return null;
		}
		_storeDataList = StoreDataManager.Instance.GetStoreDataListByLang();
		_iapStoreData = new Dictionary<string, StoreData>();
		
		foreach(StoreData sData in _storeDataList._dataTable)
		{
			if(sData._isIap)
			{
				// Dictionary.Add throws on a duplicate key, so two purchasable entries whose ids
				// differ only by case would stop the build of this table.
				_iapStoreData.Add(sData.IapCost.IapId.ToLower(), sData);
			}
		}	
	}
	
	/// <summary>
	/// Drops the icon reference of every store entry; does nothing before the table has loaded.
	/// </summary>
	public void ClearStoreDataList()
	{
		if(_storeDataList == null)
		{
			return;
		}
		
		foreach(StoreData sData in _storeDataList._dataTable)
		{
			sData._storeIcon = null;
		}		
	}
	
	// Update is called once per frame
	void Update()
	{
		// Both branches share the same steps; they differ only in how often they run and in the
		// timeout limit.
		if(!_isIapOn)
			return;
		
		// While combat is paused the checks run every frame.
		if(CombatController._inPause)
		{
			#region combat mode
			if (IsAvailable() && IsTurnedOn())
			{
				if (_isPurchaseTransactionning)
				{
					CheckTransactionnStatus();
				}
				
				CheckIAPSuccessList();
				
				if (_isPurchaseTransactionning)
				{
					// 30 * 60 frames is about 30 seconds at 60 frames per second; the counter
					// passes the limit on frame 1802.
					if (_timeOut > 30 * 60)
					{
						_timeOut = 0;
						HideTransactionnMessage();
						// After a timeout the increment below still runs once, leaving the counter
						// at 1; the else branch resets it on the next pass.
						_isPurchaseTransactionning = false;
						ShowTimeOutMessage();
					}
					_timeOut++;
				}
				else
				{
					_timeOut = 0;
				}
			}
			#endregion
		}
		else
		{
			#region home & muliti-player & single-player
			// Outside combat the checks are throttled to one pass per UPDATE_TIME seconds.
			_time += Time.deltaTime;
			if (_time > UPDATE_TIME)
			{
				_time = 0;
				if (IsAvailable() && IsTurnedOn())
				{					
					// check internet reachable
					if (Application.internetReachability != NetworkReachability.NotReachable)
					{
						// request update product list
						UpdateProductList();
					}
					
					if (_isPurchaseTransactionning)
					{
						CheckTransactionnStatus();
					}
					
					CheckIAPSuccessList();
					
					if (_isPurchaseTransactionning)
					{
						if (_timeOut > TIMEOUT_TIME)
						{
							_timeOut = 0;
							HideTransactionnMessage();
							_isPurchaseTransactionning = false;
							ShowTimeOutMessage();
						}
						_timeOut++;
					}
					else
					{
						_timeOut = 0;
					}
				}
			}
			#endregion
		}
	}
	
	public void UpdateProductList()
	{
	
	}
	
	private void CheckTransactionnStatus()
	{

	}
	
	/// <summary>
	/// Maps a plugin transaction state to the ad library's resolution type; any state other than
	/// SUCCESS or CANCELLED becomes Error.
	/// </summary>
	public PurchaseResolution ConvertToPHPurchaseResolutionType(ICInAppPurchase.TRANSACTION_STATE nVal)
	{
		switch(nVal)
		{
		case ICInAppPurchase.TRANSACTION_STATE.SUCCESS:
			return PurchaseResolution.Buy;
		case ICInAppPurchase.TRANSACTION_STATE.CANCELLED:
			return PurchaseResolution.Cancel;
		case ICInAppPurchase.TRANSACTION_STATE.FAILED:
			return PurchaseResolution.Error;
		default:
			return PurchaseResolution.Error;
		}		
	}
	
	public void CheckIAPSuccessList()
	{
	}
	
	/// <summary>
	/// The elapsed seconds are truncated to whole seconds. If no purchase was started, _iapTime is
	/// 0 and the value is the time since app start.
	/// </summary>
	public void Callback_VerifySuccess(string productIdentifier)
	{
		int iapReactionSec = (int)(Time.realtimeSinceStartup - _iapTime);
		FlurryManager.Instance.SendEvent_IAP_VerifySuccess(iapReactionSec, productIdentifier);
	}
	
	/// <summary>
	/// Sends two separate analytics events for a failed verification.
	/// </summary>
	public void Callback_VerifyFail(string productIdentifier)
	{
		int iapReactionSec = (int)(Time.realtimeSinceStartup - _iapTime);
		FlurryManager.Instance.SendEvent_IAP_VerifyFail(iapReactionSec, productIdentifier);		
		FlurryManager.Instance.SendEvent_IapVerifyFail(productIdentifier);
	}
	
	public void Callback_NetworkFail(string productIdentifier)
	{
		int iapReactionSec = (int)(Time.realtimeSinceStartup - _iapTime);
		FlurryManager.Instance.SendEvent_IAP_NetworkFail(iapReactionSec, productIdentifier);				
	}

	/// <summary>
	/// Does nothing unless billing is supported. The request uses the lowercased id, and the
	/// "subscription" type string marks subscription purchases.
	/// </summary>
	public void BuyProduct(string pruductId, bool subscription = false)
	{
		if (IsAvailable() && IsTurnedOn())
		{
			if(subscription)
			{
				AInAppPurchase.RequestPurchase(pruductId.ToLower(),"subscription");
			}
			else
			{
				AInAppPurchase.RequestPurchase(pruductId.ToLower(),string.Empty);
			}				
			
			// The flag is set after the request is sent; Update's timeout and the callbacks clear
			// it.
			_isPurchaseTransactionning = true;
			ShowTransactionnMessage();
			
			_iapTime = Time.realtimeSinceStartup;
				
			// The dictionary lookup uses pruductId as passed, so callers must pass the lowercase
			// key held in _iapStoreData or the indexer throws.
			if (_iapStoreData[pruductId]._isJustOneTimeRecommendIap)
			{	
				int lvl = GameManager.Instance.PlayerProfile.CurrentLevel;
				FlurryManager.Instance.SendEvent_RecommendedIapPopupBuyAttempt(pruductId, lvl);
			}
		}
	}
	
	/// <summary>
	/// Amazon builds skip the loading popup; ShowSuccessMessage and ShowFailedMessage skip theirs
	/// in the same way.
	/// </summary>
	private void ShowTransactionnMessage()
	{
		if (Properties.GetBuildType() == "amazon")
		{
			return;
		}
		
		if (null == PopupManager.Instance)
		{
			return;
		}
		
		string message = LanguageTextManager.GetString("IDS_BUTTON_LOADING");
		PopupManager.Instance.ShowTextPopup(message);
	}
	
	/// <summary>
	/// Closes whichever popup PopupManager currently has open; it is not checked that this is the
	/// loading popup.
	/// </summary>
	private void HideTransactionnMessage()
	{
		if (null == PopupManager.Instance)
		{
			return;
		}
		
		PopupManager.Instance.Close();
	}
	
	private void ShowTimeOutMessage()
	{
		if (null == PopupManager.Instance)
		{
			return; 
		}
		
		string message = LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT");
		PopupManager.Instance.ShowGeneralPopup(message, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");
	}
	
	/// <summary>
	/// The gift popup shows a fresh instance of the item's picture prefab. A tinted mask, if the
	/// item has one, is attached as a child one unit below it.
	/// </summary>
	private void ShowSusscessWithExtraItem(ItemData iData)
	{
		string message = LanguageTextManager.GetString("IDS_GIFT_POPUP_TEXT");
		GameObject mainImg = GameObject.Instantiate(iData.PicPrefab) as GameObject;
		if (null != iData.MaskPrefab)
		{
			GameObject mask = GameObject.Instantiate(iData.MaskPrefab) as GameObject;
			Transform maskTrans = mask.transform;
			maskTrans.parent = mainImg.transform;
			SpriteRoot mainSprite = mask.GetComponent<PackedSprite>();
			mainSprite.Color = iData._maskColor;
			maskTrans.localPosition = new Vector3(0, -1);
		}
		ButtonConfig buttonConfig = new ButtonConfig();
		buttonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		// The OK button calls ClosePop on this object by method name.
		buttonConfig.script = this;
		buttonConfig._method = "ClosePop";
		PopupManager.Instance.ShowPopup(message, "", "", "", mainImg, null, buttonConfig, null, null);
	}
	
	/// <summary>
	/// Both currency branches use the same text. If both counts are 0, the popup is shown with an
	/// empty message.
	/// </summary>
	private void ShowSuccessMessage(int hcCount, int scCount)
	{
		if (Properties.GetBuildType() == "amazon")
		{
			return;
		}
		
		string message = string.Empty;
		if (hcCount > 0)
		{
			message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_SUCCESSFUL");
		}
		else if (scCount > 0)
		{
			message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_SUCCESSFUL");
		}
		
		if (null == PopupManager.Instance)
		{
			return; 
		}
		
		PopupManager.Instance.ShowGeneralPopup(message, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");
	}
	
	private void ClosePop()
	{
		if (null == PopupManager.Instance)
		{
			return; 
		}
		
		PopupManager.Instance.Close();
	}
	
	/// <summary>
	/// Closes the current popup, normally the loading popup, before showing the failure message.
	/// </summary>
	private void ShowFailedMessage()
	{
		if (Properties.GetBuildType() == "amazon")
		{
			return;
		}
		
		if (null == PopupManager.Instance)
		{
			return; 
		}
		
		PopupManager.Instance.Close();
		
		string message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_FAILED");
		PopupManager.Instance.ShowGeneralPopup(message, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");
	}
	
	/// <summary>
	/// Credits a verified purchase. It reads the base currency counts, swaps in the sale counts
	/// when the product is on sale, credits the wallet and profile, grants any bundled item,
	/// records and saves the purchase, reports it to tracking, and finally shows a popup.
	/// successProductID must be a lowercase key of _iapStoreData.
	/// </summary>
	private void HandlePurchaseSuccess(string successProductID)
	{
		if (successProductID != null)
		{
			int hcGain = _iapStoreData[successProductID].IapCost._hcCount;
			int scGain = _iapStoreData[successProductID].IapCost._scCount;
			
			// For example, if the base cost gives 100 hard currency and a running sale gives 150,
			// the player receives 150.
			if (IsIapProductOnSale(successProductID))
			{
				hcGain = _iapStoreData[successProductID].SaleOffIapCost._hcCount;
				scGain = _iapStoreData[successProductID].SaleOffIapCost._scCount;
			}
			
			// player credit amount
			GWalletHelper.AddSoftCurrency(scGain, "CREDIT_SC", successProductID);
			GWalletHelper.AddCurrency(hcGain, "CREDIT_GC_PURCHASE", successProductID);
			
			// player profile
			GameManager.Instance.PlayerProfile.AddSoftCurrency(scGain);

			bool hasExtraItem = false;
			ItemData extItem = null;
			StoreData storeData = _iapStoreData[successProductID];
			// Only the first item slot is checked, and the id "0" means no bundled item.
			string itemId = storeData.Items[0].ItemID;
			if ("0" != itemId)
			{
				extItem = GameManager.Instance.ItemDatabase[itemId];
			}
			if (null != extItem)
			{
				hasExtraItem = true;
				ItemData.ItemType itemType = ItemData.GetItemType(extItem);
				// Only armor and weapons go into the inventory; any other bundled item is only
				// shown in the gift popup.
				if (itemType == ItemData.ItemType.Armor || itemType == ItemData.ItemType.Weapon)
				{
					EquipAttList tAttList = UiUtils.GetAttList(extItem);
					ItemInfo iInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
					GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(extItem, iInfo, tAttList);
					PluginManager.Instance.trackGift(successProductID);
				}
			}
			
			// Marking the one-time offer as bought makes ShouldShowIapOneTimeRecommend return
			// false from now on; the store is rebuilt so it reflects that.
			if(storeData._isJustOneTimeRecommendIap)
			{
				GameManager.Instance.PlayerProfile.IsIapRecommendBought = true;
				if (null != StoreUIController.Instance)
				{
					StoreUIController.Instance.ReSetupStore();
				}
			}
							
			GameManager.Instance.PlayerProfile.BuyIAP(successProductID, GetProductPriceStr(successProductID), 0, hcGain, scGain);
			
			// Saved after all credits and records, so an interruption before this point loses the
			// whole purchase rather than part of it.
			GameManager.Instance.Save();
			
			// plugins
			if(hcGain > 0)
			{
				PluginManager.Instance.trackGainHc("HC_IAP", hcGain);
			}
			bool isHc = hcGain > 0;
			// A product with any hard currency is reported as hard currency only; the soft count
			// is reported only when the hard count is 0.
			int gainCurrencyCount = isHc ? hcGain : scGain;
			// The source is in-game during combat and store otherwise.
			PluginManager.HcSource curCurrencySource = 
				(GameManager.Instance.CurrentState == GameManager.State.COMBAT) 
					? PluginManager.HcSource.E_HCS_IN_GAME 
					: PluginManager.HcSource.E_HCS_STORE;
			
			PluginManager.Instance.trackIAPPurchase(curCurrencySource, isHc, successProductID, gainCurrencyCount, 
				GetProductPriceStr(successProductID));						  
			
			if(!isHc)
			{
				PluginManager.Instance.trackGainSc("Iap", gainCurrencyCount);
			}
			
			if (_iapStoreData[successProductID]._isJustOneTimeRecommendIap)
			{	
				int lvl = GameManager.Instance.PlayerProfile.CurrentLevel;
				FlurryManager.Instance.SendEvent_RecommendedIapPopupBuySucceed(successProductID, lvl);
			}
			
			// The gift popup replaces the plain success popup when a bundled item was found.
			if (!hasExtraItem)
			{
				ShowSuccessMessage(hcGain, scGain);
			}
			else
			{
				ShowSusscessWithExtraItem(extItem);
			}
		}
	}
	
	/// <summary>
	/// Grants only the bundled item of a product, as HandlePurchaseSuccess does but without
	/// currency or tracking. It is used for subscription purchases and returns quietly if the table
	/// is not loaded or the id is unknown.
	/// </summary>
	private void AwardExtraItem(string successProductID)
	{
		if(_iapStoreData == null || !_iapStoreData.ContainsKey(successProductID))
			return;
		
		bool hasExtraItem = false;
		ItemData extItem = null;
		StoreData storeData = _iapStoreData[successProductID];
		string itemId = storeData.Items[0].ItemID;
		if ("0" != itemId)
		{
			extItem = GameManager.Instance.ItemDatabase[itemId];
		}
		if (null != extItem)
		{
			hasExtraItem = true;
			ItemData.ItemType itemType = ItemData.GetItemType(extItem);
			if (itemType == ItemData.ItemType.Armor || itemType == ItemData.ItemType.Weapon)
			{
				EquipAttList tAttList = UiUtils.GetAttList(extItem);
				ItemInfo iInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
				GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(extItem, iInfo, tAttList);
			}
		}
		
		if (hasExtraItem)
		{
			ShowSusscessWithExtraItem(extItem);
		}
	}
	
	private void FindFitHcProduct(int hcNeedCount, int scNeedCount)
	{
	}
	
	/// <summary>
	/// Returns the lowercase id of the entry with the smallest positive hard-currency count, or
	/// null if none has one. A minCount of 0 means nothing has been found yet, and on a tie the
	/// entry met first in dictionary order wins.
	/// </summary>
	private string FindMinHcProduct()
	{
		string retID = null;
		int minCount = 0;
		foreach (StoreData sData in _iapStoreData.Values)
		{
			if (sData.IapCost._hcCount > 0)
			{
				if (minCount == 0)
				{
					minCount = sData.IapCost._hcCount;
					retID = sData.IapCost.IapId.ToLower();
				}
				else if (sData.IapCost._hcCount < minCount)
				{
					minCount = sData.IapCost._hcCount;
					retID = sData.IapCost.IapId.ToLower();
				}
			}
		}
		
		return retID;
	}
	
	private string FindRecommendHcProduct()
	{
		string retID = GameManager.Instance.LateGameConst.RecommendIAPHcId;
		
		return retID;
	}
	
	/// <summary>
	/// Uses the player's purchase history when it is valid, mapping the most expensive bought
	/// product through GetIapPopupIapId; otherwise it falls back to the configured id.
	/// </summary>
	private string FindRecommendHcProduct2()
	{
		string retID = string.Empty;
		
		if(IAPRecommendManager.Instance.IapPurchaseData._isValid)
		{
			retID = GetIapPopupIapId(IAPRecommendManager.Instance.IapPurchaseData._mostExpensiveIapID);
		}
		else
		{
			retID = GameManager.Instance.LateGameConst.RecommendIAPHcId_2;
		}
		
		return retID;
	}
	
	private string FindRecommendScProduct()
	{
		string retID = GameManager.Instance.LateGameConst.RecommnedIAPScId;
		
		return retID;
	}
	
	private string FindRecommendScProduct2()
	{
		string retID = GameManager.Instance.LateGameConst.RecommnedIAPScId_2;
		
		return retID;
	}	
	
	/// <summary>
	/// Same search as FindMinHcProduct, applied to the soft-currency count.
	/// </summary>
	private string FindMinScProduct()
	{
		string retID = null;
		int minCount = 0;
		foreach (StoreData sData in _iapStoreData.Values)
		{
			if (sData.IapCost._scCount > 0)
			{
				if (minCount == 0)
				{
					minCount = sData.IapCost._scCount;
					retID = sData.IapCost.IapId.ToLower();
				}
				else if (sData.IapCost._scCount < minCount)
				{
					minCount = sData.IapCost._scCount;
					retID = sData.IapCost.IapId.ToLower();
				}
			}
		}
		
		return retID;
	}
	
	/// <summary>
	/// Builds and shows the two-product recommendation popup for hard currency. Each product's ids
	/// are stored in the fields that the popup buttons read later. Both ids must be keys of
	/// _iapStoreData.
	/// </summary>
	public void ShowIapPurchaseConfirmHc()
	{
		if (null == RecommendIAPPopupController.Instance)
		{
			return;
		}
		
		string preferedID = FindRecommendHcProduct().ToLower();
		string preferedID2 = FindRecommendHcProduct2().ToLower();
		if (preferedID != null && preferedID2 != null)
		{
			CombatController.Instance.isShowingRecommendedIAPPopUp = true;
			
			_preferedIapProductId = preferedID;
			_preferedIapProductId2 = preferedID2;
			
			StoreData pDdata = _iapStoreData[_preferedIapProductId];
			string iapFormat = string.Empty;
			if (pDdata.IapCost._hcCount > 0)
			{
				iapFormat = LanguageTextManager.GetString("IDS_NAME_CREDITS");
			}
			else if (pDdata.IapCost._scCount > 0)
			{
				iapFormat = LanguageTextManager.GetString("IDS_NAME_COINS");
			}
						
			// The shown amount is the sum of both currency counts, for example 500 + 0 = 500. It
			// is formatted by GetSplitNumberString and then placed into the localized credits or
			// coins text.
			int iapCount = pDdata.IapCost._hcCount + pDdata.IapCost._scCount;
						
			string iapCountStr = StringUtils.GetSplitNumberString(iapCount);
			iapCountStr = string.Format(iapFormat, iapCountStr);
			
			string iapAddStr = string.Empty;
			// A bonus line appears only when the product has a positive bonus amount.
			if(pDdata.IapCost._bonusAdd > 0)
			{
				string iapAddCount = StringUtils.GetSplitNumberString(pDdata.IapCost._bonusAdd);
				string iapAddFormat = LanguageTextManager.GetString("IDS_FREE_IAP");
				iapAddStr = string.Format(iapAddFormat, iapAddCount);
			}
			
			string iapIDPrice = GetProductPriceStr(_preferedIapProductId);
			
			ButtonConfig buyButtonCfg = new ButtonConfig();
			// The buy button's caption is the product's IapIdAndroid value.
			buyButtonCfg._text = pDdata.IapCost.IapIdAndroid;
			buyButtonCfg.script = this;
			buyButtonCfg._method = "BuyPreferedProduct";
			
			GameObject obj1 = GameObject.Instantiate(pDdata.StoreIcon) as GameObject;
			RecommendIAPItem item = new RecommendIAPItem();
			item._buttonConfig = buyButtonCfg;
			item._displayName = LanguageTextManager.GetString(pDdata._displayName);
			item._itemCount = iapCountStr;
			item._freeItemCount = iapAddStr;
			item._itemIcon = obj1;		
			
			
			// Second IAP item
			StoreData pDdata2 = _iapStoreData[_preferedIapProductId2];
			string iapFormat2 = string.Empty;
			if (pDdata.IapCost._hcCount > 0)
			{
				iapFormat2 = LanguageTextManager.GetString("IDS_NAME_CREDITS");
			}
			else if (pDdata.IapCost._scCount > 0)
			{
				iapFormat2 = LanguageTextManager.GetString("IDS_NAME_COINS");
			}
						
			int iapCount2 = pDdata2.IapCost._hcCount + pDdata2.IapCost._scCount;
						
			string iapCountStr2 = StringUtils.GetSplitNumberString(iapCount2);
			iapCountStr2 = string.Format(iapFormat2, iapCountStr2);
			
			string iapIDPrice2 = GetProductPriceStr(_preferedIapProductId2);
			
			ButtonConfig buyButtonCfg2 = new ButtonConfig();
			buyButtonCfg2._text = pDdata2.IapCost.IapIdAndroid;
			buyButtonCfg2.script = this;
			buyButtonCfg2._method = "BuyPreferedProduct2";
			
			GameObject obj2 = GameObject.Instantiate(pDdata2.StoreIcon) as GameObject;
			
			string iapAddStr2 = string.Empty;
			if(pDdata2.IapCost._bonusAdd > 0)
			{
				string iapAddCount = StringUtils.GetSplitNumberString(pDdata2.IapCost._bonusAdd);
				string iapAddFormat = LanguageTextManager.GetString("IDS_FREE_IAP");
				iapAddStr2 = string.Format(iapAddFormat, iapAddCount);
			}
			
			RecommendIAPItem item2 = new RecommendIAPItem();
			item2._buttonConfig = buyButtonCfg2;
			item2._displayName = LanguageTextManager.GetString(pDdata2._displayName);
			item2._itemCount = iapCountStr2;
			item2._freeItemCount = iapAddStr2;
			item2._itemIcon = obj2;
			
			string message = string.Empty;
			// In multiplayer a warning about losing the connection is added to the popup.
			if (NetworkManager.Instance.IsMultiplayerEnabled)
			{
				string word = LanguageTextManager.GetString("IDS_WARNING_LOSE_CONNECTION");
				message = word;
			}			
			
			RecommendIAPPopupController.Instance.Setup(item, item2, message);
			RecommendIAPPopupController.Instance.Show();
		}
	}
	
	/// <summary>
	/// Same popup as ShowIapPurchaseConfirmHc, but the two products come from the soft-currency
	/// recommendation settings.
	/// </summary>
	public void ShowIapPurchaseConfirmSc()
	{
		if (null == RecommendIAPPopupController.Instance)
		{
			return;
		}
		
		string preferedID = FindRecommendScProduct().ToLower();
		string preferedID2 = FindRecommendScProduct2().ToLower();
		if (preferedID != null && preferedID2 != null)
		{
			CombatController.Instance.isShowingRecommendedIAPPopUp = true;
			
			_preferedIapProductId = preferedID;
			_preferedIapProductId2 = preferedID2;
			
			StoreData pDdata = _iapStoreData[_preferedIapProductId];
			string iapFormat = string.Empty;
			if (pDdata.IapCost._hcCount > 0)
			{
				iapFormat = LanguageTextManager.GetString("IDS_NAME_CREDITS");
			}
			else if (pDdata.IapCost._scCount > 0)
			{
				iapFormat = LanguageTextManager.GetString("IDS_NAME_COINS");
			}
						
			int iapCount = pDdata.IapCost._hcCount + pDdata.IapCost._scCount;
						
			string iapCountStr = StringUtils.GetSplitNumberString(iapCount);
			iapCountStr = string.Format(iapFormat, iapCountStr);
			
			string iapIDPrice = GetProductPriceStr(_preferedIapProductId);
			
			ButtonConfig buyButtonCfg = new ButtonConfig();
			buyButtonCfg._text = pDdata.IapCost.IapIdAndroid;
			buyButtonCfg.script = this;
			buyButtonCfg._method = "BuyPreferedProduct";
			
			GameObject obj1 = GameObject.Instantiate(pDdata.StoreIcon) as GameObject;
			
			string iapAddStr = string.Empty;
			if(pDdata.IapCost._bonusAdd > 0)
			{
				string iapAddCount = StringUtils.GetSplitNumberString(pDdata.IapCost._bonusAdd);
				string iapAddFormat = LanguageTextManager.GetString("IDS_FREE_IAP");
				iapAddStr = string.Format(iapAddFormat, iapAddCount);
			}
			
			RecommendIAPItem item = new RecommendIAPItem();
			item._buttonConfig = buyButtonCfg;
			item._displayName = LanguageTextManager.GetString(pDdata._displayName);
			item._itemCount = iapCountStr;
			item._freeItemCount = iapAddStr;
			item._itemIcon = obj1;
			
			StoreData pDdata2 = _iapStoreData[_preferedIapProductId2];
			string iapFormat2 = string.Empty;
			if (pDdata.IapCost._hcCount > 0)
			{
				iapFormat2 = LanguageTextManager.GetString("IDS_NAME_CREDITS");
			}
			else if (pDdata.IapCost._scCount > 0)
			{
				iapFormat2 = LanguageTextManager.GetString("IDS_NAME_COINS");
			}
						
			int iapCount2 = pDdata2.IapCost._hcCount + pDdata2.IapCost._scCount;
						
			string iapCountStr2 = StringUtils.GetSplitNumberString(iapCount2);
			iapCountStr2 = string.Format(iapFormat2, iapCountStr2);
			
			string iapIDPrice2 = GetProductPriceStr(_preferedIapProductId2);
			
			ButtonConfig buyButtonCfg2 = new ButtonConfig();
			buyButtonCfg2._text = pDdata2.IapCost.IapIdAndroid;
			buyButtonCfg2.script = this;
			buyButtonCfg2._method = "BuyPreferedProduct2";
			
			GameObject obj2 = GameObject.Instantiate(pDdata2.StoreIcon) as GameObject;
			
			
			string iapAddStr2 = string.Empty;
			if(pDdata2.IapCost._bonusAdd > 0)
			{
				string iapAddCount = StringUtils.GetSplitNumberString(pDdata2.IapCost._bonusAdd);
				string iapAddFormat = LanguageTextManager.GetString("IDS_FREE_IAP");
				iapAddStr2 = string.Format(iapAddFormat, iapAddCount);
			}
			
			
			RecommendIAPItem item2 = new RecommendIAPItem();
			item2._buttonConfig = buyButtonCfg2;
			item2._displayName = LanguageTextManager.GetString(pDdata2._displayName);
			item2._itemCount = iapCountStr2;
			item2._freeItemCount = iapAddStr2;
			item2._itemIcon = obj2;
			
			string message = string.Empty;
			if (NetworkManager.Instance.IsMultiplayerEnabled)
			{
				string word = LanguageTextManager.GetString("IDS_WARNING_LOSE_CONNECTION");
				message = word;
			}			
			
			RecommendIAPPopupController.Instance.Setup(item, item2, message);
			RecommendIAPPopupController.Instance.Show();
		}
	}
	
	/// <summary>
	/// Called by name from the first popup button. The popup is hidden before the billing check, so
	/// it closes even when billing is off.
	/// </summary>
	public void BuyPreferedProduct()
	{
		if (null != RecommendIAPPopupController.Instance)
		{
			RecommendIAPPopupController.Instance.Hide();
		}
		
		if (ICInAppPurchase.GetInstance().IsTurnedOn())
		{
			if (_preferedIapProductId != null)
			{
				BuyProduct(_preferedIapProductId);
				int lvl = GameManager.Instance.PlayerProfile.CurrentLevel;
				int playerCount = GameManager.Instance.GetPlayerCount();
				string stageId = GameManager.Instance.SelectedStageId;
				// Tracking reports the hard count when it is positive and the soft count
				// otherwise, for example 0 hard and 2000 soft reports 2000 soft.
				bool isHc = _iapStoreData[_preferedIapProductId].IapCost._hcCount > 0;
				int currencyCount = isHc ? _iapStoreData[_preferedIapProductId].IapCost._hcCount : _iapStoreData[_preferedIapProductId].IapCost._scCount;
				PluginManager.Instance.trackIAPPurchaseAttempt(PluginManager.HcSource.E_HCS_IN_GAME, isHc, _preferedIapProductId, currencyCount, playerCount);
				// Logged as the "small" choice; BuyPreferedProduct2 logs "usual".
				FlurryManager.Instance.SendEvent_IngameIAPPopupChoice(_preferedIapProductId, "small" ,lvl);
			}
		}
		else
		{
			string message = LanguageTextManager.GetString("IDS_APP_TEXT1");
			string btnText = LanguageTextManager.GetString("IDS_BUTTON_OK");
			if (null != PopupManager.Instance)
			{
				PopupManager.Instance.ShowGeneralPopup(message, btnText, this, "ClosePop");
			}
		}
	}
	
	/// <summary>
	/// Same as BuyPreferedProduct, applied to the second recommended product.
	/// </summary>
	public void BuyPreferedProduct2()
	{
		if (null != RecommendIAPPopupController.Instance)
		{
			RecommendIAPPopupController.Instance.Hide();
		}
		
		if (ICInAppPurchase.GetInstance().IsTurnedOn())
		{
			if (_preferedIapProductId2 != null)
			{
				BuyProduct(_preferedIapProductId2);
				int lvl = GameManager.Instance.PlayerProfile.CurrentLevel;
				int playerCount = GameManager.Instance.GetPlayerCount();
				string stageId = GameManager.Instance.SelectedStageId;
				bool isHc = _iapStoreData[_preferedIapProductId2].IapCost._hcCount > 0;
				int currencyCount = isHc ? _iapStoreData[_preferedIapProductId2].IapCost._hcCount : _iapStoreData[_preferedIapProductId2].IapCost._scCount;
				PluginManager.Instance.trackIAPPurchaseAttempt(PluginManager.HcSource.E_HCS_IN_GAME, isHc, _preferedIapProductId2, currencyCount, playerCount);
				FlurryManager.Instance.SendEvent_IngameIAPPopupChoice(_preferedIapProductId2, "usual" ,lvl);
			}
		}
		else
		{
			string message = LanguageTextManager.GetString("IDS_APP_TEXT1");
			string btnText = LanguageTextManager.GetString("IDS_BUTTON_OK");
			if (null != PopupManager.Instance)
			{
				PopupManager.Instance.ShowGeneralPopup(message, btnText, this, "ClosePop");
			}
		}
	}

	/// <summary>
	/// Linear search by exact, case-sensitive id; false when the list is null or has no match.
	/// </summary>
	public bool IsProductValid(string productID)
	{
		bool retVal = false;
		
		if (_validProductList != null)
		{
			foreach (CInAppPurchaseProduct pProduct in _validProductList)
			{
				if (pProduct.GetProductIdentifier() == productID)
				{
					retVal = true;
					break;
				}	
			}
		}
		
		return retVal;
	}
	
	public bool IsTurnedOn()
	{
		return true;
	}
	
	/// <summary>
	/// Reflects the flag set by onBillingSupported; it stays false until that callback reports
	/// support.
	/// </summary>
	public bool IsAvailable()
	{
		return AInAppPurchase.BillingSupported;
	}
	
	/// <summary>
	/// Builds "&lt;symbol&gt; &lt;price&gt;" from the last character of the trimmed currency
	/// symbol. For example, a symbol " US$" with price 1.99 gives "$ 1.99". An unknown id or a null
	/// list returns an empty string.
	/// </summary>
	public string GetProductPriceStr(string productID)
	{
		string retStr = string.Empty;
		
		if (_validProductList != null)
		{
			foreach (CInAppPurchaseProduct pProduct in _validProductList)
			{
				if (pProduct.GetProductIdentifier() == productID)
				{
					string curSym = pProduct.GetCurrencySymbol();
					curSym = curSym.Trim();
					curSym = curSym.Substring(curSym.Length - 1);
					retStr = curSym.ToString() + " " + pProduct.GetPrice().ToString();
					break;
				}	
			}
		}
		
		return retStr;
	}
	
	/// <summary>
	/// A sale applies only when both times are set (the value "0" means unset), the current time
	/// from TimeUtils.GetPSTDateTime lies within the window (both ends included), and _saleOff is
	/// above a tiny epsilon.
	/// </summary>
	public bool IsIapProductOnSale(string productId)
	{
		bool isOnSale = false;
		StoreData storeData = _iapStoreData[productId];
		DateTime curTime = TimeUtils.GetPSTDateTime();
		
		
		if (storeData._saleStartTime != "0" && storeData._saleEndTime != "0")
		{
			DateTime startTime = TimeUtils.ConvertFromStringWithSplit(storeData._saleStartTime, ",");
			DateTime endTime = TimeUtils.ConvertFromStringWithSplit(storeData._saleEndTime, ",");
			if (curTime.CompareTo(endTime) <= 0 && curTime.CompareTo(startTime) >= 0 && storeData._saleOff > 0.00001f)
			{
				isOnSale = true;
			}
		}
		
		return isOnSale;
	}
	
	public StoreData GetIapProductStoreData(string productId)
	{
		return _iapStoreData[productId];
	}
	
	/// <summary>
	/// Falls back to the default id. The loop has no break, so if several rows match, the last one
	/// wins.
	/// </summary>
	public string GetIapPopupIapId(string mostExpensiveIapId)
	{
		string iapId = _iapPopupDataBase._defaultRecommendIapId;
		foreach(IapPopupData data in _iapPopupDataBase._dataTable)
		{
			if(data._mostConsumeIapId.Equals(mostExpensiveIapId))
			{
				iapId = data._recommendIapId;
			}
		}
		return iapId;
	}
	
	/// <summary>
	/// Returns the first matching row's id, or an empty string when none matches.
	/// </summary>
	public string GetOneTimeRecommendIapId(string lastIapId)
	{
		string iapId = string.Empty;
		
		foreach(IapOneTimeRecommendData data in _iapOneTimeRecommendDataBase._dataTable)
		{
			if(data._lastIapId.Equals(lastIapId))
			{
				iapId = data._recommendIapId;
				break;
			}
		}
		
		return iapId;
	}
	
	/// <summary>
	/// Shown at most once: it is skipped if already shown or bought. Otherwise it shows when the
	/// player's hard currency is below a share of the last bought product's value.
	/// </summary>
	public bool ShouldShowIapOneTimeRecommend()
	{
		if(GameManager.Instance.PlayerProfile.IsIapRecommendShowed ||
			GameManager.Instance.PlayerProfile.IsIapRecommendBought)
		{
			return false;
		}
		
		if(IAPRecommendManager.Instance.IapPurchaseData._isValid)
		{
			string iapId = IAPRecommendManager.Instance.IapPurchaseData._lastIapID;
			if(null != iapId && _iapStoreData.ContainsKey(iapId))
			{
				IAPCost iapCost = _iapStoreData[iapId].IapCost;
				int boughtIapValue = iapCost._hcCount + iapCost._scCount;
				// For example, a last purchase of 1000 hard + 0 soft with a percent of 0.3 gives
				// 300 (the cast truncates), so a player holding 200 sees the offer.
				int recommendIapValue = (int)((float)boughtIapValue * _iapOneTimeRecommendDataBase._recommendHcPercent);
				int curHc = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
				
				if(curHc < recommendIapValue)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Records the offer as shown before opening it, so later calls to
	/// ShouldShowIapOneTimeRecommend return false. The buttons call back by method name.
	/// </summary>
	public bool TryShowIapOneTimeRecommend()
	{
		if(ShouldShowIapOneTimeRecommend())
		{
			ButtonConfig cancelBtn = new ButtonConfig();
			cancelBtn.script = this;
			cancelBtn._method = "OnRecommendIapPopLaterButtonTapped";
			cancelBtn._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");
			
			ButtonConfig okBtn = new ButtonConfig();
			okBtn.script = this;
			okBtn._method = "OnRecommendIapPopBuyButtonTapped";
			okBtn._text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
			
			string iapId = IAPRecommendManager.Instance.IapPurchaseData._lastIapID;
			string oneTimeRecommendIapId = GetOneTimeRecommendIapId(iapId);
			
			_oneTimeRecommendIapId = oneTimeRecommendIapId;
			
			GameManager.Instance.PlayerProfile.IsIapRecommendShowed = true;
			GameManager.Instance.PlayerProfile.IapRecommendId = oneTimeRecommendIapId;
			GameManager.Instance.PlayerProfile.IapRecommendStartTime = TimeUtils.ConvertTimeDataToSplitString(DateTime.Now);
			
			// The id from GetOneTimeRecommendIapId must be a key of _iapStoreData; an empty result
			// throws here.
			StoreData storeData = _iapStoreData[oneTimeRecommendIapId];
			IapOneTimeRecommendPopupController.Instance.Setup(cancelBtn, okBtn, storeData);
			IapOneTimeRecommendPopupController.Instance.Show();
			
			int lvl = GameManager.Instance.PlayerProfile.CurrentLevel;
			FlurryManager.Instance.SendEvent_RecommendedIapPopup(oneTimeRecommendIapId, lvl);
			
			StoreUIController.Instance.ReSetupStore();
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Closes the offer popup, then buys the product saved by TryShowIapOneTimeRecommend.
	/// </summary>
	public void OnRecommendIapPopBuyButtonTapped()
	{
		IapOneTimeRecommendPopupController.Instance.Close();
		BuyOneTimeRecommendIap();
	}
	
	public void BuyOneTimeRecommendIap()
	{
		BuyProduct(_oneTimeRecommendIapId);
	}
	
	public void OnRecommendIapPopLaterButtonTapped()
	{
		IapOneTimeRecommendPopupController.Instance.Close();
	}
	
	private void onBillingSupported(string supported)
	{
		// Boolean.Parse accepts only "true" or "false" (any case, surrounding spaces allowed) and
		// throws on anything else.
		AInAppPurchase.BillingSupported = Boolean.Parse(supported);
	
		Debug.Log("Unity: onBillingSupported: " + supported);		
	}
	
	
	private void onSubscriptionSupported(string supported)
	{	
		AInAppPurchase.SubscriptionSupported = Boolean.Parse(supported);
	
		Debug.Log("Unity: onSubscriptionSupported: " + supported);		
	}
	
	private void onGetUserIdResponse(string userID)
	{
		AInAppPurchase.UserID = userID;
		Debug.Log("Unity: onGetUserIdResponse: " + userID);	
	}
	
	/// <summary>
	/// Order ids already handled; onPurchaseStateChange uses them to ignore repeats of the same
	/// purchase.
	/// </summary>
	List<string> processedIDs = new List<string>();
	/// <summary>
	/// The response is pipe-separated and needs at least five fields: an order id, a state, the
	/// product id, a type compared to "subscription", and a token. Fewer fields make the array
	/// access throw.
	/// </summary>
	private void onPurchaseStateChange(string response) 
	{
	
		lock(processedIDs)
		{
			Debug.Log("Unity: onPurchaseStateChange: " + response);			

			string[] data = response.Split('|');

			string xID = data[0];
			string refunded = data[1];
			string id = data[2];
			string iTransactionID = data[3];
			string inAppPurchaseToken = data[4];

			// A repeated order id returns here, before ConfirmPurchase, so only the first delivery
			// is credited and confirmed.
			if(processedIDs.Contains(xID))
			{
				return;
			}

			string chosenID = null;
			// The match ignores case and keeps the list's own spelling, which is then lowercased
			// to match the _iapStoreData keys. A product not in the list is not credited, although
			// events are still logged.
			foreach (string pId in IAP_PRODUCT_LIST)	
			{
				if (string.Equals(id, pId, StringComparison.CurrentCultureIgnoreCase))
				{
					chosenID = pId;
					break;
				}
			}

			if(refunded.Equals("PURCHASED") || refunded.Equals("SUCCESSFUL"))
			{
				MobileAppTracking.TrackAction("iap_purchased");
				HideTransactionnMessage();
				
				if (chosenID != null)
				{
					HandlePurchaseSuccess(chosenID.ToLower());
				}
				
				
				Flurry.LogEvent("IAP_PURCHASED",new string[]{"product", id, "device", (DeviceInfo.IsTablet()) ? "tablet" : "phone"});
				
				// A purchase that arrives while RequestedIAP is false is also logged as recovered.
				if(!AInAppPurchase.RequestedIAP)
					Flurry.LogEvent("IAP_RECOVERED",new string[]{"product", id, "device", (DeviceInfo.IsTablet()) ? "tablet" : "phone"});

				AAds.PlayHaven.ReportResolution(id, 1, "buy");

				if(iTransactionID.ToLower().Equals("subscription"))
				{
					Debug.Log("force buf is on 1.2" + GameManager.Instance.forceDoubleCoin);
					
					// Buying this particular subscription turns on double coin and resets the
					// restore timestamp that Start checks against its seven-day window.
					if(id.Contains("com.zenmetor.ewarriors2.hc_60.sub"))
					{
						PlayerPrefs.SetString("AndroidLastRecordedDoubleCoinFlag", "true");
						GameManager.Instance.forceDoubleCoin = true;
						
						PlayerPrefs.SetString("AndroidLastRestoreTransactionRequestTime", DateTime.Now.ToString());
					}
					
					GWallet.Subscribe(inAppPurchaseToken, AInAppPurchase.UserID);
					Flurry.LogEvent("SUBSCRIPTION_PURCHASED",id);
					if(id.ToLower().Contains("gold"))
						Tapjoy.ActionComplete(Properties.GetTapjoyPPASubscription());
					
					// Subscriptions grant only their bundled item through AwardExtraItem; they are
					// not credited through HandlePurchaseSuccess unless the id is also in
					// IAP_PRODUCT_LIST.
					AwardExtraItem(id.ToLower());
				}

				Debug.Log("TODO HANDLE PURCHASED: "+ id +": "+ iTransactionID);
				
				_isPurchaseTransactionning = false;
			}
			else if(refunded.Equals("CANCELED"))
			{	
				AAds.PlayHaven.ReportResolution(id, 1, "error");
				
				Debug.Log("TODO HANDLE CANCELED BY GOOGLE: "+ id +": "+ iTransactionID);

				HideTransactionnMessage();
				ShowFailedMessage();
				_isPurchaseTransactionning = false;
				PluginManager.HcSource curCurrencySource = PluginManager.HcSource.E_HCS_STORE;
				PluginManager.Instance.trackIapCancel(curCurrencySource, id);
				
			}
			else if(refunded.Equals("REFUNDED"))
			{
			}
			else if(refunded.Equals("FAILED"))
			{
				AAds.PlayHaven.ReportResolution(id, 1, "error");
				
				HideTransactionnMessage();
				ShowFailedMessage();
				_isPurchaseTransactionning = false;
				
				PluginManager.HcSource curCurrencySource = PluginManager.HcSource.E_HCS_STORE;
				PluginManager.Instance.trackIapFailed(curCurrencySource, id);
				
			}
			
			// Every state that gets past the repeat check resets RequestedIAP, records the order
			// id (unless it is missing or the text "null"), and confirms the order with the
			// plugin.
			AInAppPurchase.RequestedIAP = false;				
				
			if(xID != null && !xID.Equals("null"))
				processedIDs.Add(xID);
					
			AInAppPurchase.ConfirmPurchase(xID);
		}
	}
	
	/// <summary>
	/// Only the request stage: RESULT_OK just logs, and the outcome arrives later through
	/// onPurchaseStateChange. Any other result ends the purchase with the failure popup.
	/// </summary>
	private void onRequestPurchaseResponse(string response)
	{
		Debug.Log("onRequestPurchaseResponse: " + response);
		if(response.Equals("RESULT_OK"))
		{
			Debug.Log("TODO HANDLE REQUEST BEING PROCESSED");
		}
		else if(response.Equals("RESULT_USER_CANCELED"))
		{
			Debug.Log("TODO HANDLE REQUEST CANCELED BY USER");
			AAds.PlayHaven.ReportResolution(string.Empty, 1, "cancel");
			
			// Only on the home screen, a user cancellation also shows a PlayHaven placement.
			if(GameManager.Instance.CurrentState == GameManager.State.HOME)
			{
				PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementIapCancelledInStore);
			}
			
			HideTransactionnMessage();
			ShowFailedMessage();
			_isPurchaseTransactionning = false;
		}
		else
		{
			Debug.Log("TODO HANDLE REQUEST ERRORED OUT");
			AAds.PlayHaven.ReportResolution(string.Empty, 1, "error");
			
			HideTransactionnMessage();
			ShowFailedMessage();
			_isPurchaseTransactionning = false;
		}
	}
	
	/// <summary>
	/// Only logs the result; nothing is credited or changed here.
	/// </summary>
	private void onRestoreTransactionsResponse(string response)
	{
		Debug.Log("onRestoreTransactionsResponse: " + response);
		if(response.Equals("RESULT_OK") || response.Equals("SUCCESSFUL"))
		{
			Debug.Log("TODO HANDLE RESTORE TRANSACTIONS SUCCESSFUL");
		}
		else
		{
			Debug.Log("TODO HANDLE RESTORE TRANSACTIONS FAILED");
		}
	}
}
