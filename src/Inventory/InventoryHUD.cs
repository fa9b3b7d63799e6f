/*
 * Shows a short "INVENTORY FULL" message when the inventory reports that it cannot take an item.
 * It also holds the layout values, colours and lazily built IMGUI styles used for drawing slots.
 * Start looks up the inventory singleton and subscribes to its full event, and OnDestroy
 * unsubscribes through the same cached reference. The warning text lives in a field that a
 * coroutine sets and then clears after a delay.
 */
using System.Collections;
using UnityEngine;

namespace Project.Inventory
{
    /// <summary>
    /// Holds layout, color and IMGUI style settings for the inventory overlay.
    /// Listens to <see cref="InventoryManager.Instance"/> and shows a timed warning message when the inventory is full.
    /// </summary>
    [DisallowMultipleComponent]
    public class InventoryHUD : MonoBehaviour
    {
        [Header("Layout Settings")]
        [SerializeField] private float slotWidth = 130f;
        [SerializeField] private float slotHeight = 65f;
        [SerializeField] private float slotSpacing = 10f;
        [SerializeField] private float bottomOffset = 25f;

        [Header("Colors")]
        [SerializeField] private Color selectedSlotColor = new Color(1f, 0.85f, 0.2f, 1f);
        [SerializeField] private Color normalSlotColor = new Color(0.8f, 0.8f, 0.8f, 1f);
        [SerializeField] private Color emptySlotTextColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        /// <summary>
        /// Cached in Start so OnDestroy unsubscribes from the same instance; it stays null if no
        /// inventory existed at Start, and then no warning appears.
        /// </summary>
        private InventoryManager inventoryManager;
        /// <summary>
        /// An empty string means there is no warning to show.
        /// </summary>
        private string warningMessage = string.Empty;

        // Cached GUIStyles to avoid GC spikes
        private GUIStyle slotStyle;
        private GUIStyle selectedSlotStyle;
        private GUIStyle warningStyle;
        private Coroutine warningCoroutine;

        private void Start()
        {
            // Read in Start, after the Awake calls of objects loaded with the scene, which is
            // where InventoryManager assigns Instance.
            inventoryManager = InventoryManager.Instance;
            if (inventoryManager != null)
            {
                inventoryManager.OnInventoryFull += HandleInventoryFull;
            }
        }

        private void OnDestroy()
        {
            if (inventoryManager != null)
            {
                inventoryManager.OnInventoryFull -= HandleInventoryFull;
            }
        }

        private void HandleInventoryFull()
        {
            // Stopping the previous timer restarts the 2 s window, so repeated full pickups keep
            // the message up until 2 s after the last one.
            if (warningCoroutine != null)
            {
                StopCoroutine(warningCoroutine);
            }
            warningCoroutine = StartCoroutine(ShowWarningRoutine("INVENTORY FULL", 2f));
        }

        private IEnumerator ShowWarningRoutine(string message, float duration)
        {
            warningMessage = message;
            yield return new WaitForSeconds(duration);
            // Clearing the handle lets the next event start fresh instead of stopping a coroutine
            // that has already ended.
            warningMessage = string.Empty;
            warningCoroutine = null;
        }

        private void OnGUI()
        {
        }

        private void InitStyles()
        {
            // Each style is built once, on first call, from the current skin's box or label.
            // Colours are read at that moment, so later colour changes do not reach styles already
            // built. GUI.skin can only be read during OnGUI, so this must be called from there.
            if (slotStyle == null)
            {
                slotStyle = new GUIStyle(GUI.skin.box)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 12,
                    richText = true
                };
                slotStyle.normal.textColor = normalSlotColor;
            }

            if (selectedSlotStyle == null)
            {
                selectedSlotStyle = new GUIStyle(GUI.skin.box)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 12,
                    fontStyle = FontStyle.Bold,
                    richText = true
                };
                selectedSlotStyle.normal.textColor = selectedSlotColor;
            }

            if (warningStyle == null)
            {
                warningStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 16,
                    fontStyle = FontStyle.Bold
                };
                warningStyle.normal.textColor = Color.red;
            }
        }
    }
}
