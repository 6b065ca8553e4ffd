/*
 * Shows up to three selected boosts in slot images and removes one when its slot button is
 * clicked. The local list keeps the order shown in the slots, while BoostManager holds the
 * selection state and decides capacity. Each change updates both, redraws, and raises an event on
 * SelectedBoostsBehavioursBus addressed by this GameObject's instance id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectedBoostsBehaviours : MonoBehaviour
{
    [Header("Boosts Images References")]
    public Image firstBoostImage;
    public Image secondBoostImage;
    public Image thirdBoostImage;

    [Header("Boosts Buttons References")]
    public Button firstBoostButton;
    public Button secondBoostButton;
    public Button thirdBoostButton;

    /// <summary>
    /// Kept in selection order. Removing an entry shifts the later ones down a slot: [A, B, C] with
    /// the first slot clicked becomes [B, C], and the third slot then shows EMPTY.
    /// </summary>
    private readonly List<BoostType> m_BoostsSelected = new List<BoostType>();

    private void Awake()
    {
        firstBoostButton.onClick.AddListener(() => { RemoveBoostInIndex(0); });
        secondBoostButton.onClick.AddListener(() => { RemoveBoostInIndex(1); });
        thirdBoostButton.onClick.AddListener(() => { RemoveBoostInIndex(2); });
    }

    public void SelectBoost(BoostType boostType)
    {
        // Capacity is decided by BoostManager, not by this list's count; when there is no room
        // this logs and raises no event.
        if (!HasEmptySlot())
        {
            Debug.LogError("[SelectedBoostsBehaviours] Unable to select boost " + boostType + ". Not enough room.");
            return;
        }

        m_BoostsSelected.Add(boostType);
        BoostManager.SelectBoost(boostType);
        RefreshUI();

        SelectedBoostsBehavioursBus.Event(gameObject.GetInstanceID(), SelectedBoostsBehavioursBus.Events.OnBoostSelected, boostType);
    }

    public bool IsBoostSelected(BoostType boostType)
    {
        return BoostManager.IsSelected(boostType);
    }

    public bool HasEmptySlot()
    {
        return BoostManager.HasEmptySlot();
    }

    private void RemoveBoostInIndex(int index)
    {
        // Clicking an empty slot does nothing, not even the click sound.
        if (m_BoostsSelected.Count <= index)
        {
            return;
        }

        SoundManager.Click();

        BoostType boostType = m_BoostsSelected[index];
        m_BoostsSelected.RemoveAt(index);
        BoostManager.UnselectBoost(boostType);

        RefreshUI();

        SelectedBoostsBehavioursBus.Event(gameObject.GetInstanceID(), SelectedBoostsBehavioursBus.Events.OnBoostUnselected, boostType);
    }

    private void RefreshUI()
    {
        // Slot 1
        BoostType boostType = m_BoostsSelected.Count > 0 ? m_BoostsSelected[0] : BoostType.EMPTY;
        // Slots past the end of the list show the EMPTY boost icon.
        firstBoostImage.sprite = BoostManager.GetBoostData(boostType).icon;

        // Slot 2
        boostType = m_BoostsSelected.Count > 1 ? m_BoostsSelected[1] : BoostType.EMPTY;
        secondBoostImage.sprite = BoostManager.GetBoostData(boostType).icon;

        // Slot 3
        boostType = m_BoostsSelected.Count > 2 ? m_BoostsSelected[2] : BoostType.EMPTY;
        thirdBoostImage.sprite = BoostManager.GetBoostData(boostType).icon;
    }
}
