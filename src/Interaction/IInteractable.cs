/*
 * Lets another GameObject use an object, with a prompt text and an availability flag.
 */
using UnityEngine;

namespace Project.Interaction
{
    /// <summary>
    /// Common interaction interface.
    /// </summary>
    public interface IInteractable
    {
        void Interact(GameObject interactor);
        string GetInteractionPrompt();
        bool CanInteract { get; }
    }
}
