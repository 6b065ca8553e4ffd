/*
 * Floating score popup animated from Start: it grows in place, slides from sourcePosition to
 * targetPosition, then hides, plays its sound, raises OnScoreDone with its value, and destroys
 * itself after that sound's length. CardState is set to locked on every frame of the grow and
 * slide phases and to unlocked when done. SetPosition supplies the value and both end points, and
 * must run before the slide phase.
 */
using System;
using UnityEngine;

public class ScoreBonus : MonoBehaviour
{
	public enum AnimPhase {NONE, GROW, LINEAR, DONE};

    [Tooltip("The value (in points) of the bonus score.")]
    public int value;
    [Header("Animation Settings")]
    [Tooltip("How long the animation shall take.")]
    public float animationDuration = 0.5f;
    [Range(0f, 1f)]
    [Tooltip("The proportion between the Grow and Linear animation (e.g., 0.25 means the grow animation will take 1/4 of the total animation, while 0.5 means it'll take half ot the animation duration). ")]
    public float animationProportion = 0.5f;
    public AnimationCurve growAnimationCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public AnimationCurve linearAnimationCurve = AnimationCurve.Linear(0, 0, 1, 1);

    public delegate void ScoreDone(int points);
	public static event ScoreDone OnScoreDone;

    /// <summary>
    /// End points of the slide, both set by SetPosition.
    /// </summary>
    protected Vector3 sourcePosition, targetPosition;
	protected float startTime;
    protected SpriteRenderer spRend;
	/// <summary>
	/// Becomes true after the completion work has run once; Update then stops animating.
	/// </summary>
	protected bool done;

    protected void Start()
    {
        startTime = Time.time;
        spRend = transform.GetComponent<SpriteRenderer>();
        transform.localScale = Vector3.zero;
    }

    protected void Update()
    {
		if (done)
		{
			return;
		}

        Animate();
    }

    protected void SetAlpha(SpriteRenderer sp, float alpha)
    {
        Color c = sp.color;
        c.a = alpha;
        sp.color = c;
    }


    private void Animate()
    {
        float currentTime = Time.time - startTime;
        float t = 0;

		AnimPhase phase;
        // Equals animationDuration·animationProportion. Example: 0.5 s and 0.5 give 0.25 s to grow
        // and 0.25 s to slide, and each curve is fed 0–1 over its phase.
        float growAnimationDuration = Mathf.Lerp(0.0f, animationDuration, animationProportion);
        float linearAnimationDuration = (animationDuration - growAnimationDuration);

        // With proportion 0 the grow phase is empty; with proportion 1 the slide phase is skipped
        // straight to DONE. In both cases no division by a zero duration is reached.
        if (currentTime < growAnimationDuration)
        {
            phase = AnimPhase.GROW;
            float ct = currentTime / growAnimationDuration;            
            t = growAnimationCurve.Evaluate(ct);
        }
        else if (currentTime < animationDuration)
        {
            phase = AnimPhase.LINEAR;
            float ct = (currentTime - growAnimationDuration) / linearAnimationDuration;
            t = linearAnimationCurve.Evaluate(ct);
        }
        else
        {
            phase = AnimPhase.DONE;
        }

        switch (phase)
        {
            case AnimPhase.GROW:
                CardState.Locked( );
                // A curve value of 1 gives scale 2; the scale reached at the end of the grow phase
                // is kept during the slide.
                spRend.transform.localScale = Vector3.one * t * 2;
                break;
            case AnimPhase.LINEAR:
                CardState.Locked( );
                spRend.transform.position = Vector3.Lerp(sourcePosition, targetPosition, t);
                break;
            case AnimPhase.DONE:
                CardState.Unlocked( );
                SetAlpha(spRend, 0);
				// Because Update returns once done is set, this block runs once. The destroy is
				// delayed by the clip length so the sound can finish.
				if (!done)
				{
                    done = true;
                    this.GetComponent<AudioSource>().Play();    
					if (OnScoreDone != null)
					{
						OnScoreDone(value);
					}
                    Destroy(this.gameObject, gameObject.GetComponent<AudioSource>().clip.length);
				}
                break;
        }
    }

    /// <summary>
    /// Needs Camera.main and an active MelveviaGameMode; both endpoints are projected onto the board
    /// layer.
    /// </summary>
    public void SetPosition( Card card, int points, Vector3 scorePosition )
    {        
        value = points;      
        done = false;

        transform.position = card.transform.position;
        // SetParent keeps the world position by default, so the popup stays over the card and
        // afterwards moves with the camera.
        transform.SetParent(Camera.main.transform);

        MelveviaGameMode melveviaGameMode = GameplayStatics.GetGameMode<MelveviaGameMode>();

        sourcePosition = melveviaGameMode.ProjectPositionOnGameLayer(GetComponent<SpriteRenderer>().transform.position, GameLayer.BoardLayer);
        // The score position's z is set to 0 before projection.
        targetPosition = melveviaGameMode.ProjectPositionOnGameLayer(new Vector3(scorePosition.x, scorePosition.y, 0), GameLayer.BoardLayer);
    }
}
