/*
 * Serializable record of one boost's text, icon, activation sound, duration and cost.
 */
using UnityEngine;

[System.Serializable]
public class BoostData
{
    public string name;
    public string description;
    public Sprite icon;
    public AudioClip activationSfx;
    
    public int duration;
    public int cost;
}
