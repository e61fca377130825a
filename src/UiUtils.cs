/*
 * Store helpers shared by the home screens: the attribute list a bought item starts with (main
 * value and each attribute at its minimum), its score, whether a store offer is on sale now
 * (a discount, inside its sale window when it has one, by the PST clock) and what buying it
 * costs (the sale price when on sale; the health potion is priced by the player's level).
 */
using UnityEngine;

public class UiUtils
{
	public static EquipAttList GetAttList(ItemData data)
	{
		EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
		attList.name = "CreateAttForPurchaseStoreItem";

		switch (ItemData.GetItemType(data))
		{
		case ItemData.ItemType.Weapon:
			WeaponData weaponData = (WeaponData)data;
			attList.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, weaponData._basicAttMin, true);
			AddAttribute(attList, weaponData._attrId1, weaponData._attrMin1);
			AddAttribute(attList, weaponData._attrId2, weaponData._attrMin2);
			AddAttribute(attList, weaponData._attrId3, weaponData._attrMin3);
			break;
		case ItemData.ItemType.Armor:
			ArmorData armorData = (ArmorData)data;
			attList.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, armorData._basicDefMin, true);
			AddAttribute(attList, armorData._attrId1, armorData._attrMin1);
			AddAttribute(attList, armorData._attrId2, armorData._attrMin2);
			AddAttribute(attList, armorData._attrId3, armorData._attrMin3);
			break;
		default:
			break;
		}
		return attList;
	}

	private static void AddAttribute(EquipAttList attList, string attrId, int value)
	{
		if (attrId != null && attrId != "0" && attrId != string.Empty)
		{
			attList.AddParam(CraftManager.ParseAttribute(attrId), value, true);
		}
	}

	public static EquipAttList GetStoreEquipmentAttList(StoreData data)
	{
		return GetAttList(GameManager.Instance.ItemDatabase[data.Items[0].ItemID]);
	}

	/// <summary>
	/// Weighted sum of the starting attributes, truncated; 0 for items that are neither weapon
	/// nor armour.
	/// </summary>
	public static int GetStoreItemScore(ItemData data)
	{
		EquipAttList attList = GetAttList(data);
		ItemData.ItemType type = ItemData.GetItemType(data);
		float score = 0.0f;
		foreach (EquipAttributes att in attList._equipAttributes)
		{
			if (type == ItemData.ItemType.Armor)
			{
				score += att.HitValues * CraftManager.GetArmorAttValue(att.HitParames, data._level);
			}
			else if (type == ItemData.ItemType.Weapon)
			{
				score += att.HitValues * CraftManager.GetWeaponAttValue(att.HitParames, data._level);
			}
		}
		return (int)score;
	}

	public static int GetStoreItemScore(StoreData data)
	{
		return GetStoreItemScore(GameManager.Instance.ItemDatabase[data.Items[0].ItemID]);
	}

	public static bool IsStoreItemOnSale(StoreData data)
	{
		if (data._saleOff < 1E-05f)
		{
			return false;
		}
		if (data._saleStartTime != "0" && data._saleEndTime != "0")
		{
			System.DateTime now = TimeUtils.GetPSTDateTime();
			System.DateTime start = TimeUtils.ConvertFromStringWithSplit(data._saleStartTime, ",");
			System.DateTime end = TimeUtils.ConvertFromStringWithSplit(data._saleEndTime, ",");
			return now.CompareTo(start) >= 0 && now.CompareTo(end) <= 0;
		}
		return true;
	}

	public static Cost GetStoreItemBuyCost(StoreData data)
	{
		bool onSale = IsStoreItemOnSale(data);
		Cost price = onSale ? data._saleOffBuyCost : data.BuyCost;
		Cost cost = new Cost();
		cost.HardCurrency = price.HardCurrency;
		cost.SoftCurrency = price.SoftCurrency;

		ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
		if (itemData != null && itemData._nameId == "potion_hp")
		{
			cost.SoftCurrency = PotionManager.Instance.GetHpPotionPrice(GameManager.Instance.PlayerProfile.CurrentLevel);
			if (onSale)
			{
				cost.SoftCurrency = (int)((float)cost.SoftCurrency * data._saleOff + 0.5f);
			}
		}
		return cost;
	}
}
