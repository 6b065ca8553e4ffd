/*
 * Holds a card's packed side value and quarter-turn rotation, animates rotation and scale toward
 * targets each frame, and places the card on a board. Rotate changes rotation and sets
 * targetRotate so Update turns the transform, while GetSide, GetSides and the shadow offset read
 * the same rotation. Placing sets scale and targetScale together and disables the collider through
 * placed; the board overload also plays a sound and saves state.
 */
using UnityEngine;

public class Card : MonoBehaviour
{
    public const int N_TOTAL_CARD = 25;
    public const int CARD_VALUE_4SIDED = 24;
    public int value;
    public int rotation;
    public int handIndex;

    [HideInInspector]
    public bool targetRotate;
    [HideInInspector]
    public bool m_CardLock;
    [HideInInspector]
    public bool m_CardRotationLock;
    public bool hasNeighbour;
    private bool _placed;
    public int slotX;
    public int slotY;


    SpriteRenderer m_ShadowSpriteRenderer;

    public float defaultScale = 1;
    [HideInInspector]
    public float targetScale = -1;
    [Tooltip("The size in world space that the card must occupy.")]
    public float cardWorldSpaceSize = 5.75f;
    public float speed = 50;
    public float turnSpeed = 1000f;
    public float speedScale = 50;

    public bool placed
    {
        get
        {
            return _placed;
        }

        set
        {
            //We're disabling placed cards's collider because if the user presses a
            //Among card's drawers and drags the mouse over that placed card
            //Then the drawer's press will be interrupted,
            //As the placed card will be the new collider's target
            GetComponent<BoxCollider2D>().enabled = !value;
            _placed = value;
        }
    }

    public Sprite sprite
    {
        get
        {
            return GetComponent<SpriteRenderer>().sprite;
        }

        set
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = value;
            UnityEngine.UI.Image l_Image = gameObject.GetComponent<UnityEngine.UI.Image>();

            if (l_Image != null)
                l_Image.sprite = value;
        }
    }

    public void ShowShadows()
    {
        // The shadow object is created once and reused; later calls only move it for the current
        // rotation.
        if (m_ShadowSpriteRenderer == null)
        {
            GameObject shadowObject = new GameObject("Shadow");
            m_ShadowSpriteRenderer = shadowObject.AddComponent<SpriteRenderer>();
            m_ShadowSpriteRenderer.sprite = GetComponent<SpriteRenderer>().sprite;
            m_ShadowSpriteRenderer.color = new Color(0f, 0f, 0f, 0.3f);
            m_ShadowSpriteRenderer.sortingOrder = -1;

            // Attach to the card object
            m_ShadowSpriteRenderer.transform.SetParent(transform);
           
        }
		int[] factorOne = new int[] { 1, -1, -1, 1 };
		int[] factorTwo = new int[] { -1, -1, 1, 1 };

        float offsetFactor = 0.27f;

        // rotation must be 0..3 to index these tables; rotation 0 puts the shadow at (0.27,
        // -0.27), rotation 1 at (-0.27, -0.27).
        float xOffset = offsetFactor * factorOne[rotation];
        float yOffset = offsetFactor * factorTwo[rotation];
        
		m_ShadowSpriteRenderer.transform.localPosition = new Vector3( xOffset, yOffset, 0);

		m_ShadowSpriteRenderer.transform.localScale = Vector3.one;
    }

    void Update()
    {
        if (targetRotate)
        {
            float degrees = rotation * 90f;
            Quaternion q = Quaternion.Euler(0f, 0f, degrees);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, q, turnSpeed * Time.deltaTime);
            // Turns toward rotation*90 degrees at turnSpeed degrees per second, and the flag stays
            // set until Utils.IsEqual reports the target reached within THRESHOLD_EQUAL.
            targetRotate = !Utils.IsEqual(transform.rotation, q, Utils.THRESHOLD_EQUAL);
        }

        float deltaSpeed = speed * Time.deltaTime;

        // some kind of animation
        if(targetScale > -1f)
        {
            // A targetScale of -1 means no scale animation; the step is
            // speed*deltaTime/speedScale, which with the defaults of 50 and 50 moves the scale by
            // deltaTime units per frame.
            float scale = targetScale * defaultScale;
            Vector3 to = Vector3.one * scale;

			transform.localScale = Vector3.MoveTowards( transform.localScale, to, deltaSpeed/speedScale );            

            if( Mathf.Approximately( transform.localScale.x, scale ) )
            {
                
                targetScale = -1;
            }
        }
    }

    public void GetSides(int[] sides)
    {
        // Reads value as four 2-bit sides and rotates those 8 bits left by two bits per quarter
        // turn. For example value 27 (00011011) gives sides 3,2,1,0 at rotation 0; at rotation 1
        // the row becomes 108 (01101100), giving 0,3,2,1.
        int tmpRotation = (rotation % 4) * 2;
        int row = (((value << tmpRotation) | (value >> (8 - tmpRotation))) & 0xff);
        sides[0] = row & 3;
        sides[1] = (row >> 2) & 3;
        sides[2] = (row >> 4) & 3;
        sides[3] = (row >> 6) & 3;
    }

    public int GetSide(int side)
    {
        int tmpRotation = (rotation % 4) * 2;
        int row = (((value << tmpRotation) | (value >> (8 - tmpRotation))) & 0xff);
        switch(side) {
            case 0:
                return (row) & 3;
            case 1:
                return (row >> 2) & 3;
            case 2:
                return (row >> 4) & 3;
            case 3:
                return (row >> 6) & 3;
            default:
                // Side indices outside 0..3 return -1.
                return -1;
        }
    }

    public void Rotate()
    {
        targetRotate = true;
        // Each call steps rotation down by one quarter turn, wrapping 0 to 3.
        rotation--;
        if (rotation < 0)
            rotation += 4;
        rotation %= 4;

        SoundManager.CardRotated();
    }


	private void InnerPlace( GameObject cparent, Vector3 position )
	{
		float l_Scale = this.BoardScale();
		this.placed = true;

		// The card is parented to the given object's parent, not to the object itself.
		this.transform.SetParent( cparent.transform.parent.transform );
		this.transform.localPosition = position;
		this.transform.localScale = Vector3.one * l_Scale;
		// Scale and targetScale are set to the same value, so with defaultScale 1 the Update scale
		// animation ends at once.
		this.targetScale = l_Scale;
	}

    public void Place( GameBoard board, int slotX, int slotY )
    {
		Debug.Log("PLACE " + slotX + " " + slotY );

		this.InnerPlace( board.gameObject, board.GetCardPosition( slotX, slotY ) );
        SoundManager.CardPlaced();
        MelveviaState.SaveCurrentState(this, slotX, slotY);
    }

    public void Place ( GameObject cparent, Vector3 position )
    {
        this.InnerPlace( cparent, position );
    }

    private float BoardScale()
    {
        var spriteSize = GetComponent< SpriteRenderer >().sprite.bounds.size;

        // Gives the scale at which the sprite's width equals cardWorldSpaceSize; a sprite 2.3
        // units wide gives 5.75 / 2.3 = 2.5.
        return cardWorldSpaceSize / spriteSize.x;
    }
}
