using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shop deck button that can be pressed only once the items shop service is ready.
/// </summary>
public class DeckPanel : MonoBehaviour, ItemsShopServiceBus.IHandler
{
    private Button m_Button;

    void Awake()
    {
        m_Button = GetComponent<Button>();
        // This covers a service that became ready before this object existed, since that ready
        // event would never reach it.
        m_Button.interactable = Backend.ItemsShopService.IsServiceReady();
    }

    void OnEnable()
    {
        // Connected only while enabled. A ready event sent while the object is disabled is not
        // seen until the next Awake.
        EBus<ItemsShopServiceBus.IHandler, ItemsShopServiceBus.Traits>.Connect(this, null);
    }

    void OnDisable()
    {
        EBus<ItemsShopServiceBus.IHandler, ItemsShopServiceBus.Traits>.Disconnect(this, null);
    }

    public void OnBuyDeckSuccess(int deckId)
    {
    }

    public void OnBuyDeckFails(int deckId, string errorMessage, Backend.ItemsShopService.ErrorType errorType)
    {
    }

    public void OnServiceReady()
    {
        m_Button.interactable = true;
    }
}
