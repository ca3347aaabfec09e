// Stand-in for Unity's ExecuteEvents, event data and handler interfaces: handlers are the target's components that implement them.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public enum MoveDirection
    {
        Left,
        Up,
        Right,
        Down,
        None
    }

    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        /// <summary>
        /// The setter is private and this class has no Use method, unlike Unity's event data, so
        /// used is never set and stays false. As a result SendMove always reports the move as
        /// unused, and Submit and Cancel are checked in the same frame.
        /// </summary>
        public bool used { get; private set; }

        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set
            {
                if (m_EventSystem != null)
                {
                    m_EventSystem.SetSelectedGameObject(value, this);
                }
            }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
            moveVector = Vector2.zero;
            moveDir = MoveDirection.None;
        }

        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            useDragThreshold = true;
        }

        public bool useDragThreshold { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<ISelectHandler> selectHandler = (h, e) => h.OnSelect(e);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, e) => h.OnDeselect(e);
        public static readonly EventFunction<ISubmitHandler> submitHandler = (h, e) => h.OnSubmit(e);
        public static readonly EventFunction<ICancelHandler> cancelHandler = (h, e) => h.OnCancel(e);
        public static readonly EventFunction<IMoveHandler> moveHandler = (h, e) => h.OnMove((AxisEventData)e);

        // Calls the functor on every active and enabled component of an active target that implements T;
        // a handler's exception is logged and the rest still run. True when some component handled it.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            var handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T))
                {
                    continue;
                }
                Behaviour b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled)
                {
                    continue;
                }
                handlers.Add((T)(object)c);
            }
            foreach (T h in handlers)
            {
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
