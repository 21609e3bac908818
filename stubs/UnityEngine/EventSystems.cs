/* Stand-in for the host engine: UI event system, selection and pointer data. */
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The first event system added becomes current while none is; a host may also set it.</summary>
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private void Awake()
        {
            if (current == null) current = this;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }
    }
}
