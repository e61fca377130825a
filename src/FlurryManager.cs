/*
 * Sends the game's analytics events to Flurry (AStats.Flurry), each as an event name with its
 * parameters in name/value pairs. The two flags mark a broken or tampered save; the profile
 * reports them when it saves.
 */
public class FlurryManager
{
	/// <summary>
	/// Static, so one value holds for every caller; it starts false, and nothing in this class
	/// reads or sets either flag.
	/// </summary>
	public static bool _isSaveBroken = false;
	public static bool _isCrack = false;

	/// <summary>
	/// Created lazily by Instance on first access; the class keeps no per-instance state, so the
	/// one object only routes calls to the event methods.
	/// </summary>
	private static FlurryManager _instance = null;

	public static FlurryManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FlurryManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// pairs holds parameter names and values alternately.
	/// </summary>
	private void SendEvent(string eventName, params object[] pairs)
	{
		// One output string per input slot, so names and values keep their alternating positions;
		// for example pairs ("level", 3, "level_id", "L1") become ["level", "3", "level_id",
		// "L1"].
		string[] parameters = new string[pairs.Length];
		for (int i = 0; i < pairs.Length; i++)
		{
			// A null value, such as a missing level id, becomes an empty string rather than being
			// dropped, since dropping it would shift every later value into a name slot.
			parameters[i] = (pairs[i] == null) ? string.Empty : pairs[i].ToString();
		}
		// The flat array goes out as it is; pairing it back into names and values is left to
		// AStats.Flurry.LogEvent.
		AStats.Flurry.LogEvent(eventName, parameters);
	}

	public void SendEvent_enterpointScene_loaded()
	{
		// With no pairs the params array is empty, so the event carries only its name.
		SendEvent("enterpointScene_loaded");
	}

	public void SendEvent_mainmenu()
	{
		SendEvent("mainmenu");
	}

	public void SendEvent_buff_attack(int level, int playerCount, string levelId)
	{
		// The values are boxed ints and a string; each int becomes its decimal text in SendEvent
		// before sending.
		SendEvent("buff_attack", "level", level, "player_count", playerCount, "level_id", levelId);
	}

	public void SendEvent_buff_defend(int level, int playerCount, string levelId)
	{
		SendEvent("buff_defend", "level", level, "player_count", playerCount, "level_id", levelId);
	}

	public void SendEvent_HcConsumeInStore(int level, string id, int amount)
	{
		SendEvent("HC_Consume_In_Store", "level", level, "item_id", id, "amount", amount);
	}

	public void SendEvent_HcConsumeHealthPotion(int level, int playerCount, string levelId)
	{
		SendEvent("HC_Consume_Health_Potion", "level", level, "player_count", playerCount, "level_id", levelId);
	}

	public void SendEvent_HcConsumeRagePotion(int level, int playerCount, string levelId)
	{
		SendEvent("HC_Consume_Rage_Potion", "level", level, "player_count", playerCount, "level_id", levelId);
	}

	public void SendEvent_HcConsumeRevive(int level, int playerCount, string levelId, int amount)
	{
		// Same level, player_count and level_id keys as the potion events, with amount added as a
		// fourth pair.
		SendEvent("HC_Consume_Revive", "level", level, "player_count", playerCount, "level_id", levelId, "amount", amount);
	}

	public void SendEvent_HcConsumeSkillUpgradeAll(string id, int level, int amount)
	{
		// The id parameter is sent under the key skill_id, while the store and upgrade events send
		// their id as item_id.
		SendEvent("HC_Consume_Skill_Upgrade_All", "skill_id", id, "level", level, "amount", amount);
	}

	public void SendEvent_SendEvent_HcConsumeBuyRecommendWeapon(int level, string id)
	{
		SendEvent("HC_Consume_Buy_Recommend_Weapon", "level", level, "item_id", id);
	}

	public void SendEvent_HcConsumePurchaseElementInUpgrading(int level, int amount, string id)
	{
		SendEvent("HC_Consume_Purchase_Element_In_Upgrading", "level", level, "amount", amount, "item_id", id);
	}

	public void SendEvent_HcConsumeWeaponUpgradeAttempt(int level, int cost, string itemId)
	{
		SendEvent("HC_Consume_Weapon_Upgrade_Attempt", "level", level, "cost", cost, "item_id", itemId);
	}

	public void SendEvent_HcConsumeArmorUpgrade(int level, int cost, string itemId)
	{
		SendEvent("HC_Consume_Armor_Upgrade", "level", level, "cost", cost, "item_id", itemId);
	}

	public void SendEvent_HcConsumeElementUpgrade(int level, int cost, string itemId)
	{
		SendEvent("HC_Consume_Element_Upgrade", "level", level, "cost", cost, "item_id", itemId);
	}

	public void SendEvent_ScConsumeWeaponUpgradeAttempt(int level, int cost, string itemId)
	{
		SendEvent("SC_Consume_Weapon_Upgrade_Attempt", "level", level, "cost", cost, "item_id", itemId);
	}

	public void SendEvent_ScConsumeArmorUpgrade(int level, int cost, string itemId)
	{
		SendEvent("SC_Consume_Armor_Upgrade", "level", level, "cost", cost, "item_id", itemId);
	}

	public void SendEvent_ScConsumeElementUpgrade(int level, int cost, string itemId)
	{
		SendEvent("SC_Consume_Element_Upgrade", "level", level, "cost", cost, "item_id", itemId);
	}

	/// <summary>
	/// attCount goes out under the key attribute_count.
	/// </summary>
	public void SendEvent_WeaponUpgradeSuccess(int level, int attCount, string itemId)
	{
		SendEvent("Weapon_Upgrade_Success", "level", level, "attribute_count", attCount, "item_id", itemId);
	}

	public void SendEvent_BuyRecommendWeaponInPopup(string id, string levelId, int level, int amount)
	{
		SendEvent("Buy_Recommend_Weapon_In_Popup", "item_id", id, "level_id", levelId, "level", level, "amount", amount);
	}

	public void SendEvent_BuyRecommendArmorInPopup(string id, string levelId, int level, int amount)
	{
		SendEvent("Buy_Recommend_Armor_In_Popup", "item_id", id, "level_id", levelId, "level", level, "amount", amount);
	}

	public void SendEvent_BuyRecommendRagePotionInPopup(string levelId, int level, int amount)
	{
		SendEvent("Buy_Recommend_Rage_Potion_In_Popup", "level_id", levelId, "level", level, "amount", amount);
	}

	public void SendEvent_BuyRecommendHpPotionInPopup(string levelId, int level)
	{
		SendEvent("Buy_Recommend_Hp_Potion_In_Popup", "level_id", levelId, "level", level);
	}

	public void SendEvent_IapInGameHcPurchaseAttempt(int level, int playerCount, string id, string levelId)
	{
		// Product ids go out under the key product, not item_id, in every IAP event from here on.
		SendEvent("IAP_In_Game_HC_Purchase_Attempt", "level", level, "player_count", playerCount, "product", id, "level_id", levelId);
	}

	public void SendEvent_IapInGameScPurchaseAttempt(int level, int playerCount, string id, string levelId)
	{
		SendEvent("IAP_In_Game_SC_Purchase_Attempt", "level", level, "player_count", playerCount, "product", id, "level_id", levelId);
	}

	public void SendEvent_IapInGameHcPurchaseSuccess(int level, string id, string levelId)
	{
		SendEvent("IAP_In_Game_HC_Purchase_Success", "level", level, "product", id, "level_id", levelId);
	}

	public void SendEvent_IapInGameScPurchaseSuccess(int level, string id, string levelId)
	{
		SendEvent("IAP_In_Game_SC_Purchase_Success", "level", level, "product", id, "level_id", levelId);
	}

	public void SendEvent_IapStoreHcPurchaseAttempt(int level, string id)
	{
		SendEvent("IAP_Store_HC_Purchase_Attempt", "level", level, "product", id);
	}

	public void SendEvent_IapStoreScPurchaseAttempt(int level, string id)
	{
		SendEvent("IAP_Store_SC_Purchase_Attempt", "level", level, "product", id);
	}

	public void SendEvent_IapStoreHcPurchaseSuccess(int level, string id, string towerLevelId, string dungeon1LevelId, string dungeon2LevelId)
	{
		// The three unlocked level ids make five pairs in all; a null id is sent as an empty value
		// through SendEvent.
		SendEvent("IAP_Store_HC_Purchase_Success", "level", level, "product", id,
			"unlocked_tower_level_id", towerLevelId, "unlocked_dungeon1_level_id", dungeon1LevelId, "unlocked_dungeon2_level_id", dungeon2LevelId);
	}

	public void SendEvent_IapStoreScPurchaseSuccess(int level, string id, string towerLevelId, string dungeon1LevelId, string dungeon2LevelId)
	{
		SendEvent("IAP_Store_SC_Purchase_Success", "level", level, "product", id,
			"unlocked_tower_level_id", towerLevelId, "unlocked_dungeon1_level_id", dungeon1LevelId, "unlocked_dungeon2_level_id", dungeon2LevelId);
	}

	/// <summary>
	/// price is a string and goes out as given, so whatever currency text it holds is kept.
	/// </summary>
	public void SendEvent_IAPCompleted(int amount, string price, string id)
	{
		SendEvent("IAP_Completed", "amount", amount, "price", price, "product", id);
	}

	public void SendEvent_IAP_VerifySuccess(int reactionSec, string productId)
	{
		// reactionSec is sent under seconds; the verify, verify-fail and network-fail events share
		// this shape and differ only in name.
		SendEvent("IAP_Verify_Success", "seconds", reactionSec, "product", productId);
	}

	public void SendEvent_IAP_VerifyFail(int reactionSec, string productId)
	{
		SendEvent("IAP_Verify_Fail", "seconds", reactionSec, "product", productId);
	}

	public void SendEvent_IAP_NetworkFail(int reactionSec, string productId)
	{
		SendEvent("IAP_Network_Fail", "seconds", reactionSec, "product", productId);
	}

	public void SendEvent_IapVerifyFail(string productId)
	{
		// A separate event name from IAP_Verify_Fail above, carrying only the product and no
		// seconds pair.
		SendEvent("IapVerifyFail", "product", productId);
	}

	public void SendEvent_IngameIAPPopupChoice(string productId, string choice, int level)
	{
		SendEvent("Ingame_IAP_Popup_Choice", "product", productId, "choice", choice, "level", level);
	}

	public void SendEvent_RecommendedIapPopup(string productId, int level)
	{
		SendEvent("Recommended_IAP_Popup", "product", productId, "level", level);
	}

	public void SendEvent_RecommendedIapPopupBuyAttempt(string productId, int level)
	{
		SendEvent("Recommended_IAP_Popup_Buy_Attempt", "product", productId, "level", level);
	}

	public void SendEvent_RecommendedIapPopupBuySucceed(string productId, int level)
	{
		SendEvent("Recommended_IAP_Popup_Buy_Succeed", "product", productId, "level", level);
	}

	public void SendEvent_QuestGetReward(int level, string missionId)
	{
		SendEvent("Quest_Get_Reward", "level", level, "mission_id", missionId);
	}

	public void SendEvent_MultiplayerEnd(string levelId, string reason)
	{
		// reason is a free string passed straight through as the value.
		SendEvent("Multiplayer_End", "level_id", levelId, "reason", reason);
	}

	public void SendEvent_FancyHatRevive(string levelId, int level)
	{
		SendEvent("Fancy_Hat_Revive", "level_id", levelId, "level", level);
	}
}
