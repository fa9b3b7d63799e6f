/*
 * Drives one day's timeline. When a shift starts it picks the DailyScheduleSO whose DayNumber
 * matches, resets it, and hands that day's personnel database to the checkpoint manager and
 * security terminal. It then fires the schedule entries due at each minute the clock announces.
 * Task and encounter entries run at once, while NPC arrivals go into a first-in, first-out queue
 * that Update drains one person at a time, only while the checkpoint holds no NPC and no decision
 * is in progress. Ending a shift clears both the queue and the active schedule, so nothing more
 * fires until the next shift loads one.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Project.Data;
using Project.NPC;
using Project.Checkpoint;
using Project.Tasks;
using Project.Interaction;
using Project.Scientist;
using Project.Creature;

namespace Project.Core
{
    /// <summary>
    /// Manages timeline execution, dynamic NPC spawning, event triggers, NPC queuing,
    /// and day-specific Personnel Database assignments.
    /// </summary>
    [DisallowMultipleComponent]
    public class ScheduleManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by the first instance; any later instance destroys its whole GameObject.
        /// </summary>
        public static ScheduleManager Instance { get; private set; }

        /// <summary>
        /// LoadScheduleForDay searches this list by DayNumber; if fewer than three are assigned,
        /// EnsureAllDailySchedules tops it up with every schedule asset loaded in memory.
        /// </summary>
        [Header("Schedule Database")]
        [Tooltip("Campaign günlerine ait DailyScheduleSO listesi.")]
        [SerializeField] private List<DailyScheduleSO> dailySchedules = new List<DailyScheduleSO>();

        /// <summary>
        /// SpawnAndAssignNPC picks one of the three prefabs by the entry's NPCType, using the
        /// normal prefab for any other type. If the chosen prefab or the spawn point is unset, that
        /// spawn is aborted with an error, and the already dequeued entry is not put back.
        /// </summary>
        [Header("NPC Spawning Setup")]
        [SerializeField] private GameObject normalNPCPrefab;
        [SerializeField] private GameObject scientistNPCPrefab;
        [SerializeField] private GameObject skinwalkerNPCPrefab;
        [Tooltip("Personelin tesise giriş yapacağı çıkış kapısı veya başlangıç noktası.")]
        [SerializeField] private Transform npcSpawnPoint;

        /// <summary>
        /// Used only by DirectAttack encounters; if either one is unset, that encounter does
        /// nothing.
        /// </summary>
        [Header("Creature Spawning Setup (Optional)")]
        [SerializeField] private GameObject creaturePrefab;
        [SerializeField] private Transform creatureDirectSpawnPoint;

        /// <summary>
        /// Serialized so it shows in the inspector; LoadScheduleForDay sets it and shift end clears
        /// it, and while it is null the minute handler fires nothing.
        /// </summary>
        [Header("Runtime State")]
        [SerializeField] private DailyScheduleSO activeSchedule;

        /// <summary>
        /// Resolved in Start, preferring each singleton and otherwise searching the scene; only
        /// managers found at that point get event subscriptions.
        /// </summary>
        private TimeManager timeManager;
        private DayManager dayManager;
        private CheckpointManager checkpointManager;

        // Pending NPC arrivals queue (since only 1 checkpoint exists, arrivals overlap are queued sequentially)
        private readonly Queue<ScheduleEntry> pendingNPCQueue = new Queue<ScheduleEntry>();

        /// <summary>
        /// Raised once per entry, after it has been flagged triggered and executed.
        /// </summary>
        public event System.Action<ScheduleEntry> OnScheduleEventTriggered;

        public DailyScheduleSO ActiveSchedule => activeSchedule;
        public int QueuedNPCCount => pendingNPCQueue.Count;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        private void Start()
        {
            // Runs in Start rather than Awake so that the other managers' Awake, which sets their
            // Instance, has already run.
            timeManager = TimeManager.Instance != null ? TimeManager.Instance : FindFirstObjectByType<TimeManager>();
            dayManager = FindFirstObjectByType<DayManager>();
            checkpointManager = CheckpointManager.Instance != null ? CheckpointManager.Instance : FindFirstObjectByType<CheckpointManager>();

            BindSystemEvents();

            // If shift is already active when game starts, load schedule immediately
            if (dayManager != null && dayManager.IsShiftActive)
            {
                LoadScheduleForDay(dayManager.CurrentDay);
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes from the same managers captured in Start, so a destroyed scheduler is
            // no longer called by day or clock events.
            UnbindSystemEvents();
        }

        private void Update()
        {
            // Polled every frame, so a queued arrival spawns within a frame of the checkpoint
            // becoming free.
            ProcessPendingNPCQueue();
        }

        private void BindSystemEvents()
        {
            if (dayManager != null)
            {
                dayManager.OnShiftStarted += HandleShiftStarted;
                dayManager.OnShiftEnded += HandleShiftEnded;
            }

            if (timeManager != null)
            {
                timeManager.OnMinuteChanged += HandleMinuteChanged;
            }
        }

        private void UnbindSystemEvents()
        {
            if (dayManager != null)
            {
                dayManager.OnShiftStarted -= HandleShiftStarted;
                dayManager.OnShiftEnded -= HandleShiftEnded;
            }

            if (timeManager != null)
            {
                timeManager.OnMinuteChanged -= HandleMinuteChanged;
            }
        }

        private void HandleShiftStarted(int dayNumber)
        {
            LoadScheduleForDay(dayNumber);
        }

        private void HandleShiftEnded(int dayNumber)
        {
            // Arrivals still waiting when the shift ends never spawn, and the null schedule stops
            // HandleMinuteChanged from firing further entries.
            pendingNPCQueue.Clear();
            activeSchedule = null;
        }

        private void EnsureAllDailySchedules()
        {
            // FindObjectsOfTypeAll returns only assets already loaded in memory. Nulls and
            // schedules already in the list are skipped, so repeated calls add nothing twice.
            if (dailySchedules.Count < 3)
            {
                var loaded = Resources.FindObjectsOfTypeAll<DailyScheduleSO>();
                foreach (var s in loaded)
                {
                    if (s != null && !dailySchedules.Contains(s))
                    {
                        dailySchedules.Add(s);
                    }
                }
            }
        }

        public void LoadScheduleForDay(int dayNumber)
        {
            EnsureAllDailySchedules();
            // The first schedule with a matching DayNumber wins. If none matches, activeSchedule
            // stays null and no entries fire that day, but the personnel database below is still
            // assigned.
            activeSchedule = dailySchedules.Find(s => s != null && s.DayNumber == dayNumber);
            // Arrivals still queued from a shift that was restarted or reloaded without ending
            // are dropped, since the schedule below queues them afresh.
            pendingNPCQueue.Clear();

            if (activeSchedule != null)
            {
                activeSchedule.ResetSchedule();
                Debug.Log($"<color=#55ff55>[SCHEDULE MANAGER]</color> Day {dayNumber} programi yuklendi. Toplam {activeSchedule.Entries.Count} olay planlandi.");
            }
            else
            {
                Debug.LogWarning($"[SCHEDULE MANAGER] Day {dayNumber} icin DailyScheduleSO bulunamadi!");
            }

            // --- Assign Personnel Database based on Day ---
            UpdatePersonnelDatabasesForDay(dayNumber);

            // The clock announced the current minute (the shift start) before this schedule was
            // loaded, so entries set for it are fired here.
            if (timeManager != null)
            {
                HandleMinuteChanged(timeManager.CurrentHour, timeManager.CurrentMinute);
            }
        }

        /// <summary>
        /// Scans every loaded PersonnelDatabaseSO by asset name and, on a match, passes it to the
        /// checkpoint manager and to the active or first-found security terminal; with no match,
        /// neither receiver is updated.
        /// </summary>
        private void UpdatePersonnelDatabasesForDay(int dayNumber)
        {
            var dbs = Resources.FindObjectsOfTypeAll<PersonnelDatabaseSO>();
            PersonnelDatabaseSO targetDB = null;

            foreach (var db in dbs)
            {
                if (db == null) continue;
                // Matches "Day1" or "Day 1" in the asset name when no further digit follows, so
                // day 1 never takes "Day10" or "Day12"; the first match found wins.
                if (Regex.IsMatch(db.name, $@"Day ?{dayNumber}(?!\d)"))
                {
                    targetDB = db;
                    break;
                }
            }

            if (targetDB != null)
            {
                // The reference cached in Start may still be null, since this method is public and
                // the manager may have been absent then, so the singleton is tried again.
                if (checkpointManager == null)
                {
                    checkpointManager = CheckpointManager.Instance;
                }

                if (checkpointManager != null)
                {
                    checkpointManager.SetDatabase(targetDB);
                }

                var terminal = SecurityTerminal.ActiveTerminal != null ? SecurityTerminal.ActiveTerminal : FindFirstObjectByType<SecurityTerminal>();
                if (terminal != null)
                {
                    terminal.SetDatabase(targetDB);
                }

                Debug.Log($"<color=#55ff55>[SCHEDULE MANAGER]</color> Day {dayNumber} Personnel Database ({targetDB.name}) atandi.");
            }
        }

        /// <summary>
        /// Called for every minute the clock announces, including resets and debug jumps as well as
        /// normal ticks. Each due entry is flagged triggered, executed, and then announced to
        /// listeners, in that order.
        /// </summary>
        private void HandleMinuteChanged(int currentHour, int currentMinute)
        {
            if (activeSchedule == null) return;

            var pending = activeSchedule.GetPendingEntries(currentHour, currentMinute);
            foreach (var entry in pending)
            {
                entry.hasTriggered = true;
                ExecuteScheduleEntry(entry);
                OnScheduleEventTriggered?.Invoke(entry);
            }
        }

        private void ExecuteScheduleEntry(ScheduleEntry entry)
        {
            Debug.Log($"<color=#55ffff>[SCHEDULE TRIGGER]</color> Saat {entry.FormattedTime} olayı başladı: {entry.EventType}");

            // Event types without a case here are ignored.
            switch (entry.EventType)
            {
                // Arrivals are not spawned here; two arrivals due in the same minute both queue
                // and then spawn one after the other as the booth frees up.
                case ScheduleEventType.NPCArrival:
                    // Enqueue NPC arrival
                    pendingNPCQueue.Enqueue(entry);
                    break;

                case ScheduleEventType.FacilityTask:
                    ExecuteTaskEvent(entry);
                    break;

                case ScheduleEventType.CreatureEncounter:
                    ExecuteEncounterEvent(entry);
                    break;
            }
        }

        private void ProcessPendingNPCQueue()
        {
            if (pendingNPCQueue.Count == 0) return;

            // Retried each frame until a checkpoint manager exists; until then the queue simply
            // waits.
            if (checkpointManager == null)
            {
                checkpointManager = CheckpointManager.Instance;
                if (checkpointManager == null) return;
            }

            // Only assign new NPC if checkpoint is clear
            if (!checkpointManager.HasNPCAtBooth && 
                !checkpointManager.IsProcessingDecision && 
                checkpointManager.CurrentNPC == null)
            {
                // NPC slot is free, spawn queued person!
                var entry = pendingNPCQueue.Dequeue();
                // At most one entry is dequeued per frame.
                SpawnAndAssignNPC(entry);
            }
        }

        private void SpawnAndAssignNPC(ScheduleEntry entry)
        {
            GameObject prefabToSpawn = entry.NPCType switch
            {
                ScheduleNPCType.Scientist => scientistNPCPrefab,
                ScheduleNPCType.SkinwalkerDisguised => skinwalkerNPCPrefab,
                _ => normalNPCPrefab
            };

            if (prefabToSpawn == null || npcSpawnPoint == null)
            {
                Debug.LogError("[SCHEDULE MANAGER] NPC Prefab veya Spawn Point referansı eksik!");
                return;
            }

            // Spawn NPC at gate
            var spawnedObj = Instantiate(prefabToSpawn, npcSpawnPoint.position, npcSpawnPoint.rotation);
            var npcController = spawnedObj.GetComponent<NPCController>();

            // If the prefab has no NPCController, the spawned object stays in the scene but is
            // neither initialized nor assigned to the checkpoint.
            if (npcController == null) return;

            // Initialize data
            if (entry.NPCType == ScheduleNPCType.Scientist || entry.NPCType == ScheduleNPCType.SkinwalkerDisguised)
            {
                // Scientist and disguised entries prefer ScientistData and add a
                // ScientistComponent when the prefab lacks one. Without ScientistData they fall
                // back to CustomCardData, and with neither, no data is set.
                var scientistComponent = spawnedObj.GetComponent<ScientistComponent>();
                if (scientistComponent == null && entry.ScientistData != null)
                {
                    scientistComponent = spawnedObj.AddComponent<ScientistComponent>();
                }
                if (scientistComponent != null && entry.ScientistData != null)
                {
                    scientistComponent.Initialize(entry.ScientistData);
                }
                else if (entry.CustomCardData != null)
                {
                    npcController.Initialize(entry.CustomCardData);
                }
            }
            else
            {
                // Normal entries always pass CustomCardData, whatever its value.
                npcController.Initialize(entry.CustomCardData);
            }

            // Assign to checkpoint manager
            checkpointManager.AssignNPC(npcController);
            // CardData is read with the null-conditional operator, so the log still prints when
            // the NPC has no card data.
            Debug.Log($"[SCHEDULE MANAGER] {npcController.CardData?.EmployeeName} kontrol noktasına yönlendirildi.");
        }

        private void ExecuteTaskEvent(ScheduleEntry entry)
        {
            // Task events are dropped when no TaskManager exists; task types without a case do
            // nothing.
            if (TaskManager.Instance == null) return;

            switch (entry.TaskType)
            {
                case ScheduleTaskType.Feeding:
                    TaskManager.Instance.TriggerFeedingTask();
                    break;
                case ScheduleTaskType.GeneratorFailure:
                    TaskManager.Instance.TriggerGeneratorTask();
                    break;
            }
        }

        private void ExecuteEncounterEvent(ScheduleEntry entry)
        {
            switch (entry.EncounterType)
            {
                case ScheduleEncounterType.DoorInfiltration:
                    // The null-conditional call skips the encounter silently when no encounter
                    // manager exists.
                    CreatureEncounterManager.Instance?.TriggerInfiltration();
                    break;

                case ScheduleEncounterType.DoorAmbush:
                    CreatureEncounterManager.Instance?.DebugTriggerDirectAmbush();
                    break;

                case ScheduleEncounterType.DirectAttack:
                    if (creaturePrefab != null && creatureDirectSpawnPoint != null)
                    {
                        // Each DirectAttack entry spawns a new creature and, if it has a
                        // CreatureController, sets it chasing at once.
                        var creatureObject = Instantiate(creaturePrefab, creatureDirectSpawnPoint.position, creatureDirectSpawnPoint.rotation);
                        var creature = creatureObject.GetComponent<CreatureController>();
                        if (creature != null)
                        {
                            creature.ForceChase();
                        }
                    }
                    break;
            }
        }

        private void OnGUI()
        {
        }
    }
}
