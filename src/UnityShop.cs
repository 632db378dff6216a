using UnityEngine;

/// <summary>
/// The store catalogue, set in the inspector: the items with their prices and pack sizes, and the
/// "APPLICATION_SETTING" entries ("onShowVideo": coins per rewarded video, "FenvilinAdPriority":
/// chance of the in-house ad).
/// </summary>
public class UnityShop : MonoBehaviour
{
    public Shop MyShopInventary = new Shop();
}
