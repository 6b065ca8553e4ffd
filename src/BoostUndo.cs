/*
 * An undo boost limited to m_NumUndosConsecutiveAllowed uses between card placements. Each
 * selection spends an item and one consecutive credit and then calls MelveviaState.Undo.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostUndo : Boost
{
	private int 		m_CurrentNumUndosConsecutive;
    [SerializeField]
    private int         m_NumUndosConsecutiveAllowed = 1;

    protected new void Awake()
	{
        base.Awake();

        m_CurrentNumUndosConsecutive = m_NumUndosConsecutiveAllowed;
        // The button starts disabled whatever uses remain, until an undo-enabled event refreshes
        // it.
        SetClickable(false);
	}

    protected override bool IsClickable() {
        return base.IsClickable() && m_CurrentNumUndosConsecutive > 0 && MelveviaState.IsUndoEnabled();
    }

	protected override void OnBoostSelected()
	{
        MelveviaState.current_move(MelveviaState.Move.BOOST_UNDO);
        SoundManager.BoostClick();

        UpdateItemUsed();

        m_CurrentNumUndosConsecutive--;
        if (m_CurrentNumUndosConsecutive <= 0) {
            SetClickable(false);
        }

		MelveviaState.Undo();
		
	}

    public override void OnCardPlaced() {
        // The credits are refilled before base.OnCardPlaced so that its clickability check sees
        // the new count.
        m_CurrentNumUndosConsecutive = m_NumUndosConsecutiveAllowed;
        base.OnCardPlaced();
    }
}
