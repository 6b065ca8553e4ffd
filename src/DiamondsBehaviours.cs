/*
 * Shows the diamond balance as the backend value plus a local pending change. Callers add or spend
 * against that sum, and CommitChanges sends the pending change to the backend. The label updates
 * on each change and on user info bus events, unless explicitRefreshUIOnly leaves updates to
 * explicit RefreshUI calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiamondsBehaviours : MonoBehaviour, UserInfoBus.IHandler
{
    [Header("UI References")]
    public Image background;

    public Text numberDiamondsText;

    [Header("Custom Settings")]
    [Tooltip("If this option is marked, the UI will be updated only by an explicit request (a call to 'RefreshUI' method). Otherwise, the UI will be refreshed whenever the user's info is changed.")]
    public bool explicitRefreshUIOnly;

    /// <summary>
    /// Holds the local change not yet sent: it grows with additions and shrinks with spends.
    /// CommitChanges resets it to zero.
    /// </summary>
    private int m_AmoutToChange;

    /// <summary>
    /// The label keeps the placeholder text until the backend is Ready. Connecting to the bus first
    /// means later info changes can still refresh it.
    /// </summary>
    private void OnEnable()
    {
        numberDiamondsText.text = "Contacting";

        UserInfoBus.Connect(this);

        if (Backend.CurrentState == Backend.State.Disconnected)
        {
            background.gameObject.SetActive(false);
        }

        if (Backend.CurrentState == Backend.State.Ready)
        {
            RefreshUI();
        }
    }

    private void OnDisable()
    {
        UserInfoBus.Disconnect(this);
    }

    public bool IsEnable()
    {
        return Backend.CurrentState == Backend.State.Ready;
    }

    /// <summary>
    /// Example: a backend balance of 100 with a pending change of -30, checked against 80, gives 70
    /// &gt;= 80, which is false.
    /// </summary>
    public bool HasEnoughDiamonds(int amoutDiamonds)
    {
        return Backend.UserInfoService.userInfo.numDiamonds + m_AmoutToChange >= amoutDiamonds;
    }

    public bool AddDiamonds(int amountDiamonds)
    {
        m_AmoutToChange += amountDiamonds;

        if (explicitRefreshUIOnly == false)
        {
            RefreshUI();
        }

        return true;
    }

    /// <summary>
    /// When the sum is below the amount, the method returns false without changing anything. For a
    /// non-negative amount, a spend therefore cannot take the shown total below zero.
    /// </summary>
    public bool SubtractDiamonds(int amountDiamonds)
    {
        if (Backend.UserInfoService.userInfo.numDiamonds + m_AmoutToChange < amountDiamonds)
        {
            return false;
        }

        m_AmoutToChange -= amountDiamonds;

        if (explicitRefreshUIOnly == false)
        {
            RefreshUI();
        }

        return true;
    }

    public void CommitChanges()
    {
        // The delta is cleared before the request; a failed AddCurrency call logs the error and
        // puts the amount back as pending, so the next commit sends it again.
        var amountToAdd = m_AmoutToChange;
        m_AmoutToChange = 0;

        Backend.UserInfoService.AddCurrency(
            amountToAdd,
            () => { Debug.Log("[DiamondsBehavirous] CommitChanges succeded."); },
            (error) =>
            {
                AddDiamonds(amountToAdd);
                Debug.LogError(error);
            });
    }

    public void RefreshUI()
    {
        numberDiamondsText.text = (Backend.UserInfoService.userInfo.numDiamonds + m_AmoutToChange).ToString();
    }

    #region UserInfoBus events

    public void OnAccountIdChange()
    {
    }

    public void OnNameChange()
    {
    }

    public void OnPhotoChange()
    {
    }

    public void OnNumDiamondsChange()
    {
        if (!explicitRefreshUIOnly)
        {
            RefreshUI();
        }
    }

    public void OnDecksChange()
    {
    }
    
    public void OnInfoChange()
    {
        if (!explicitRefreshUIOnly)
        {
            RefreshUI();   
        }
    }

    #endregion
}
