using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
	public GameObject board;
	public GameBoard gameBoard;

	public Rect cameraAllowedArea = new Rect(-310, -310, 620, 620);
	public float minZoom = 0.5f;
	public float maxZoom = 2f;

	State state;
	Camera cameraComponent;
	Vector3 previousPos;
	public static bool blockCamera = false;
	public static bool drag;
	public static float zoom = 1;

	bool touchStart;
	float startMagnitude;
	float startScale;
	Vector3 camOrigin;

	MelveviaGameMode m_GameMode;

	/// <summary>
	/// This is just basic information added as a new feature which is not affected by actual gameplay state.
	/// However, helps the gameplay do its thing without further attention and interaction distractions.
	/// </summary>
	public static bool isRunning = true;

	private enum State : int
	{
		Idle = 0,
		Moving = 1,
		Pinching = 2
	}

	protected void Awake()
	{
		state = State.Idle;
		touchStart = false;
		cameraComponent = GetComponent<Camera>();
		// Awake only runs once, so this mode must be registered first; GetGameMode<T> returns null
		// unless the registered mode's exact type is MelveviaGameMode.
		m_GameMode = GameplayStatics.GetGameMode<MelveviaGameMode>();
	}

    private bool IsOverUI()
    {
        // Uses the first touch's finger id, or -1 for the mouse pointer when there are no touches.
        return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1);
    }

    protected void LateUpdate()
	{
        // While the pointer is over UI, an ongoing pan is ended so that the next drag re-anchors
        // previousPos instead of jumping.
        if (IsOverUI() == true)
        {
            if (this.state == State.Moving)
            {
                this.state = State.Idle;
                this.ProcessState();
            }            

            return;
        }

        if (CameraController.isRunning)
        {

            // The camera only reacts while no card is being clicked, dragged or moved.
            if (CardState.IsIdle() || CardState.IsLocked())
            {

                CheckState();
                ProcessState();
            }
        }
        else
        {
            // When isRunning is cleared, one frame of camera input is skipped and the flag then
            // sets itself back.
            CameraController.isRunning = true;

        }	
	}

	void CheckState()
	{
		if (blockCamera)
			return;
		switch(Input.touchCount)
        {
            case 0:
                state = Input.GetMouseButton(0) ? State.Moving : State.Idle;
                break;
            case 1:
                // Going from two fingers to one goes to Idle for a frame, so a pan does not start
                // from the finger left over after a pinch.
                state = state == State.Pinching ? State.Idle : State.Moving;
                break;
            case 2:
                state = State.Pinching;
                break;		
		}
    }

    void ProcessState()
    {
        switch (state)
        {
            case State.Idle:

                touchStart = false;
                drag = false;
                state = State.Idle;
                return;

            case State.Pinching:

                if (Input.touchCount != 2) //Things might change after pinching
                    break;

                Vector3 prevScale = board.transform.localScale;
                Vector3 prevPos = cameraComponent.transform.position;

                //Get touch positions
                Vector3 pointOne = Input.GetTouch(0).position;
                pointOne.z = m_GameMode.boardDistance;
                Vector3 pointTwo = Input.GetTouch(1).position;
                pointTwo.z = m_GameMode.boardDistance;

                //Get converted world positions
                Vector3 worldPointOne = cameraComponent.ScreenToWorldPoint(pointOne);
                Vector3 worldPointTwo = cameraComponent.ScreenToWorldPoint(pointTwo);

                //Calculate magnitude between world points
                float magnitude = (worldPointTwo - worldPointOne).magnitude;

                //Start scaling
                if (!touchStart)
                {
                    touchStart = true;
                    startMagnitude = magnitude;
                    startScale = board.transform.localScale.x;
                    camOrigin = cameraComponent.transform.position;
                    EBus<GameplayMenuBehavioursRequestBus.IHandler, GameplayMenuBehavioursRequestBus.Traits>.Broadcast(GameplayMenuBehavioursRequestBus.Events.CloseMenu);
                }

                //Calculate scale
                float newScale = magnitude * startScale / startMagnitude;

                //Clamp the scale
                zoom = Mathf.Clamp(newScale, minZoom, maxZoom);

                //Scale the board
                board.transform.localScale = new Vector3(zoom, zoom, 1);

                //Get the new raw position
                Vector3 newPos = camOrigin * (magnitude / startMagnitude);
                newPos.z = camOrigin.z;

                //Ensure that both UI and Camera remain inside the permitted area
                if (!IsCameraPositionAllowed(newPos))
                {
                    zoom = prevScale.x;
                    board.transform.localScale = prevScale;
                    cameraComponent.transform.position = prevPos;
                }

                break;


            case State.Moving:

                touchStart = false;
                Vector3 pos = cameraComponent.transform.position;
                //See pinching case for explanation
                Vector3 mousePos = Input.mousePosition;
                mousePos.z = m_GameMode.boardDistance;
                Vector3 wPos = cameraComponent.ScreenToWorldPoint(mousePos);

                if (!drag)
                {
                    
                    drag = true;
                    previousPos = wPos;
                    EBus<GameplayMenuBehavioursRequestBus.IHandler, GameplayMenuBehavioursRequestBus.Traits>.Broadcast(GameplayMenuBehavioursRequestBus.Events.CloseMenu);
                }

                // World delta since the last frame; the camera moves opposite to the finger, so
                // the board follows it.
                Vector3 diff = previousPos - wPos;
                Vector3 newCamPos;

                //Check and apply X component of new Camera position
                newCamPos = cameraComponent.transform.position;
                newCamPos.x += diff.x;
                if (IsCameraPositionAllowed(newCamPos))
                {
                    pos = newCamPos;
                }
                        

                //Check and apply Y component of new Camera position
                newCamPos.x = pos.x;
                newCamPos.y += diff.y;
                if (IsCameraPositionAllowed(newCamPos))              
                {
                   pos = newCamPos;
                }

                cameraComponent.transform.position = pos;
                // previousPos is taken again after the camera moves, because the same screen point
                // now maps to a new world point.
                previousPos = cameraComponent.ScreenToWorldPoint(mousePos);

                break;
        }

    }

    /// <summary>
    /// Moves the camera to the passed position and checks whether the resulting visible area is allowed.
    /// </summary>
	private bool IsCameraPositionAllowed(Vector3 position)
	{
		cameraComponent.transform.position = position;

		return gameBoard.IsVisibleAreaAllowed( this.GetVisibleRect() );		
	}

    public Rect GetVisibleRect()
    {
        Rect visibleRect = new Rect();

        visibleRect.min = (Vector2)cameraComponent.ViewportToWorldPoint(new Vector3(0, 0, m_GameMode.boardDistance));
        visibleRect.max = (Vector2)cameraComponent.ViewportToWorldPoint(new Vector3(1, 1, m_GameMode.boardDistance));

        // The bottom strip covered by the hand UI is not counted as visible board.
        visibleRect.yMin += UIHand.height;

        return visibleRect;
    }

    [System.Obsolete("This method is no longer required, because there's a new rule which state that at least one card must be always visible. Hence, the player will never reach the GameBoard's boundaries.")]
	void FixCameraPosition()
	{
		// Half size of the allowed area, scaled by the board
		Vector2 halfSize = 0.5f * board.transform.localScale.x * cameraAllowedArea.size;
		// Get camera half dimensions
		Vector2 camBoundary = new Vector2 (cameraComponent.orthographicSize * cameraComponent.aspect, cameraComponent.orthographicSize);

		Vector2 min = cameraAllowedArea.center - halfSize + camBoundary;
		Vector2 max = cameraAllowedArea.center + halfSize - camBoundary;

		Vector3 pos = cameraComponent.transform.position;

		pos.x = Mathf.Clamp (pos.x, min.x, max.x);
		pos.y = Mathf.Clamp (pos.y, min.y, max.y);
		cameraComponent.transform.position = pos;
	}
}
