/*
 * Holds a user's account, name, photo, diamond count and deck list. Each setter stores its value,
 * but events go out only when this object is the one held by Backend.UserInfoService.userInfo. In
 * that case the setter broadcasts a field-specific UserInfoBus event and then OnInfoChange; copies
 * held for other users change silently. The photo sprite is loaded lazily from CachedContent by
 * photoUrl, with a bundled default picture as the fallback.
 */
using UnityEngine;

/// <summary>
/// User info structure contains relevant.
/// Facebook or Google user information which
/// can be used by the GUI.
/// </summary>
public class UserInfo
{
    private string m_accountId;
    private string m_firstName;
    private string m_lastName;
    private string m_photoUrl;
    private int m_numDiamonds;
    /// <summary>
    /// The list is stored by reference, so changing its contents in place raises no event; only
    /// assigning a new list does.
    /// </summary>
    private System.Collections.Generic.List<int> m_decks;

    public string accountId
    {
        get { return m_accountId; }
        set
        {
            m_accountId = value;
            // This compares references, so a different UserInfo with equal fields raises nothing.
            if (Backend.UserInfoService.userInfo == this)
            {
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnAccountIdChange);
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnInfoChange);
            }
        }
    }

    public string firstName
    {
        get { return m_firstName; }
        set
        {
            m_firstName = value;
            if (Backend.UserInfoService.userInfo == this)
            {
                // First and last name share OnNameChange, so listeners can't tell which part
                // changed.
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnNameChange);
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnInfoChange);
            }
        }
    }

    public string lastName
    {
        get { return m_lastName; }
        set
        {
            m_lastName = value;
            if (Backend.UserInfoService.userInfo == this)
            {
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnNameChange);
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnInfoChange);
            }
        }
    }

    public string photoUrl
    {
        get { return m_photoUrl; }
        set
        {
            m_photoUrl = value;
            if (Backend.UserInfoService.userInfo == this)
            {
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnPhotoChange);
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnInfoChange);
            }
        }
    }

    public int numDiamonds
    {
        get { return m_numDiamonds; }
        set 
        {
            m_numDiamonds = value;
            if (Backend.UserInfoService.userInfo == this)
            {
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnNumDiamondsChange);
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnInfoChange);
            }
        }
    }

    public System.Collections.Generic.List<int> decks
    {
        get { return m_decks; }
        set 
        {
            m_decks = value;
            if (Backend.UserInfoService.userInfo == this)
            {
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnDecksChange);
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnInfoChange);
            }
        }
    }
    
    /// <summary>
    /// While this is null the getter tries the cache again on each read.
    /// </summary>
    private Sprite m_photo;
    public Sprite photo
    {
        get 
        {
            // Once filled, m_photo is kept even if photoUrl changes later; only assigning photo,
            // including null, makes the next read reload it.
            if (m_photo == null)
            {
                if (CachedContent.IsSpriteCached (photoUrl))
                {
                    m_photo = CachedContent.LoadSprite (photoUrl);
                }
                else
                {
                    // The default picture is used when the URL has no cached sprite.
                    m_photo = Resources.Load<Sprite> ("Images/DefaultProfilePicture");
                }
            }
            return m_photo; 
        }
        set 
        { 
            m_photo = value;
            // Assigning null skips the cache save but still broadcasts, and the next read reloads
            // from the cache or the default.
            if (m_photo != null)
            {
                // The sprite is saved under the current photoUrl, so photoUrl has to be set before
                // photo for the cache key to match.
                CachedContent.SaveSprite (photoUrl, m_photo);
            }
            
            if (Backend.UserInfoService.userInfo == this)
            {
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnPhotoChange);
                EBus<UserInfoBus.IHandler, UserInfoBus.Traits>.Broadcast(UserInfoBus.Events.OnInfoChange);
            }
        }
    }
}
