using System.Collections.Generic;
using UnityEngine;
using Project.Data;

namespace Project.Skinwalker
{
    /// <summary>
    /// Tactical scene component tagging an NPC prefab instance as a physical Skinwalker entity.
    /// Layers anatomy aberrations, UV reactive traces, and memory-limited hallucination answers.
    /// </summary>
    [DisallowMultipleComponent]
    public class SkinwalkerComponent : MonoBehaviour
    {
        [Header("Skinwalker State")]
        [Tooltip("Whether this entity is actively an impostor Skinwalker.")]
        [SerializeField] private bool isSkinwalker = true;

        [Header("UV Evidence")]
        [Tooltip("True if this creature produces UV-reactive biological traces.")]
        [SerializeField] private bool hasUVTrace = true;

        [Header("Impostor Dialogue Memory Limitation")]
        [Tooltip("Custom fabricated answers for specific questions to simulate memory failure.")]
        [SerializeField] private List<QuestionAnswerPair> fakeAnswers = new List<QuestionAnswerPair>();
        
        [Tooltip("Fallback answer returned when no custom fabricated answer is assigned.")]
        [SerializeField] private string defaultFakeAnswer = "I'll be in the lab catching up on paperwork.";

        public bool IsSkinwalker => isSkinwalker;
        public bool HasUVTrace => hasUVTrace;

        /// <summary>
        /// Marks this specific component instance as a Skinwalker at runtime.
        /// </summary>
        public void SetSkinwalker(bool state)
        {
            isSkinwalker = state;
        }

        /// <summary>
        /// Toggles UV trace presence.
        /// </summary>
        public void SetUVTrace(bool state)
        {
            hasUVTrace = state;
        }

        private void Awake()
        {
            // Registers only if the manager's Awake has already run; a component awakened first is
            // never registered.
            if (SkinwalkerManager.Instance != null)
            {
                SkinwalkerManager.Instance.RegisterSkinwalker(this);
            }
        }

        private void OnDestroy()
        {
            if (SkinwalkerManager.Instance != null)
            {
                SkinwalkerManager.Instance.UnregisterSkinwalker(this);
            }
        }

        /// <summary>
        /// Configures or overrides a specific fabricated answer success response.
        /// </summary>
        public void SetFakeAnswer(DialogueQuestionSO question, string fakeAnswerText)
        {
            if (question == null) return;

            // Question ids are unique within the list: an existing answer for the same id is
            // replaced, not duplicated.
            var existing = fakeAnswers.Find(p => p.Question != null && p.Question.QuestionId == question.QuestionId);
            if (existing != null)
            {
                fakeAnswers.Remove(existing);
            }

            fakeAnswers.Add(new QuestionAnswerPair(question, fakeAnswerText));
        }

        /// <summary>
        /// Retrieves the custom hallucination string corresponding to a candidate prompt.
        /// </summary>
        public string GetFakeAnswer(DialogueQuestionSO question)
        {
            // A null question, a missing entry or an empty answer all return the default answer,
            // so callers always get text back.
            if (question == null) return defaultFakeAnswer;

            var match = fakeAnswers.Find(p => p.Question != null && p.Question.QuestionId == question.QuestionId);
            if (match == null || string.IsNullOrEmpty(match.AnswerText))
            {
                return defaultFakeAnswer;
            }

            return match.AnswerText;
        }
    }
}
