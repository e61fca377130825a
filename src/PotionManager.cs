/*
 * Prices the health potion by the player's level: a base price that rises by a fixed step each
 * level, so the potion stays worth buying as rewards grow.
 */
public class PotionManager
{
	public int _hpPotionBasePrice = 20;
	public int _hpPotionPricePerLevel = 5;

	private static PotionManager _instance = null;

	public static PotionManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PotionManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Level 1 pays the base price; each level above adds one step. Levels below 1 count as 1.
	/// </summary>
	public int GetHpPotionPrice(int playerLevel)
	{
		int level = playerLevel < 1 ? 1 : playerLevel;
		return _hpPotionBasePrice + _hpPotionPricePerLevel * (level - 1);
	}
}
