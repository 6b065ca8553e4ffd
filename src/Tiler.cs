using UnityEngine;

/// <summary>
/// Draws a grid of immediate-mode GUI tiles in screen pixels from the top-left, offset by aOffsetX
/// and aOffsetY.
/// </summary>
public class Tiler : MonoBehaviour {
	
	public Texture aTexture;
	public float aOffsetX;
	public float aOffsetY;
	
	//Set the Number of tiles to draw in the editor
	public int aRepeatX = 10;
	public int aRepeatY = 10;
	
	//Set the size of the texture
	public float aTileSize = 72;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// OnGUI can run several times per frame, and every call redraws all aRepeatX * aRepeatY tiles.
	/// </summary>
	void OnGUI()
	{
		Rect temp = new Rect(0, 0, aTileSize, aTileSize);
		
		for(int y = 0; y < aRepeatY; y++)
		{
			for (int x = 0; x < aRepeatX; x++)
			{
				temp.x = x * aTileSize + aOffsetX;
				temp.y = y * aTileSize + aOffsetY;
				
				// Each tile is stretched to a square of aTileSize, with alpha blending on.
				GUI.DrawTexture(temp, aTexture, ScaleMode.StretchToFill, true ); 
				
			}
		}
		
	}
}
