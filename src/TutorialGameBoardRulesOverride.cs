/*
 * Forces a valid play to exist and accepts a placement only at the stored cell. For example, with
 * x=2 and y=1 only (2,1) passes, whatever the card.
 */
using UnityEngine;

public class TutorialGameBoardRulesOverride : GameBoardRulesOverride
{
    public int x, y;
    
    // Methods
    
    public override bool ForceHasValidPlay()
    {
        return true;
    }

    public override bool IsValidPlay(int x, int y, Card card)
    {
        return this.x == x && this.y == y;
    }
}
