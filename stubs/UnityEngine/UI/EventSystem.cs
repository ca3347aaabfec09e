// Stand-in for Unity's UIBehaviour, EventSystem and StandaloneInputModule: selection with select/deselect events; Submit, Cancel and Move from the input device.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }

        // Called by CanvasGroup when its interactable or ignoreParentGroups changes.
        internal void CanvasGroupChanged()
        {
            OnCanvasGroupChanged();
        }

        public bool IsDestroyed()
        {
            return this == null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        // The first enabled event system, as in Unity.
        public static EventSystem current
        {
            get
            {
                s_EventSystems.RemoveAll(e => e == null);
                return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            }
        }

        [SerializeField]
        private bool m_sendNavigationEvents = true;

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        private BaseEventData m_DummyData;

        public bool sendNavigationEvents
        {
            get { return m_sendNavigationEvents; }
            set { m_sendNavigationEvents = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        private BaseEventData baseEventDataCache
        {
            get
            {
                if (m_DummyData == null)
                {
                    m_DummyData = new BaseEventData(this);
                }
                return m_DummyData;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, baseEventDataCache);
        }

        // Sends OnDeselect to the old selection and OnSelect to the new one; refused while already selecting.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                {
                    return;
                }
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        // Only the current event system drives its input module: the first active module on its object.
        protected virtual void Update()
        {
            // Unity's event system also calls UpdateModule on every input module each frame and
            // picks the module to run through ShouldActivateModule, ActivateModule and
            // DeactivateModule. This stub only processes the first module whose IsActive returns
            // true.
            if (current != this)
            {
                return;
            }
            foreach (BaseInputModule module in GetComponents<BaseInputModule>())
            {
                if (module.IsActive())
                {
                    module.Process();
                    break;
                }
            }
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();
    }

    // Reads the input device stand-in: a move is sent when an axis crosses beyond +-0.5 (no repeat while held).
    public class StandaloneInputModule : BaseInputModule
    {
        private const float MoveThreshold = 0.5f;

        /// <summary>
        /// Unity's defaults for these four names are Horizontal, Vertical, Submit and Cancel. Here
        /// the names are looked up on the StandIn input device.
        /// </summary>
        [SerializeField]
        private string m_HorizontalAxis = "UIHorizontal";
        [SerializeField]
        private string m_VerticalAxis = "UIVertical";
        [SerializeField]
        private string m_SubmitButton = "UISubmit";
        [SerializeField]
        private string m_CancelButton = "UICancel";

        private float m_PrevX;
        private float m_PrevY;

        /// <summary>
        /// Unlike Unity's StandaloneInputModule, this one sends no mouse or touch pointer events
        /// and no update event to the selection. It sends only Move, Submit and Cancel.
        /// </summary>
        public override void Process()
        {
            EventSystem es = eventSystem;
            float x = StandIn.InputDevice.GetAxis(m_HorizontalAxis);
            float y = StandIn.InputDevice.GetAxis(m_VerticalAxis);
            bool edgeX = Mathf.Abs(x) > MoveThreshold && Mathf.Abs(m_PrevX) <= MoveThreshold;
            bool edgeY = Mathf.Abs(y) > MoveThreshold && Mathf.Abs(m_PrevY) <= MoveThreshold;
            m_PrevX = x;
            m_PrevY = y;
            if (es == null || !es.sendNavigationEvents)
            {
                return;
            }
            bool used = false;
            if (edgeX || edgeY)
            {
                used = SendMove(es, new Vector2(edgeX ? x : 0f, edgeY ? y : 0f));
            }
            if (!used)
            {
                SendSubmitOrCancel(es);
            }
        }

        private bool SendMove(EventSystem es, Vector2 move)
        {
            var data = new AxisEventData(es);
            data.moveVector = move;
            if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
            {
                data.moveDir = move.x > 0 ? MoveDirection.Right : MoveDirection.Left;
            }
            else
            {
                data.moveDir = move.y > 0 ? MoveDirection.Up : MoveDirection.Down;
            }
            ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.moveHandler);
            return data.used;
        }

        private void SendSubmitOrCancel(EventSystem es)
        {
            if (es.currentSelectedGameObject == null)
            {
                return;
            }
            var data = new BaseEventData(es);
            if (StandIn.InputDevice.GetButtonDown(m_SubmitButton))
            {
                ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            }
            if (StandIn.InputDevice.GetButtonDown(m_CancelButton))
            {
                ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
            }
        }
    }
}
