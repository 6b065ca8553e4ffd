/*
 * Selecting this boost starts next-card mode, an undo refreshes the mode and a placed card ends
 * it; the boost ignores other boosts' selections, so they never reset its state.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostNextCard : Boost
{
    protected override void OnBoostSelected()
    {
        base.OnBoostSelected();

        MelveviaState.current_move(MelveviaState.Move.BOOST_NEXT_CARD);
        SoundManager.BoostClick();
        UpdateItemUsed();
        SetClickable (false);

        MelveviaState.begin_next_card();
    }

    public override void OnBoostSelected(Boost selectedBoost) {
    }

    public override void OnUndo() {
        base.OnUndo();
        MelveviaState.update_next_card();
    }

    public override void OnCardPlaced() {
        base.OnCardPlaced();
        MelveviaState.end_next_card();
    }
}
