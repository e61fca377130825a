/*
 * A gift the gift server sends the player: the item id, how many and the text type.
 */
public class GiftData
{
    public string _productID;
    public int _count;
    public string _type;
}
