using System.Collections.Generic;
using UnityEngine;

namespace Project.Data
{
    /// <summary>
    /// ScriptableObject central configuration profile representing a scientist's legitimate identity and dialogue knowledge.
    /// </summary>
    [CreateAssetMenu(fileName = "Scientist_New", menuName = "Project/Data/Scientist Data")]
    public class ScientistDataSO : ScriptableObject
    {
        [Header("Legitimate Identity")]
        [Tooltip("Base ID badge data for this scientist.")]
        [SerializeField] private IDCardData identityData = new IDCardData();
        
        [Tooltip("Field of study or laboratory role.")]
        [SerializeField] private string specialization = "Anomalous Organism Research";

        [Header("Dialogue Knowledge Base")]
        [Tooltip("Predefined legitimate answers for each question.")]
        [SerializeField] private List<QuestionAnswerPair> answerTable = new List<QuestionAnswerPair>();

        public IDCardData IdentityData => identityData;
        public string Specialization => specialization;
        public IReadOnlyList<QuestionAnswerPair> AnswerTable => answerTable;

        /// <summary>
        /// Retrieves the predefined legitimate answer for a given question template.
        /// </summary>
        public string GetLegitimateAnswer(DialogueQuestionSO question)
        {
            if (question == null)
            {
                // Fallback lines are returned as ordinary answer text, so callers cannot tell them
                // from real answers without HasAnswerFor.
                return "No comment.";
            }

            // Matches by question ID, not asset reference; with duplicate IDs the first pair wins.
            QuestionAnswerPair pair = answerTable.Find(p => p.Question != null && p.Question.QuestionId == question.QuestionId);
            return pair != null ? pair.AnswerText : "I don't recall anything about that.";
        }

        /// <summary>
        /// Checks if this scientist has a pre-defined answer in their profile for the specified question.
        /// </summary>
        public bool HasAnswerFor(DialogueQuestionSO question)
        {
            if (question == null)
            {
                return false;
            }

            return answerTable.Exists(p => p.Question != null && p.Question.QuestionId == question.QuestionId);
        }
    }
}
