/*
 * Score counter whose displayed value rises toward score at 15 points per second and snaps down at
 * once when score drops. Punch nudges the text vertically for 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreDisplay : MonoBehaviour {

    private enum AnimPhase { NONE, PUNCH };
    
    public int score;
    public float pos_delta = -1.3f;

    /// <summary>
    /// Pads to at least three digits: 7 shows as "007", while 1234 shows in full.
    /// </summary>
    const string DISPLAY_FORMAT = "D3";

    private AnimPhase anim;

    private float startTime;
    private float displayed;
    private Text text;

    private Vector3 position;
    void Awake()
    {    
        text = GetComponent<Text>();
        position = transform.localPosition;
    }

    void Update()
    {
        Animate();
        
        
		bool rapido = false;
		// Example: displayed 10 and score 13 reach 13 after about 0.2 s. The text is only
		// rewritten while the value changes, and (int) truncates the fraction.
		if ((int)displayed<score)
		{
			displayed += Time.deltaTime * 15;			
			rapido = true;
		}
		else if ((int)displayed>score)
		{
			displayed = score;			
			rapido = true;
		}
		if (rapido) {
		    text.text = ( (int)displayed ).ToString(DISPLAY_FORMAT);
		}

    }

    void Animate()
    {
        if (anim == AnimPhase.PUNCH)
        {
            float currentTime = Time.time - startTime;

            float punch_duration = 0.2f;
            float t = currentTime / punch_duration;
            t = Mathf.Min(t, 1);

            if (t >= 1)
            {
                anim = AnimPhase.NONE;
                transform.localPosition = position;
                return;
            }

            // p1 and p2 both start from the original position, so the offset does not add up
            // over frames; that position is restored when the punch ends.
            Vector3 p1 = position;
            Vector3 p2 = position;

            // Example: pos_delta -1.3 at 0.1 s gives t = 0.5, so the y offset is -0.65.
            p2.y = p1.y + pos_delta;
            transform.localPosition = Vector3.Lerp(p1, p2, t);
        }
    }

    public void Punch()
    {
        anim = AnimPhase.PUNCH;
        startTime = Time.time;
    }
}
