/*
 * Animates a swap of hand cards. starting() flags a shared state, and the next Update lays the old
 * and new card arrays into their wrappers and slides the wrapper toward its mirrored x position.
 * On arrival the new cards move into final_place, the old card objects are destroyed, and the
 * wrapper returns to its start for the next run. obj_old and obj_new must be filled before
 * starting() is called.
 */
using UnityEngine;

public class EffectExtraCards : MonoBehaviour
{
    public GameObject wrapper;
    public GameObject wrapper_old;
    public GameObject wrapper_new;
    public GameObject final_place;
    public float pos_x;
    public float step;
    public float speed;

    public static GameObject[] obj_old;
    public static GameObject[] obj_new;

    private enum State
    {
        IDLE = 0,
        START,
        RUNNING
    }

    /// <summary>
    /// Static, so starting() from anywhere reaches every active instance, and Awake puts it back to
    /// IDLE.
    /// </summary>
    private static State _state;

    private Vector3 _wrapperPos;
    private Vector3 _targetPos;

    public static void starting ()
    {
        _state = EffectExtraCards.State.START;
    }

    void Awake ()
    {
        _state = EffectExtraCards.State.IDLE;
    }

    void Update ()
    {
        switch (_state) 
        {
        case State.START:
            _UpdateLayout (wrapper_old, obj_old);
            _UpdateLayout (wrapper_new, obj_new);
            final_place.SetActive (false);
            wrapper.SetActive (true);
            _wrapperPos = wrapper.transform.localPosition;
            // Mirrors x, so a wrapper at x = 5 slides to x = -5.
            _targetPos = new Vector3 (-_wrapperPos.x, _wrapperPos.y, _wrapperPos.z);
            _state = State.RUNNING;
            break;
        case State.RUNNING:
            wrapper.transform.localPosition = Vector3.MoveTowards(wrapper.transform.localPosition, _targetPos, speed * Time.deltaTime);
            if (Utils.IsEqual (wrapper.transform.localPosition, _targetPos, Utils.THRESHOLD_EQUAL))
            {
                _UpdateLayout (final_place, obj_new);
                final_place.SetActive (true);
                wrapper.SetActive (false);
                wrapper.transform.localPosition = _wrapperPos;
                for (int i = 0; i < obj_old.Length; i++) 
                {
                    Destroy(obj_old [i]);
                }
                _state = State.IDLE;
            }
            break;
        }
    }

    /// <summary>
    /// Places cards left to right from pos_x, step apart, at z -1. With pos_x -2 and step 1.5,
    /// three cards land at -2, -0.5 and 1.
    /// </summary>
    private void _UpdateLayout(GameObject wrapper, GameObject[] obj)
    {
        float posX = pos_x;
        foreach (GameObject card in obj) 
        {
            card.transform.SetParent (wrapper.transform);
            card.transform.localPosition = new Vector3 (posX, 0, -1);
            posX += step;
        }
    }
}
