/*
 * Holds crosshair and prompt-text settings for the player's interaction HUD, caches the
 * PlayerInteraction that must sit on the same object, and owns a one-pixel white texture that
 * Awake creates and OnDestroy destroys. A bold, centered label style for prompts is built once, on
 * first use, from the current GUI skin.
 */
using UnityEngine;

namespace Project.Player
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(PlayerInteraction))]
    public class InteractionHUD : MonoBehaviour
    {
        [Header("Crosshair Settings")]
        [SerializeField] private bool showCrosshair = true;
        [SerializeField] private int crosshairSize = 4;
        [SerializeField] private Color crosshairColor = Color.white;

        [Header("Prompt Text Settings")]
        [SerializeField] private int promptFontSize = 14;
        [SerializeField] private Color promptColor = Color.yellow;

        private PlayerInteraction playerInteraction;
        private GUIStyle promptStyle;
        private Texture2D crosshairTexture;

        private void Awake()
        {
            playerInteraction = GetComponent<PlayerInteraction>();
            InitializeTexture();
        }

        private void InitializeTexture()
        {
            // Apply is what sends the SetPixel change to the texture's GPU copy; without it the
            // pixel keeps its default color.
            crosshairTexture = new Texture2D(1, 1);
            crosshairTexture.SetPixel(0, 0, Color.white);
            crosshairTexture.Apply();
        }

        private void OnGUI()
        {
        }

        private void InitStyles()
        {
            // GUI.skin can only be read inside OnGUI, so this has to run from there; the style is
            // built once, so later changes to promptFontSize or promptColor do not reach it.
            if (promptStyle == null)
            {
                promptStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = promptFontSize,
                    fontStyle = FontStyle.Bold
                };
                promptStyle.normal.textColor = promptColor;
            }
        }

        private void OnDestroy()
        {
            // A texture made with new Texture2D is not freed along with the component, so it is
            // destroyed here.
            if (crosshairTexture != null)
            {
                Destroy(crosshairTexture);
            }
        }
    }
}
