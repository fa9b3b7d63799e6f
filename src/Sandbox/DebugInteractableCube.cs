/*
 * Gives a collider-bearing object a fixed prompt and a log-only interaction through IInteractable.
 * A mouse click on it runs the same interaction, with the cube itself reported as the actor.
 */
using UnityEngine;
using Project.Core;
using Project.Interaction;

namespace Project.Sandbox
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class DebugInteractableCube : MonoBehaviour, IInteractable
    {
        [SerializeField] private string promptMessage = "E - Test Küpü ile Etkileşime Geç";
        [SerializeField] private bool canInteract = true;

        public bool CanInteract => canInteract;

        public string GetInteractionPrompt()
        {
            return promptMessage;
        }

        public void Interact(GameObject interactor)
        {
            Debug.Log($"[INTERACTION TEST] '{gameObject.name}' ile başarıyla etkileşime geçildi! Aktör: {interactor?.name}");
        }

        private void OnMouseDown()
        {
            // Only this click path checks canInteract. Interact itself logs whoever calls it.
            if (canInteract) Interact(gameObject);
        }
    }
}
