/*
 * Opens an in-world personnel terminal on E and closes it on a later E or Escape, locking the
 * player's movement and freeing the cursor while it is open. Awake adds a CRTTerminalDisplay when
 * the diegetic flag is set, and OnAccessStateChanged tells listeners each time the terminal opens
 * or closes. Static properties expose the open terminal and a one-frame just-closed flag.
 */
using UnityEngine;
using Project.Data;
using Project.Player;

namespace Project.Interaction
{
    /// <summary>
    /// Interactable in-world security database terminal.
    /// Press E to open the terminal, which is shown on the diegetic CRT display.
    /// Locks player movement and releases cursor while open.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class SecurityTerminal : MonoBehaviour, IInteractable
    {
        [Header("Database Reference")]
        [Tooltip("Personnel database asset containing authorized roster for the current shift.")]
        [SerializeField] private PersonnelDatabaseSO personnelDatabase;

        [Header("Prompts")]
        [SerializeField] private string accessPrompt = "E - Access Security Terminal";

        [Header("Display Configuration")]
        [Tooltip("If true, the terminal is driven by the diegetic in-world CRT display and legacy OnGUI is bypassed.")]
        [SerializeField] private bool useDiegeticDisplay = true;

        /// <summary>
        /// openedThisFrame works with isAccessing so the E press that opened the terminal is
        /// skipped by the next Update.
        /// </summary>
        private bool isAccessing = false;
        private bool openedThisFrame = false;
        private FirstPersonController cachedPlayerController;
        private Vector2 scrollPosition;

        /// <summary>
        /// Static and shared by every terminal; it is set on open and cleared only by the terminal
        /// that owns it.
        /// </summary>
        public static SecurityTerminal ActiveTerminal { get; private set; }
        public static bool IsAnyAccessing => ActiveTerminal != null && ActiveTerminal.IsAccessing;
        /// <summary>
        /// Stays true from CloseTerminal until the end-of-frame LateUpdate of any terminal.
        /// </summary>
        public static bool JustClosedThisFrame { get; private set; }

        /// <summary>
        /// Called with true after opening and false after closing, once movement and cursor state
        /// have been updated.
        /// </summary>
        public event System.Action<bool> OnAccessStateChanged;
        public bool IsAccessing => isAccessing;
        /// <summary>
        /// Always interactable; Interact itself ignores calls while the terminal is open.
        /// </summary>
        public bool CanInteract => true;
        public PersonnelDatabaseSO Database => personnelDatabase;

        public bool UseDiegeticDisplay
        {
            get => useDiegeticDisplay;
            set => useDiegeticDisplay = value;
        }

        private void Awake()
        {
            // Read only in Awake, so turning UseDiegeticDisplay on later does not add the display
            // component.
            if (useDiegeticDisplay)
            {
                var diegeticDisplay = GetComponent<Project.UI.CRTTerminalDisplay>();
                if (diegeticDisplay == null)
                {
                    diegeticDisplay = gameObject.AddComponent<Project.UI.CRTTerminalDisplay>();
                }
            }
        }

        public string GetInteractionPrompt()
        {
            if (!isAccessing)
            {
                return accessPrompt;
            }
            return string.Empty;
        }

        public void Interact(GameObject interactor)
        {
            if (isAccessing) return;

            // A missing FirstPersonController leaves this null, and the terminal then opens
            // without locking movement.
            cachedPlayerController = interactor.GetComponent<FirstPersonController>();
            OpenTerminal();
        }

        public void SetDatabase(PersonnelDatabaseSO database)
        {
            personnelDatabase = database;
        }

        private void OpenTerminal()
        {
            isAccessing = true;
            // Stops the same frame's E press, which opened the terminal, from also closing it in
            // Update.
            openedThisFrame = true;
            ActiveTerminal = this;

            if (cachedPlayerController != null)
            {
                cachedPlayerController.IsMovementLocked = true;
                cachedPlayerController.UnlockCursor();
            }

            OnAccessStateChanged?.Invoke(true);
        }

        public void CloseTerminal()
        {
            if (!isAccessing) return;

            isAccessing = false;
            // Only clears the static if it still points here, so a terminal opened afterwards
            // stays active.
            if (ActiveTerminal == this)
            {
                ActiveTerminal = null;
            }

            if (cachedPlayerController != null)
            {
                cachedPlayerController.IsMovementLocked = false;
                cachedPlayerController.LockCursor();
            }
            JustClosedThisFrame = true;

            OnAccessStateChanged?.Invoke(false);
        }

        private void Update()
        {
            if (!isAccessing) return;

            if (openedThisFrame)
            {
                openedThisFrame = false;
                return;
            }

            // Both keys close the terminal, matching the E that opened it.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.E))
            {
                CloseTerminal();
            }
        }

        private void LateUpdate()
        {
            if (JustClosedThisFrame)
            {
                JustClosedThisFrame = false;
            }
        }

        private void OnGUI()
        {
            // Intentionally empty. Diegetic CRTTerminalDisplay overrides this.
        }
    }
}
