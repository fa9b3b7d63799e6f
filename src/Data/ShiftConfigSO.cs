/*
 * Holds the shift start and end times, the real-time pace of in-game minutes and the starting day.
 * It derives the shift length in minutes and wraps across midnight whenever the end time is not
 * later than the start.
 */
using UnityEngine;

namespace Project.Data
{
    /// <summary>
    /// ScriptableObject centralizing the security guard's shift duration and time progression.
    /// Supports start/end hours and minutes, time speed and the starting day.
    /// </summary>
    [CreateAssetMenu(fileName = "ShiftConfig_Default", menuName = "Project/Data/Shift Config")]
    public class ShiftConfigSO : ScriptableObject
    {
        [Header("Shift Time Settings")]
        [Tooltip("Oyun içi vardiya başlangıç saati (0-23).")]
        [Range(0, 23)]
        [SerializeField] private int startHour = 22;

        [Tooltip("Oyun içi vardiya başlangıç dakikası (0-59).")]
        [Range(0, 59)]
        [SerializeField] private int startMinute = 0;

        [Tooltip("Oyun içi vardiya bitiş saati (0-23). Gece yarısını geçebilir (örn: 22 -> 06).")]
        [Range(0, 23)]
        [SerializeField] private int endHour = 6;

        [Tooltip("Oyun içi vardiya bitiş dakikası (0-59).")]
        [Range(0, 59)]
        [SerializeField] private int endMinute = 0;

        /// <summary>
        /// The Min attribute keeps the inspector value at or above 0.01 seconds per in-game minute.
        /// At the default of 0.5, a 480-minute shift lasts 240 real seconds.
        /// </summary>
        [Header("Time Progression Speed")]
        [Tooltip("1 oyun içi dakikasının gerçek dünyada kaç saniyede akacağı (örn: 0.5f saniye).")]
        [Min(0.01f)]
        [SerializeField] private float realSecondsPerInGameMinute = 0.5f;

        [Header("Campaign Progression")]
        [Tooltip("Oyunun başladığı varsayılan gün numarası.")]
        [Min(1)]
        [SerializeField] private int defaultStartingDay = 1;

        public int StartHour => startHour;
        public int StartMinute => startMinute;
        public int EndHour => endHour;
        public int EndMinute => endMinute;
        public float RealSecondsPerInGameMinute => realSecondsPerInGameMinute;
        public int DefaultStartingDay => defaultStartingDay;

        /// <summary>
        /// Toplam vardiya süresini dakika cinsinden hesaplar. Gece yarısını geçiyorsa otomatik offset ekler.
        /// </summary>
        public int TotalShiftMinutes
        {
            get
            {
                // Both times are converted to minutes since midnight; for example, 22:00 gives
                // 1320 and 06:00 gives 360.
                int start = startHour * 60 + startMinute;
                int end = endHour * 60 + endMinute;

                // Because end (360) is not after start (1320), a full day of 1440 minutes is
                // added, giving 1800 - 1320 = 480. Equal start and end times therefore count as a
                // 1440-minute shift, not zero.
                if (end <= start)
                {
                    end += 1440; // Gece yarısını geç (örn: 22:00 -> 06:00)
                }

                return end - start;
            }
        }
    }
}
