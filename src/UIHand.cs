/*
 * Stores, in static fields, measurements of the hand background UI taken at Start. These are its
 * RectTransform, its world corners, the camera's starting position and a height on the board
 * layer. Overlaps tests a screen point against the rect. OverlapsWS tests a projected point
 * against the corners, shifted by how far the camera has moved since Start. Because the state is
 * static, the last Start to run sets it for every caller.
 */
using UnityEngine;

public class UIHand : MonoBehaviour
{
    public GameObject background;
    
    public static bool overlaps { get; private set; }
    public static RectTransform rect { get; private set; }

    public static float height { get; private set; }
    public static Vector3 point { get; private set; }
    /// <summary>
    /// GetWorldCorners fills the array in the order bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    static readonly Vector3[] m_Corners = new Vector3[4];
    private static Vector3 m_CameraInitialPosition;

    void Start()
    {
        overlaps = false;
        rect = background.GetComponent<RectTransform>();
        point = background.transform.position;
        height = Mathf.Abs(GameplayStatics.GetGameMode<MelveviaGameMode>().ProjectPositionOnGameLayer(point, GameLayer.BoardLayer).y * 0.5f);
        
        MelveviaGameMode gameMode = GameplayStatics.GetGameMode<MelveviaGameMode>();
        // World position of the screen's bottom-left corner at the board's distance.
        Vector3 screen0 = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, gameMode.boardDistance));

        rect.GetWorldCorners(m_Corners);
        m_CameraInitialPosition = Camera.main.transform.position;
        // Vertical span from the bottom of the screen to the background's top edge on the board
        // layer. Example: -2 minus -5 gives 3.
        height = Mathf.Abs(gameMode.ProjectPositionOnGameLayer(m_Corners[1], GameLayer.BoardLayer).y - screen0.y);

        
    }
    
    public static bool Overlaps(Vector3 position)
    {
        // Also records the result in the static overlaps property.
        overlaps = RectTransformUtility.RectangleContainsScreenPoint(rect, position);
        return overlaps;
    }

    public static bool OverlapsWS(Vector3 position)
    {
        // Only x and y of the projected point are compared against the box.
        var positionWS = GameplayStatics.GetGameMode<MelveviaGameMode>().ProjectPositionOnGameLayer(position, GameLayer.UILayer);
        AreaBlockedByHandUI(out var mins, out var maxs);
        return positionWS.x >= mins.x && positionWS.x <= maxs.x && positionWS.y >= mins.y && positionWS.y <= maxs.y;
    }
    private static void AreaBlockedByHandUI(out Vector3 min, out Vector3 max)
    {
        Vector3 cameraPosition = Camera.main.transform.position;
        // The corners are moved by the camera's movement since Start. Example: if the camera moved
        // +1 in x, the box moves +1 in x.
        min = m_Corners[0] - m_CameraInitialPosition + cameraPosition;
        max = m_Corners[2] - m_CameraInitialPosition + cameraPosition;
    }
}
