/*
 * Holds the player's name, diamond count, decks and skins in static fields, so every caller shares
 * one copy and no instance is needed.
 */
using System.Collections.Generic;

using UnityEngine;


public class CurrentUser : MonoBehaviour
{
    public static string user_name;
    public static int diamonds;
    public static List<string> decks = new List<string>();
    public static List<string> skins = new List<string>();


    public static int GetDiamonds()
    {
        return diamonds;
    }

    public static void SetDiamonds(int _diamonds)
    {
        diamonds = _diamonds;
    }

    public static string GetName()
    {
        return user_name;
    }

    public static void SetName(string name)
    {
        user_name = name;
    }
    /// <summary>
    /// Returns the live list itself, so a caller's changes show up here.
    /// </summary>
    public static List<string> GetDeck()
    {
        return decks;
    }

    /// <summary>
    /// Appends rather than replaces, so repeated calls grow the list and keep duplicates.
    /// </summary>
    public static void  SetDeck(string deck)
    {
        decks.Add(deck);
    }
    
    public static List<string> GetSkin()
    {
        return skins;
    }

    public static void SetSkin(string skin)
    {
        skins.Add(skin);
    }
}
