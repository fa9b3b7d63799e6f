using System;
using System.Collections.Generic;
using UnityEngine;
using Project.Data;

namespace Project.Scientist
{
    /// <summary>
    /// Holds interview memory per scientist keyed by employee id, so answers survive between
    /// encounters and can be exported into the save.
    /// </summary>
    [DisallowMultipleComponent]
    public class ScientistSystem : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by the first instance; later duplicates destroy their whole GameObject, not
        /// just this component.
        /// </summary>
        public static ScientistSystem Instance { get; private set; }

        [Header("Dependencies")]
        [SerializeField] private Core.TimeManager timeManager;

        // Event triggered when a new answer is recorded
        public event Action<string, string, string> OnAnswerRecorded; // employeeId, questionId, answer
        public event Action<string, string, bool> OnConsistencyEvaluated; // employeeId, questionId, isConsistent

        /// <summary>
        /// Keyed by employee id, so two visitors sharing an id share one history even if their
        /// names differ.
        /// </summary>
        private Dictionary<string, ScientistRuntimeState> runtimeStates = new Dictionary<string, ScientistRuntimeState>();

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            if (timeManager == null)
            {
                // Only a fallback lookup; if no TimeManager exists, answers are stamped with hour
                // 0, minute 0.
                timeManager = FindFirstObjectByType<Core.TimeManager>();
            }
        }

        /// <summary>
        /// Fetches or creates the runtime state for a specific scientist.
        /// </summary>
        public ScientistRuntimeState GetOrCreateState(string employeeId, string scientistName)
        {
            // Null or empty ids get no state, so callers must null-check the result.
            if (string.IsNullOrEmpty(employeeId)) return null;

            // The name is used only when the state is first created; later calls with another name
            // leave the stored name unchanged.
            if (!runtimeStates.TryGetValue(employeeId, out ScientistRuntimeState state))
            {
                state = new ScientistRuntimeState(employeeId, scientistName);
                runtimeStates.Add(employeeId, state);
            }
            return state;
        }

        /// <summary>
        /// Triggered when a player encounters a scientist at the checkpoint.
        /// Increments the encounter index.
        /// </summary>
        public void NotifyScientistArrived(string employeeId, string scientistName)
        {
            // Creates the state on first arrival, so a scientist's first encounter begins by
            // incrementing from the state's starting index.
            var state = GetOrCreateState(employeeId, scientistName);
            if (state != null)
            {
                state.IncrementEncounter();
            }
        }

        /// <summary>
        /// Records an answer given to a question by a scientist in the current time window.
        /// </summary>
        public void RecordAnswer(string employeeId, string scientistName, DialogueQuestionSO question, string answer)
        {
            // Dropping empty ids here keeps GetOrCreateState from returning null below, so state
            // is never null at that point.
            if (question == null || string.IsNullOrEmpty(employeeId)) return;

            var state = GetOrCreateState(employeeId, scientistName);
            
            int currentHour = timeManager != null ? timeManager.CurrentHour : 0;
            int currentMinute = timeManager != null ? timeManager.CurrentMinute : 0;

            // Re-recording the same question id is handed to the state, which decides whether an
            // earlier answer is kept or replaced.
            state.RecordAnswer(question.QuestionId, answer, currentHour, currentMinute);
            // Fires after the state is updated, so listeners can already query the new entry.
            OnAnswerRecorded?.Invoke(employeeId, question.QuestionId, answer);
        }

        /// <summary>
        /// Checks if a question was asked in a PREVIOUS shift/encounter, making it eligible for echo questions.
        /// </summary>
        public bool IsQuestionFromPreviousEncounter(string employeeId, string questionId)
        {
            // Unknown scientists count as never asked, so no echo question is offered.
            if (!runtimeStates.TryGetValue(employeeId, out ScientistRuntimeState state)) return false;

            var entry = state.GetRecordedEntry(questionId);
            if (entry == null) return false;

            // Previous encounter means the entry's encounter index is less than current encounter index
            return entry.encounterIndex < state.currentEncounterIndex;
        }

        /// <summary>
        /// Checks if a question was already asked DURING the current shift/encounter.
        /// </summary>
        public bool IsQuestionAskedInCurrentEncounter(string employeeId, string questionId)
        {
            if (!runtimeStates.TryGetValue(employeeId, out ScientistRuntimeState state)) return false;

            var entry = state.GetRecordedEntry(questionId);
            if (entry == null) return false;

            // Asked in current shift
            return entry.encounterIndex == state.currentEncounterIndex;
        }

        /// <summary>
        /// Checks if a current answer matches the recorded answer from a previous time window.
        /// Returns true if consistent or if it's the first time, false if contradictory.
        /// </summary>
        public bool CheckConsistency(string employeeId, string questionId, string currentAnswer)
        {
            // With no record there is nothing to contradict, so a first answer always counts as
            // consistent and raises no event.
            if (!runtimeStates.TryGetValue(employeeId, out ScientistRuntimeState state)) return true;

            var entry = state.GetRecordedEntry(questionId);
            if (entry == null) return true;

            // Compare recorded answer with current answer
            bool isConsistent = string.Equals(entry.recordedAnswer?.Trim(), currentAnswer?.Trim(), StringComparison.OrdinalIgnoreCase);
            
            // Raised only when a recorded entry exists, never for first-time answers.
            OnConsistencyEvaluated?.Invoke(employeeId, questionId, isConsistent);
            return isConsistent;
        }

        /// <summary>
        /// Exports all active scientist runtime states for saving.
        /// </summary>
        public List<ScientistRuntimeState> ExportRuntimeStates()
        {
            // Returns a new list holding the same state objects, so changes to a state after
            // export are seen through the list.
            return new List<ScientistRuntimeState>(runtimeStates.Values);
        }

        /// <summary>
        /// Imports scientist runtime states from a save file.
        /// </summary>
        public void ImportRuntimeStates(List<ScientistRuntimeState> states)
        {
            // Clears before the null check, so importing null wipes all memory instead of keeping
            // it.
            runtimeStates.Clear();
            if (states == null) return;

            foreach (var state in states)
            {
                if (state != null && !string.IsNullOrEmpty(state.employeeId))
                {
                    // Indexer assignment means a later duplicate id overwrites an earlier one
                    // instead of throwing.
                    runtimeStates[state.employeeId] = state;
                }
            }
        }
    }
}
