/*
 * Carries a floating message's contents, plus the callback that is told whether OK closed it.
 */
using System;
using UnityEngine;

public class FloatingMessageParams
{
    public string title;
    public string message;
    public Sprite icon;
    public string buttonMessage;
    public Sprite buttonIcon;
    // @params: IsOkButtonClicked
    public Action<bool> onEndAction;
    public bool hasButtonMessage = true;
}
