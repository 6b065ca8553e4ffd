using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Snaps a horizontal list so that the child nearest to center settles there. In circular mode it
/// moves children that drift too far to the other end.
/// </summary>
public class ScrollRectHSnap : MonoBehaviour {
	
	public bool			is_circular;
	public RectTransform	scroll_panel;
	public RectTransform	center;
	public int			current_item;
	public int			item_len;
	
	GameObject[]		_item;
	float[]				_distance;
	float[]				_dist_reposition;
	bool				_is_dragging = false;
	int					_item_distance;
	float				_threshold;
	bool				_item_was_set = false;
	
	
	/// <summary>
	/// Out-of-range indices are ignored. A valid index overrides the nearest-item search for one
	/// frame only.
	/// </summary>
	public void current_index(int item){
		if(0 <= item && item < item_len){
			current_item	= item;
			_item_was_set	= true;
		}
	}
	
	/// <summary>
	/// Meant for drag events. While dragging, the list is not pulled toward the item.
	/// </summary>
	public void StartDrag(){
		_is_dragging = true;
	}
	
	public void EndDrag(){
		_is_dragging = false;
	}
	
	
	// Use this for initialization
	void Start () {
		// Children are read once in Start, so children added later are not tracked.
		item_len = scroll_panel.childCount;
		if(item_len > 0){
			_item				= new GameObject[ item_len ];
			_distance			= new float[ item_len ];
			_dist_reposition	= new float[ item_len ];
			
			for(int i = 0; i < item_len; i++){
				_item[i] 			= scroll_panel.transform.GetChild(i).gameObject; 
			}
			
			// Spacing is taken from the first two children, so the children are assumed to be
			// evenly spaced; a single child has none. The value is truncated to whole units.
			_item_distance		= item_len > 1 ? (int)_distance_x(1) : 0;
			// A child is wrapped once it is more than half the list length away, so that the wrap
			// leaves it within that half on the other side. For 5 items 100 apart, that is
			// 0.5 * 500 = 250.
			_threshold			= 0.5f * item_len * _item_distance;
		}
	}
	
	float _distance_x(int last){
		return Mathf.Abs(_item[last].GetComponent<RectTransform>().anchoredPosition.x - _item[0].GetComponent<RectTransform>().anchoredPosition.x);
	}
	
	// Update is called once per frame
	void Update () {
		if(item_len > 0){
			
			// Calculating the distance between all items and center
			for(int i = 0; i < item_len; i++){
				_dist_reposition[i] = center.GetComponent<RectTransform>().position.x - _item[i].GetComponent<RectTransform>().position.x;
				_distance[i] 		= Mathf.Abs(_dist_reposition[i]);
				
				if(is_circular){
					// Reposition
					if(_dist_reposition[i] > _threshold){
						// Moves the child forward by the whole list length, for example 5 * 100 =
						// 500.
						_item_reposition(i, +1);
					}
					
					if(_dist_reposition[i] < -_threshold){
						_item_reposition(i, -1);
					}
				}
			}
			
			if(_item_was_set){
				_item_was_set = false;
			}
			else{
				// Finding the minimum distance
				float min_dist	= Mathf.Min(_distance);
				current_item	= 0;
				
				for(int i = 0; i < item_len; i++){
					// On ties, the later index wins.
					if(min_dist == _distance[i]){
						current_item	= i;
					}
				}
			}
			
			
			if(!_is_dragging){
				// The panel is moved opposite to the item's offset so that the item lands on the
				// panel origin.
				_lerp_to_item(-_item[current_item].GetComponent<RectTransform>().anchoredPosition.x);
			}
		}
	}
	
	void _lerp_to_item(float position){
		// Covers 10 * deltaTime of the remaining gap each frame. At 60 fps that is about 17%.
		float new_x			= Mathf.Lerp(scroll_panel.anchoredPosition.x, position, Time.deltaTime * 10f);
		Vector2 new_position	= new Vector2(new_x, scroll_panel.anchoredPosition.y);
		scroll_panel.anchoredPosition	= new_position;
	}
	
	void _item_reposition(int i, int signal){
		float x				= _item[i].GetComponent<RectTransform>().anchoredPosition.x;
		float y				= _item[i].GetComponent<RectTransform>().anchoredPosition.y;
		_item[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(x + signal * item_len * _item_distance, y);
	}
}
