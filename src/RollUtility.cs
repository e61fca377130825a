/*
 * Random rolls: IsHit succeeds with a chance given as a fraction (0.25 is one in four), and
 * GetRollResult picks one entry of a loot group with a chance proportional to its weight.
 */
using UnityEngine;

public class RollUtility
{
	public static bool IsHit(float chance)
	{
		if (chance <= 0.0f)
		{
			return false;
		}
		if (chance >= 1.0f)
		{
			return true;
		}
		return Random.value < chance;
	}

	/// <summary>
	/// Null for an empty group or one whose weights are all zero.
	/// </summary>
	public static RollData GetRollResult(RollData[] group)
	{
		if (group == null)
		{
			return null;
		}
		float total = 0.0f;
		foreach (RollData roll in group)
		{
			if (roll != null && roll._weight > 0)
			{
				total += roll._weight;
			}
		}
		if (total <= 0.0f)
		{
			return null;
		}
		float pick = Random.Range(0.0f, total);
		foreach (RollData roll in group)
		{
			if (roll == null || roll._weight <= 0)
			{
				continue;
			}
			if (pick < roll._weight)
			{
				return roll;
			}
			pick -= roll._weight;
		}
		// Only reached when the pick lands on the very top of the range.
		for (int i = group.Length - 1; i >= 0; i--)
		{
			if (group[i] != null && group[i]._weight > 0)
			{
				return group[i];
			}
		}
		return null;
	}
}
