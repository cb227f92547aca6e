using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// A plain class rather than a component; the store calls back into it through IStoreListener.
/// </summary>
public class IAPManager : IStoreListener
{
    // this is the exposed value to outside systems, they can find out if we've bit the store yet or not
    public bool IsInitialized { get { return m_controller != null; } set { } }

    private IStoreController m_controller;
    private IExtensionProvider m_extensions;

    private System.Action<string> m_purchaseSuccededCallback;
    private System.Action<PurchaseFailureReason> m_purchaseFailedCallback;

    // this is an event to limit firings per purchase to update our UI/tell anyone we care about the event failed
    public event System.Action OnPurchaseCompleteNotification = delegate { };
    public event System.Action OnPurchaseFailedNotification = delegate { };


    public IAPManager()
    {
        // this is keeping every platform but iOS and Android from trying to bother intializing the store
        if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct("iap.cognizer.tier1", ProductType.NonConsumable);
        builder.AddProduct("iap.cognizer.tier2", ProductType.NonConsumable);
        builder.AddProduct("iap.cognizer.tier3", ProductType.NonConsumable);
        builder.AddProduct("iap.cognizer.tier6", ProductType.NonConsumable);
        builder.AddProduct("iap.cognizer.tier10", ProductType.NonConsumable);
        builder.AddProduct("iap.cognizer.tier20", ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_controller = controller;
        m_extensions = extensions;
    }

    //hands a list of the IAP products currently setup
    public Product[] GetProducts()
    {
        if(m_controller != null)
        {
            return m_controller.products.all;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Needs an initialized store; a missing id returns false.
    /// </summary>
    public bool CheckIfPurchased(string purchaseID)
    {
        for (int i = 0; i < m_controller.products.all.Length; i++)
        {
            if (m_controller.products.all[i].definition.id == purchaseID)
            {
                if(m_controller.products.all[i].hasReceipt)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only one purchase is tracked at a time; a second call replaces the callbacks of the first.
    /// </summary>
    public void InitiatePurchase(string purchaseID, System.Action<string> successCallback, System.Action<PurchaseFailureReason> failureCallback)
    {
        m_purchaseSuccededCallback = successCallback;
        m_purchaseFailedCallback = failureCallback;
        m_controller.InitiatePurchase(purchaseID);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log(error);
    }

    /// <summary>
    /// Callbacks are cleared after each result so they fire once; returning Complete tells the
    /// store the purchase is fully handled.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if(m_purchaseSuccededCallback != null)
        {
            m_purchaseSuccededCallback(e.purchasedProduct.definition.id);
        }

        m_purchaseSuccededCallback = null;
        m_purchaseFailedCallback = null;

        OnPurchaseCompleteNotification();

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        if(m_purchaseFailedCallback != null)
        {
            m_purchaseFailedCallback(p);
        }

        m_purchaseSuccededCallback = null;
        m_purchaseFailedCallback = null;

        OnPurchaseFailedNotification();
    }

    // this is an iOS only method that restores existing purchases for the user
    public void RestorePurchases()
    {
        // m_extensions is only set after initialization, so this needs the store to be ready.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
                // nothing required here
            });
        }
    }
}
