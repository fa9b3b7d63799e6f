using UnityEngine;
using Project.Interaction;
using Project.Scientist;

namespace Project.Player
{
    /// <summary>
    /// First-person character controller using CharacterController.
    /// Handles FPS grounding, smooth lateral movement, and mouse-driven camera pitch/yaw.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(CharacterController))]
    public class FirstPersonController : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("Camera attached to the player's head. If unassigned, automatically finds MainCamera in children.")]
        [SerializeField] private Transform cameraTransform;

        [Header("Movement Settings")]
        [Tooltip("Horizontal movement speed in meters per second.")]
        [SerializeField] private float walkSpeed = 4.5f;
        [Tooltip("Downward acceleration applied when airborne.")]
        [SerializeField] private float gravity = -15.0f;

        [Header("Look Settings")]
        [Tooltip("Mouse rotation sensitivity.")]
        [SerializeField] private float mouseSensitivity = 2.0f;
        [Tooltip("Minimum vertical angle for looking down.")]
        [SerializeField] private float minPitchAngle = -80.0f;
        [Tooltip("Maximum vertical angle for looking up.")]
        [SerializeField] private float maxPitchAngle = 80.0f;

        private CharacterController characterController;
        private float verticalVelocity;
        private float currentPitch;
        /// <summary>
        /// When set, Update skips looking and movement, including gravity, but Escape still toggles
        /// the cursor.
        /// </summary>
        private bool isMovementLocked;

        public bool IsMovementLocked
        {
            get => isMovementLocked;
            set => isMovementLocked = value;
        }

        public float WalkSpeed
        {
            get => walkSpeed;
            set => walkSpeed = value;
        }

        public float MouseSensitivity
        {
            get => mouseSensitivity;
            set => mouseSensitivity = value;
        }

        public Transform CameraTransform => cameraTransform;

        private void Awake()
        {
            characterController = GetComponent<CharacterController>();

            // Automatically look up Camera in child transforms if reference is missing
            if (cameraTransform == null)
            {
                Camera cam = GetComponentInChildren<Camera>();
                if (cam != null)
                {
                    cameraTransform = cam.transform;
                }
                else
                {
                    Debug.LogError("[FirstPersonController] No Camera found in Player children!");
                }
            }

            // Add the CameraShake component to the camera transform
            // so the shake works on the camera's local transform, not the player root.
            if (cameraTransform != null)
            {
                // Added only if absent so a configured shake component keeps its settings.
                if (cameraTransform.GetComponent<CameraShake>() == null)
                {
                    cameraTransform.gameObject.AddComponent<CameraShake>();
                }
            }
        }

        private void Start()
        {
            // Auto-lock cursor to guarantee first-person immersion right off the bat
            LockCursor();
        }

        private void Update()
        {
            HandleCursorToggle();

            // Placed after the cursor toggle so Escape works even while movement is locked.
            if (isMovementLocked)
            {
                return;
            }

            HandleLook();
            HandleMovement();
        }

        private void HandleMovement()
        {
            // Apply gravity scaled by frame delta time to implement correct physics integration
            if (characterController.isGrounded && verticalVelocity < 0f)
            {
                // Apply a small downward offset when grounded to keep controller firmly snapping to slopes/ground surfaces
                verticalVelocity = -2.0f;
            }
            else
            {
                // Gravity is negative, so velocity grows downward: about -15 m/s after one second
                // in the air.
                verticalVelocity += gravity * Time.deltaTime;
            }

            // Legacy input buttons bindings (Horizontal / Vertical)
            float inputHorizontal = Input.GetAxisRaw("Horizontal");
            float inputVertical = Input.GetAxisRaw("Vertical");

            // Construct horizontal vectors relative to world transform forward direction
            Vector3 moveDirection = (transform.right * inputHorizontal + transform.forward * inputVertical).normalized;
            
            // Scale by walk speed and add frame-rate independent gravity
            Vector3 finalVelocity = (moveDirection * walkSpeed) + (Vector3.up * verticalVelocity);

            // Apply kinematic CharacterController move using frame-rate independent deltaTime
            characterController.Move(finalVelocity * Time.deltaTime);
        }

        private void HandleLook()
        {
            // Only allow looking while the cursor is locked
            if (Cursor.lockState != CursorLockMode.Locked)
            {
                return;
            }

            // Mouse axes inputs scaled by sensitivity
            float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity;
            float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity;

            // Horizontal yaw rotation applied directly to the player root transform
            transform.Rotate(Vector3.up * mouseX);

            // Pitch rotation calculation and clamping
            currentPitch -= mouseY;
            // Pitch is tracked separately so clamping to ±80 degrees avoids the wrap from reading
            // back Euler angles.
            currentPitch = Mathf.Clamp(currentPitch, minPitchAngle, maxPitchAngle);

            // Apply localized pitch rotation strictly on camera component
            if (cameraTransform != null)
            {
                // Overwrites the local rotation every frame, discarding any roll or yaw left on
                // the camera, including the rotation CameraShake adds.
                cameraTransform.localEulerAngles = new Vector3(currentPitch, 0f, 0f);
            }
        }

        private void HandleCursorToggle()
        {
            // The Escape that an overlay uses to close is left to it, so its cursor lock stays.
            if (ScientistDialogueUI.IsOpen || ScientistDialogueUI.JustClosedThisFrame) return;
            if (SecurityTerminal.IsAnyAccessing || SecurityTerminal.JustClosedThisFrame) return;
            if (IDCardPhysical.IsAnyInspecting || IDCardPhysical.JustClosedThisFrame) return;

            // Press ESC key to toggle cursor lock
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (Cursor.lockState == CursorLockMode.Locked)
                {
                    UnlockCursor();
                }
                else
                {
                    LockCursor();
                }
            }
        }

        /// <summary>
        /// Locks cursor to center of game view and hides it
        /// </summary>
        public void LockCursor()
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        /// <summary>
        /// Releases cursor focus
        /// </summary>
        public void UnlockCursor()
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
