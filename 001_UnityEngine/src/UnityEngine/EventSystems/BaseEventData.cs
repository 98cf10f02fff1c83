/*
 * Base event payload tied to one EventSystem. Use marks it consumed and Reset clears the mark,
 * while currentInputModule and selectedObject read from, and write to, that system.
 */
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public virtual void Reset()
        {
            m_Used = false;
        }

        private bool m_Used;

        public void Use()
        {
            m_Used = true;
        }

        public bool used
        {
            get { return m_Used; }
        }

        public BaseInputModule currentInputModule
        {
            get { return m_EventSystem.currentInputModule; }
        }

        public GameObject selectedObject
        {
            get { return m_EventSystem.currentSelectedGameObject; }
            // Passes this event as the source of the selection change.
            set { m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }
}
