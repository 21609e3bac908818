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

        /// <summary>Moves the selection, telling the old object's selectables they lost it and the new one's they got it.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            GameObject previous = currentSelectedGameObject;
            if (previous == selected) return;
            currentSelectedGameObject = selected;
            var data = new BaseEventData(this);
            if (previous != null)
                foreach (UI.Selectable s in previous.GetComponents<UI.Selectable>()) s.OnDeselect(data);
            if (selected != null)
                foreach (UI.Selectable s in selected.GetComponents<UI.Selectable>()) s.OnSelect(data);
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
            Middle = 2,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
