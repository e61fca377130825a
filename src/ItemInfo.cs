/*
 * Identity of one owned item: the inventory-unique Id that the equipment slots refer to, and
 * whether it is equipped. Saved and loaded as its own object.
 */
public class ItemInfo
{
    private int _id;
    private bool _isEquiped;

    public int Id
    {
        get { return _id; }
        set { _id = value; }
    }

    public bool IsEquiped
    {
        get { return _isEquiped; }
        set { _isEquiped = value; }
    }

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        saveObject["Id"] = _id;
        saveObject["IsEquiped"] = _isEquiped;
    }

    public void Load(SaveObject saveObject, SaveDocument document)
    {
        _id = (int)saveObject["Id"];
        _isEquiped = (bool)saveObject["IsEquiped"];
    }
}
