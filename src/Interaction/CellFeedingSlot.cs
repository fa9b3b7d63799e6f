/*
 * Lets the player deposit Food at a station to satisfy a feeding task, and tints a status light by
 * whether that task is active. Start finds the task, searching the scene if none is assigned. It
 * then subscribes to the task's start, complete and fail events so the light refreshes on each
 * state change, and OnDestroy removes those handlers. Interact checks the task and the inventory,
 * then consumes through ItemUsageManager when it exists or removes a Food item directly. On
 * success it plays a clip built in code and calls DepositFood on the task.
 */
using Project.Data;
using Project.Inventory;
using Project.Tasks;
using UnityEngine;

namespace Project.Interaction
{
    /// <summary>
    /// Interactable cell hatch station where Food items can be deposited to satisfy FeedingTask.
    /// Visually reacts to hunger status (Red while active/overdue, Green when satisfied).
    /// Refuses to consume Food items if none exist in the player's inventory.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class CellFeedingSlot : MonoBehaviour, IInteractable
    {
        [Header("Task Reference")]
        [SerializeField] private FeedingTask feedingTask;

        [Header("Visual Indicator")]
        [Tooltip("Hucrenin aclik durumunu gosteren isik/panel rendereri.")]
        [SerializeField] private Renderer statusLightRenderer;
        [SerializeField] private Color hungryColor = Color.red;
        [SerializeField] private Color satisfiedColor = Color.green;

        [Header("Audio Feedback")]
        [SerializeField] private float audioVolume = 0.85f;
        private AudioSource audioSource;
        private AudioClip depositHatchClip;

        /// <summary>
        /// Only an active task accepts food, so a missing task (none assigned and none found in
        /// Start) leaves the slot inert.
        /// </summary>
        public bool CanInteract => feedingTask != null && feedingTask.IsActive;

        private void Awake()
        {
            // The deposit clip is synthesised once here rather than on each deposit.
            SetupAudio();
        }

        private void Start()
        {
            if (feedingTask == null)
            {
                // Fallback when the inspector reference is empty: it takes whichever FeedingTask
                // the scene search returns first, so with several tasks the reference should be
                // assigned explicitly.
                feedingTask = FindFirstObjectByType<FeedingTask>();
            }

            // Paints the starting colour before subscribing; with no task the light shows
            // satisfiedColor.
            UpdateVisualFeedback();

            if (feedingTask != null)
            {
                // One handler serves all three events: it ignores which task fired and just
                // re-reads IsActive.
                feedingTask.OnTaskStarted += HandleTaskStateChanged;
                feedingTask.OnTaskCompleted += HandleTaskStateChanged;
                feedingTask.OnTaskFailed += HandleTaskStateChanged;
            }
        }

        private void SetupAudio()
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                // Adds an AudioSource when none exists, so the slot works without one set up on
                // the object.
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.playOnAwake = false;
            // A 0.85 blend makes the sound mostly 3D, with volume falling off between 1 and 12
            // units from the slot.
            audioSource.spatialBlend = 0.85f;
            audioSource.minDistance = 1.0f;
            audioSource.maxDistance = 12.0f;

            depositHatchClip = GenerateHatchDepositClip();
        }

        private void OnDestroy()
        {
            // The status light's own material copy goes with the slot.
            if (statusLightRenderer != null) Destroy(statusLightRenderer.material);
            // Mirrors the subscriptions made in Start so the task stops invoking a destroyed slot.
            if (feedingTask != null)
            {
                feedingTask.OnTaskStarted -= HandleTaskStateChanged;
                feedingTask.OnTaskCompleted -= HandleTaskStateChanged;
                feedingTask.OnTaskFailed -= HandleTaskStateChanged;
            }
        }

        private void HandleTaskStateChanged(TaskBase task)
        {
            UpdateVisualFeedback();
        }

        public string GetInteractionPrompt()
        {
            if (feedingTask == null || !feedingTask.IsActive)
            {
                return string.Empty;
            }

            // Both prompt branches show the task's deadline; this one also shows how many rations
            // remain in the crate out of the maximum.
            if (InventoryManager.Instance != null && InventoryManager.Instance.HasItem(ItemType.Food))
            {
                // Shows 3/3 if no usage manager exists.
                int rations = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.FoodRationsInCrate : 3;
                int maxRations = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.MaxFoodRations : 3;
                return $"E - Deposit Food Ration [Rations: {rations}/{maxRations} | Deadline: {feedingTask.FormattedDeadline}]";
            }
            else
            {
                // Red rich-text prompt shown when the player holds no Food item.
                return $"<color=#ff5555>Rations Required (ItemType.Food) [Deadline: {feedingTask.FormattedDeadline}]</color>";
            }
        }

        public void Interact(GameObject interactor)
        {
            if (!CanInteract)
            {
                return;
            }

            if (InventoryManager.Instance == null)
            {
                return;
            }

            // Checked before consuming, so an empty inventory only logs a warning and leaves the
            // task untouched.
            if (!InventoryManager.Instance.HasItem(ItemType.Food))
            {
                Debug.LogWarning("[CELL FEEDING] Erzak birakilamaz! Oyuncunun envanterinde Food (Erzak) bulunmuyor.");
                return;
            }

            // With ItemUsageManager, one Food item is worth several deposits: the crate counter
            // goes 3 to 2, then 1, and the third deposit resets it to 3 and removes the item.
            // Without the manager, each deposit removes one Food item.
            bool consumed = ItemUsageManager.Instance != null 
                ? ItemUsageManager.Instance.TryConsumeFoodRation() 
                : InventoryManager.Instance.RemoveItemByType(ItemType.Food);
                
            // DepositFood and the colour refresh only follow a successful consume.
            if (consumed)
            {
                if (audioSource != null && depositHatchClip != null)
                {
                    audioSource.PlayOneShot(depositHatchClip, audioVolume);
                }

                feedingTask.DepositFood();
                UpdateVisualFeedback();

                int rations = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.FoodRationsInCrate : 0;
                int maxRations = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.MaxFoodRations : 3;
                Debug.Log($"<color=#55ff55>[CELL FEEDING] Erzak teslim edildi. Yaratik beslendi. (Kolide Kalan: {rations}/{maxRations})</color>");
            }
        }

        private void UpdateVisualFeedback()
        {
            if (statusLightRenderer == null)
            {
                return;
            }

            // Active means the creature still waits for food, so the light shows hungryColor; any
            // other state, including no task, shows satisfiedColor. Writing through .material
            // rather than sharedMaterial tints only this renderer.
            bool isHungry = feedingTask != null && feedingTask.IsActive;
            statusLightRenderer.material.color = isHungry ? hungryColor : satisfiedColor;
        }

        private AudioClip GenerateHatchDepositClip()
        {
            int sampleRate = 44100;
            float duration = 0.55f;
            // 44100 Hz times 0.55 s gives 24255 mono samples.
            int sampleCount = Mathf.FloorToInt(sampleRate * duration);
            float[] samples = new float[sampleCount];

            for (int i = 0; i < sampleCount; i++)
            {
                float t = (float)i / sampleRate;
                
                // Wet bone/meat slap thud
                float thud = Mathf.Sin(2f * Mathf.PI * 140f * t) * (Random.value * 0.4f + 0.6f);
                
                // Low-frequency mechanical slide rumble
                float rumble = Mathf.Sin(2f * Mathf.PI * 75f * t) * Mathf.Exp(-t * 8f);
                
                // Metallic hatch slide click after 0.35 seconds
                float click = t > 0.35f ? Mathf.Sin(2f * Mathf.PI * 600f * (t - 0.35f)) * Mathf.Exp(-(t - 0.35f) * 40f) : 0f;
                
                // Weighted sum of three layers. The thud has a random per-sample amplitude between
                // 0.6 and 1.0 and does not decay, the rumble decays with exp(-8t), and the click
                // starts only at 0.35 s and fades within about a tenth of a second.
                samples[i] = thud * 0.25f + rumble * 0.5f + click * 0.4f;
            }

            // Builds a mono, non-streamed clip and fills it with SetData from sample offset 0.
            AudioClip clip = AudioClip.Create("HatchDeposit", sampleCount, 1, sampleRate, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}
