// Stand-in for UnityEngine.Camera and Screen: nothing renders, but the perspective (vertical
// fieldOfView) or orthographic projection maps screen and viewport points to the world and back.
// The host sets the screen with Engine.SetScreen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// These three are fixed at 1080 by 1920 pixels and 420 dpi until the host changes them,
        /// where Unity reports the actual display.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi { get; internal set; } = 420f;
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> s_Enabled = new List<Camera>();

        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;

        // The first active, enabled camera (the engine picks the first tagged MainCamera).
        public static Camera main
        {
            get
            {
                foreach (Camera c in s_Enabled)
                    if (c != null && c.isActiveAndEnabled) return c;
                return null;
            }
        }

        void OnEnable() { s_Enabled.Add(this); }
        void OnDisable() { s_Enabled.Remove(this); }

        /// <summary>
        /// These three have only getters here, unlike Unity, where they can also be set from code.
        /// </summary>
        public bool orthographic { get { return m_Orthographic; } }
        public float orthographicSize { get { return m_OrthographicSize; } }
        public float fieldOfView { get { return m_FieldOfView; } }
        public RenderTexture targetTexture { get; set; }

        Vector2 pixels
        {
            get { return targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height); }
        }

        public float aspect { get { Vector2 p = pixels; return p.x / p.y; } }

        // Half the visible height at distance z in front of the camera.
        float HalfHeight(float z)
        {
            return m_Orthographic ? m_OrthographicSize : z * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var local = new Vector3((2f * position.x - 1f) * h * aspect, (2f * position.y - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 p = pixels;
            return ViewportToWorldPoint(new Vector3(position.x / p.x, position.y / p.y, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector2 p = pixels;
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * p.x, v.y * p.y, v.z);
        }
    }
}
