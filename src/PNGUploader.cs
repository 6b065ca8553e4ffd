using UnityEngine;
using System.Collections;

public class PNGUploader : MonoBehaviour {

	IEnumerator Start () {
      yield return UploadPNG();
    }
	
	IEnumerator UploadPNG() {
		// We should only read the screen buffer after rendering is complete
    	yield return new WaitForEndOfFrame();

        // Create a texture the size of the screen, RGB24 format
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false );
        // Read screen contents into the texture
        tex.ReadPixels( new Rect(0, 0, width, height ), 0, 0 );
        tex.Apply();

        // Encode texture into PNG
        byte[] bytes = tex.EncodeToPNG();
        // The PNG bytes are already encoded, so the texture can be freed before the upload.
        Destroy( tex );
        
		WWWForm form = new WWWForm();
        form.AddField("frameCount", Time.frameCount.ToString());
        form.AddBinaryData("fileUpload", bytes);
        WWW w = new WWW("http://localhost/cgi-bin/env.cgi?post", form);
        yield return w;
        if (w.error != null) {
            Debug.Log(w.error);
        }
        else {
            Debug.Log("Finished Uploading Screenshot");
        }
	}
}
