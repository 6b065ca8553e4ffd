/*
 * Scales the UI drag threshold with screen density at start, and only ever raises it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragCorrector : MonoBehaviour
{
    public int drag_th;
    public int base_th = 8;
    public int base_ppi = 210;

	void Start ()
    {
        // Integer math: at 420 dpi this gives 8 * 420 / 210 = 16 pixels.
        drag_th = base_th * (int)Screen.dpi / base_ppi;

	    EventSystem es = EventSystem.current;
	    if (es && es.pixelDragThreshold < drag_th)
	    {
	        es.pixelDragThreshold = drag_th;
	    }
	}
}
