/*
 * Moves an actor along the first segment of a spline over duration seconds, taking local position
 * from the curve and local rotation from three angle curves. Update advances time through Tick,
 * while FixPosition and SetInverted call Tick with zero to apply the current pose immediately.
 */
using System;
using UnityEngine;

[RequireComponent(typeof (SplineComponent))]
public class SplineFollowerActor : Actor
{
	public System.Action<SplineFollowerActor,float> onUpdate;
	public System.Action<SplineFollowerActor> onComplete;

	public bool autoDestruct = true;

	public float duration = 1f;

	public AnimationCurve xAngle = AnimationCurve.Linear(0f,0f,1f,0f);
	public AnimationCurve yAngle = AnimationCurve.Linear(0f,0f,1f,0f);
	public AnimationCurve zAngle = AnimationCurve.Linear(0f,0f,1f,0f);

    protected SplineComponent	m_Spline;
	protected float				m_ElapsedTime;
    protected bool              m_Inverted = false;

	protected void Awake()
	{
		m_Spline = GetComponent<SplineComponent>();
		m_ElapsedTime = 0f;
	}

    public void FixPosition()
    {
        this.Tick(0);
    }

	protected void Update()
	{
		this.Tick( Time.deltaTime );
	}

	void Tick(float deltaTime)
	{
		if( m_Spline == null )
		{
			m_Spline = GetComponent<SplineComponent>();
			if( m_Spline == null )
				return;
		}

		m_ElapsedTime += deltaTime;
		m_ElapsedTime = Mathf.Clamp( m_ElapsedTime, 0, this.duration );

		// Inverted runs evaluate from the end: with duration 2 and 0.5 s elapsed, the curve is
		// read at 1.5 / 2 = 0.75.
		var l_Evaluate = ( !m_Inverted ? m_ElapsedTime : this.duration - m_ElapsedTime );

		float l_EvaluateIndex = l_Evaluate / duration;
		// At least one segment is required; later segments are not read.
		HermiteCurve l_Curve = m_Spline.segments[ 0 ];

		this.transform.localPosition = l_Curve.EvaluateWS( l_EvaluateIndex );
		this.transform.localRotation = Quaternion.Euler( this.xAngle.Evaluate( l_EvaluateIndex),
		                                                this.yAngle.Evaluate( l_EvaluateIndex),
		                                                this.zAngle.Evaluate( l_EvaluateIndex));

		if( m_ElapsedTime >= duration )
		{
			// onComplete fires once and is then cleared; onUpdate is not called on the finishing
			// tick or on later ticks while elapsed time stays at duration.
			if( this.onComplete != null )
			{
				this.onComplete( this );
				this.onComplete = null;
			}
            
			if( this.autoDestruct )
				Destroy( this.gameObject );
			return;
		}

		if( this.onUpdate != null )
			this.onUpdate( this, l_EvaluateIndex );
	}

    public void SetInverted(bool inverted, bool resetElapsedTime = false)
    {
        m_Inverted = inverted;
        if (resetElapsedTime)
            m_ElapsedTime = 0;

        this.Tick(0);
    }
}
