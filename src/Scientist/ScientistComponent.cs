using UnityEngine;
using Project.NPC;
using Project.Data;
using Project.Interaction;

namespace Project.Scientist
{
    /// <summary>
    /// Core component for a scientist NPC.
    /// Implements IInteractable so the Player can "Interrogate" them via intercom.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(NPCController))]
    public class ScientistComponent : MonoBehaviour, IInteractable
    {
        [Header("Scientist Static Knowledge")]
        [Tooltip("The ScriptableObject defining this scientist's identity and true answers.")]
        [SerializeField] private ScientistDataSO scientistData;

        private NPCController npcController;

        public ScientistDataSO ScientistData => scientistData;
        public NPCController Controller => npcController;

        /// <summary>
        /// True if this scientist is actively waiting at the Booth Window.
        /// </summary>
        public bool CanInteract => npcController != null && npcController.IsWaitingAtBooth && !ScientistDialogueUI.IsOpen;

        private void Awake()
        {
            // Resolved in Awake, so Initialize called before Awake leaves the controller
            // unconfigured.
            npcController = GetComponent<NPCController>();
        }

        /// <summary>
        /// Configures this scientist for a session using their ScriptableObject identity data.
        /// </summary>
        public void Initialize(ScientistDataSO data)
        {
            scientistData = data;
            
            // The controller is only configured when identity data exists; otherwise it keeps
            // whatever identity it had, while scientistData is still replaced, even with null.
            if (npcController != null && scientistData != null && scientistData.IdentityData != null)
            {
                npcController.Initialize(scientistData.IdentityData);
            }
        }

        #region Interaction Logic

        public string GetInteractionPrompt()
        {
            // Falls back to "Scientist" when no profile or identity is assigned.
            string scientistName = scientistData != null && scientistData.IdentityData != null ? scientistData.IdentityData.EmployeeName : "Scientist";
            
            if (npcController != null && npcController.IsExitingFacility)
            {
                return $"E - Interrogate Exiting {scientistName} (Intercom)";
            }

            return $"E - Interrogate {scientistName} (Intercom)";
        }

        public void Interact(GameObject interactor)
        {
            // Interaction is refused unless the scientist is waiting at the booth and no dialogue
            // is already open, so a second press cannot reopen the dialogue over itself.
            if (!CanInteract) return;

            // Trigger the intercom dialogue UI
            ScientistDialogueUI.Instance?.OpenDialogue(this);
        }

        /// <summary>
        /// Interrogation answer logic.
        /// Allows subclasses to override the answer.
        /// </summary>
        /// <param name="question">The asked question asset.</param>
        /// <returns>The scientist's answer string.</returns>
        public virtual string AnswerQuestion(DialogueQuestionSO question)
        {
            // Check whether this scientist is a skinwalker
            var skinwalker = GetComponent<Project.Skinwalker.SkinwalkerComponent>();
            // A skinwalker check runs before the null check on scientistData, so an impostor still
            // answers even with no profile assigned; its fake answer always replaces the profile's
            // true one.
            if (skinwalker != null && skinwalker.IsSkinwalker)
            {
                return skinwalker.GetFakeAnswer(question);
            }

            // Without a profile a non-impostor gives a fixed non-answer instead of failing.
            if (scientistData == null) return "I don't know.";
            return scientistData.GetLegitimateAnswer(question);
        }

        #endregion
    }
}
