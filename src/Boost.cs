/*
 * Runs a boost button with three states: it counts uses and reacts to game-state events that
 * arrive through the bus. AttachToUISlot wires up a slot's label, image and button. A click from
 * None makes this the current boost and selects it, and an Immediate boost is also activated at
 * once. A click while Selected deselects it. Subclasses supply the effects through the OnBoost
 * hooks and choose the activation type. Awake connects to the bus and OnDestroy disconnects from
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Boost : MonoBehaviour, MelveviaStateBus.IHandler
{
    /// <summary>
    /// A boost stays in None until it is clicked, becomes Selected after the click, and becomes
    /// Activated once its trigger fires; while Activated, IsClickable refuses further clicks.
    /// </summary>
    protected enum BoostState {
        None,
        Selected,
        Activated
    };

    /// <summary>
    /// This picks the event that turns a Selected boost into Activated: the click itself,
    /// OnCardPlaced or OnShowHintCards.
    /// </summary>
    protected enum BoostActivationType {
        Immediate,
        OnCardPlacement,
        OnHint
    };

    protected BoostState    	m_State;
	/// <summary>
	/// Each use moves one unit from remaining to used, and each undo moves it back.
	/// </summary>
	protected int				m_ItemRemaining;
	protected int				m_ItemUsed;

    protected Text  label;
    protected Image icon;
    protected Button backgroundButton;

    public virtual void AttachToUISlot(BoostUISlot boostUISlot) {

        label = boostUISlot.label;
        icon = boostUISlot.image;
        backgroundButton = boostUISlot.clickButton;

        if (backgroundButton) {
            backgroundButton.onClick.AddListener(ClickListener);
        }

        UpdateLabel();
    }

    protected void Awake()
    {
        EBus<MelveviaStateBus.IHandler,MelveviaStateBus.Traits>.Connect(this);
        m_ItemRemaining = 3;
        m_ItemUsed = 0;
        UpdateLabel();
    }

    protected void UpdateLabel() {
        if (label != null) {
            // D1 pads each number to at least one digit, so 0 used of 3 shows "0/3".
            label.text = string.Format("{0:D1}/{1:D1}", m_ItemUsed, m_ItemRemaining);
        }
    }

    protected virtual BoostActivationType GetActivationType() {
        return BoostActivationType.Immediate;
    }
    private void ClickListener()
    {
        if (!IsClickable()) {
            return;
        }

        if (m_State == BoostState.None) {
            // The current boost is registered before SelectBoost runs, so subclass OnBoostSelected
            // hooks already see it set.
            MelveviaState.SetCurrentBoost(this);
            SelectBoost();

            if (GetActivationType() == BoostActivationType.Immediate) {
                ActivateBoost();               
            }
        } else if (m_State == BoostState.Selected) {
            DeselectBoost();
        }
    }

    private void SelectBoost()
    {
        m_State = BoostState.Selected;	

		OnBoostSelected();
    }

    public virtual void DeselectBoost()
    {
        m_State = BoostState.None;

		OnBoostDeselected();
    }

    private void ActivateBoost()
    {
        m_State = BoostState.Activated;
        OnBoostActivated();
    }

    public virtual bool IsActivated() {
        return m_State == BoostState.Activated;
    }

	protected void UpdateItemUsed()
	{
		m_ItemUsed++;
		m_ItemRemaining--;

        UpdateLabel();
	}

	protected void UndoItemUsed()
	{
		m_ItemUsed--;
		m_ItemRemaining++;

        UpdateLabel();
	}

    protected virtual bool IsClickable() {
		return m_ItemRemaining > 0 && !IsActivated();
    }

    protected void SetClickable(bool clickable) {
        if (backgroundButton) {
            backgroundButton.interactable = clickable;
        }
    }

	protected virtual void OnBoostSelected() {
	}

    protected virtual void OnBoostDeselected() {
		UndoItemUsed();
    }

    protected virtual void OnBoostActivated() {
    }

    // Called for every other boost Selected
    public virtual void OnBoostSelected(Boost selectedBoost) {
        // The bus delivers a selection to every boost, including the chosen one, which keeps its
        // state; every other boost drops back to None and refreshes its button.
        if (selectedBoost == this) {
            return;
        }

        m_State = BoostState.None;
        SetClickable(IsClickable());
    }

    public virtual void OnShowHintCards() {
        if (m_State == BoostState.Selected && GetActivationType () == BoostActivationType.OnHint) {
            ActivateBoost ();
        }
    }

    public virtual void OnHideHintCards() {
    }

    public virtual void OnUndoEnabled() {
        SetClickable(IsClickable());
    }

    public virtual void OnUndo() {
    }

    public virtual void OnUndoDisabled() {
        SetClickable(IsClickable());
    }

    public virtual void OnCardPlaced() {
        if (m_State == BoostState.Selected && GetActivationType () == BoostActivationType.OnCardPlacement) {
            ActivateBoost ();
        }

        // Every placement resets the state to None, even one that activated the boost just above.
        m_State = BoostState.None;
        SetClickable(IsClickable());
    }

    void OnDestroy() {
        EBus<MelveviaStateBus.IHandler,MelveviaStateBus.Traits>.Disconnect(this);
    }
}
