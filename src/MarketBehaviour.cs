/*
 * Base for paged market screens. Subclasses supply the item count, slot filling and close
 * handling. This class maps a 1-based page onto the fixed slot array and hides unused slots. It
 * shows next and previous buttons only when a page exists in that direction. It also wires the
 * close buttons and fetches the DiamondsBehaviours that the attribute requires on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(DiamondsBehaviours))]
public abstract class MarketBehaviour : ScreenBehaviours
{
    [Header("References")]
    [SerializeField]
    private Button m_BackgroundButton;
    [SerializeField]
    private Button m_CloseButton;

    [SerializeField]
    private Button m_NextPageButton;
    [SerializeField]
    private Button m_PreviousPageButton;

    protected DiamondsBehaviours m_DiamondsBehaviours;

    protected abstract void OnCloseClick();
    protected abstract void OnBackgroundClick();

    protected abstract void SetItem(int item, int page, MarketItemUISlot slot);
    protected abstract int GetItemsCount();

    /// <summary>
    /// Pages are 1-based. The buttons keep this value between 1 and GetPagesCount.
    /// </summary>
    private int m_CurrentPage = 1;

    [Header("UI Slots")] 
    [SerializeField]
    private MarketItemUISlot[] m_ItemUISlots = new MarketItemUISlot[0];

    protected void Awake()
    {
        base.Awake();

        m_DiamondsBehaviours = GetComponent<DiamondsBehaviours>();

        m_BackgroundButton.onClick.AddListener(BackgroundClickListener);

        m_CloseButton.onClick.AddListener(CloseClickListener);

        m_NextPageButton.onClick.AddListener(OnNextPageClickListener);
        m_PreviousPageButton.onClick.AddListener(OnPreviousPageClickListener);

        m_PreviousPageButton.gameObject.SetActive(false);
        // The screen starts on page 1, so previous is hidden; next shows only when the items need
        // more than one page.
        m_NextPageButton.gameObject.SetActive(GetPagesCount() > 1);

        SetupPage(m_CurrentPage);
    }

    private void BackgroundClickListener()
    {
        OnCloseClick();
        BlockInput();
    }

    private void CloseClickListener()
    {
        SoundManager.Click();
        OnCloseClick();
        BlockInput();
    }

    /// <summary>
    /// The scan covers every slot, including slots hidden by SetupPage, which keep the id they last
    /// got.
    /// </summary>
    public MarketItemUISlot FindItemById(object id)
    {
        for (var i = 0; i < m_ItemUISlots.Length; i++)
        {
            // Compares with Equals on the stored id, which is boxed, so a deck id must have the
            // same type as the stored id. A slot that never got an id holds null and matches none.
            if (object.Equals(m_ItemUISlots[i].id, id))
            {
                return m_ItemUISlots[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The next button is visible only when a later page exists, so the increment cannot pass the
    /// last page.
    /// </summary>
    void OnNextPageClickListener()
    {
        m_CurrentPage++;

        if (m_CurrentPage > 1)
        {
            m_PreviousPageButton.gameObject.SetActive(true);
        }

        if (m_CurrentPage == GetPagesCount())
        {
            m_NextPageButton.gameObject.SetActive(false);
        }

        SetupPage(m_CurrentPage);
    }

    void OnPreviousPageClickListener()
    {
        m_CurrentPage--;

        if (m_CurrentPage < GetPagesCount())
        {
            m_NextPageButton.gameObject.SetActive(true);
        }

        if (m_CurrentPage == 1)
        {
            m_PreviousPageButton.gameObject.SetActive(false);
        }

        SetupPage(m_CurrentPage);
    }

    /// <summary>
    /// Example: with 4 slots and 10 items, page 3 starts at index 8. Slots 0 and 1 get items 8 and
    /// 9, and slots 2 and 3 are hidden.
    /// </summary>
    void SetupPage(int page)
    {
        var itemsCountPerPage = GetItemsCountPerPage();

        var itemIndex = itemsCountPerPage * (page - 1);

        var totalItemCount = GetItemsCount();

        for (int i = 0; i < itemsCountPerPage; i++)
        {
            if (itemIndex < totalItemCount)
            {
                m_ItemUISlots[i].gameObject.SetActive(true);
                SetItem(itemIndex, page, m_ItemUISlots[i]);
            }
            else
            {
                m_ItemUISlots[i].gameObject.SetActive(false);
            }

            itemIndex++;
        }
    }

    /// <summary>
    /// SetupPage indexes the slot array up to this count, so an override must not return more than
    /// the number of slots.
    /// </summary>
    protected virtual int GetItemsCountPerPage()
    {
        return m_ItemUISlots.Length;
    }

    protected virtual int GetPagesCount()
    {
        var itemsCountPerPage = GetItemsCountPerPage();
        if (itemsCountPerPage <= 0)
        {
            return 0;
        }

        // This is a ceiling division: 10 items at 4 per page gives 13 / 4 = 3 pages, and 0 items
        // gives 0.
        return (GetItemsCount() + (itemsCountPerPage - 1)) / itemsCountPerPage;
    }
}
