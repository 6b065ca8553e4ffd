/*
 * Selecting this boost adds extra cards, spends one use and turns undo off; the boost stays
 * clickable only while uses remain and the state reports enough cards.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostExtraCards : Boost
{
	// protected methods

	protected override void OnBoostSelected()
	{
        MelveviaState.current_move(MelveviaState.Move.BOOST_EXTRA_CARDS);
        SoundManager.BoostClick();
		MelveviaState.extra_cards();
		
		UpdateItemUsed();
        SetClickable (m_ItemRemaining > 0 && MelveviaState.has_enough_cards ());
		MelveviaState.DisableUndo();
	}

    protected override bool IsClickable() {
        return base.IsClickable() && MelveviaState.has_enough_cards ();
    }

} // end class
