/*
 * Default override: forces no valid play and accepts every placement; subclasses replace either
 * check.
 */
using UnityEngine;

public class GameBoardRulesOverride
{
    // Methods

    public virtual bool ForceHasValidPlay()
    {
        return false;
    }
    
    public virtual bool IsValidPlay(int x, int y, Card card)
    {
        return true;
    }
}
