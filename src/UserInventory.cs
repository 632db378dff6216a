using UnityEngine;

/// <summary>
/// The player's inventory, kept between runs as JSON in PlayerPrefs "Inventory". The inventory set in
/// the inspector is the starting one, used on the first run and by RestorePlayerInventory.
/// </summary>
public class UserInventory : MonoBehaviour
{
    protected static UserInventory _Singleton;

    public InventoryData InventoryData = new InventoryData();

    string initialInventory;

    public static UserInventory Singleton
    {
        get
        {
            if (_Singleton == null)
            {
                _Singleton = GameObject.FindObjectOfType<UserInventory>();
            }

            return _Singleton;
        }
    }

    void Awake()
    {
        _Singleton = this;
        initialInventory = JsonUtility.ToJson(InventoryData);

        if (PlayerPrefs.HasKey("Inventory"))
        {
            InventoryData = JsonUtility.FromJson<InventoryData>(PlayerPrefs.GetString("Inventory"));
        }
    }

    public void Save()
    {
        PlayerPrefs.SetString("Inventory", JsonUtility.ToJson(InventoryData));
    }

    /// <summary>
    /// Back to the starting inventory, saved.
    /// </summary>
    public void RestorePlayerInventory()
    {
        InventoryData = JsonUtility.FromJson<InventoryData>(initialInventory);
        Save();
    }
}
