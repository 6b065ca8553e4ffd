/*
 * Cubic Hermite curve between two points with tangents, defined in a local curve space and placed
 * in world space by position, orientation, scale and length. The WS properties convert the control
 * points and tangents through that transform on get and set. Evaluate and EvaluateTangent work in
 * curve space and can ease t with SmoothStep. EvaluateWS applies the transform to the raw t
 * without easing. EvaluateOrientation builds a rotation from the tangent, upDir and a roll
 * interpolated between startRoll and endRoll.
 */
using UnityEngine;

[System.Serializable]
public class HermiteCurve {

	//Control points
	public Vector3 startPoint;
	public Vector3 endPoint;
	public Vector3 startTangent;
	public Vector3 endTangent;
	public float startRoll;
	public float endRoll;
	/// <summary>
	/// Reference up vector from which EvaluateOrientation builds its side and up axes.
	/// </summary>
	public Vector3 upDir = new Vector3(0,1,1);
	
	//Transform
	[HideInInspector]
	public Vector3 position = new Vector3(0, 0, 0);
	[HideInInspector]
	public Quaternion orientation = Quaternion.identity;
	[HideInInspector]
	public Vector3 scale = new Vector3(1, 1, 1);
	[HideInInspector]
	public float length = 1.0f;
	
	//Interpolation
	public bool smoothInterpolation;

	//Application space to curve space

	public Vector3 startPointWS
	{
		get{ return TransformPoint(startPoint); }
		set{ startPoint = InverseTransformPoint(value); }
	}
	public Vector3 endPointWS
	{
		get{ return TransformPoint(endPoint); }
		set{ endPoint = InverseTransformPoint(value); }
	}
	public Vector3 startTangentWS
	{
		get{ return TransformDirection(startTangent); }
		set{ startTangent = InverseTransformDirection(value); }
	}
	public Vector3 endTangentWS
	{
		get{ return TransformDirection(endTangent); }
		set{ endTangent = InverseTransformDirection(value); }
	}
	//Evaluation
	//-World space
	public Vector3 EvaluateWS(float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		// Hermite basis: at t=0 the sum is startPoint and at t=1 it is endPoint. endTangent enters
		// negated, so the curve's derivative at the end equals -endTangent.
		Vector3 A = (2.0f * t3 - 3.0f * t2 + 1.0f) * startPoint +
			(t3 - 2.0f * t2 + t) * startTangent;
		Vector3 B = (-2.0f * t3 + 3.0f * t2) * endPoint +
			(t3 - t2) * -endTangent;
		Vector3 p = (A+B) * length;
		p.Scale(scale);
		return orientation * p + position;
	}
	public Vector3 Evaluate(float t) {
		// SmoothStep changes how fast the curve is traversed, not the path it follows.
		t = smoothInterpolation ? SmoothStep(0, 1, t) : t;
        float t2 = t * t;
		float t3 = t2 * t;
		Vector3 A = (2.0f * t3 - 3.0f * t2 + 1.0f) * startPoint +
			(t3 - 2.0f * t2 + t) * startTangent;
		Vector3 B = (-2.0f * t3 + 3.0f * t2) * endPoint +
			(t3 - t2) * -endTangent;
		return A + B;
	}
	public Vector3 EvaluateTangent(float t)
	{
		t = smoothInterpolation ? SmoothStep(0, 1, t) : t;
        float t2 = t * t;
		// Derivative of Evaluate's polynomial: it equals startTangent at t=0 and -endTangent at
		// t=1. The result is normalized, so a zero derivative gives the zero vector.
		Vector3 a = 6f * (t2 - t) * startPoint +
		            (3f * t2 - 4f * t + 1f) * startTangent;
		Vector3 b = -6f * (t2 - t) * endPoint +
		            (3f * t2 - 2f * t) * -endTangent;
		return (a+b).normalized;
	}

	public Quaternion EvaluateOrientation(float t)
	{
		// EvaluateTangent eases t itself; the eased parameter here is for the roll only.
		float s = smoothInterpolation ? SmoothStep(0, 1, t) : t;
		Vector3 forward = EvaluateTangent(t);
		Vector3 curvSide = Vector3.Cross(upDir, forward).normalized;
		Vector3 curvUp = Vector3.Cross(forward, curvSide).normalized;
		// Roll is interpolated in degrees and then converted. Example: startRoll 0 and endRoll 90
		// at s=0.5 give 45°, so up = 0.707·curvUp + 0.707·curvSide.
		float roll = Mathf.Lerp(startRoll, endRoll, s) * Mathf.Deg2Rad;
		float cos = Mathf.Cos(roll);
		float sin = Mathf.Sin(roll);
		Vector3 up = cos * curvUp + sin * curvSide;
		return Quaternion.LookRotation(EvaluateTangent(t), up);
	}
	//Smoothing function
	private float SmoothStep(float a, float b, float t)
	{
		// Values below a are clamped to 0 and values at or above b to 1. Example with a=0, b=1,
		// t=0.25: 0.0625·2.5 = 0.15625.
		if (t<a)
			return 0.0f;
		else
		if (t>=b)
			return 1.0f;
		t = (t-a)/(b-a);
		return t*t*(3.0f-2.0f*t);
	}
	
	//Space transformation
	private Vector3 TransformPoint(Vector3 point)
	{
		// Order: multiply by length, then the per-axis scale, then rotate, then translate; the
		// inverse undoes these steps in reverse order.
		Vector3 p = point * length;
		p.Scale(scale);
		return orientation * p + position;
	}
	private Vector3 InverseTransformPoint(Vector3 point)
	{
		Vector3 p = Quaternion.Inverse(orientation) * ( point - position ) / length;
		p = Vector3.Scale( p, new Vector3( 1.0f/scale.x,
		                                  1.0f/scale.y,
		                                  1.0f/scale.z ) ); 
		return p;
	}
	private Vector3 TransformDirection(Vector3 direction)
	{
		// Directions go through the same length, scale and rotation as points, but not the
		// position offset.
		Vector3 d = direction * length;
		d.Scale(scale);
		return orientation * d;
	}
	private Vector3 InverseTransformDirection(Vector3 direction)
	{
		Vector3 d = Quaternion.Inverse(orientation) * direction;
		d = Vector3.Scale(d, new Vector3 (1.0f/scale.x,
		                                  1.0f/scale.y,
		                                  1.0f/scale.z) );
		return d/length; 
	}
}
