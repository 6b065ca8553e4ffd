/*
 * Vector3 helpers: a per-component reciprocal that leaves near-zero components unchanged, and
 * uniform scaling of all three components by a float.
 */
using UnityEngine;

public static class Vector3ExtensionMethods
{
	public static Vector3 Invert (this Vector3 vector)
	{
		if (!Mathf.Approximately (vector.x, 0f))
			vector.x = 1f / vector.x;
		if (!Mathf.Approximately (vector.y, 0f))
			vector.y = 1f / vector.y;
		if (!Mathf.Approximately (vector.z, 0f))
			vector.z = 1f / vector.z;
		return vector;
	}


	public static Vector3 Scale (this Vector3 vector, float scale)
	{
		vector.x *= scale;
		vector.y *= scale;
		vector.z *= scale;
		return vector;
	}	
}
