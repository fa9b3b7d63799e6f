// Stand-in for the Unity engine: UnityEvent and UnityAction (UnityEngine.Events), the callbacks behind UI.Button.onClick
// and SceneManager.sceneLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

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
