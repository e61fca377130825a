/*
 * Turns game-side spending and purchase events into analytics calls: each tracking method reads
 * the player's level and selected stage from GameManager, maps its enum arguments onto category
 * strings, then sends one Flurry event and several Kontagent events. All trackHcConsume overloads
 * feed the seven-argument version, which fills in the missing arguments. The same MonoBehaviour is
 * reached through a lazily cached static Instance. It also starts and ends the analytics sessions
 * and swaps the reminder notification when the app pauses or resumes. It routes ad, offer and
 * rating requests by build type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PluginManager : MonoBehaviour
{
	/// <summary>
	/// Where premium currency was spent; trackHcConsume turns it into the Kontagent level1
	/// category, and E_HCS_IN_GAME also marks the purchase as a consumable bought mid-mission.
	/// </summary>
	public enum HcSource
	{
		E_HCS_IN_GAME = 0,
		E_HCS_STORE,
		E_HCS_UPGRADE,
		E_HCS_RECOMMEND,
		E_HCS_SKILL,
		E_HCS_ADD_TIME,
	}

	/// <summary>
	/// What was bought; it picks which Flurry event fires and which type1, item and level3 strings
	/// reach Kontagent. `none` matches no case, so only the source-based and Sink events are
	/// logged.
	/// </summary>
	public enum HcConsumeType2
	{
		equipment = 0,
		element,	
		rage,
		pack,
		health,
		revive,
		upgradeEquipment,
		elementInUpgrade,
		stageSelect,
		popup,
		skillUpgradeAll,
		skillUPgrade,
		damageBuff,
		defenceBuff,
		none,
		shop,
		shopPopup,
	}

	/// <summary>
	/// Narrows the purchase further; only the equipment and popup cases of trackHcConsume read it.
	/// </summary>
	public enum HcConsumeType3
	{
		weapon = 0,
		armor,
		rage,
		none
	}

	/// <summary>
	/// Fixes playerCount at 1 and passes itemLevel, which only the upgradeEquipment and
	/// elementInUpgrade cases use, to replace the reported level.
	/// </summary>
	public void trackHcConsume(HcSource source,string id,  HcConsumeType2 type2, int amount, int itemLevel)
	{
		trackHcConsume(source,id, type2,HcConsumeType3.none, amount,1, itemLevel);
	}

	/// <summary>
	/// Sends a single space as the id, so the Kontagent events keyed by id carry " " rather than an
	/// empty string.
	/// </summary>
	public void trackHcConsume(HcSource source,  HcConsumeType2 type2, int amount,int playerCount)
	{
		trackHcConsume(source," ", type2,HcConsumeType3.none, amount, playerCount, 0);
	}

	public void trackHcConsume(HcSource source,string id, HcConsumeType2 type2, int amount)
	{
		trackHcConsume(source,id, type2, HcConsumeType3.none, amount, 1, 0);
	}
		
	public void trackHcConsume(HcSource source,string id, HcConsumeType2 type2, HcConsumeType3 type3, int amount)
	{
		trackHcConsume(source,id, type2, type3, amount, 1,0);
	}

	/// <summary>
	/// With type2 `none`, only the source event and the Sink event are logged, plus, for an in-game
	/// source, an in-mission event with an empty item name.
	/// </summary>
	public void trackHcConsume(HcSource source,int amount,int playerCount)
	{
		trackHcConsume(source,string.Empty, HcConsumeType2.none,  HcConsumeType3.none , amount, playerCount,0);
	}
		
	/// <summary>
	/// Flags collected from both switches decide the extra events. firstType logs
	/// HC_CONSUMABLE_PURCHASED, is_recommend logs HC_DURABLE_PURCHASED only when firstType is
	/// false, inmission logs IN_MISSION_PURCHASE and recommend logs WEAPON_RECOMMENDED. Example:
	/// in-game rage potion, amount 5. This gives the event (id, "In_Game", "Rage_Potion", "",
	/// level, 5), then Sink with -5, a consumable event with level3 "Rage_Potion", and an
	/// in-mission event with level3 "Rage_Potion_In_Game".
	/// </summary>
	public void trackHcConsume(HcSource source,string id, HcConsumeType2 type2, HcConsumeType3 type3, int amount, int playerCount,int itemLevel)
	{
		// Defaults to the player's level, but upgradeEquipment and elementInUpgrade overwrite it
		// with itemLevel before any Kontagent call, so those events report the item's level.
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		string levelId = GameManager.Instance.SelectedStageId;

		string level1 = string.Empty;
		string level2 = string.Empty;
		string type1 = string.Empty;
		string level3 = string.Empty;
		string item = string.Empty;
		bool firstType = false;
		bool is_recommend = false;
		bool inmission = false;
		bool recommend = false;

		// Only the in-game source sets firstType and inmission here; is_recommend is also set by
		// several type2 cases regardless of source.
		switch (source) 
		{
			case HcSource.E_HCS_IN_GAME:
				level1 = "In_Game";
				firstType = true;
				inmission = true;
				break;
			
			case HcSource.E_HCS_STORE:
				level1 = "In_Store";
				break;
			
			case HcSource.E_HCS_SKILL:
				level1 = "Skill";
				break;
			
			case HcSource.E_HCS_RECOMMEND:
				level1 = "Recommend";
				is_recommend = true;
				break;
		
			case HcSource.E_HCS_UPGRADE:
				level1 = "Upgrade";
				break;
			case HcSource.E_HCS_ADD_TIME:
				level1 = "Add_Time";
				break;
			
			default:
				break;
		}

		switch ( type2 )
		{
		
		// The store Flurry event fires whatever the source. is_recommend gives a durable event
		// unless the source is in-game, because firstType then takes precedence.
		case HcConsumeType2.equipment:
		// in store
			FlurryManager.Instance.SendEvent_HcConsumeInStore(level,id,amount);
			type1 = "Equipment";
			is_recommend = true;
		
			switch(type3)
			{
				
				case HcConsumeType3.armor:
					level3 = "Armor";				
					break;
				
				case HcConsumeType3.weapon:
					level3 = "Weapon";				
					break;

			    default:
				    break;
			}
			break;
		
		case HcConsumeType2.health:
			type1 = "Health_Potion";	
			item = "Health_Potion";
			level3 = "Health_Potion_In_Game";

			FlurryManager.Instance.SendEvent_HcConsumeHealthPotion(level,playerCount,levelId);
			break;
		
		// A type3 of `none` leaves level2 and level3 empty and sends no Flurry event. The rage
		// branch does not set is_recommend, so it gets no durable event.
		case HcConsumeType2.popup:
			switch(type3)
			{
				case HcConsumeType3.weapon:
					FlurryManager.Instance.SendEvent_BuyRecommendWeaponInPopup(id,levelId,level,amount);
					level2 = "weapon";
					is_recommend = true;
					level3 = "Weapon";
					break;
				case HcConsumeType3.armor:
					FlurryManager.Instance.SendEvent_BuyRecommendArmorInPopup(id, levelId,level,amount);
					level2 = "armor";
					level3 = "Armor";
					is_recommend = true;
					break;
				case HcConsumeType3.rage:
					FlurryManager.Instance.SendEvent_BuyRecommendRagePotionInPopup(levelId,level,amount);
					level2 = "Rage_Potion";
					break;
			}
			type1 = "Recommended_Popup";
			break;	
		
		// The Flurry event depends on the source; recommend, skill, upgrade and add-time sources
		// send none here. firstType makes every rage purchase a consumable event.
		case HcConsumeType2.rage:
			type1 = "Rage_Potion";	
			item = "Rage_Potion";
			level3 = "Rage_Potion";
			firstType = true;
			if(source == HcSource.E_HCS_STORE)
				FlurryManager.Instance.SendEvent_HcConsumeInStore(level,id,amount);
			else if(source == HcSource.E_HCS_IN_GAME)
				FlurryManager.Instance.SendEvent_HcConsumeRagePotion(level,playerCount,levelId);
			break;
		
		case HcConsumeType2.revive:
			FlurryManager.Instance.SendEvent_HcConsumeRevive(level,playerCount,levelId,amount);
			type1 = "Revive";
			item = "Revive";
			level3 = "Revive";
			break;

		case HcConsumeType2.skillUPgrade:
			type1 = "Single_Upgrade";
			is_recommend = true;
			level3 = "Skill_Single";
			break;

		case HcConsumeType2.skillUpgradeAll:
			FlurryManager.Instance.SendEvent_HcConsumeSkillUpgradeAll(id, level,amount);
			// The id is replaced after the Flurry call, so Flurry gets the caller's id while every
			// Kontagent event below gets "Skill_Unlock_All".
			id = "Skill_Unlock_All";
			type1 = "Upgrade_All";
			level3 = "Skill_All";
			is_recommend = true;
			break;
			
		case HcConsumeType2.stageSelect:
			FlurryManager.Instance.SendEvent_SendEvent_HcConsumeBuyRecommendWeapon(level, id);
			type1 = "Stage_Select_Menu";
			recommend = true;
			// Sets the recommend flag on IntentionManager as a side effect of tracking; the local
			// recommend flag adds the WEAPON_RECOMMENDED event.
			IntentionManager.Instance.IsBuyRecommned = true;
			break;
		
		case HcConsumeType2.elementInUpgrade:
			FlurryManager.Instance.SendEvent_HcConsumePurchaseElementInUpgrading(level, amount, id);
			type1 = "Element_in_upgrading";
			// The Flurry call above already used the player level; only the Kontagent events see
			// itemLevel.
			level = itemLevel;
			break;

		case HcConsumeType2.upgradeEquipment:
			
			type1 = "Upgrade_Attempt_HC";
			level = itemLevel;
			break;
		
		case HcConsumeType2.element		:
		//in store
		   FlurryManager.Instance.SendEvent_HcConsumeInStore(level, id, amount);
		    type1 = "Element";
		   level3 = "Element";
		    firstType = true;
		    // The consumable event is keyed by the element's own id rather than a fixed item name.
		    item = id;
		    break;
		
		case HcConsumeType2.pack:
			//in store
            FlurryManager.Instance.SendEvent_HcConsumeInStore(level, id, amount);
			type1 = "Package";
			is_recommend = true;
			level3 = "Package";
			break;
		
		// type1 stays empty and neither flag is set, so only an in-game source adds consumable and
		// in-mission events for buffs.
		case HcConsumeType2.damageBuff:
			item = "Damage_Buff";	
			level3 = "Damage_Buff";

			FlurryManager.Instance.SendEvent_buff_attack(level,playerCount,levelId);
			break;
		
		case HcConsumeType2.defenceBuff:
			item = "Defense_Buff";	
			level3 = "Defense_Buff";
			FlurryManager.Instance.SendEvent_buff_defend(level,playerCount,levelId);
			break;

		default:
			break;
		}

		// For Add_Time, type1 is overwritten with the player mode (playerCount 2 gives
		// "Multi_Player", 1 gives "Single_Player") and the stage id travels as an extra parameter;
		// level2 is not sent.
		if(source == HcSource.E_HCS_ADD_TIME)
		{
			var dicParameters = new Dictionary<string, string>(); 
			dicParameters.Add("levelId",levelId);
			type1 = (playerCount > 1? "Multi_Player" : "Single_Player");
			Zenmetor.Kontagent.Kontagent.LogEvent("Add_Time", level1, type1, string.Empty, level, amount, dicParameters);
		}else
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(id, level1, type1, level2, level, amount);
		}
		// Logged on every call with the amount negated: spending 30 records -30.
		Zenmetor.Kontagent.Kontagent.LogEvent("Sink", "SINK_SOURCE", "HC", string.Empty, level, -1*amount);
		
		if(firstType)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(item, "HC_CONSUMABLE_PURCHASED", level3, string.Empty, level, amount);
		}else if(is_recommend) 
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(id, "HC_DURABLE_PURCHASED", level3, string.Empty, level, amount);
		}
		
		
		if(inmission == true)
		{
			// The rename happens after the consumable event, so that event keeps "Rage_Potion" and
			// only the in-mission event gets the "_In_Game" form.
			if(level3.CompareTo("Rage_Potion") == 0)
				level3 = "Rage_Potion_In_Game";
			Zenmetor.Kontagent.Kontagent.LogEvent(item, "IN_MISSION_PURCHASE", level3, string.Empty, level, amount);
			
		}
		if(recommend == true)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(id, "WEAPON_RECOMMENDED", "PURCHASED", string.Empty, level, amount);
		}
	}

	/// <summary>
	/// The source argument is not read; the event value is the integer that IAPManager.getIapDollar
	/// returns for the product id.
	/// </summary>
	public void trackIapFailed(HcSource source,string id)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		int price = IAPManager.Instance.getIapDollar(id);
		Zenmetor.Kontagent.Kontagent.LogEvent(id, "Economy", "IAP_FAILED", string.Empty, level, price);
	}

	public void trackIapCancel(HcSource source,string id)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		int price = IAPManager.Instance.getIapDollar(id);
		Zenmetor.Kontagent.Kontagent.LogEvent(id, "Economy", "IAP_CANCELLED", string.Empty, level, price);
	}

	/// <summary>
	/// Sources other than in-game and store leave level1 and level3 empty and send no Flurry event,
	/// yet all three Kontagent events are still logged. The parameter dictionary holds Level_Id
	/// only for in-game attempts.
	/// </summary>
	public void trackIAPPurchaseAttempt(HcSource source, bool isHc,string id, int amount, int playerCount)
	{
		string level1 = string.Empty;	
			
		string levelId = GameManager.Instance.SelectedStageId;
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
			
		string type1 = isHc? "HC" : "SC";
			
		string level2 = string.Empty;
		string level3 = string.Empty;
		int price = IAPManager.Instance.getIapDollar(id);

		var dicParameters = new Dictionary<string, string>(); 
		if (source == HcSource.E_HCS_IN_GAME)
		{
			level1 = "IAP_Attempt_In_Game";
			dicParameters.Add("Level_Id", levelId);
			level2 = (playerCount > 1? "Multi_Player" : "Single_Player");
			level3 = "In_Game";
			
			if(isHc)
				FlurryManager.Instance.SendEvent_IapInGameHcPurchaseAttempt(level, playerCount, id,levelId);
			else
				FlurryManager.Instance.SendEvent_IapInGameScPurchaseAttempt(level, playerCount, id,levelId);
		}
		else if (source == HcSource.E_HCS_STORE)
		{
			level1 = "IAP_Attempt_In_Store";
			level3 = "In_Store";
			if(isHc)
				FlurryManager.Instance.SendEvent_IapStoreHcPurchaseAttempt(level, id);
			else
				FlurryManager.Instance.SendEvent_IapStoreScPurchaseAttempt(level, id);
		}

		Zenmetor.Kontagent.Kontagent.LogEvent(id, level1, type1 ,level2, level, amount, dicParameters);
		// This click marker always carries the value 0; the priced click is the next event.
		Zenmetor.Kontagent.Kontagent.LogEvent("IAP_CLICKED", "ADD_CURRENCY", level3, string.Empty, level, 0);
		Zenmetor.Kontagent.Kontagent.LogEvent(id, "Economy", "IAP_CLICKED", string.Empty, level, price);
	}

	//in store and in game
	public void trackIAPPurchase(HcSource source, bool isHc,string id, int amonut, string price)
	{
		// The price string goes only to Flurry; every Kontagent value and the revenue figure use
		// the integer from getIapDollar. Store purchases attach the last locked tower and dungeon
		// levels, while in-game purchases attach the stage id.
		string level1 = string.Empty;
		var dicParameters = new Dictionary<string, string>(); 
		var diceMenu = new Dictionary<string, string>(); 
		
		
		// All three level lookups run on every call, though only the store branch reads their
		// results.
		string recommonded_ip = GameManager.Instance.LevelManager.GetLastLockedLevel();
		string recommonded_d01 = GameManager.Instance.LevelManager.GetLastLockedLevel_Dungeon("dungeon_01");
		string recommonded_d02 = GameManager.Instance.LevelManager.GetLastLockedLevel_Dungeon("dungeon_02");
		string levelId = GameManager.Instance.SelectedStageId;
		
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;			//int Current player level
		string type1 = isHc? "HC" : "SC";

		
		string level2 = string.Empty;
		
		int currency = IAPManager.Instance.getIapDollar(id);
		
		// Sent before the source check, so the completed event fires for every source.
		FlurryManager.Instance.SendEvent_IAPCompleted(amonut, price, id);
		
		if (source == HcSource.E_HCS_IN_GAME)
		{
			level1 = "IAP_Purchase_In_Game";
			diceMenu.Add("Menu", "In_Game");
			dicParameters.Add("Level_Id", levelId);			
			
			if(isHc)
				FlurryManager.Instance.SendEvent_IapInGameHcPurchaseSuccess(level, id, levelId);
			else
				FlurryManager.Instance.SendEvent_IapInGameScPurchaseSuccess(level, id, levelId);
		}
		else if (source == HcSource.E_HCS_STORE)
		{
			level1 = "IAP_Purchase_In_Store";
			diceMenu.Add("Menu", "In_Store");
			dicParameters.Add("unlocked_tower_level_id", recommonded_ip);
			dicParameters.Add("unlocked_dungeon1_level_id", recommonded_d01);
			dicParameters.Add("unlocked_dungeon2_level_id", recommonded_d02);
			
			if(isHc)
				FlurryManager.Instance.SendEvent_IapStoreHcPurchaseSuccess(level, id, recommonded_ip, recommonded_d01, recommonded_d02);
			else
				FlurryManager.Instance.SendEvent_IapStoreScPurchaseSuccess(level, id, recommonded_ip, recommonded_d01, recommonded_d02);
		}
		
		Zenmetor.Kontagent.Kontagent.LogEvent(id, level1, type1, string.Empty, level, amonut, dicParameters);
		Zenmetor.Kontagent.Kontagent.LogEvent(id, "Economy", "IAP_SUCCESS", string.Empty, level, currency, diceMenu);
		Zenmetor.Kontagent.Kontagent.LogEvent("monetization_transaction", "Monetization", "Transaction", "Default", level, currency);
		Zenmetor.Kontagent.Kontagent.RevenueTracking(currency);
	}

	/// <summary>
	/// Logs the upgrade outcome with an upgrade_level parameter and a STORE_UPGRADE marker, then
	/// one Flurry event chosen by currency and item type. Only weapons add the extra purchased
	/// event. Example: a successful HC weapon upgrade at itemLevel 3 costing 50 logs (id,
	/// "Upgrade_Success", "Cosume_HC", "Normal_Equipment", level, 50), then (id, "STORE_UPGRADE",
	/// ..., 0), then ("3", "HC_UPGRADE_PURCHASED", id, "", level, 50).
	/// </summary>
	public void trackUpgradeItem(bool isSuccess,bool isHc,bool isDragon,int cost,string itemID,int itemLevel, ItemData.ItemType type)
	{
		string level1 = (isSuccess? "Upgrade_Success":"Upgrade_Failure");
		
		string type1 = (isHc? "Cosume_HC":"Cosume_SC");
		string level2;
		
		// isDragon is tested first, so a dragon element reports "Dragon_Equipment", not "Element".
		if(isDragon)
		{
			level2 = "Dragon_Equipment";
		}else if(type== ItemData.ItemType.Element)
		{
			level2 = "Element";
		}else
		{
			level2 = "Normal_Equipment";
		}
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		
		var dicParameters = new Dictionary<string, string>(); 
		
		dicParameters.Add("upgrade_level", ""+itemLevel);
		Zenmetor.Kontagent.Kontagent.LogEvent(itemID, level1, type1, level2, level, cost, dicParameters);
		Zenmetor.Kontagent.Kontagent.LogEvent(itemID, "STORE_UPGRADE", string.Empty, string.Empty, level, 0);
		
		bool purchased = false;
		string value = string.Empty;
		
		if(isHc)
		{
			if(type == ItemData.ItemType.Weapon)
			{
				FlurryManager.Instance.SendEvent_HcConsumeWeaponUpgradeAttempt(level, cost, itemID);
				purchased = true;		
				value = "HC_UPGRADE_PURCHASED";	
			}else if(type == ItemData.ItemType.Armor)
				FlurryManager.Instance.SendEvent_HcConsumeArmorUpgrade(level, cost, itemID);
			else if(type == ItemData.ItemType.Element)
				FlurryManager.Instance.SendEvent_HcConsumeElementUpgrade(level, cost, itemID);
		}
		else
		{
			if(type == ItemData.ItemType.Weapon)
			{
				FlurryManager.Instance.SendEvent_ScConsumeWeaponUpgradeAttempt(level, cost, itemID);
				purchased = true;	
				value = "SC_UPGRADE_PURCHASED";		
			}else if(type == ItemData.ItemType.Armor)
				FlurryManager.Instance.SendEvent_ScConsumeArmorUpgrade(level, cost, itemID);
			else if(type == ItemData.ItemType.Element)
				FlurryManager.Instance.SendEvent_ScConsumeElementUpgrade(level, cost, itemID);
		}

		if( purchased )
		{
			// The event name is the item level as text, for example itemLevel 4 becomes "4".
			Zenmetor.Kontagent.Kontagent.LogEvent("" + itemLevel + "", value, itemID, string.Empty, level, cost);
		}
	}

	public void OnTapjoyVideo(bool videoEnabled)
	{
	}

	public void RegisterTapjoyPointHandle(PluginTapjoy.TapjoyPointHandler handler)
	{
	}
	
	public void ShowTapjoy()
	{
	}
	
	public bool IsTapJoyOpen()
	{
		// The answer comes entirely from PluginTapjoy.
		return PluginTapjoy.IsTapJoyOpen();
	}
	
	public void trackNotBuyRecommend(string id)
	{
	}

	public void trackStartMission(string weapon)
	{

	}

	public void trackFailMission(string weapon)
	{

	}
	public void trackFinishMission(string weapon)
	{
	}
	
	public void trackStoreFilter(string category)
	{
	}
	
	public void trackCompareBuy(string id)
	{

	}
	
	public void trackExitIap(bool isInGame)
	{
	}

	public void trackScConsume(string source, int amount)
	{
		// Forwards a null id to the three-argument overload.
		trackScConsume(source, amount, null);
	}
	
	public void trackScConsume(string source, int amount, string id)
	{

	}
	
	public void trackGainHc(string source, int amount)
	{
		
	}
	public void trackGainSc(string source, int amount)
	{
	}
	
	public void trackArenaStart(bool isMult)
	{
	}
	
	public void trackArenaFinish(bool isMult)
	{
	}
	
	public void trackArenaFail(bool isMult, bool isDie)
	{
	}
	
	public void trackGift(string id)
	{
	}
	
	public void trackInMissionAction(string action)
	{
	}
	
	public void trackTutorial(string stepId, bool isUI)
	{
	}
	
	public void trackLevelUp()
	{
	}
	/// <summary>
	/// Static and shared by every instance; when true, pausing the app replaces any scheduled
	/// notifications with the evening reminder.
	/// </summary>
	public static bool _localPushNotification = true;
	
	private static PluginManager _instance;
	/// <summary>
	/// On first access it searches the scene with FindObjectOfType and caches the result. If no
	/// PluginManager exists it returns null and searches again on the next access.
	/// </summary>
	public static PluginManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PluginManager)) as PluginManager;
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Configuration strings set in the Inspector; GoToRate opens _ratingURL and
	/// PluginTapjoy.Update reads _PlayHavenPlacementTjclosed.
	/// </summary>
	public string _AdmarvalSiteIdForIphone;
	public string _AdmarvalSiteIdForIpad;
	public string _AdmarvalPartnerId;
	
	public string _StagePushKey;
	public string _StageSecretKey;
	
	public string _LivePushKey;
	public string _LiveSecretKey;
	
	public string _ratingURL;
	
	public string _StagePlayHavenToken;
	public string _StagePlayHavenSecretKey;
	
	public string _LivePlayHavenToken;
	public string _LivePlayHavenSecretKey;
	
	public string _PlayHavenPlacementMoregame;
	public string _PlayHavenPlacementLaunchgame;
	public string _PlayHavenPlacementStoreLaunch;
	public string _PlayHavenPlacementTjclosed;
	public string _PlayHavenPlacementIapCancelledInStore;
	
	public string _PlayHavenPlacementTutorialStart;
	public string _PlayHavenPlacementTutorialEnd;
	
	public string _PlayHavenPlacementLevelCompleted;
	
	public string _TapjoyAppKey;
	public string _TapjoySecretKey;



	
	private void Awake()
	{

	}
	
	private void FixedUpdate()
	{
		
	}

	private void OnApplicationPause(bool pause)
	{
		// On resume, analytics sessions restart and both active and scheduled notifications are
		// cleared so the reminder does not fire while the game is in use.
		if( pause == false )
		{			
			// flush kontagent
			AStats.Kontagent.StartSession ();
			AStats.Flurry.StartSession();
			 
			// clear active notifications
			ANotificationManager.ClearActiveNotifications();

			// clear scheduled notifications
			ANotificationManager.ClearScheduledNotifications();			
		}
		else
		{
			// report flurry
	
			AStats.Flurry.EndSession();
		
			// Sessions end before the reminder is scheduled. Clearing the scheduled notifications
			// first keeps only one reminder pending across repeated pauses.
			AStats.Kontagent.EndSession();
			// timer local push notification
			if(_localPushNotification)
			{
				// clear scheduled notifications
				ANotificationManager.ClearScheduledNotifications();						
				PluginPushNotifications.AddLocalPushNotication();				
			}
		}
	}
	
	private void OnApplicationQuit()
	{
	}
	
	public void ShowAd(bool isShow)
	{
		// Only hiding is handled; passing true changes nothing. Amazon builds also hide the Amazon
		// ad.
		if( isShow == false)
		{
			GWalletHelper.HideAd();
			if(AJavaTools.Properties.GetBuildType() == "amazon")
			{
				AAds.Amazon.Hide ();
			}
		}
	}
	
	public void GoToRate()
	{
		Application.OpenURL(_ratingURL);
	}
	
	public void ShowPlayHaven_MoreGame()
	{
		// Google builds show the "more_games" PlayHaven placement; every other build type opens an
		// Amazon appstore link instead.
		if("google" == AJavaTools.Properties.GetBuildType())
		{
		   AAds.PlayHaven.Show("more_games");
		}
		else
		{
			Application.OpenURL("amzn://apps/android?p=com.zenmetor.ewarriors2&showAll=1");
		}
	}

	public void ShowPlayHaven_LaunchGame()
	{
		// The player level must be strictly greater than the PlayHavenLevel game constant; at
		// equal values nothing is shown.
		if(GameManager.Instance.PlayerProfile.CurrentLevel > GameManager.Instance._gameConst.PlayHavenLevel)
		{
			AAds.PlayHaven.Show("game_launch");
		}
	}
	
	public void ShowPlayHaven(string placement)
	{
		AAds.PlayHaven.Show(placement);
	}

	public int GetBadgeNumber()
	{
		return 0;
	}
}
