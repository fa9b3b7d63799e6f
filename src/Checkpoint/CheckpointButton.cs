/*
 * Exposes a collider-bearing object as an interactable that forwards its one configured decision
 * type to the checkpoint manager singleton. The prompt and the interaction both pass through the
 * same CanInteract check. No prompt appears and nothing happens unless an NPC is at the booth and
 * no decision is already being processed. Awake tints the first renderer found on the object or
 * its children with the configured colour.
 */
using UnityEngine;
using Project.Interaction;

namespace Project.Checkpoint
{
    /// <summary>
    /// Interactable button that triggers checkpoint decision making.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class CheckpointButton : MonoBehaviour, IInteractable
    {
        [Header("Button Configuration")]
        [SerializeField] private CheckpointDecisionType decisionType = CheckpointDecisionType.Allow;
        [SerializeField] private string promptText = "E - Grant Entry Access";
        [SerializeField] private Color buttonColor = Color.green;

        private Renderer buttonRenderer;

        public CheckpointDecisionType DecisionType => decisionType;

        public bool CanInteract
        {
            get
            {
                // The null check comes first, so the two property reads never run when the
                // checkpoint manager is missing from the scene.
                return CheckpointManager.Instance != null &&
                       CheckpointManager.Instance.HasNPCAtBooth &&
                       !CheckpointManager.Instance.IsProcessingDecision;
            }
        }

        private void Awake()
        {
            buttonRenderer = GetComponentInChildren<Renderer>();
            if (buttonRenderer != null)
            {
                // Assigning through material gives this renderer its own material instance, so
                // other objects that share the asset keep their colour.
                buttonRenderer.material.color = buttonColor;
            }
        }

        public string GetInteractionPrompt()
        {
            if (!CanInteract) return string.Empty;
            return promptText;
        }

        public void Interact(GameObject interactor)
        {
            if (!CanInteract) return;

            CheckpointManager.Instance.MakeDecision(decisionType);
        }
    }
}
