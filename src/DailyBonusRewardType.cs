/*
 * Reward of a daily bonus day: soft currency, hard currency or an item.
 */
public enum DailyBonusRewardType
{
    SC = 0,
    HC,
    Item,
}
