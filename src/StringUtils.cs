/*
 * Text helpers of the item screens: numbers with thousands separators ("12,345"), and the
 * attribute lines of a weapon or armour, one "name +value" line per attribute after the main one
 * (whose value the screens show on their own), skipping attributes of no value; and a whole
 * dictionary as text ("{key: value, ...}") for the logs.
 */
using System.Collections.Generic;
using System.Text;

public static class StringUtils
{
	public static string GetSplitNumberString(int number)
	{
		return number.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
	}

	public static string GetEquipmentForgeStr(int level, EquipAttList list)
	{
		return GetAttributeLines(list, true);
	}

	public static string GetArmorAttributeStr(int level, EquipAttList list)
	{
		return GetAttributeLines(list, false);
	}

	/// <summary>
	/// Weapon or armour lines as the item's type asks; other items have none.
	/// </summary>
	public static string GetEquipmentForgeStr(ItemData data, EquipAttList list)
	{
		ItemData.ItemType type = ItemData.GetItemType(data);
		if (type == ItemData.ItemType.Weapon)
		{
			return GetEquipmentForgeStr(data._level, list);
		}
		if (type == ItemData.ItemType.Armor)
		{
			return GetArmorAttributeStr(data._level, list);
		}
		return string.Empty;
	}

	private static string GetAttributeLines(EquipAttList list, bool isWeapon)
	{
		if (list == null || list._equipAttributes == null)
		{
			return string.Empty;
		}
		StringBuilder sb = new StringBuilder();
		int index = 0;
		foreach (EquipAttributes att in list._equipAttributes)
		{
			if (index++ == 0 || (int)att.HitValues <= 0)
			{
				continue;
			}
			string attrId = CraftManager.ReverseParseAttribute(att.HitParames);
			string nameId = isWeapon ? CraftManager.GetWeaponAttName(attrId) : CraftManager.GetArmorAttName(attrId);
			if (sb.Length > 0)
			{
				sb.Append('\n');
			}
			sb.Append(string.Format(LanguageTextManager.GetString(nameId), (int)att.HitValues));
		}
		return sb.ToString();
	}

	public static string ToStringFull(this Dictionary<string, string> dictionary)
	{
		if (dictionary == null)
		{
			return "null";
		}
		StringBuilder sb = new StringBuilder("{");
		foreach (KeyValuePair<string, string> pair in dictionary)
		{
			if (sb.Length > 1)
			{
				sb.Append(", ");
			}
			sb.Append(pair.Key).Append(": ").Append(pair.Value);
		}
		return sb.Append('}').ToString();
	}
}
