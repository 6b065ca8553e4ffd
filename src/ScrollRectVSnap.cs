using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The vertical twin of ScrollRectHSnap. It uses the y axis only, and x is left untouched.
/// </summary>
public class ScrollRectVSnap : MonoBehaviour {
	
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
	/// Out-of-range indices are ignored. A valid index skips the nearest-item search for one frame
	/// only.
	/// </summary>
	public void current_index(int item){
		if(0 <= item && item < item_len){
			current_item	= item;
			_item_was_set	= true;
		}
	}
	
	public void StartDrag(){
		_is_dragging = true;
	}
	
	public void EndDrag(){
		_is_dragging = false;
	}
	
	
	// Use this for initialization
	void Start () {
		item_len = scroll_panel.childCount;
		if(item_len > 0){
			_item				= new GameObject[ item_len ];
			_distance			= new float[ item_len ];
			_dist_reposition	= new float[ item_len ];
			
			for(int i = 0; i < item_len; i++){
				_item[i] 			= scroll_panel.transform.GetChild(i).gameObject; 
			}
			
			// Spacing comes from the first two children, so even spacing is assumed; a single child
			// has none.
			_item_distance		= item_len > 1 ? (int)_distance_y(1) : 0;
			// The wrap threshold is half the list height, the distance a wrap moves a child by.
			_threshold			= 0.5f * item_len * _item_distance;
		}
	}
	
	float _distance_y(int last){
		return Mathf.Abs(_item[last].GetComponent<RectTransform>().anchoredPosition.y - _item[0].GetComponent<RectTransform>().anchoredPosition.y);
	}
	
	// Update is called once per frame
	void Update () {
		if(item_len > 0){
			
			// Calculating the distance between all items and center
			for(int i = 0; i < item_len; i++){
				_dist_reposition[i] = center.GetComponent<RectTransform>().position.y - _item[i].GetComponent<RectTransform>().position.y;
				_distance[i] 		= Mathf.Abs(_dist_reposition[i]);
				
				if(is_circular){
					// Reposition
					if(_dist_reposition[i] > _threshold){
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
				// The negative of the item's y brings that item to the panel origin.
				_lerp_to_item(-_item[current_item].GetComponent<RectTransform>().anchoredPosition.y);
			}
		}
	}
	
	void _lerp_to_item(float position){
		// Eases 10 * deltaTime of the remaining gap per frame.
		float new_y			= Mathf.Lerp(scroll_panel.anchoredPosition.y, position, Time.deltaTime * 10f);
		Vector2 new_position	= new Vector2(scroll_panel.anchoredPosition.x, new_y);
		scroll_panel.anchoredPosition	= new_position;
	}
	
	void _item_reposition(int i, int signal){
		float x				= _item[i].GetComponent<RectTransform>().anchoredPosition.x;
		float y				= _item[i].GetComponent<RectTransform>().anchoredPosition.y;
		// Shifts the child by the whole list height so that it reappears at the other end.
		_item[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y + signal * item_len * _item_distance);
	}
}
