using UnityEngine;
using Project.Core;

namespace Project.Tasks
{
    /// <summary>
    /// Concrete feeding or rest lifecycle task.
    /// Responsible for monitoring feeding/rest task parameters and resource distribution outcomes.
    /// </summary>
    [DisallowMultipleComponent]
    public class FeedingTask : TaskBase
    {
        [Header("Feeding Configuration")]
        [Tooltip("Oyun içi dakika cinsinden besleme tamamlama süresi.")]
        [SerializeField] private int defaultDurationMinutes = 60;
        public int DefaultDurationMinutes => defaultDurationMinutes;

        /// <summary>
        /// High-level trigger hook to formally initiate the feeding task flow.
        /// </summary>
        public void TriggerFeedingTask()
        {
            // The duration is in game minutes and is added to the current game clock to form the
            // deadline.
            StartTask(defaultDurationMinutes);
        }

        /// <summary>
        /// Hook called by external interaction components when the operator successfully deposits food.
        /// </summary>
        public bool DepositFood()
        {
            // Food counts only while the task is active; a late, early or repeated deposit returns
            // false and changes nothing.
            if (currentState != TaskState.Active)
            {
                return false;
            }

            CompleteTask();
            return true;
        }
    }
}
