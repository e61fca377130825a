/*
 * Record of one in-app purchase kept in the profile: the product, the money paid, the gems and
 * coins it gave, the player's level and furthest level then, and the date (UTC).
 */
public class IAPSave
{
    public string _id;
    public string _moneyType;
    public float _moneyNumber;
    public int _hc;
    public int _sc;
    public int _level;
    public string _maxUnlockLevel;
    public int _year;
    public int _month;
    public int _day;

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        saveObject["Id"] = _id;
        saveObject["MoneyType"] = _moneyType;
        saveObject["MoneyNumber"] = _moneyNumber;
        saveObject["Hc"] = _hc;
        saveObject["Sc"] = _sc;
        saveObject["Level"] = _level;
        saveObject["MaxUnlockLevel"] = _maxUnlockLevel;
        saveObject["Year"] = _year;
        saveObject["Month"] = _month;
        saveObject["Day"] = _day;
    }

    public void Load(SaveObject saveObject, SaveDocument document)
    {
        _id = (string)saveObject["Id"];
        _moneyType = (string)saveObject["MoneyType"];
        _moneyNumber = (float)saveObject["MoneyNumber"];
        _hc = (int)saveObject["Hc"];
        _sc = (int)saveObject["Sc"];
        _level = (int)saveObject["Level"];
        _maxUnlockLevel = (string)saveObject["MaxUnlockLevel"];
        _year = (int)saveObject["Year"];
        _month = (int)saveObject["Month"];
        _day = (int)saveObject["Day"];
    }
}
