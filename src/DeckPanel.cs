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
    }

    void OnEnable()
    {
        // This covers a service that became ready before this object existed or while it was
        // disabled, since that ready event would never reach it.
        m_Button.interactable = Backend.ItemsShopService.IsServiceReady();
        // Connected only while enabled.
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
