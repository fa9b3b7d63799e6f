using System;
using UnityEngine;
using Project.Core;

namespace Project.Tasks
{
    /// <summary>
    /// Abstract base class for all facility responsibility tasks on Outpost 44.
    /// Implements elegant, timer-driven lifecycle tracking for content-ready mechanics.
    /// </summary>
    [DisallowMultipleComponent]
    public abstract class TaskBase : MonoBehaviour
    {
        [Header("Task Identity & Config")]
        [SerializeField] private string taskId = "task_base";
        [SerializeField] private string taskName = "Base Task";
        [SerializeField, TextArea(2, 3)] private string taskDescription = "Task details...";
        
        [Header("Runtime State")]
        [SerializeField] protected TaskState currentState = TaskState.Inactive;
        
        [Header("Penalty Settings")]
        [Tooltip("How many error lights are added if this task fails.")]
        [SerializeField] private int errorWeight = 1;

        // Dependency references
        protected TimeManager timeManager;
        protected int deadlineHour;
        protected int deadlineMinute;

        // Events
        public event Action<TaskBase> OnTaskStarted;
        public event Action<TaskBase> OnTaskCompleted;
        public event Action<TaskBase> OnTaskFailed;

        // Read-Only Properties
        public string TaskId => taskId;
        public string TaskName => taskName;
        public string TaskDescription => taskDescription;
        public TaskState CurrentState => currentState;
        public int ErrorWeight => errorWeight;
        public bool IsActive => currentState == TaskState.Active;
        public string FormattedDeadline => $"{deadlineHour:D2}:{deadlineMinute:D2}";

        #region Main Lifecycle API

        protected virtual void Start()
        {
            // Bind time manager dependency
            timeManager = TimeManager.Instance != null ? TimeManager.Instance : FindFirstObjectByType<TimeManager>();
        }

        /// <summary>
        /// Initiates the task, calculates the deadline based on current game time + duration, and starts listening.
        /// </summary>
        public virtual void StartTask(int durationInMinutes)
        {
            // Restarting an active task is ignored, which also prevents a second OnMinuteChanged
            // subscription. Completed or failed tasks may be started again.
            if (currentState == TaskState.Active)
            {
                return;
            }

            if (timeManager == null)
            {
                timeManager = TimeManager.Instance != null ? TimeManager.Instance : FindFirstObjectByType<TimeManager>();
            }

            // The state is set before the deadline is computed and the clock subscribed, because
            // HandleTimeProgress ignores ticks unless the task is active.
            currentState = TaskState.Active;
            CalculateDeadline(durationInMinutes);

            if (timeManager != null)
            {
                timeManager.OnMinuteChanged += HandleTimeProgress;
            }

            Debug.Log($"[TASK STARTED] '{taskName}' started. Complete before {FormattedDeadline}!");
            OnTaskStarted?.Invoke(this);
        }

        /// <summary>
        /// Calculates task deadline by adding duration to current game time, handling hour/minute wrapping.
        /// </summary>
        protected virtual void CalculateDeadline(int durationInMinutes)
        {
            if (timeManager == null)
            {
                deadlineHour = 0;
                deadlineMinute = 0;
                return;
            }

            int totalStartMinutes = (timeManager.CurrentHour * 60) + timeManager.CurrentMinute;
            int totalEndMinutes = totalStartMinutes + durationInMinutes;

            // Wraps past midnight: starting at 23:30 with 60 minutes gives 1470 total, so the
            // deadline is 00:30.
            deadlineHour = (totalEndMinutes / 60) % 24;
            deadlineMinute = totalEndMinutes % 60;
        }

        /// <summary>
        /// Monitors game clock ticks to detect if the deadline has passed.
        /// </summary>
        protected virtual void HandleTimeProgress(int currentHour, int currentMinute)
        {
            if (currentState != TaskState.Active) return;

            int currentTotal = currentHour * 60 + currentMinute;
            int deadlineTotal = deadlineHour * 60 + deadlineMinute;
            int shiftStartTotal = timeManager.ShiftStartHour * 60;

            // Times before the shift start belong to the next day (shift runs past midnight)
            if (deadlineTotal < shiftStartTotal)
            {
                deadlineTotal += 1440;
            }
            if (currentTotal < shiftStartTotal)
            {
                currentTotal += 1440;
            }

            if (currentTotal >= deadlineTotal)
            {
                FailTask("Deadline expired!");
            }
        }

        /// <summary>
        /// Marks the task as successfully completed.
        /// </summary>
        public virtual void CompleteTask()
        {
            // Only an active task can resolve, so completion and failure each fire once and cannot
            // both happen.
            if (currentState != TaskState.Active) return;

            currentState = TaskState.Completed;
            // The clock is unsubscribed before subscribers are notified so that no further tick
            // can fail a task that has already resolved.
            UnsubscribeTime();

            Debug.Log($"<color=#55ff55>[TASK COMPLETED]</color> '{taskName}' completed successfully.");
            OnTaskCompleted?.Invoke(this);
        }

        /// <summary>
        /// Marks the task as failed, ticks dynamic error count, and notifies subscribers.
        /// </summary>
        public virtual void FailTask(string reason)
        {
            if (currentState != TaskState.Active) return;

            currentState = TaskState.Failed;
            UnsubscribeTime();

            Debug.LogWarning($"<color=#ff5555>[TASK FAILED]</color> '{taskName}' failed! Reason: {reason}");

            // Add errors to ErrorManager
            if (ErrorManager.Instance != null)
            {
                // errorWeight strikes are added per failure; a weight of 0 fails the task without
                // adding a strike.
                ErrorManager.Instance.AddError(errorWeight, $"Failed Task: {taskName} ({reason})");
            }

            OnTaskFailed?.Invoke(this);
        }

        protected virtual void UnsubscribeTime()
        {
            if (timeManager != null)
            {
                timeManager.OnMinuteChanged -= HandleTimeProgress;
            }
        }

        /// <summary>
        /// Unsubscribes so the clock does not keep a handler for a destroyed task.
        /// </summary>
        protected virtual void OnDestroy()
        {
            UnsubscribeTime();
        }

        #endregion
    }
}
