/*
 * An armour piece: equipment whose attributes add to its wearer's resistances and HP.
 */
public class Defender : EquipBase
{
    protected override void Awake()
    {
        base.Awake();
        ObjectType = EW_OBJECT_TYPE.OBJ_ARMOR;
    }
}
