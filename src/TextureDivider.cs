/*
 * Cuts the source texture into an 8 by 8 grid of 128-pixel sprites and lays them out 2 units apart
 * under the SpritesRoot object.
 */
using UnityEngine;

public class TextureDivider : MonoBehaviour {
	
	public Texture2D source;
	
	#region monobehaviour functions

	void Start ()
	{
		GameObject sprites = GameObject.Find ("SpritesRoot");
		
		for (var i = 0; i < 8; i++)
		{
			for (var j = 0; j < 8; j++)
			{
				// Cell (i, j) starts at pixel (i*128, j*128), so source needs at least 1024 pixels
				// per side. Cell (3, 1) lands at (6, 2).
				var sprite = Sprite.Create (
					source,
					new Rect (i*128, j*128, 128, 128),
					new Vector2 (0.5f, 0.5f));
				
				var newGO = new GameObject ();
				var srenderer = newGO.AddComponent<SpriteRenderer>();
				srenderer.sprite = sprite;
				newGO.transform.position = new Vector3 (i*2f, j*2f, 0f);
				newGO.transform.parent = sprites.transform;
			}
		}
	}
	#endregion
}
