using System.Collections.Generic;

namespace Project.Data
{
    /// <summary>
    /// Represents an individual question-answer pair asked during an encounter.
    /// </summary>
    [System.Serializable]
    public class RecordedQuestionEntry
    {
        public string questionId;
        public string recordedAnswer;
        public int inGameHour;
        public int inGameMinute;
        public int encounterIndex;

        public RecordedQuestionEntry() { }

        public RecordedQuestionEntry(string qId, string answer, int hour, int minute, int encounter)
        {
            questionId = qId;
            recordedAnswer = answer;
            inGameHour = hour;
            inGameMinute = minute;
            encounterIndex = encounter;
        }
    }

    /// <summary>
    /// Stores runtime history and progression for a unique scientist identity.
    /// Tracks questions asked and answers given across multiple encounters.
    /// </summary>
    [System.Serializable]
    public class ScientistRuntimeState
    {
        public string employeeId;
        public string scientistName;
        public int currentEncounterIndex;
        /// <summary>
        /// Defaults to alive both for the parameterless constructor and the explicit one.
        /// </summary>
        public bool isAlive = true;
        
        /// <summary>
        /// Collection of questions asked to this scientist, storing the recorded answer for clue comparison.
        /// </summary>
        public List<RecordedQuestionEntry> recordedQuestions = new List<RecordedQuestionEntry>();

        public ScientistRuntimeState() { }

        public ScientistRuntimeState(string id, string name)
        {
            employeeId = id;
            scientistName = name;
            isAlive = true;
            currentEncounterIndex = 0;
            recordedQuestions = new List<RecordedQuestionEntry>();
        }

        /// <summary>
        /// Increments the encounter counter, indicating the scientist has returned for another checkpoint interaction.
        /// </summary>
        public void IncrementEncounter()
        {
            // Unbounded counter; answers recorded afterwards carry the new index.
            currentEncounterIndex++;
        }

        /// <summary>
        /// Checks if this specific question template has already been recorded in a previous encounter.
        /// </summary>
        public bool HasAskedQuestion(string questionId)
        {
            return recordedQuestions.Exists(e => e.questionId == questionId);
        }

        /// <summary>
        /// Retrieves the previously recorded entry for comparison. Returns null if not found.
        /// </summary>
        public RecordedQuestionEntry GetRecordedEntry(string questionId)
        {
            // Returns the single entry for a question, since RecordAnswer keeps at most one per
            // ID.
            return recordedQuestions.Find(e => e.questionId == questionId);
        }

        /// <summary>
        /// Saves or updates the answer recorded for a specific question ID during the current encounter.
        /// </summary>
        public void RecordAnswer(string questionId, string answer, int hour, int minute)
        {
            // One entry per question ID: a repeat answer overwrites the earlier one, losing the
            // previous answer and encounter index.
            RecordedQuestionEntry existing = GetRecordedEntry(questionId);
            if (existing != null)
            {
                existing.recordedAnswer = answer;
                existing.inGameHour = hour;
                existing.inGameMinute = minute;
                existing.encounterIndex = currentEncounterIndex;
            }
            else
            {
                recordedQuestions.Add(new RecordedQuestionEntry(questionId, answer, hour, minute, currentEncounterIndex));
            }
        }
    }
}
