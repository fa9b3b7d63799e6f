using UnityEngine;

namespace Project.Data
{
    /// <summary>
    /// Defines a reusable questioning subject (Goal/Intent) asked at a Checkpoint.
    /// Separates the question itself from the scientist's answer.
    /// </summary>
    [CreateAssetMenu(fileName = "Question_New", menuName = "Project/Data/Dialogue Question")]
    public class DialogueQuestionSO : ScriptableObject
    {
        [Header("Identification")]
        [Tooltip("Unique ID for this question template.")]
        [SerializeField] private string questionId = "q_weekend_plan";

        [Header("Dialogue Content")]
        [TextArea(2, 3)]
        [Tooltip("Question text displayed to the player on the checkpoint dialogue interface.")]
        [SerializeField] private string questionText = "What are your plans for the upcoming weekend?";
        
        [Tooltip("The thematic category of this inquiry.")]
        [SerializeField] private QuestionCategory category;

        public string QuestionId => questionId;
        public string QuestionText => questionText;
        public QuestionCategory Category => category;
    }
}
