/*
 * Drives a boost picker that cycles through boost types, skips those already selected and charges
 * diamonds for selections. The select button checks the cost against the diamonds and asks the
 * sibling SelectedBoostsBehaviours to take the boost. That component reports back over
 * SelectedBoostsBehavioursBus, and the handlers here subtract or refund the cost and redraw.
 * Connecting under this GameObject's instance id matches the address the sibling raises events on;
 * the RequireComponent attributes keep both components on the same object.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

[RequireComponent(typeof(SelectedBoostsBehaviours))]
[RequireComponent(typeof(DiamondsBehaviours))]
public class SelectBoostsBehaviours : MonoBehaviour, SelectedBoostsBehavioursBus.IHandler
{
    [Header("Controll Buttons References")]
    [Tooltip("Button to show the previous boost.")]
    public Button previousBoostButton;
    [Tooltip("Button to show the next boost.")]
    public Button nextBoostButton;

    [Header("Boost Info References")]
    [Tooltip("Reference to a Text that will show the boost's name.")]
    public Text boostName;
    [Tooltip("Reference to a Text that will show the boost's description.")]
    public Text boostDescription;
    [Tooltip("Reference to an Image that will show the boost's icon.")]
    public Image boostImage;
    [Tooltip("Reference to a Text that will show the boost's price (in number).")]
    public Text boostPrice;
    [Tooltip("Reference to a button that will select the boost.")]
    public Button boostSelectButton;

    [Header("Colors used in the boost cost")]
    public Color enoughDiamonds;
    public Color notEnoughDiamonds;

    /// <summary>
    /// Starts on ILUMINA; Awake clears all selections before the first redraw.
    /// </summary>
    private BoostType m_BoostTypeBeingDisplayed = BoostType.ILUMINA;
    private SelectedBoostsBehaviours m_SelectedBoostsBehaviours;
    private DiamondsBehaviours m_DiamondsBehaviours;

    private void Awake()
    {
        m_SelectedBoostsBehaviours = GetComponent<SelectedBoostsBehaviours>();
        m_DiamondsBehaviours = GetComponent<DiamondsBehaviours>();
        boostSelectButton.onClick.AddListener(OnSelectBoostButtonClick);
        previousBoostButton.onClick.AddListener(OnPreviousButtonClick);
        nextBoostButton.onClick.AddListener(OnNextButtonClick);

        // Clears the selections held by BoostManager so they agree with the sibling's slot list,
        // which starts empty.
        BoostManager.UnselectAllBoosts();

        RefreshUI();
    }

    private void OnEnable()
    {
        // Connected only while enabled, so a disabled picker neither charges nor refunds.
        SelectedBoostsBehavioursBus.Connect(this, gameObject.GetInstanceID());
    }

    private void OnDisable()
    {
        SelectedBoostsBehavioursBus.Disconnect(this, gameObject.GetInstanceID());
    }

    private void OnSelectBoostButtonClick()
    {
        Debug.Log("[SelectBoostsBehaviours] - Boost Clicked: " + boostName.text);

        SoundManager.Click();

        // Process boost
        BoostData boostData = BoostManager.GetBoostData(m_BoostTypeBeingDisplayed);

        // Diamonds are only checked here. They are taken in OnBoostSelected once the selection
        // succeeds, so a selection refused for lack of a slot costs nothing.
        if (!m_DiamondsBehaviours.HasEnoughDiamonds(boostData.cost))
        {
            return;
        }

        // A displayed type that is already selected is ignored, so the same boost is not charged
        // twice.
        if (!m_SelectedBoostsBehaviours.IsBoostSelected(m_BoostTypeBeingDisplayed))
        {
            m_SelectedBoostsBehaviours.SelectBoost(m_BoostTypeBeingDisplayed);
        }
    }

    private void OnPreviousButtonClick()
    {
        SoundManager.Click();

        SelectPreviousBoostType();
        RefreshUI();
    }

    private void OnNextButtonClick()
    {
        SoundManager.Click();

        SelectNextBoostType();
        RefreshUI();
    }

    private void SelectPreviousBoostType()
    {
        // Loops until an unselected type turns up, so it would never end if every type between
        // EMPTY and __SIZE__ were selected.
        do
        {
            m_BoostTypeBeingDisplayed--;

            // EMPTY and __SIZE__ are bounds, never shown; stepping down past ILUMINA lands on
            // EMPTY and wraps to UNDO.
            if (m_BoostTypeBeingDisplayed <= BoostType.EMPTY)
            {
                m_BoostTypeBeingDisplayed = BoostType.UNDO;
            }
            else if (m_BoostTypeBeingDisplayed >= BoostType.__SIZE__)
            {
                m_BoostTypeBeingDisplayed = BoostType.ILUMINA;
            }
        } while (m_SelectedBoostsBehaviours.IsBoostSelected(m_BoostTypeBeingDisplayed));
    }

    /// <summary>
    /// Same as SelectPreviousBoostType going forward: stepping past UNDO reaches __SIZE__ and
    /// wraps to ILUMINA.
    /// </summary>
    private void SelectNextBoostType()
    {
        do
        {
            m_BoostTypeBeingDisplayed++;

            if (m_BoostTypeBeingDisplayed <= BoostType.EMPTY)
            {
                m_BoostTypeBeingDisplayed = BoostType.UNDO;
            }
            else if (m_BoostTypeBeingDisplayed >= BoostType.__SIZE__)
            {
                m_BoostTypeBeingDisplayed = BoostType.ILUMINA;
            }
        } while (m_SelectedBoostsBehaviours.IsBoostSelected(m_BoostTypeBeingDisplayed));
    }

    /// <summary>
    /// Redraws the panel for the displayed type. A selected type shows the EMPTY icon instead of
    /// its own, and the price color is left unchanged while diamonds are disabled.
    /// </summary>
    private void RefreshUI()
    {
        BoostData emptyBoostData = BoostManager.GetBoostData(BoostType.EMPTY);
        BoostData boostData = BoostManager.GetBoostData(m_BoostTypeBeingDisplayed);

        boostName.text = boostData.name;
        boostDescription.text = boostData.description;
        boostImage.sprite = !m_SelectedBoostsBehaviours.IsBoostSelected(m_BoostTypeBeingDisplayed) ? boostData.icon : emptyBoostData.icon;
        boostPrice.text = boostData.cost.ToString();

        if (m_DiamondsBehaviours.IsEnable())
        {
            boostPrice.color = m_DiamondsBehaviours.HasEnoughDiamonds(boostData.cost) ? enoughDiamonds : notEnoughDiamonds;
        }
    }

    public void OnBoostSelected(BoostType boostType)
    {
        BoostData boostData = BoostManager.GetBoostData(boostType);
        // The charge happens here, after the sibling has stored the selection and raised the
        // event.
        m_DiamondsBehaviours.SubtractDiamonds(boostData.cost);

        // Moves off the boost just taken so that the next boost on offer is an unselected one.
        SelectNextBoostType();
        RefreshUI();
    }

    public void OnBoostUnselected(BoostType boostType)
    {
        BoostData boostData = BoostManager.GetBoostData(boostType);
        // Refunds the cost and keeps the displayed type; the freed boost can be reached again by
        // stepping.
        m_DiamondsBehaviours.AddDiamonds(boostData.cost);

        RefreshUI();
    }
}
