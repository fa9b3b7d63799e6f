// Stand-in for the Unity engine: the UI event system objects (UnityEngine.EventSystems, UnityEngine.InputSystem.UI).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        // The live, enabled EventSystem of the scene, if there is one.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null || !s_Current.isActiveAndEnabled)
                    s_Current = FindAnyObjectByType<EventSystem>();
                return s_Current;
            }
        }

        // The stand-in draws no UI under the pointer that could swallow a click meant for the world.
        public bool IsPointerOverGameObject() => false;
    }

    public abstract class BaseInputModule : UIBehaviour { }

    public class StandaloneInputModule : BaseInputModule { }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : UnityEngine.EventSystems.BaseInputModule
    {
        // Clicks reach uGUI buttons through StandIn.Click, so there are no actions to bind.
        public void AssignDefaultActions() { }
    }
}

namespace UnityEngine.UIElements
{
    public class StyleSheet : ScriptableObject { }
}
