// Stand-in for UnityEngine.EventSystems (Unity's UI package): UIBehaviour, the base of UI
// components, and EventSystem, which only keeps the selected object. EventSystem.current is the
// last one woken, or a new one on an object "EventSystem" when there is none.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem last;
        public static EventSystem current
        {
            get { if (last == null) last = new GameObject("EventSystem").AddComponent<EventSystem>(); return last; }
            set { last = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected, object eventData) { currentSelectedGameObject = selected; }

        void Awake() { last = this; }
    }
}
