/*
 * Fills the notifications scroll list with five items from the prefab when the panel wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationsPanelBehaviours : MonoBehaviour
{
    [Header("References")]
    public ScrollRect mainScrollRect;
    public RectTransform mainsScrollRectConetentTransform;
    
    [Header("Prefabs")]
    public GameObject listItemPrefab;

    private void Awake()
    {
        for (int i = 0; i < 5; ++i)
        {
            GameObject newElement = Instantiate(listItemPrefab);
            // Passing false keeps the prefab's local layout values instead of its world position.
            newElement.transform.SetParent(mainsScrollRectConetentTransform.transform, false);
        }
    }
}
