/*
 * Extends the UI Button so color tint, sprite swap and animation transitions can be combined, each
 * switched by its own flag. DoStateTransition replaces the base transition. It picks the target
 * values for the new state, then holds the Pressed look for pressedAnimationDuration before
 * switching to Highlighted, and blocks highlighting while that timer runs. A click also schedules
 * onPostClick for the same duration later, and it fires only if the button is still active and
 * interactable.
 */
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ButtonMultiTransition : Button
    {
        [Tooltip("Set whether sprite swap transition should be applied.")]
        public bool spriteSwapEnabled;

        [Tooltip("Set whether animation transition should be applied.")]
        public bool animationEnabled;
        
        [Tooltip("Set whether color tint transition should be applied.")]
        public bool colorTintEnabled = true;

        public float pressedAnimationDuration = 0.3f;

        /// <summary>
        /// There are two timers: one holds the pressed look, and the other delays onPostClick.
        /// OnDestroy clears both.
        /// </summary>
        private readonly TimerHandler m_TimerHandler = new TimerHandler(); 
        private readonly TimerHandler m_OnPostClickTimerHandler = new TimerHandler(); 

        public ButtonClickedEvent onPostClick = new ButtonClickedEvent();

        protected override void Awake()
        {
            base.Awake();
            // The base transition is set from colorTintEnabled alone; the sprite and animation
            // flags don't change it.
            transition = colorTintEnabled ? Transition.ColorTint : Transition.None;
        }
        protected override void OnDestroy()
        {
            TimerManager.ClearTimer (m_TimerHandler);
            TimerManager.ClearTimer (m_OnPostClickTimerHandler);
            base.OnDestroy();
        }
        public override void OnPointerClick(PointerEventData eventData)
        {
            // onPostClick runs pressedAnimationDuration seconds after the click. PostPress checks
            // the button again at that point, since it may have been disabled in the meantime.
            TimerManager.SetTimer (m_OnPostClickTimerHandler, PostPress, pressedAnimationDuration);
            base.OnPointerClick (eventData);
        }
        private void PostPress()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            onPostClick.Invoke();
        }
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            // This is ugly but I'm overwritting Button code to add functionality without copying basically the same code.
            // Therefore I need to know on the current state how the base call is going to handle the transition so the super 
            // method can be safety called and access to the parent's private methods. This is not so elegant way to do this but 
            // is the easiest, as UI Button is the only one implementing the state transitions.
            if (state == SelectionState.Highlighted && m_TimerHandler.IsValid()) 
            {
                return; // Avoid highlighting after clicking.
            }
            // The target values follow the base Button's settings for each state. Normal uses no
            // sprite, so the override is cleared and the image's own sprite shows again.
            Color tintColor;
            Sprite transitionSprite;
            string triggerName;
            switch (state)
            {
            case SelectionState.Normal:
                tintColor = colors.normalColor;
                transitionSprite = null;
                triggerName = animationTriggers.normalTrigger;
                break;
            case SelectionState.Highlighted:
                tintColor = colors.highlightedColor;
                transitionSprite = spriteState.highlightedSprite;
                triggerName = animationTriggers.highlightedTrigger;
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                transitionSprite = spriteState.pressedSprite;
                triggerName = animationTriggers.pressedTrigger;
                break;
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                transitionSprite = spriteState.disabledSprite;
                triggerName = animationTriggers.disabledTrigger;
                break;
            // Any other state falls back to black, no sprite and an empty trigger, which
            // TriggerAnimation ignores.
            default:
                tintColor = Color.black;
                transitionSprite = null;
                triggerName = string.Empty;
                break;
            }

            // Entering Pressed restarts the hold timer. When it fires, the handler is invalidated
            // first so the Highlighted check above no longer blocks, then Highlighted is applied.
            // With 0.3s, a press shows the pressed look for 0.3s and then the highlight.
            if (state == SelectionState.Pressed)
            {
                if (TimerManager.IsTimerSet(m_TimerHandler)) 
                {
                    TimerManager.ClearTimer (m_TimerHandler);
                }
                TimerManager.SetTimer(m_TimerHandler, () => 
                    {
                         m_TimerHandler.Invalidate();
                         DoStateTransition(SelectionState.Highlighted, instant);
                    }, pressedAnimationDuration);
            }
            else if (m_TimerHandler.IsValid())
            {
                // Any other state cancels a pending hold, so the timer won't switch to Highlighted
                // later.
                TimerManager.ClearTimer (m_TimerHandler);
            }

            // An inactive object gets no visual change, even though the timer handling above still
            // ran.
            if (gameObject.activeInHierarchy)
            {
                if (colorTintEnabled)
                {
                    // colorMultiplier scales all four channels: white at 1.5 becomes (1.5, 1.5,
                    // 1.5, 1.5) before the cross-fade.
                    StartColorTween(tintColor * colors.colorMultiplier, instant);
                }
                if (spriteSwapEnabled)
                {
                    DoSpriteSwap(transitionSprite);
                }
                if (animationEnabled)
                {
                    TriggerAnimation(triggerName);
                }
            }
        }
        protected void StartColorTween(Color targetColor, bool instant)
        {
            if (targetGraphic == null)
            {
                return;
            }
            // An instant transition uses zero duration, and otherwise fadeDuration is used. The
            // two true arguments ignore time scale and include alpha.
            targetGraphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
        }
        protected void DoSpriteSwap(Sprite newSprite)
        { 
            if (image == null)
            {
                return;
            }
            image.overrideSprite = newSprite;
        }
        protected void TriggerAnimation(string triggername)
        {
            if (animator == null || !animator.isActiveAndEnabled || (animator.runtimeAnimatorController == null) || String.IsNullOrEmpty(triggername))
            {
                return;
            }
            // Clearing all four triggers first stops a stale trigger from firing after the new
            // one.
            animator.ResetTrigger(animationTriggers.normalTrigger);
            animator.ResetTrigger(animationTriggers.pressedTrigger);
            animator.ResetTrigger(animationTriggers.highlightedTrigger);
            animator.ResetTrigger(animationTriggers.disabledTrigger);

            animator.SetTrigger(triggername);
        }
    }
}
