/*
 * Pairs a question asset with the answer text one scientist gives to it. The pair is serialized
 * inline inside a scientist's answer table.
 */
using UnityEngine;

namespace Project.Data
{
    /// <summary>
    /// Represents a question and its corresponding legitimate response within a scientist's knowledge base.
    /// </summary>
    [System.Serializable]
    public class QuestionAnswerPair
    {
        /// <summary>
        /// ScientistDataSO finds a pair by the question's QuestionId rather than by asset
        /// reference, and it skips pairs whose question is null.
        /// </summary>
        [Tooltip("The question template being answered.")]
        [SerializeField] private DialogueQuestionSO question;
        
        [TextArea(2, 4)]
        [Tooltip("The legitimate, true answer given by this specific scientist.")]
        [SerializeField] private string answerText;

        public DialogueQuestionSO Question => question;
        public string AnswerText => answerText;

        public QuestionAnswerPair() { }

        public QuestionAnswerPair(DialogueQuestionSO question, string answerText)
        {
            this.question = question;
            this.answerText = answerText;
        }
    }
}
