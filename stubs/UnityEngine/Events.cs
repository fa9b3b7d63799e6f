// Stand-in for the Unity engine: UnityEvent and UnityAction (UnityEngine.Events), the callbacks behind UI.Button.onClick.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) m_Listeners.Add(call); }

        // Runs the listeners in the order they were added; one that throws stops the rest (the caller logs it).
        public void Invoke()
        {
            foreach (var call in m_Listeners.ToArray()) call();
        }
    }
}
