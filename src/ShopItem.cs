/// <summary>
/// One entry of the shop: in the catalogue (UnityShop) a product with its price and pack size, in the
/// player's inventory the same product with the count owned. Type "APPLICATION_SETTING" entries are
/// settings read by the ads code, not products.
/// </summary>
[System.Serializable]
public class ShopItem
{
    /// <summary>
    /// Identifies the item (and is its store product id when it is bought with real money); also a
    /// localization key.
    /// </summary>
    public string Name;
    public string Type;
    /// <summary>
    /// Price in coins of one pack.
    /// </summary>
    public float Prize;
    /// <summary>
    /// A localization key.
    /// </summary>
    public string Description;
    public string Source;
    /// <summary>
    /// Items in one pack (catalogue) or items owned (inventory).
    /// </summary>
    public int Number;
    /// <summary>
    /// Bought once, with real money.
    /// </summary>
    public bool Unique;

    public ShopItem()
    {
    }

    public ShopItem(string Name, string Type, float Prize, string Description, string Source, int Number, bool Unique)
    {
        this.Name = Name;
        this.Type = Type;
        this.Prize = Prize;
        this.Description = Description;
        this.Source = Source;
        this.Number = Number;
        this.Unique = Unique;
    }
}
