// Stand-in for UnityEngine.Canvas and CanvasGroup: nothing is drawn. A canvas with a worldCamera
// follows it like a Screen Space - Camera canvas (planeDistance in front of it, facing the same
// way); a group's interactable and blocksRaycasts reach the Selectables and raycasts below it.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float planeDistance = 10f;

        void OnEnable() { Follow(); }
        void LateUpdate() { Follow(); }

        void Follow()
        {
            if (worldCamera == null) return;
            Transform c = worldCamera.transform;
            transform.position = c.position + c.forward * planeDistance;
            transform.rotation = c.rotation;
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }
}
