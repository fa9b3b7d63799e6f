/*
 * Keeps the shift clock as an hour, a minute and a count of elapsed minutes, and advances one
 * in-game minute for each RealSecondsPerInGameMinute of real time while running. Initialize or
 * ResetToShiftStart must come first, because Update does nothing without a config. The reset stops
 * the clock and announces the start time, so StartTime is needed afterwards. Each advanced minute
 * raises the time and minute events, raises the hour event on rollover, and pauses the clock and
 * raises the shift-end event once elapsed minutes reach the shift length.
 */
using System;
using UnityEngine;
using Project.Data;

namespace Project.Core
{
    /// <summary>
    /// Stateful singleton managing the in-game shift clock (starts at 22:00 by default).
    /// </summary>
    [DisallowMultipleComponent]
    public class TimeManager : MonoBehaviour
    {
        public static TimeManager Instance { get; private set; }

        [Header("Configuration")]
        [SerializeField] private ShiftConfigSO shiftConfig;

        public event Action<int, int> OnTimeChanged; // Hour, Minute
        public event Action<int, int> OnMinuteChanged;
        public event Action<int> OnHourChanged;
        public event Action OnShiftTimeEnded;

        private int currentHour;
        private int currentMinute;
        private int elapsedMinutes;
        private float secondAccumulator;
        private bool isRunning;

        public int CurrentHour => currentHour;
        public int CurrentMinute => currentMinute;
        public int ElapsedMinutes => elapsedMinutes;
        public bool IsRunning => isRunning;
        public string FormattedTime => $"{currentHour:D2}:{currentMinute:D2}";

        /// <summary>
        /// Authoritative shift start hour from config (22 by default).
        /// </summary>
        public int ShiftStartHour => shiftConfig != null ? shiftConfig.StartHour : 22;

        /// <summary>
        /// With no config or a shift length of zero or less this returns 0, which avoids dividing
        /// by zero; for example, 120 of 480 minutes gives 0.25.
        /// </summary>
        public float ShiftProgress01 => shiftConfig != null && shiftConfig.TotalShiftMinutes > 0
            ? Mathf.Clamp01((float)elapsedMinutes / shiftConfig.TotalShiftMinutes)
            : 0f;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        public void Initialize(ShiftConfigSO config)
        {
            shiftConfig = config;
            ResetToShiftStart();
        }

        public void ResetToShiftStart()
        {
            isRunning = false;
            secondAccumulator = 0f;
            elapsedMinutes = 0;

            if (shiftConfig != null)
            {
                currentHour = shiftConfig.StartHour;
                currentMinute = shiftConfig.StartMinute;
            }
            else
            {
                currentHour = 22;
                currentMinute = 0;
            }

            OnTimeChanged?.Invoke(currentHour, currentMinute);
            OnMinuteChanged?.Invoke(currentHour, currentMinute);
        }

        public void StartTime()
        {
            isRunning = true;
        }

        public void PauseTime()
        {
            isRunning = false;
        }

        public void ResumeTime()
        {
            isRunning = true;
        }

        private void Update()
        {
            if (!isRunning || shiftConfig == null) return;

            secondAccumulator += Time.deltaTime;

            // A long frame advances several minutes at once and keeps the remainder: at 2 s per
            // minute with 5.3 s accumulated, two minutes pass and 1.3 s carries over.
            if (secondAccumulator >= shiftConfig.RealSecondsPerInGameMinute)
            {
                int minutesToAdvance = Mathf.FloorToInt(secondAccumulator / shiftConfig.RealSecondsPerInGameMinute);
                secondAccumulator %= shiftConfig.RealSecondsPerInGameMinute;

                for (int i = 0; i < minutesToAdvance; i++)
                {
                    AdvanceOneMinute();
                    
                    // If time paused mid-update, stop advancing
                    if (!isRunning) break;
                }
            }
        }

        private void AdvanceOneMinute()
        {
            elapsedMinutes++;
            currentMinute++;

            bool hourChanged = false;
            if (currentMinute >= 60)
            {
                currentMinute = 0;
                // Wraps past midnight, so 23:59 becomes 00:00.
                currentHour = (currentHour + 1) % 24;
                hourChanged = true;
            }

            OnTimeChanged?.Invoke(currentHour, currentMinute);
            OnMinuteChanged?.Invoke(currentHour, currentMinute);
            
            if (hourChanged)
            {
                OnHourChanged?.Invoke(currentHour);
            }

            // Reaching the shift length pauses the clock, so the loop in Update breaks and no
            // later minute passes in that frame.
            if (elapsedMinutes >= shiftConfig.TotalShiftMinutes)
            {
                PauseTime();
                OnShiftTimeEnded?.Invoke();
            }
        }

        /// <summary>
        /// Skip clock time to target hour/minute (useful for debug/tests).
        /// </summary>
        public void DebugSetTime(int hour, int minute)
        {
            currentHour = Mathf.Clamp(hour, 0, 23);
            currentMinute = Mathf.Clamp(minute, 0, 59);

            if (shiftConfig != null)
            {
                int startTotal = shiftConfig.StartHour * 60 + shiftConfig.StartMinute;
                int currentTotal = currentHour * 60 + currentMinute;
                if (currentTotal < startTotal)
                {
                    // A time earlier than the start is read as after midnight: with a 22:00 start,
                    // 02:30 gives 1590 - 1320 = 270 elapsed minutes.
                    currentTotal += 24 * 60;
                }

                elapsedMinutes = Mathf.Clamp(currentTotal - startTotal, 0, shiftConfig.TotalShiftMinutes);
                if (elapsedMinutes >= shiftConfig.TotalShiftMinutes)
                {
                    PauseTime();
                    OnShiftTimeEnded?.Invoke();
                }
            }

            OnTimeChanged?.Invoke(currentHour, currentMinute);
            OnMinuteChanged?.Invoke(currentHour, currentMinute);
        }
    }
}
