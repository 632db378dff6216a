/// <summary>
/// What the player owns: coins and shop items. Saved as JSON by UserInventory.
/// </summary>
[System.Serializable]
public class InventoryData
{
    public float VirtualMoney;
    public Shop shop = new Shop();
}
