/*
 * Tracks the current day number and whether a shift is running, and keeps a TimeManager in step
 * with them. Initialize must be called to set the config and time manager and to hook the
 * time-ended event. StartDay resets the clock, StartShift starts it and EndCurrentShift pauses it,
 * and each raises its own event; running out of shift time ends the shift through the same path.
 */
using System;
using UnityEngine;
using Project.Data;

namespace Project.Core
{
    [DisallowMultipleComponent]
    public class DayManager : MonoBehaviour
    {
        [Header("Configuration")]
        [SerializeField] private ShiftConfigSO shiftConfig;

        [Header("Dependencies")]
        [SerializeField] private TimeManager timeManager;

        private int currentDay;
        private bool isShiftActive;

        public event Action<int> OnDayStarted;
        public event Action<int> OnShiftStarted;
        public event Action<int> OnShiftEnded;

        public int CurrentDay => currentDay;
        public bool IsShiftActive => isShiftActive;

        public void Initialize(ShiftConfigSO config, TimeManager assignedTimeManager)
        {
            shiftConfig = config;
            timeManager = assignedTimeManager;

            if (timeManager != null)
            {
                // Removing before adding keeps a repeated Initialize from subscribing twice.
                timeManager.OnShiftTimeEnded -= HandleShiftTimeEnded;
                timeManager.OnShiftTimeEnded += HandleShiftTimeEnded;
            }

            // Without a config the count starts at day 1.
            currentDay = shiftConfig != null ? shiftConfig.DefaultStartingDay : 1;
            isShiftActive = false;
        }

        private void OnDestroy()
        {
            if (timeManager != null)
            {
                timeManager.OnShiftTimeEnded -= HandleShiftTimeEnded;
            }
        }

        public void StartDay(int dayNumber)
        {
            currentDay = dayNumber;
            isShiftActive = false;

            if (timeManager != null)
            {
                timeManager.ResetToShiftStart();
            }

            OnDayStarted?.Invoke(currentDay);
        }

        public void StartShift()
        {
            // A repeated call neither restarts time nor raises OnShiftStarted again.
            if (isShiftActive) return;

            isShiftActive = true;
            
            if (timeManager != null)
            {
                timeManager.StartTime();
            }

            OnShiftStarted?.Invoke(currentDay);
        }

        public void EndCurrentShift()
        {
            if (!isShiftActive) return;

            isShiftActive = false;

            if (timeManager != null)
            {
                timeManager.PauseTime();
            }

            OnShiftEnded?.Invoke(currentDay);
        }

        public void AdvanceToNextDay(bool autoStartShift = true)
        {
            // If no shift is active this does nothing, so no OnShiftEnded is raised.
            EndCurrentShift();
            StartDay(currentDay + 1);

            if (autoStartShift)
            {
                StartShift();
            }
        }

        private void HandleShiftTimeEnded()
        {
            EndCurrentShift();
        }

        public void DebugSetDay(int day)
        {
            // Values below 1 are raised to 1; for example, 0 starts day 1.
            StartDay(Mathf.Max(1, day));
        }
    }
}
