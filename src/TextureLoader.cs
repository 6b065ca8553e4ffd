/*
 * Shows a sprite backed by one texture that an endless loop refills from a download, so each
 * finished download overwrites the same texture.
 */
using UnityEngine;
using System.Collections;

public class TextureLoader : MonoBehaviour {
	
	private static string url = "http://cdn.vectorstock.com/i/composite/82,41/seamless-checkered-textures-vector-168241.jpg";

	public void Start ()
	{
		StartCoroutine (Load ());
		// The coroutine runs up to its first yield inside StartCoroutine, so the sprite is already
		// assigned here.
		gameObject.transform.localScale = Vector3.one * 3f;
	}
	
	IEnumerator Load ()
	{
		Texture2D tex = new Texture2D(400, 400, TextureFormat.ARGB32, true);
		Rect rect = new Rect (0f, 0f, 380f, 400f);
		Vector2 pivotPoint = new Vector2 (0.5f, 0.5f);
		var _spriteForText = Sprite.Create (tex, rect, pivotPoint);
		_spriteForText.name = "Downloaded";
		gameObject.GetComponent<SpriteRenderer> ().sprite = _spriteForText;
		
		while (true)
		{
			var www = new WWW (url);
			yield return www;
			www.LoadImageIntoTexture (tex);
		}
	}
}
