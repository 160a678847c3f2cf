// Stand-in for the app store's billing (not rebuilt): nothing was ever bought here, so restoring
// finds no purchase.
using UnityEngine;

public class IAPController : MonoBehaviour
{
    public static IAPController Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void RestorePurchases()
    {
        Debug.Log("IAPController: restore purchases found no purchase");
    }
}
