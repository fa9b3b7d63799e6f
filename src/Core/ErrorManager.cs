/*
 * Counts security errors up to a cap and raises OnErrorAdded for each accepted call. Once the
 * count reaches the cap, it raises OnMaxErrorsReached and asks GameManager to end the shift.
 * ResetErrors sets the count back to zero and raises OnErrorsReset. Awake adds a BoothAlarmSystem
 * to this object when the scene has none.
 */
using System;
using UnityEngine;
using Project.UI;

namespace Project.Core
{
    /// <summary>
    /// Central unified handling of security errors.
    /// Controls the maximum error count and triggers critical game failure states.
    /// </summary>
    [DisallowMultipleComponent]
    public class ErrorManager : MonoBehaviour
    {
        public static ErrorManager Instance { get; private set; }

        [Header("Error Limits")]
        [Tooltip("Maximum allowed security errors before instant shift termination.")]
        [SerializeField] private int maxErrorCapacity = 3;

        [Header("Runtime State")]
        [SerializeField] private int currentErrors = 0;

        public event Action<int, int> OnErrorAdded; // (amount added, total errors)
        public event Action OnMaxErrorsReached;
        public event Action OnErrorsReset;

        public int CurrentErrors => currentErrors;
        /// <summary>
        /// The setter neither re-clamps currentErrors nor raises any event. Lowering the cap below
        /// the current count makes HasReachedMaxErrors true, but game over only fires on the next
        /// AddError.
        /// </summary>
        public int MaxErrorCapacity { get => maxErrorCapacity; set => maxErrorCapacity = value; }
        public bool HasReachedMaxErrors => currentErrors >= maxErrorCapacity;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            
            // Auto-instantiate the physical booth alarm system if not present in scene
            if (FindFirstObjectByType<BoothAlarmSystem>() == null)
            {
                gameObject.AddComponent<BoothAlarmSystem>();
            }
        }

        public void AddError(int amount = 1, string logReason = "Security Violation")
        {
            if (amount <= 0) return;

            // Clamping keeps the count within the cap. For example, 2 errors with a cap of 3 plus
            // an amount of 5 gives 3, while the event still reports 5 as the amount added.
            currentErrors = Mathf.Clamp(currentErrors + amount, 0, maxErrorCapacity);
            Debug.LogError($"[ERROR SYSTEM] +{amount} ERROR! Reason: {logReason} | Total: {currentErrors}/{maxErrorCapacity}");

            OnErrorAdded?.Invoke(amount, currentErrors);

            // A count already at the cap stays there, so each later AddError ends the shift again.
            if (currentErrors >= maxErrorCapacity)
            {
                TriggerGameOver();
            }
        }

        private void TriggerGameOver()
        {
            Debug.LogError("<color=red><b>[FATAL FAILURE] Maximum error capacity reached! Shift terminated and guard blacklisted.</b></color>");
            OnMaxErrorsReached?.Invoke();

            // Trigger game state change in GameManager
            if (GameManager.Instance != null)
            {
                GameManager.Instance.EndShift();
            }
        }

        public void ResetErrors()
        {
            currentErrors = 0;
            OnErrorsReset?.Invoke();
            Debug.Log("[ERROR SYSTEM] All errors cleared.");
        }

        private void OnGUI()
        {
        }
    }
}
