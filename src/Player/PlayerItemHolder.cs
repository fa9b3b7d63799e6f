using UnityEngine;
using Project.Inventory;
using Project.Data;
using Project.Interaction;
using Project.Scientist;
using Project.UI;

namespace Project.Player
{
    /// <summary>
    /// Handles item drop mechanics and manages the visual presence of held items in the player's hand.
    /// </summary>
    [DisallowMultipleComponent]
    public class PlayerItemHolder : MonoBehaviour
    {
        [Header("Hold Settings")]
        [Tooltip("Transform where the held item is attached. Positioned in front of the camera.")]
        [SerializeField] private Transform holdPoint;

        [Header("Drop Settings")]
        [Tooltip("Key used to drop the currently selected item.")]
        [SerializeField] private KeyCode dropKey = KeyCode.G;

        [Tooltip("Forward velocity applied when dropping an item.")]
        [SerializeField] private float dropForwardForce = 2.5f;

        [Tooltip("Fallback world item prefab to spawn when dropping an item without an assigned prefab.")]
        [SerializeField] private GameObject defaultWorldItemPrefab;

        [Header("References")]
        [SerializeField] private Camera playerCamera;

        private GameObject currentHeldVisual;

        private void Awake()
        {
            if (playerCamera == null)
            {
                playerCamera = GetComponentInChildren<Camera>();
            }

            if (holdPoint == null && playerCamera != null)
            {
                // Auto-create a local hold point aligned with the first-person camera perspective
                GameObject holdPointObject = new GameObject("DefaultHoldPoint");
                holdPointObject.transform.SetParent(playerCamera.transform);
                holdPointObject.transform.localPosition = new Vector3(0.35f, -0.3f, 0.75f);
                holdPointObject.transform.localRotation = Quaternion.identity;
                holdPoint = holdPointObject.transform;
            }
        }

        private void Start()
        {
            if (InventoryManager.Instance != null)
            {
                // Subscribing happens in Start, not Awake, so the InventoryManager singleton has
                // had its own Awake. If it is missing at that point, this holder never updates.
                InventoryManager.Instance.OnSelectedSlotChanged += HandleSelectedSlotChanged;
                InventoryManager.Instance.OnSlotChanged += HandleSlotChanged;

                // Equip initial slot
                UpdateHeldVisual(InventoryManager.Instance.SelectedItem);
            }
        }

        private void OnDestroy()
        {
            if (InventoryManager.Instance != null)
            {
                InventoryManager.Instance.OnSelectedSlotChanged -= HandleSelectedSlotChanged;
                InventoryManager.Instance.OnSlotChanged -= HandleSlotChanged;
            }
        }

        private void Update()
        {
            HandleDropInput();
        }

        /// <summary>
        /// Processes key inputs for dropping selected items.
        /// </summary>
        private void HandleDropInput()
        {
            // Suppress drops while Dr. Halden's dialogue UI is open
            if (ScientistDialogueUI.IsOpen || ScientistDialogueUI.JustClosedThisFrame) return;

            // Suppress drops while any Security Terminal UI is open
            if (SecurityTerminal.IsAnyAccessing || SecurityTerminal.JustClosedThisFrame) return;

            // Suppress drops while any ID Card inspection panel is open
            if (IDCardPhysical.IsAnyInspecting || IDCardPhysical.JustClosedThisFrame) return;

            // Suppress drops while the game is paused
            if (PauseMenuUI.IsPaused) return;

            if (Input.GetKeyDown(dropKey))
            {
                DropCurrentItem();
            }
        }

        private void HandleSelectedSlotChanged(int newIndex)
        {
            if (InventoryManager.Instance != null)
            {
                UpdateHeldVisual(InventoryManager.Instance.SelectedItem);
            }
        }

        private void HandleSlotChanged(int slotIndex, ItemDataSO itemData)
        {
            // Only a change to the selected slot rebuilds the hand visual; changes to other slots
            // are ignored.
            if (InventoryManager.Instance != null && slotIndex == InventoryManager.Instance.SelectedSlotIndex)
            {
                UpdateHeldVisual(itemData);
            }
        }

        /// <summary>
        /// Replaces or clears the visual item displayed in the player's hold point.
        /// </summary>
        private void UpdateHeldVisual(ItemDataSO itemData)
        {
            if (currentHeldVisual != null)
            {
                // Destroy is deferred to the end of the frame, so the old visual can stay visible
                // for one frame alongside the new one. Its own material copy goes with it.
                Renderer oldRenderer = currentHeldVisual.GetComponent<Renderer>();
                if (oldRenderer != null) Destroy(oldRenderer.material);
                Destroy(currentHeldVisual);
                currentHeldVisual = null;
            }

            // A null item, meaning an empty slot, leaves the hand empty. With no hold point
            // nothing is shown at all.
            if (itemData == null || holdPoint == null) return;

            // Create a clean, physical-free mesh wrapper representing the currently selected tool
            currentHeldVisual = GameObject.CreatePrimitive(PrimitiveType.Cube);
            currentHeldVisual.name = "HeldVisual_" + itemData.ItemName;
            currentHeldVisual.transform.SetParent(holdPoint);
            currentHeldVisual.transform.localPosition = Vector3.zero;
            currentHeldVisual.transform.localRotation = Quaternion.identity;

            // Fixed scaling for the held visual
            currentHeldVisual.transform.localScale = new Vector3(0.15f, 0.15f, 0.25f);

            // Strip physics from the visual model
            Collider col = currentHeldVisual.GetComponent<Collider>();
            if (col != null)
            {
                // The collider is removed so the visual cannot block the interaction raycast or
                // push against the world while it is carried.
                Destroy(col);
            }

            // Apply distinct material color
            Renderer rend = currentHeldVisual.GetComponent<Renderer>();
            if (rend != null)
            {
                // Accessing .material creates a per-renderer material copy, so tinting here does
                // not change the shared default material.
                rend.material.color = itemData.DebugColor;
            }
        }

        /// <summary>
        /// Drops the currently selected inventory item, instantiating a physics 3D representation.
        /// </summary>
        public void DropCurrentItem()
        {
            if (InventoryManager.Instance == null) return;

            // The inventory removes the item before anything is spawned; if no prefab or fallback
            // builds, the item is simply gone.
            ItemDataSO droppedData = InventoryManager.Instance.DropSelectedItem();
            if (droppedData == null) return;

            // Position spawn at hold point
            Vector3 spawnPos = holdPoint != null ? holdPoint.position : transform.position + transform.forward;
            // The forward push is scaled by dropForwardForce, and a fixed 1 unit upward is added
            // so the item arcs. With the default of 2.5, the velocity is camera forward times 2.5
            // plus (0, 1, 0).
            Vector3 spawnVelocity = (playerCamera != null ? playerCamera.transform.forward : transform.forward) * dropForwardForce + Vector3.up * 1.0f;

            // Instantiate world pickup prefab
            GameObject targetPrefab = droppedData.WorldPrefab != null ? droppedData.WorldPrefab : defaultWorldItemPrefab;
            if (targetPrefab != null)
            {
                GameObject spawnedWorldItem = Instantiate(targetPrefab, spawnPos, Quaternion.identity);
                WorldItem worldItemComp = spawnedWorldItem.GetComponent<WorldItem>();
                // A prefab without a WorldItem still spawns, but it is neither initialised nor
                // pushed.
                if (worldItemComp != null)
                {
                    worldItemComp.Initialize(droppedData);
                    worldItemComp.ApplyDropForce(spawnVelocity);
                }
            }
            else
            {
                // Generate a fallback item at runtime if no prefab is linked
                GameObject fallback = GameObject.CreatePrimitive(PrimitiveType.Cube);
                fallback.name = "Dropped_" + droppedData.ItemName;
                fallback.transform.position = spawnPos;
                fallback.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);

                Rigidbody rb = fallback.AddComponent<Rigidbody>();
                rb.mass = 1.0f;

                // CreatePrimitive already includes a BoxCollider, so the fallback only needs a
                // Rigidbody and a WorldItem to be able to fall and be picked up.
                WorldItem worldItemComp = fallback.AddComponent<WorldItem>();
                worldItemComp.Initialize(droppedData);
                worldItemComp.ApplyDropForce(spawnVelocity);
            }
        }
    }
}
