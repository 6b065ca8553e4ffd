/*
 * Static helpers: decimal string parsing, tolerance-based equality for vectors, floats and
 * rotations, and swapping two references.
 */
using UnityEngine;

public class Utils
{
    public static int StrToInt(string str)
    {
        int value = 0;
        
        for(int i = 0; i < str.Length; i++)
        {
            // Each character adds its offset from '0' as a digit. Example: "407" goes 4, 40, 407.
            // An empty string gives 0, and characters are not checked.
            value = value * 10 + ( str[i] - '0' );
        }

        return value;
    }
    
    public const float THRESHOLD_EQUAL = 0.0001f;

    public static bool IsEqual(Vector3 a, Vector3 b, float threshold = THRESHOLD_EQUAL)
    {
        // Uses straight-line distance, so the tolerance covers all three axes together.
        return Vector3.Distance(a, b) <= threshold;
    }

    public static bool IsEqual(float a, float b, float threshold = THRESHOLD_EQUAL)
    {
        return Mathf.Abs(a - b) <= threshold;
    }

    public static bool IsEqual(Quaternion a, Quaternion b, float threshold = THRESHOLD_EQUAL)
    {
        // Quaternion.Angle returns degrees, so the threshold here is an angle in degrees.
        return Quaternion.Angle(a, b) <= threshold;
    }

    public static void Swap<T>(ref T obj1, ref T obj2)
    {
        T tempObj = obj1;
        obj1 = obj2;
        obj2 = tempObj;
    }
}
