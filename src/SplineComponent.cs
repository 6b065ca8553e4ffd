/*
 * Holds the Hermite curve segments that a spline follower evaluates.
 */
using UnityEngine;

public class SplineComponent : MonoBehaviour
{
	public HermiteCurve[] segments;
}
