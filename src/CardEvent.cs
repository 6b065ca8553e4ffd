using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class CardEvent : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler
{
    public delegate void CardDragBegin (Card card);
	public delegate void CardDrag( Card card );
	public delegate bool CardDragEnd (Card card);

	public static event CardDragBegin OnCardDragBegin;
	public static event CardDrag OnCardDrag;
    public static event CardDragEnd OnCardDragEnd;


	private CameraEffects.ShakeCameraEffect m_ShakeCameraEffect;

    Vector3 startPosition;
    Vector3 lastPosition;
    Card card;

    void LateUpdate()
    {
        // Once no finger is down, an unfinished drag is closed here, because OnEndDrag cannot be
        // relied on.
        if (Input.touchCount < 1)
        {
            /*
             * For some reasons, OnEndDrag EventSystem event is not reliably firing.
             */
            if (CardState.IsDragging())
                CardState.context.EndDragLast();
        }
    }

    protected void Awake()
    {
        card = GetComponent<Card>();

		m_ShakeCameraEffect = Camera.main.GetComponent<CameraEffects.ShakeCameraEffect>();
    }

	/// <summary>
	/// Clears all static subscribers; it must be called before a new board registers its handlers,
	/// or old handlers would stay attached.
	/// </summary>
	public static void Setup()
	{
		OnCardDragBegin = null;
		OnCardDrag = null;
		OnCardDragEnd = null;
	}

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A second finger means a pinch, so no card drag starts.
        if (Input.touchCount < 2) //because of the zoom gesture
        {
            if (!card.m_CardLock && !card.placed && !CameraController.drag)
            {
                // A different card still holds the drag, so that drag is ended and this one is
                // refused.
                if (CardState.IsDragging() && CardState.IsNotThisContext(this))
                {
                    CardState.context.EndDragLast();
                    return;
                }

                if (CardState.CanDrag() && CardState.context == null)
                {
                    CardState.BeginDrag(this);

                    startPosition = this.transform.position;
                    lastPosition = this.transform.position;
                    //Let's make sure we manipulate only the last card 
                    //with the most important z - offset in the hand
                    Hand.PutLastCard(this.gameObject);

                    if (OnCardDragBegin != null)
                        OnCardDragBegin(this.card);


					EBus<GameplayMenuBehavioursRequestBus.IHandler, GameplayMenuBehavioursRequestBus.Traits>.Broadcast(GameplayMenuBehavioursRequestBus.Events.CloseMenu);
                }
            }
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (Input.touchCount < 2 && !card.m_CardLock && CardState.IsDragging())
        {
            if( CardState.IsNotThisContext(this) )
            {
                CardState.context.EndDragLast();
                return;
            }
            
            AdjustPosition();
            lastPosition = this.transform.position;
   
            if (OnCardDrag != null)
                OnCardDrag(this.card);
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (Input.touchCount < 2 && !card.m_CardLock && CardState.IsDragging())
        {
            AdjustPosition();

            EndDrag();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        
        // Rotating on release only happens when the press started a click, which BeginClick sets
        // in OnPointerDown.
        if ((CardState.IsClicking() && !card.m_CardRotationLock))
        {
            EndBoost ();


            card.Rotate();

            EBus<CardEventBus.IHandler, CardEventBus.Traits>.Broadcast(
                CardEventBus.Events.OnCardClickEnded, 
                this.card 
            );

            CardState.EndClick();
        }        
    }

    public void OnPointerDown(PointerEventData eventData)
    {
         
        if ( (Input.touchCount < 2 && !card.m_CardRotationLock) && CardState.IsIdle()
         )
        {            
            CardState.BeginClick();

            MelveviaState.ShowHintCards(this.gameObject.GetComponent<Card>());

 
			EBus<GameplayMenuBehavioursRequestBus.IHandler, GameplayMenuBehavioursRequestBus.Traits>.Broadcast(GameplayMenuBehavioursRequestBus.Events.CloseMenu);
        }
    }

    /// <summary>
    /// Snaps back to the last tracked position before ending the drag, because no end-drag event
    /// arrived.
    /// </summary>
    void EndDragLast()
    {
        this.transform.position = lastPosition;
        EndDrag();
    }
    
    void EndDrag()
    {
        EndBoost();

        /*
         * If the current position of the card overlaps the invalid area
         * (i.e. above the hand card holder), then we need to draw the card back to the
         * the start position. But we also need to dissociate that the card is not overlapping
         * a valid board. That means that the card will be drawn back to the start position even
         * if it overlaps a valid position, but also an invalid area at that same time.
         * 
         * So we need to store the card overlapping result with the invalid area BEFORE we even call
         * OnCardDragEnd.
         */
        bool cardInvalidPosition = UIHand.OverlapsWS(this.transform.position);

		// Draw the card back to its last position if the card is NOT positioned correctly
		if ( OnCardDragEnd == null || OnCardDragEnd(UIHand.Overlaps(this.transform.position) ? null : this.card) == false )
		{
			this.transform.localScale = Vector3.one * Hand.CardScale();
            this.transform.position = startPosition;

            /**
             * Label "cardInvalidPosition" minds the cards that are still positioned
             * above the hand area.
             * They will be forced to get back to their last position too.
             * But we need to mind the fact that even if a card is above the hand area
             * it might still be possible for that card to be able to be used to play.
             * The "cardInvalidPosition" removes the card from play influence.
             */
            if( cardInvalidPosition == false )
            {
                Debug.Log("   ------ CardEvent.EndDrag() ------ INVALID CARD PLACEMENT ***");

				if( card.hasNeighbour )
				{
					SoundManager.CardWrong();
					this.m_ShakeCameraEffect.SoftShake();
				}
				else
				{
					this.m_ShakeCameraEffect.HardShake();
				}
                
				// This cast assumes the current screen is a gameplay screen; with any other
				// screen, current is null.
				GamePlayScreenBehaviours current = ScreenBehaviours.current as GamePlayScreenBehaviours;
				current.InvalidMove( GameBoard.instance.shadowInvalidPulseDuration );         
				
				GameBoard.instance.PulseInvalidShadow();
            }
		}
		else
		{
			//Broadcast
			EBus<CardEventBus.IHandler,CardEventBus.Traits>.Broadcast( CardEventBus.Events.OnCardDragEnded, this.card );
		}

        CardState.EndDrag();
    }
    void AdjustPosition()
    {
		// The card is placed at uiDistance from the camera, in front of the board plane.
		var mousePosition = new Vector3( Input.mousePosition.x, Input.mousePosition.y, GameplayStatics.GetGameMode<MelveviaGameMode>().uiDistance );
		this.transform.position = Camera.main.ScreenToWorldPoint( mousePosition );
    }

    void EndBoost()
    {     
        MelveviaState.HideHintCards();
       
    }
}

/// <summary>
/// One card interaction at a time, shared by all cards through static state; context is the card
/// being dragged.
/// </summary>
public class CardState:MonoBehaviour
{
    private enum State:int{
        IDLE = 0x00,
        CLICK = 0x01,
        DRAG = 0x02,
        MOVE = 0x03,
        LOCK = 0x04
    }

    static State _cardState;
    public static CardEvent context = null;
    
    public static void Init(){
        _cardState = State.IDLE;
        context = null;
    }

    /// <summary>
    /// If and only if the context is not null first, and above all 
    /// different from the given "this" CardEvent, then return true.
    /// </summary>
    public static bool IsNotThisContext(CardEvent cthis)
    {
        /*
         * Not only context shall not be NULL, but in addition,
         * it is necessary to ensure that the context does not refers to the
         * caller of this function ("cthis" of type CardEvent as param).
         * 
         * This is necessary because rapid finger gestures and big and fast wrist movements
         * could lead to fire OnDrag event of PointerEventData of another CardEvent component
         * without firing the native OnEndDrag of that PointerEventData yet.
         */
        return context != null && context != cthis;        
    }

    public static bool IsIdle()
    {
        return (_cardState == State.IDLE);
    }

    public static bool IsLocked ()
    {
        return (_cardState == State.LOCK);
    }

    public static bool IsMoving()
    {
        return (_cardState == State.MOVE || _cardState == State.DRAG);
    }

    public static bool IsClicking()
    {
        return (_cardState == State.CLICK);
    }
    public static bool IsDragging(){
        return (_cardState == State.DRAG);
    }
    /// <summary>
    /// A drag may begin from IDLE or CLICK, so a press that then drags does not rotate the card.
    /// </summary>
    public static bool CanDrag(){
        return (_cardState != State.LOCK && _cardState != State.DRAG && _cardState != State.MOVE);
    }

    /// <summary>
    /// Locking only happens from IDLE, and unlocking only returns to IDLE from LOCK.
    /// </summary>
    public static void Locked()
    {
        if(_cardState == State.IDLE)
            _cardState = State.LOCK;
    }

    public static void Unlocked()
    {
        if (_cardState == State.LOCK)
            _cardState = State.IDLE;
    }

    public static void BeginMove(Card card)
    {
        _cardState = State.MOVE;
    }

    public static void EndMove(Card card)
    {
        _cardState = State.IDLE;
        context = null;
    }

    
    public static void BeginClick()
    {
         _cardState = State.CLICK;
    }
    
    public static void EndClick()
    {
        _cardState = State.IDLE;
        context = null;
    }

    public static void BeginDrag(CardEvent cthis)
    {
        _cardState = State.DRAG;
        context = cthis;
    }
    
    public static void EndDrag()
    {
        _cardState = State.IDLE;
        context = null;
    }


}
