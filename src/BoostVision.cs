/*
 * Uses start at 25; each card placed spends one and each undo returns one.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostVision : Boost
{

	new void Awake()
	{
        base.Awake();
        m_ItemRemaining = 25;
	}

    public override void OnUndo() {
        base.OnUndo();
        UndoItemUsed();
    }

    public override void OnCardPlaced() {
        base.OnCardPlaced();
        UpdateItemUsed();
    }
}
