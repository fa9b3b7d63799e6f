using System.Collections.Generic;
using UnityEngine;

namespace Project.Data
{
    /// <summary>
    /// Describes a single facility event (NPC knock, notifications, alarms) scheduled at a specific in-game time.
    /// </summary>
    [System.Serializable]
    public class ScheduleEntry
    {
        /// <summary>
        /// Entries fire only on an exact hour and minute match, so a time skipped by the clock
        /// never triggers its entry.
        /// </summary>
        [Header("Timing (In-Game Time)")]
        [Range(0, 23)]
        [SerializeField] private int triggerHour = 22;
        [Range(0, 59)]
        [SerializeField] private int triggerMinute;

        [Header("Event Type")]
        [SerializeField] private ScheduleEventType eventType;

        [Header("NPC Event Configuration")]
        [SerializeField] private ScheduleNPCType npcType;
        [SerializeField] private IDCardData customCardData = new IDCardData();
        [SerializeField] private ScientistDataSO scientistData;

        [Header("Task & Encounter Configuration")]
        [SerializeField] private ScheduleTaskType taskType;
        [SerializeField] private ScheduleEncounterType encounterType;

        public int TriggerHour => triggerHour;
        public int TriggerMinute => triggerMinute;
        public ScheduleEventType EventType => eventType;
        public ScheduleNPCType NPCType => npcType;
        public IDCardData CustomCardData => customCardData;
        public ScientistDataSO ScientistData => scientistData;
        public ScheduleTaskType TaskType => taskType;
        public ScheduleEncounterType EncounterType => encounterType;

        /// <summary>
        /// Runtime tracker ensuring this entry does not fire repeatedly within the same shift.
        /// </summary>
        [System.NonSerialized]
        public bool hasTriggered;

        /// <summary>
        /// HH:mm formatında zaman etiketi.
        /// </summary>
        public string FormattedTime => $"{triggerHour:D2}:{triggerMinute:D2}";
    }

    /// <summary>
    /// ScriptableObject defining a timeline of events for a specific in-game shift.
    /// </summary>
    [CreateAssetMenu(fileName = "Schedule_DayX", menuName = "Project/Data/Daily Schedule")]
    public class DailyScheduleSO : ScriptableObject
    {
        [Header("Schedule Meta")]
        [Tooltip("The day number this schedule belongs to.")]
        [SerializeField] private int dayNumber = 1;

        [Header("Timeline Entries")]
        [Tooltip("List of events scheduled for this shift, sorted chronologically.")]
        [SerializeField] private List<ScheduleEntry> entries = new List<ScheduleEntry>();

        public int DayNumber => dayNumber;
        public IReadOnlyList<ScheduleEntry> Entries => entries;

        /// <summary>
        /// Resets all runtime triggered flags so the schedule can be reloaded for a new day or run.
        /// </summary>
        public void ResetSchedule()
        {
            if (entries == null)
            {
                return;
            }

            // Null entries are skipped, so empty slots left in the inspector are harmless.
            foreach (ScheduleEntry entry in entries)
            {
                if (entry != null)
                {
                    entry.hasTriggered = false;
                }
            }
        }

        /// <summary>
        /// Returns a list of entries scheduled for the target hour and minute that haven't triggered yet.
        /// </summary>
        public List<ScheduleEntry> GetPendingEntries(int currentHour, int currentMinute)
        {
            // A new list is built on each call, and an empty list is returned rather than null.
            List<ScheduleEntry> pending = new List<ScheduleEntry>();

            if (entries == null)
            {
                return pending;
            }

            foreach (ScheduleEntry entry in entries)
            {
                if (entry != null && !entry.hasTriggered && entry.TriggerHour == currentHour && entry.TriggerMinute == currentMinute)
                {
                    pending.Add(entry);
                }
            }

            return pending;
        }
    }
}
