/*
 * A card that follows a spline. On each update callback it shows its face or back sprite depending
 * on the view direction at its position. The endpoints of the spline's first segment are set from
 * world positions converted into the parent's local space. The depth overloads first re-project a
 * point along the camera view at an adjusted distance.
 */
using UnityEngine;

public class DrawCardActor : SplineFollowerActor
{
    // Properties

    public Card card { get; set; }
    public Sprite faceSprite { get; set; }
    public Sprite backSprite { get; set; }

    // Gameplay
    private MelveviaGameMode m_GameMode;
    private SpriteRenderer m_SpriteRenderer;

    // Life cycle methods

    protected void Awake()
    {
        base.Awake();
        m_GameMode = GameplayStatics.GetGameMode<MelveviaGameMode>();
		
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        // Routes the follower's per-update callback to OnUpdate.
        onUpdate = OnUpdate;
    }
    
    // Framework

    private void OnUpdate(SplineFollowerActor followerActor, float timeElapsed)
    {
        // The callback is ignored unless this actor is the one passed in.
        if (followerActor != this)
            return;

        // Depending on the view direction relative to this actor, we will switch between the back and face sprites to simulate
        // the card body covering the sprite
        Vector3 viewDirection = m_GameMode.ViewDirectionFromPosition(transform.position);
        // A dot product at or below zero means forward is perpendicular to, or opposite, the view
        // direction; only then is the face shown.
        if (Vector3.Dot(transform.forward, viewDirection) <= 0f)
        {
            m_SpriteRenderer.sprite = faceSprite;
        }
        else
        {
            m_SpriteRenderer.sprite = backSprite;
        }
    }

    public void SetSourcePosition(Vector3 sourcePosition)
    {
        // The value stored is in the parent's local space, so the actor needs a parent.
        Vector3 sourcePositionLS = transform.parent.InverseTransformPoint(sourcePosition);
        m_Spline.segments[0].startPointWS = sourcePositionLS;
    }
    
    public void SetSourcePosition(Vector3 sourcePosition, float depthDisplacement)
    {
        // Only z is compared, so the distance is a depth gap. Example: camera depth -10 and z 0
        // give 10, and a displacement of 2 projects the point at 12.
        float distanceFromCamera = Mathf.Abs(m_GameMode.cameraDepthValue - sourcePosition.z);
        SetSourcePosition(m_GameMode.ProjectPositionByDistance(sourcePosition, distanceFromCamera + depthDisplacement));
    }
    
    public void SetTargetPosition(Vector3 targetPosition)
    {
        Vector3 targetPositionLS = transform.parent.InverseTransformPoint(targetPosition);
        m_Spline.segments[0].endPointWS = targetPositionLS;
    }
    
    public void SetTargetPosition(Vector3 targetPosition, float depthDisplacement)
    {
        float distanceFromCamera = Mathf.Abs(m_GameMode.cameraDepthValue - targetPosition.z);
        // Same depth re-projection as the source overload, applied to the segment's end point.
        SetTargetPosition(m_GameMode.ProjectPositionByDistance(targetPosition, distanceFromCamera + depthDisplacement));
    }
}
