/*
 * A hint-triggered boost that spends one use when selected and turns its button off.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostIlumina : Boost
{
    protected override BoostActivationType GetActivationType() {
        return BoostActivationType.OnHint;
    }
    protected override void OnBoostSelected()
    {
        MelveviaState.current_move (MelveviaState.Move.BOOST_ILUMINA);
        SoundManager.BoostClick();
		UpdateItemUsed();
        SetClickable (false);
    }
}
