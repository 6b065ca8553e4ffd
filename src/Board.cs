using UnityEngine;

public class Board : MonoBehaviour {

    private GameObject[,] sprites;
    public Object aObject;
    public float aSize;
    public Vector3 aPosition;
    public string aLayer;

    private const int MAX_WIDTH = 4;
    private const int MAX_HEIGHT = 4;

	/// <summary>
	/// Builds a fixed 4x4 grid of slots spaced aSize apart, starting at aPosition in this object's
	/// local space.
	/// </summary>
	void Start () {
        sprites = new GameObject[MAX_WIDTH, MAX_HEIGHT];

        for (int y = 0; y < MAX_HEIGHT; y++)
        {
            for (int x = 0; x < MAX_WIDTH; x++)
            {
                Vector3 aPos = new Vector3(
                    aPosition.x + x * aSize,
                    aPosition.y + y * aSize,
                    aPosition.z);

                // Instantiate everything with position zero, rotation zero
                var slot = Instantiate(aObject, Vector3.zero, Quaternion.identity) as GameObject;
				// Parenting before setting localPosition places the slot relative to the board
				// rather than the world.
				slot.transform.SetParent (transform); // make a child of this transform.
                
                // Draw at correct position in local space
				slot.transform.localPosition = aPos;

                // Save object to array
                sprites[x, y] = slot;
            }
        }
    }
}
