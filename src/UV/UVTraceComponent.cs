/*
 * Makes a trace glow under UV only while it has an active trace, from the force flag or a
 * SkinwalkerComponent on this object or a parent. Illuminate raises the glow and Update fades it,
 * so a scanner must keep calling Illuminate to hold it lit.
 */
using UnityEngine;
using Project.Skinwalker;

namespace Project.UV
{
    /// <summary>
    /// Component attached to traces that fluoresce under UV light.
    /// </summary>
    [DisallowMultipleComponent]
    public class UVTraceComponent : MonoBehaviour, IUVDetectable
    {
        [Header("Trace Configuration")]
        [SerializeField, Tooltip("Renderer of the biological stain/symbol that glows under UV light.")]
        private Renderer traceRenderer;
        
        [SerializeField, Tooltip("Color tint emitted when illuminated by UV scanner.")]
        private Color uvGlowColor = new Color(0.2f, 1.0f, 0.4f, 1.0f);
        
        [SerializeField, Tooltip("How fast the glow fades when UV light moves away.")]
        private float fadeDuration = 0.8f;

        [Header("Override Settings")]
        [SerializeField, Tooltip("Manually forces UV trace regardless of Skinwalker component presence.")]
        private bool forceHasTrace = false;

        private Material traceMaterial;
        private float currentGlow = 0f;
        private SkinwalkerComponent cachedSkinwalker;

        public bool HasActiveTrace
        {
            get
            {
                if (forceHasTrace) return true;
                return cachedSkinwalker != null && cachedSkinwalker.HasUVTrace;
            }
        }

        private void Awake()
        {
            cachedSkinwalker = GetComponentInParent<SkinwalkerComponent>();

            if (traceRenderer != null)
            {
                // Reading material gives this renderer its own copy, which OnDestroy destroys; the
                // glow starts at zero, so the trace begins hidden.
                traceMaterial = traceRenderer.material;
                SetMaterialGlow(0f);
            }
        }

        private void Update()
        {
            HandleGlowFade();
        }

        public void Illuminate(float intensity)
        {
            if (!HasActiveTrace) return;

            // Keeps the strongest intensity, so a weaker beam never dims a brighter glow.
            currentGlow = Mathf.Clamp01(Mathf.Max(currentGlow, intensity));
            SetMaterialGlow(currentGlow);
        }

        private void HandleGlowFade()
        {
            if (currentGlow > 0f)
            {
                // The step makes a full glow fade out in fadeDuration: with 0.8 s, 1.0 reaches 0.5
                // after 0.4 s.
                currentGlow = Mathf.MoveTowards(currentGlow, 0f, Time.deltaTime / fadeDuration);
                SetMaterialGlow(currentGlow);
            }
        }

        private void SetMaterialGlow(float alpha)
        {
            if (traceRenderer == null || traceMaterial == null) return;

            // Hidden at or below 0.01; the glow is carried in the colour's alpha.
            traceRenderer.enabled = alpha > 0.01f;
            Color c = uvGlowColor;
            c.a = alpha;
            traceMaterial.color = c;
        }

        private void OnDestroy()
        {
            if (traceMaterial != null) Destroy(traceMaterial);
        }
    }
}
