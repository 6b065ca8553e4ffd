/*
 * Moves a value partway toward each assigned target, with the step set by frame time and a speed
 * that has a floor.
 */
using UnityEngine;

public class AnimFloat
{
    public float target
    {
        // The fraction is Time.deltaTime * m_Speed, clamped to 0..1 and eased. Example: 0.016 * 10
        // = 0.16 eases to about 0.069, so the value covers about 7% of the gap per assignment.
        set { currentValue = Mathf.SmoothStep(currentValue, value, Time.deltaTime * m_Speed); }
    }

    public float speed
    {
        set { m_Speed = value > 0.01f ? value : 0.01f; }
    }
    
    public float currentValue { get; private set; }
    private float m_Speed = 10f;

    public AnimFloat(float intialValue)
    {
        currentValue = intialValue;
    }
}
