using System;
using System.Collections.Generic;
using UnityEngine;
using Project.NPC;

namespace Project.Skinwalker
{
    /// <summary>
    /// Mechanistically registers and queries active Skinwalker reactive components.
    /// </summary>
    [DisallowMultipleComponent]
    public class SkinwalkerManager : MonoBehaviour
    {
        [Header("Debug / Runtime Monitor")]
        [Tooltip("Number of registered active Skinwalkers in the scene.")]
        [SerializeField] private int registeredCount = 0;

        // O(1) hash-optimized cache reference
        private readonly HashSet<SkinwalkerComponent> activeSkinwalkers = new HashSet<SkinwalkerComponent>();

        public static SkinwalkerManager Instance { get; private set; }

        // Reactive hierarchy signal bindings for downstream summary integrations
        public event Action<NPCController> OnSkinwalkerInfiltrated;   // Allowed through count/Error++
        public event Action<NPCController> OnSkinwalkerNeutralized;   // Lethally neutralized
        public event Action<NPCController> OnSkinwalkerDismissed;     // Regular denial

        private void Awake()
        {
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;
        }

        /// <summary>
        /// Adds instance registration.
        /// </summary>
        public void RegisterSkinwalker(SkinwalkerComponent skinwalker)
        {
            // The set already ignores duplicates; the check keeps the count update to real
            // additions.
            if (skinwalker != null && !activeSkinwalkers.Contains(skinwalker))
            {
                activeSkinwalkers.Add(skinwalker);
                registeredCount = activeSkinwalkers.Count;
            }
        }

        /// <summary>
        /// Clears instance reference.
        /// </summary>
        public void UnregisterSkinwalker(SkinwalkerComponent skinwalker)
        {
            if (skinwalker != null)
            {
                activeSkinwalkers.Remove(skinwalker);
                registeredCount = activeSkinwalkers.Count;
            }
        }

        /// <summary>
        /// Evaluates if an NPC controller is an agent of the invisible Skinwalker infection.
        /// </summary>
        public bool IsSkinwalker(NPCController npc)
        {
            // This reads the component flag on the NPC itself, so an NPC missing from the
            // registered set can still be reported as a skinwalker.
            if (npc == null) return false;
            var component = npc.GetComponent<SkinwalkerComponent>();
            return component != null && component.IsSkinwalker;
        }

        /// <summary>
        /// Handles the catastrophic outcome when a Skinwalker NPC is successfully cleared.
        /// </summary>
        public void HandleSkinwalkerAllowed(NPCController npc)
        {
            // npc is dereferenced for the log, so it must not be null; only the card data is
            // null-guarded.
            Debug.LogError($"[SECURITY BREACH] Skinwalker '{npc.CardData?.EmployeeName}' has successfully infiltrated the facility!");
            OnSkinwalkerInfiltrated?.Invoke(npc);
        }

        public void HandleSkinwalkerNeutralized(NPCController npc)
        {
            Debug.Log($"[SECURITY DEFENSE] Skinwalker '{npc.CardData?.EmployeeName}' neutralized with lethal force.");
            OnSkinwalkerNeutralized?.Invoke(npc);
        }

        public void HandleSkinwalkerDismissed(NPCController npc)
        {
            Debug.Log($"[SECURITY DEFENSE] Skinwalker '{npc.CardData?.EmployeeName}' was denied entry and turned away.");
            OnSkinwalkerDismissed?.Invoke(npc);
        }
    }
}
