// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image and Text: nothing is drawn; they keep
// what they show, and cross-fades tint the renderer colour over their duration as in the engine
// (the Graphic's own color stays as set).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        /// <summary>
        /// Stands in for the CanvasRenderer colour that Unity exposes through canvasRenderer; this
        /// stub has no such property, so the tint cannot be read from outside.
        /// </summary>
        Color m_RendererColor = Color.white, m_FadeFrom, m_FadeTo;
        float m_FadeElapsed, m_FadeDuration = -1f;
        bool m_FadeRGB, m_FadeAlpha;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // The nearest enabled Canvas at or above this object.
        internal Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }

        /// <summary>
        /// ignoreTimeScale is ignored; fades always advance by Time.deltaTime in Update.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFade(targetColor, duration, true, useAlpha);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFade(new Color(1f, 1f, 1f, alpha), duration, false, true);
        }

        void CrossFade(Color target, float duration, bool useRGB, bool useAlpha)
        {
            if (!useRGB && !useAlpha) return;
            m_FadeFrom = m_RendererColor;
            m_FadeTo = target;
            m_FadeRGB = useRGB;
            m_FadeAlpha = useAlpha;
            m_FadeElapsed = 0f;
            m_FadeDuration = duration;
            // A zero-length fade, or one on an inactive object, lands at once.
            if (duration <= 0f || !gameObject.activeInHierarchy) Fade(1f);
        }

        void Update()
        {
            if (m_FadeDuration < 0f) return;
            m_FadeElapsed += Time.deltaTime;
            Fade(m_FadeElapsed / m_FadeDuration);
        }

        void Fade(float t)
        {
            t = Mathf.Clamp01(t);
            Color c = m_RendererColor;
            if (m_FadeRGB)
            {
                c.r = Mathf.Lerp(m_FadeFrom.r, m_FadeTo.r, t);
                c.g = Mathf.Lerp(m_FadeFrom.g, m_FadeTo.g, t);
                c.b = Mathf.Lerp(m_FadeFrom.b, m_FadeTo.b, t);
            }
            if (m_FadeAlpha) c.a = Mathf.Lerp(m_FadeFrom.a, m_FadeTo.a, t);
            m_RendererColor = c;
            if (t >= 1f) m_FadeDuration = -1f;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        // The sprite shown: the override when set, else sprite.
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }
}
