/*
 * Asset holding a user's id and name strings.
 */
using UnityEngine;

public class UserProfile : ScriptableObject
{
    public string Id;
    public string Name;
}
