using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Keeps a Scrollbar and the snap lists in step in both directions. locked stops each side's write
/// from echoing back through the other.
/// </summary>
public class ScrollbarSnap : MonoBehaviour {
	
	public ScrollRectHSnap	scroll_h;
	public ScrollRectVSnap	scroll_v;
	public Scrollbar		scroll_bar;
	bool locked = false;
	
	
	void Start(){
		if(scroll_bar != null){
			scroll_bar.onValueChanged.AddListener(a => {scroll_bar_changed();});
		}
	}
	
	void Update(){
		if(locked == false && scroll_bar != null){
			locked = true;
			// Horizontal item control
			if(scroll_h != null){
				_scroll_bar(scroll_h.current_item, scroll_h.item_len);
			}
			// Vertical item control
			if(scroll_v != null){
				_scroll_bar(scroll_v.current_item, scroll_v.item_len);
			}
			locked = false;
		}
	}
	
	void _scroll_bar(int current_item, int item_len){
		if(item_len > 1){
			// Maps an item index to 0..1. With 5 items, item 2 gives 0.5. A single item leaves the
			// bar as it is.
			float scroll_value = (float)current_item / (float)(item_len - 1);
			scroll_bar.value = scroll_value;
		}
	}
	
	public void scroll_bar_changed(){
		if(locked == false && scroll_bar != null){
			locked = true;
			// Horizontal item control
			if(scroll_h != null && scroll_h.item_len > 0){
				scroll_h.current_index(_scroll_bar_changed(scroll_h.item_len));
			}
			// Vertical item control
			if(scroll_v != null && scroll_v.item_len > 0){
				scroll_v.current_index(_scroll_bar_changed(scroll_v.item_len));
			}
			locked = false;
		}
	}
	
	int _scroll_bar_changed(int item_len){
		// Rounds the bar value to the nearest index. With 5 items, a value of 0.6 gives
		// round(2.4), which is 2.
		return (int)(scroll_bar.value * (item_len - 1) + 0.5f);
	}
}
