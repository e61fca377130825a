/*
 * Looks up the price of the next forge of an equipment in an EquipmentUpdateCostDataList: the
 * row of the item level and rarity colour (the nearest lower level when the level has none),
 * at the forged times (the last price past the end). Null when no row fits.
 */
using System;

public class EquipmentUpdateCostDataBase
{
    private EquipmentUpdateCostDataList _dataList;

    public EquipmentUpdateCostDataBase(EquipmentUpdateCostDataList dataList)
    {
        _dataList = dataList;
    }

    public Cost GetCostData(int level, int rareColor, int forgedTime)
    {
        if (_dataList == null)
        {
            return null;
        }
        EquipmentUpdateCostDataList.EquipmentUpdateCostData row = null;
        foreach (EquipmentUpdateCostDataList.EquipmentUpdateCostData data in _dataList._dataTable)
        {
            if (data._rareColor == rareColor && data._level <= level && (row == null || data._level > row._level))
            {
                row = data;
            }
        }
        if (row == null)
        {
            return null;
        }
        Cost cost = new Cost();
        cost.SoftCurrency = PriceAt(row._scCost, forgedTime);
        cost.HardCurrency = PriceAt(row._hcCost, forgedTime);
        return cost;
    }

    private static int PriceAt(int[] prices, int index)
    {
        if (prices == null || prices.Length == 0)
        {
            return 0;
        }
        return prices[Math.Max(0, Math.Min(index, prices.Length - 1))];
    }
}
