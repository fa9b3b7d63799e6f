/*
 * Holds one global flag, toggled by a key (F1 unless changed in the inspector), that tells other
 * code whether developer debug panels should be shown.
 */
using UnityEngine;

namespace Project.Core
{
    [DisallowMultipleComponent]
    public class DebugController : MonoBehaviour
    {
        public static DebugController Instance { get; private set; }

        [Header("Master Debug Switch")]
        [Tooltip("Geliştirici HUD ve debug test panellerinin görünürlüğü.")]
        [SerializeField] private bool showDebugPanels = true;

        [Header("Keybindings")]
        [SerializeField] private KeyCode toggleDebugKey = KeyCode.F1;

        public bool ShowDebugPanels => showDebugPanels;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            // This overrides the serialized default of true, so the panels stay hidden until the
            // key is pressed.
            showDebugPanels = false; // Default hide for a clean cinematic game start
        }

        private void Update()
        {
            if (Input.GetKeyDown(toggleDebugKey))
            {
                showDebugPanels = !showDebugPanels;
            }
        }
    }
}
