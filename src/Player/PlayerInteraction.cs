using System;
using UnityEngine;
using Project.Interaction;
using Project.Scientist;
using Project.UI;

namespace Project.Player
{
    /// <summary>
    /// Manages ray-casting from the player camera to detect interactable objects.
    /// Tracks the current target and broadcasts interaction triggers.
    /// </summary>
    [DisallowMultipleComponent]
    public class PlayerInteraction : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("Player camera used as the ray origin. If null, finds MainCamera automatically.")]
        [SerializeField] private Camera playerCamera;

        [Header("Raycast Settings")]
        [Tooltip("Maximum interaction distance in meters.")]
        [SerializeField] private float interactionDistance = 5.5f;

        [Tooltip("Physics layers checked for interaction.")]
        [SerializeField] private LayerMask interactionLayer = ~0;

        [Header("Input Settings")]
        [Tooltip("Key used to trigger interactions.")]
        [SerializeField] private KeyCode interactKey = KeyCode.E;

        // State
        private IInteractable currentInteractable;
        private string currentPrompt = string.Empty;

        /// <summary>
        /// The active interactable component currently targeted by the player's crosshair.
        /// </summary>
        public IInteractable CurrentInteractable => currentInteractable;

        /// <summary>
        /// The current interaction prompt string.
        /// </summary>
        public string CurrentPrompt => currentPrompt;

        /// <summary>
        /// True if the player is looking at an interactable object.
        /// </summary>
        public bool HasInteractableTarget => currentInteractable != null;

        /// <summary>
        /// Event triggered whenever the interaction prompt changes.
        /// </summary>
        public event Action<string> OnPromptUpdated;

        // ── Unity Lifecycle ─────────────────────────────────────────────────────

        private void Awake()
        {
            if (playerCamera == null)
            {
                playerCamera = GetComponentInChildren<Camera>();
                if (playerCamera == null)
                {
                    // Camera.main is the last fallback; if it is also missing, detection and
                    // gizmos return early and do nothing.
                    playerCamera = Camera.main;
                }
            }

            // The HUD is added only when none exists anywhere in the scene, which keeps a second
            // player object from creating a duplicate HUD.
            if (FindFirstObjectByType<Project.UI.PlayerHUD>() == null)
            {
                gameObject.AddComponent<Project.UI.PlayerHUD>();
            }
        }

        private void Update()
        {
            // Detection runs before input so that a key press acts on the target found in the same
            // frame.
            DetectInteractable();
            HandleInteractionInput();
        }

        // ── Logic ───────────────────────────────────────────────────────────────

        /// <summary>
        /// Performs aim-ray detection to locate interactive objects.
        /// </summary>
        private void DetectInteractable()
        {
            if (playerCamera == null) return;

            // The ray starts at the exact centre of the viewport, so the target is whatever sits
            // under a centred crosshair, whatever the screen size.
            Ray ray = playerCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
            IInteractable detected = null;
            string detectedPrompt = string.Empty;

            if (Physics.Raycast(ray, out RaycastHit hit, interactionDistance, interactionLayer))
            {
                // GetComponentInParent lets a child collider resolve to an interactable on a
                // parent object, so compound objects work when only a sub-mesh is hit.
                IInteractable interactable = hit.collider.GetComponentInParent<IInteractable>();
                // Objects that report CanInteract false count as no target, so their prompt is
                // hidden instead of being shown greyed out.
                if (interactable != null && interactable.CanInteract)
                {
                    detected = interactable;
                    detectedPrompt = interactable.GetInteractionPrompt();
                }
            }

            // Notify subscribers if target changed
            if (currentInteractable != detected || currentPrompt != detectedPrompt)
            {
                currentInteractable = detected;
                currentPrompt = detectedPrompt;
                // This fires only on a change, not every frame, so listeners must not expect a
                // steady per-frame stream.
                OnPromptUpdated?.Invoke(currentPrompt);
            }
        }

        /// <summary>
        /// Triggers target interaction on valid key input.
        /// </summary>
        private void HandleInteractionInput()
        {
            if (currentInteractable == null) return;

            // Suppress normal interactions while Dr. Halden's dialogue UI is open
            if (ScientistDialogueUI.IsOpen || ScientistDialogueUI.JustClosedThisFrame) return;

            // Suppress normal interactions while any Security Terminal UI is open
            if (SecurityTerminal.IsAnyAccessing || SecurityTerminal.JustClosedThisFrame) return;

            // Suppress normal interactions while any ID Card inspection panel is open
            if (IDCardPhysical.IsAnyInspecting || IDCardPhysical.JustClosedThisFrame) return;

            // Suppress normal interactions while the game is paused
            if (PauseMenuUI.IsPaused) return;

            if (Input.GetKeyDown(interactKey))
            {
                // The player GameObject is passed as the interactor so the target can reach the
                // player's other components.
                currentInteractable.Interact(gameObject);
            }
        }

        // ── Gizmos ──────────────────────────────────────────────────────────────

        private void OnDrawGizmosSelected()
        {
            if (playerCamera == null) return;

            Gizmos.color = Color.cyan;
            Gizmos.DrawRay(playerCamera.transform.position, playerCamera.transform.forward * interactionDistance);
        }
    }
}
