using UnityEngine;

namespace Project.Interaction
{
    using Project.Data;
    using Project.Inventory;

    /// <summary>
    /// Pickupable 3D item placed in the world. Adds itself directly to the inventory on interaction.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    [RequireComponent(typeof(Rigidbody))]
    public class WorldItem : MonoBehaviour, IInteractable
    {
        [Header("Item Data Reference")]
        [Tooltip("The ScriptableObject defining this item's identity and parameters.")]
        [SerializeField] private ItemDataSO itemData;

        [Header("Runtime State")]
        [SerializeField] private bool canBePickedUp = true;

        // Component Cache
        private Collider itemCollider;
        private Rigidbody itemRigidbody;
        private Renderer itemRenderer;

        public ItemDataSO ItemData => itemData;
        /// <summary>
        /// Interaction is offered only while the item is pickable, an inventory manager exists and
        /// it reports free space; a missing manager blocks pickup entirely.
        /// </summary>
        public bool CanInteract => canBePickedUp && InventoryManager.Instance != null && InventoryManager.Instance.CanAddItem();

        private void Awake()
        {
            itemCollider = GetComponent<Collider>();
            itemRigidbody = GetComponent<Rigidbody>();
            // The renderer may sit on a child mesh, so the search includes children; it stays null
            // if none exists and tinting is then skipped.
            itemRenderer = GetComponentInChildren<Renderer>();

            ApplyVisualColor();
        }

        /// <summary>
        /// Configures this pickup with a specific item data profile.
        /// </summary>
        public void Initialize(ItemDataSO data)
        {
            itemData = data;
            ApplyVisualColor();
        }

        private void ApplyVisualColor()
        {
            if (itemData != null && itemRenderer != null)
            {
                // Accessing .material creates a per-instance material copy, so tinting one pickup
                // does not recolour others sharing the same asset.
                itemRenderer.material.color = itemData.DebugColor;
            }
        }

        public string GetInteractionPrompt()
        {
            if (itemData == null)
            {
                return "Unknown Item";
            }

            // With no inventory manager the prompt still offers pickup, although CanInteract is
            // false in that case.
            if (InventoryManager.Instance != null && !InventoryManager.Instance.CanAddItem())
            {
                return "Inventory Full";
            }

            return $"E - Pick Up {itemData.ItemName}";
        }

        public void Interact(GameObject interactor)
        {
            if (!CanInteract || itemData == null)
            {
                return;
            }

            // The object is destroyed only after the inventory accepts the item, so a failed add
            // leaves the pickup in the world.
            if (InventoryManager.Instance != null && InventoryManager.Instance.TryAddItem(itemData))
            {
                PlayPickupSoundAtPosition(transform.position);
                Object.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Applies an impulse to this item, e.g. when it is dropped from the inventory back into the world.
        /// </summary>
        public void ApplyDropForce(Vector3 force)
        {
            // Velocities are cleared first so a drop impulse gives the same throw regardless of
            // any motion the body already had.
            if (itemRigidbody != null)
            {
                // Reset velocity before applying drop force
                itemRigidbody.linearVelocity = Vector3.zero;
                itemRigidbody.angularVelocity = Vector3.zero;
                itemRigidbody.AddForce(force, ForceMode.Impulse);
            }
        }

        private void PlayPickupSoundAtPosition(Vector3 pos)
        {
            int sampleRate = 44100;
            float duration = 0.16f;
            // At 44100 Hz for 0.16 s this is 7056 mono samples.
            int sampleCount = Mathf.FloorToInt(sampleRate * duration);
            float[] soundData = new float[sampleCount];
            float phase = 0f;

            for (int i = 0; i < sampleCount; i++)
            {
                float t = (float)i / sampleRate;
                // Frequency sweeps upward from 350 Hz toward about 422 Hz at the end of the clip;
                // the phase is accumulated sample by sample, so the heard pitch follows it.
                float freq = 350f + (t * 450f);
                phase = (phase + 2f * Mathf.PI * freq / sampleRate) % (2f * Mathf.PI);
                float tone = Mathf.Sin(phase) * 0.4f;
                float noise = (Random.value * 2f - 1f) * 0.2f;
                // Exponential decay at rate 24 leaves about 2% amplitude by 0.16 s, so the clip
                // ends near silence.
                float envelope = Mathf.Exp(-t * 24f);
                soundData[i] = (tone + noise) * envelope * 0.6f;
            }

            // A new clip is generated on every pickup and released once played; PlayClipAtPoint
            // spawns a temporary source at the position.
            AudioClip clip = AudioClip.Create("ItemPickup", sampleCount, 1, sampleRate, false);
            clip.SetData(soundData, 0);
            AudioSource.PlayClipAtPoint(clip, pos, 0.75f);
            Destroy(clip, clip.length);
        }
    }
}
