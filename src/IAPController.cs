using UnityEngine;

/// <summary>
/// Answers whether the player has bought a product in the store.
/// </summary>
public class IAPController : MonoBehaviour
{
    private static IAPController _instance;

    public static IAPController Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    public bool IsProductPurchased(string productId)
    {
        return Store.IsPurchased(productId);
    }
}
