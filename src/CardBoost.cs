/*
 * Obsolete static wrappers that forward lock and unlock to CardState.
 */
using UnityEngine;

[System.Obsolete]
public class CardBoost
{
    public static void locked()
    {
        CardState.Locked();
    }

    public static void unlocked()
    {
        CardState.Unlocked();
    }
		
} // end class
