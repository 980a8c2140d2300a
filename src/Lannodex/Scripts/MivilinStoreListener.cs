/*
 * Unity IAP listener whose constructor registers each SingleIap product id and type with a
 * configuration builder and then starts Unity Purchasing. On success it keeps the store controller
 * and the extension provider. Failed initialisation and failed purchases are logged, and
 * ProcessPurchase returns Complete for every purchase.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class MivilinStoreListener : IStoreListener
{
    IStoreController m_controller;
    IExtensionProvider m_extensions;
    public MivilinStoreListener(SingleIap[] iaps)
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < iaps.Length; i++)
        {
            builder.AddProduct(iaps[i].productId, iaps[i].productType);
        }
        // Initialisation is asynchronous: m_controller stays null until OnInitialized is called
        // back.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_controller = controller;
        m_extensions = extensions;
        Debug.Log("Got m_controller " + m_controller + " and m_extensions " + m_extensions);
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        LogIt.Error("MivilinStoreListener", "OnInitializeFailed received error " + error);
    }
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        LogIt.Error("MivilinStoreLIstener", "OnPurchaseFailed purchasing " + i.definition.id + ". Received reason " + p);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.LogWarning("TODO: We should actually award items and save game before returning complete!");
        return PurchaseProcessingResult.Complete;
    }

    
}
