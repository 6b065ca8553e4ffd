/*
 * Base MonoBehaviour with empty protected Awake, OnEnable and OnDisable; subclasses can hide them
 * and call through base.
 */
using UnityEngine;

public class UISlotBehaviour : MonoBehaviour
{
    protected void Awake()
    {
    }

    protected void OnEnable()
    {
    }

    protected void OnDisable()
    {
    }
}
