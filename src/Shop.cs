using System.Collections.Generic;

/// <summary>
/// A list of shop items, one per name: the catalogue of the store or what the player owns.
/// </summary>
[System.Serializable]
public class Shop
{
    public List<ShopItem> Items = new List<ShopItem>();

    /// <summary>
    /// The stored item with the same name as the given one, or null.
    /// </summary>
    public ShopItem FindItem(ShopItem item)
    {
        return Items.Find(stored => stored.Name == item.Name);
    }

    /// <summary>
    /// Adds the item, or adds its Number to the stored item of the same name; returns the stored item.
    /// </summary>
    public ShopItem AddItem(ShopItem item)
    {
        ShopItem stored = FindItem(item);
        if (stored != null)
        {
            stored.Number += item.Number;
            return stored;
        }

        Items.Add(item);
        return item;
    }
}
