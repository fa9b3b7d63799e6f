using UnityEngine;
using Project.Core;

namespace Project.Tasks
{
    /// <summary>
    /// Concrete power or generator lifecycle task.
    /// Resolved when the operator repairs the generator at its panel.
    /// </summary>
    [DisallowMultipleComponent]
    public class GeneratorTask : TaskBase
    {
        [Header("Generator Configuration")]
        [Tooltip("Oyun içi dakika cinsinden tamir için tanınan süre.")]
        [SerializeField] private int defaultDurationMinutes = 45;
        public int DefaultDurationMinutes => defaultDurationMinutes;

        /// <summary>
        /// High-level hook to initiate generator survival task.
        /// </summary>
        public void TriggerGeneratorFailure()
        {
            // A second trigger while active is ignored by StartTask, so the deadline is not
            // extended.
            StartTask(defaultDurationMinutes);
        }

        /// <summary>
        /// Hook called by external generator control scripts when operator performs manual repair.
        /// </summary>
        public bool RepairGenerator()
        {
            // Repair counts only while the task is active; otherwise it returns false and leaves
            // the state as it is.
            if (currentState != TaskState.Active)
            {
                return false;
            }

            CompleteTask();
            return true;
        }
    }
}
