/*
 * Collects the scene's feeding and generator tasks, passes their lifecycle events on through one
 * singleton, and offers trigger calls plus a debug status panel. Task references come from the
 * inspector or, when left empty, from a scene search in Awake. Start then subscribes to each
 * collected task, so the list must be filled before binding, and OnDestroy unsubscribes from the
 * same list. Completion and failure both arrive as OnTaskResolved, so listeners read the task's
 * CurrentState to tell them apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Project.Core;

namespace Project.Tasks
{
    /// <summary>
    /// Central manager for all scheduled facility tasks on Outpost 44.
    /// Implements a high-level API for triggering tasks and following their lifecycle events.
    /// </summary>
    [DisallowMultipleComponent]
    public class TaskManager : MonoBehaviour
    {
        [Header("Facility Tasks")]
        [SerializeField] private FeedingTask feedingTask;
        [SerializeField] private GeneratorTask generatorTask;

        /// <summary>
        /// Holds only the non-null tasks found in Awake. Binding and unbinding both walk this list,
        /// so every handler added in Start is removed again in OnDestroy.
        /// </summary>
        private readonly List<TaskBase> registeredTasks = new List<TaskBase>();

        public static TaskManager Instance { get; private set; }

        public event Action<TaskBase> OnTaskStarted;
        public event Action<TaskBase> OnTaskResolved; // General fire for complete or failure

        public FeedingTask FeedingTask => feedingTask;
        public GeneratorTask GeneratorTask => generatorTask;

        #region Unity Lifecycle

        private void Awake()
        {
            // A second manager destroys itself and returns before registering, so its list stays
            // empty and its OnDestroy unbinds nothing.
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;

            FindAndRegisterTasks();
        }

        private void Start()
        {
            BindTaskEvents();
        }

        private void OnDestroy()
        {
            UnbindTaskEvents();
        }

        #endregion

        #region Task Registration & Event Binding

        private void FindAndRegisterTasks()
        {
            // Automatically find scene-serialized tasks if unassigned
            if (feedingTask == null)
            {
                feedingTask = FindFirstObjectByType<FeedingTask>();
            }

            if (generatorTask == null)
            {
                generatorTask = FindFirstObjectByType<GeneratorTask>();
            }

            // Clearing first keeps a repeated call from adding the same task twice, which would
            // make each of that task's events fire the manager's events twice.
            registeredTasks.Clear();
            if (feedingTask != null) registeredTasks.Add(feedingTask);
            if (generatorTask != null) registeredTasks.Add(generatorTask);
        }

        private void BindTaskEvents()
        {
            foreach (TaskBase task in registeredTasks)
            {
                if (task != null)
                {
                    task.OnTaskStarted += HandleTaskStarted;
                    // Both outcomes share one handler. TaskBase sets the new state before raising
                    // either event, so listeners already see Completed or Failed.
                    task.OnTaskCompleted += HandleTaskResolved;
                    task.OnTaskFailed += HandleTaskResolved;
                }
            }
        }

        private void UnbindTaskEvents()
        {
            foreach (TaskBase task in registeredTasks)
            {
                if (task != null)
                {
                    task.OnTaskStarted -= HandleTaskStarted;
                    task.OnTaskCompleted -= HandleTaskResolved;
                    task.OnTaskFailed -= HandleTaskResolved;
                }
            }
        }

        private void HandleTaskStarted(TaskBase task)
        {
            OnTaskStarted?.Invoke(task);
        }

        private void HandleTaskResolved(TaskBase task)
        {
            OnTaskResolved?.Invoke(task);
        }

        #endregion

        #region Public API

        /// <summary>
        /// Triggering a task that is already active does nothing, because StartTask returns early;
        /// no event fires and the earlier deadline stays.
        /// </summary>
        public void TriggerFeedingTask()
        {
            if (feedingTask != null)
            {
                feedingTask.TriggerFeedingTask();
            }
            else
            {
                Debug.LogWarning("[TaskManager] FeedingTask referansı bulunamadı!");
            }
        }

        public void TriggerGeneratorTask()
        {
            if (generatorTask != null)
            {
                generatorTask.TriggerGeneratorFailure();
            }
            else
            {
                Debug.LogWarning("[TaskManager] GeneratorTask referansı bulunamadı!");
            }
        }

        #endregion

        #region Debug

        private void OnGUI()
        {
            if (DebugController.Instance == null || !DebugController.Instance.ShowDebugPanels) return;

            // Anchors a 300 by 120 box 22 pixels from the right edge; on a 1920-wide screen its
            // left side sits at x = 1598.
            GUILayout.BeginArea(new Rect(Screen.width - 322f, 150f, 300f, 120f), GUI.skin.box);
            GUILayout.Label("<b>FACILITY TASKS</b>");
            DrawTaskStatus(feedingTask, "Feeding");
            DrawTaskStatus(generatorTask, "Generator");
            GUILayout.EndArea();
        }

        private void DrawTaskStatus(TaskBase task, string label)
        {
            if (task == null)
            {
                GUILayout.Label($"<b>{label}:</b> <color=gray>Not Found</color>");
                return;
            }

            // Any state without its own case, such as Inactive, is shown in grey.
            string statusColor = task.CurrentState switch
            {
                TaskState.Active => "#ffff55",
                TaskState.Completed => "#55ff55",
                TaskState.Failed => "#ff5555",
                _ => "#888888"
            };

            // An active task also shows its deadline, for example ACTIVE (Due: 21:15); any other
            // state shows its enum name.
            string stateText = task.CurrentState == TaskState.Active
                ? $"ACTIVE (Due: {task.FormattedDeadline})"
                : task.CurrentState.ToString();

            GUILayout.Label($"<b>{label}:</b> <color={statusColor}>{stateText}</color>");
        }

        #endregion
    }
}
