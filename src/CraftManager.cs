/*
 * The crafting rules of weapons, armour and elements. Attribute ids of the item tables name a
 * hit parameter (EW_HIT_PARAMS, by name or number); each attribute has a score weight per item
 * level, so an item's score is the weighted sum of its attribute values. Forging an item (its
 * n-th upgrade) costs elements and succeeds at a rate that falls with n; a success grows the
 * main attribute by a fraction plus a flat amount, and every third forge also adds a new
 * attribute rolled from those the item tables use. Elements combine into the element of the
 * next level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CraftManager
{
	public const int MAX_FORGE_TIME = 9;
	public const int NEW_ATTRIBUTE_EVERY = 3;

	/// <summary>
	/// String id of the attribute the last Generate call rolled; its text takes the value as {0}.
	/// </summary>
	public static string _attStr = string.Empty;

	//=====ATTRIBUTES=============================================================================

	public static EW_HIT_PARAMS ParseAttribute(string attrId)
	{
		int value;
		if (int.TryParse(attrId, out value))
		{
			return (EW_HIT_PARAMS)value;
		}
		return (EW_HIT_PARAMS)Enum.Parse(typeof(EW_HIT_PARAMS), attrId.Trim(), true);
	}

	public static string ReverseParseAttribute(EW_HIT_PARAMS param)
	{
		return param.ToString();
	}

	/// <summary>
	/// String id of an attribute's text, "IDS_ATT_" and the attribute; attributes without a
	/// text of their own use the general one.
	/// </summary>
	public static string GetWeaponAttName(string attrId)
	{
		string id = "IDS_ATT_" + attrId.ToUpperInvariant();
		return LanguageTextManager.HasString(id) ? id : "IDS_ATT_OTHER";
	}

	public static string GetArmorAttName(string attrId)
	{
		return GetWeaponAttName(attrId);
	}

	/// <summary>
	/// Score weight of one point of an attribute: the main attribute (damage for weapons, resist
	/// for armour) weighs 1, the others weigh more as the item level rises.
	/// </summary>
	public static float GetWeaponAttValue(EW_HIT_PARAMS param, int level)
	{
		if (param == EW_HIT_PARAMS.PHYSICAL_DAMAGE)
		{
			return 1.0f;
		}
		return 2.0f + 0.1f * level;
	}

	public static float GetArmorAttValue(EW_HIT_PARAMS param, int level)
	{
		if (param == EW_HIT_PARAMS.PHYSICAL_RESIST)
		{
			return 1.0f;
		}
		return 2.0f + 0.1f * level;
	}

	//=====FORGING================================================================================

	/// <summary>
	/// Cost of the forgeTime-th forge (1 is the first): forgeTime elements, and a success rate
	/// falling from 100% by 8% a forge, never below 30%. Armour costs one element less.
	/// </summary>
	public static ForgeCostData GetForgeCost(int forgeTime, bool isWeapon)
	{
		int n = Mathf.Clamp(forgeTime, 1, MAX_FORGE_TIME);
		ForgeCostData data = new ForgeCostData();
		data._elementCost = isWeapon ? n : Mathf.Max(1, n - 1);
		data._successRate = Mathf.Max(0.3f, 1.0f - 0.08f * (n - 1));
		return data;
	}

	/// <summary>
	/// Fraction by which a successful forge grows the main attribute.
	/// </summary>
	public static float GetForgeEffect(int forgeTime, bool isWeapon, bool isDragon)
	{
		float effect = isWeapon ? 0.1f : 0.08f;
		return isDragon ? effect * 1.5f : effect;
	}

	/// <summary>
	/// Flat amount a successful forge adds to the main attribute after the fraction.
	/// </summary>
	public static float GetForgeExtraAttack(int forgeTime, bool isWeapon, bool isDragon)
	{
		float extra = isWeapon ? 2.0f * forgeTime : 1.0f * forgeTime;
		return isDragon ? extra * 1.5f : extra;
	}

	public static bool GetForgeHasNewAttribute(int forgeTime, bool isWeapon, bool isDragon)
	{
		return forgeTime > 0 && forgeTime <= MAX_FORGE_TIME && forgeTime % NEW_ATTRIBUTE_EVERY == 0;
	}

	public static void GetWeaponUpgradeAttRange(int level, bool isDragon, out int min, out int max)
	{
		min = 2 + level;
		max = 5 + 2 * level;
		if (isDragon)
		{
			min = min * 3 / 2;
			max = max * 3 / 2;
		}
	}

	public static void GetArmorUpgradeAttRange(int level, bool isDragon, out int min, out int max)
	{
		min = 1 + level;
		max = 3 + level;
		if (isDragon)
		{
			min = min * 3 / 2;
			max = max * 3 / 2;
		}
	}

	/// <summary>
	/// Rolls the attribute a forge adds to a weapon: one that weapons of the item tables carry
	/// (other than those already in exclude), with a value in the weapon range of the level.
	/// </summary>
	public static EquipAttributes GenerateWeaponCraft(int level, EquipAttList exclude, bool isDragon)
	{
		int min, max;
		GetWeaponUpgradeAttRange(level, isDragon, out min, out max);
		return GenerateCraft(GetAttributePool(true, exclude), EW_HIT_PARAMS.PHYSICAL_DAMAGE, min, max);
	}

	public static EquipAttributes GenerateArmorUpgradeCraft(int level, bool isDragon)
	{
		int min, max;
		GetArmorUpgradeAttRange(level, isDragon, out min, out max);
		return GenerateCraft(GetAttributePool(false, null), EW_HIT_PARAMS.PHYSICAL_RESIST, min, max);
	}

	private static EquipAttributes GenerateCraft(List<EW_HIT_PARAMS> pool, EW_HIT_PARAMS fallback, int min, int max)
	{
		EW_HIT_PARAMS param = (pool.Count > 0) ? pool[UnityEngine.Random.Range(0, pool.Count)] : fallback;
		EquipAttributes att = new EquipAttributes();
		att.HitParames = param;
		att.HitValues = UnityEngine.Random.Range(min, max + 1);
		_attStr = GetWeaponAttName(ReverseParseAttribute(param));
		return att;
	}

	private static List<EW_HIT_PARAMS> GetAttributePool(bool isWeapon, EquipAttList exclude)
	{
		List<EW_HIT_PARAMS> pool = new List<EW_HIT_PARAMS>();
		if (GameManager.Instance == null || GameManager.Instance._itemDataList == null)
		{
			return pool;
		}
		foreach (ItemDataList list in GameManager.Instance._itemDataList)
		{
			foreach (ItemData data in list.Items)
			{
				string[] ids;
				if (isWeapon && data is WeaponData)
				{
					WeaponData w = (WeaponData)data;
					ids = new string[] { w._attrId1, w._attrId2, w._attrId3 };
				}
				else if (!isWeapon && data is ArmorData)
				{
					ArmorData a = (ArmorData)data;
					ids = new string[] { a._attrId1, a._attrId2, a._attrId3 };
				}
				else
				{
					continue;
				}
				foreach (string id in ids)
				{
					if (id == null || id == "0" || id == string.Empty)
					{
						continue;
					}
					EW_HIT_PARAMS param = ParseAttribute(id);
					if (!pool.Contains(param) && !HasParam(exclude, param))
					{
						pool.Add(param);
					}
				}
			}
		}
		return pool;
	}

	private static bool HasParam(EquipAttList list, EW_HIT_PARAMS param)
	{
		if (list == null)
		{
			return false;
		}
		foreach (EquipAttributes att in list._equipAttributes)
		{
			if (att.HitParames == param)
			{
				return true;
			}
		}
		return false;
	}

	//=====ELEMENTS===============================================================================

	/// <summary>
	/// Recipe that turns elements of one level into one element of the next level: three of them,
	/// coins and gems growing with the level, and a success rate falling from 80% by 10% a level,
	/// never below 30%. Null for the dragon element, the top level or an unknown id.
	/// </summary>
	public static ElementConstructionData GetElementConstructionData(string elementNameId)
	{
		if (elementNameId == "element_dragon" || GameManager.Instance == null)
		{
			return null;
		}
		ItemData element = GameManager.Instance.ItemDatabase[elementNameId];
		if (element == null)
		{
			return null;
		}
		ItemData target = GameManager.Instance.GetElementData(element._level + 1);
		if (target == null)
		{
			return null;
		}
		int level = element._level;
		ElementConstructionData data = new ElementConstructionData();
		data._targetElementId = target._nameId;
		data._elementCount1 = 2;
		data._elementCount2 = 1;
		data._scCost = 100 * level;
		data._hcCost = 5 * level;
		data._successRate = Mathf.Max(0.3f, 0.8f - 0.1f * (level - 1));
		return data;
	}

	//=====MAXIMUM VALUES=========================================================================

	/// <summary>
	/// Highest score the item can roll: its main attribute and each of its attributes at their
	/// maximum. Items other than weapons and armour score 0.
	/// </summary>
	public static int GetStoreItemMaxValue(ItemData data)
	{
		float score = 0.0f;
		if (data is WeaponData)
		{
			WeaponData w = (WeaponData)data;
			score += w._basicAttMax * GetWeaponAttValue(EW_HIT_PARAMS.PHYSICAL_DAMAGE, data._level);
			score += MaxAttScore(w._attrId1, w._attrMax1, data._level, true);
			score += MaxAttScore(w._attrId2, w._attrMax2, data._level, true);
			score += MaxAttScore(w._attrId3, w._attrMax3, data._level, true);
		}
		else if (data is ArmorData)
		{
			ArmorData a = (ArmorData)data;
			score += a._basicDefMax * GetArmorAttValue(EW_HIT_PARAMS.PHYSICAL_RESIST, data._level);
			score += MaxAttScore(a._attrId1, a._attrMax1, data._level, false);
			score += MaxAttScore(a._attrId2, a._attrMax2, data._level, false);
			score += MaxAttScore(a._attrId3, a._attrMax3, data._level, false);
		}
		return (int)score;
	}

	/// <summary>
	/// The item's maximum roll, or its score if forging took it past that.
	/// </summary>
	public static int GetInventoryItemMaxValue(ItemInventory item)
	{
		if (item == null)
		{
			return 0;
		}
		return Mathf.Max(GetStoreItemMaxValue(item.ItemData), item.GetScore());
	}

	private static float MaxAttScore(string attrId, int max, int level, bool isWeapon)
	{
		if (attrId == null || attrId == "0" || attrId == string.Empty)
		{
			return 0.0f;
		}
		EW_HIT_PARAMS param = ParseAttribute(attrId);
		return max * (isWeapon ? GetWeaponAttValue(param, level) : GetArmorAttValue(param, level));
	}
}
