/*
 * A hint-triggered boost whose first instance is exposed statically, so other code can enable or
 * disable its button.
 */
using UnityEngine;


public class BoostBestPlay : Boost
{
    public static BoostBestPlay instance { get; private set; }

    new void Awake() {
        // Only the first Awake claims the instance, so later copies can't be reached through
        // enable or disable.
        if (instance == null) {
            instance = this;
        }

        base.Awake();
    }

    public static void enable() {
        if (instance) {
            // Enabling still needs at least one use left.
            instance.SetClickable (instance.m_ItemRemaining > 0);
        }
    }

    public static void disable() {
        if (instance) {
            instance.SetClickable (false);
        }
    }

    protected override BoostActivationType GetActivationType() {
        return BoostActivationType.OnHint;
    }

    protected override void OnBoostSelected()
    {
        MelveviaState.current_move (MelveviaState.Move.BOOST_BEST_PLAY);
        SoundManager.BoostClick();
        UpdateItemUsed();
        disable();
    }
}
