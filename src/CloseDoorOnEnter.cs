/*
 * Keeps a door open until the configured tagged objects are inside the trigger, then closes it
 * once and fires onEnterEvent. The component records the Unity layer of each collider reported
 * inside as a bit in a mask. The TagsCollection decides whether all of its layers, or any of them,
 * are present. Start and Reset snap the door open and clear the mask; closing disarms the
 * component until Reset.
 */
using UnityEngine;
using UnityEngine.Events;

//Close door script
public class CloseDoorOnEnter : MonoBehaviour {
        /// <summary>
        /// When left empty, a Door on the same object is used.
        /// </summary>
        public Door door; // object to open or close

        /// <summary>
        /// Chooses the test: true needs every layer in tags, false needs any one of them.
        /// </summary>
        public bool allRequired;
        [Tooltip("Tags that can active the mechanism")]
        public TagsCollection tags;

        /// <summary>
        /// One bit per layer, 0 to 31, of colliders seen inside. Example: colliders on layers 8 and
        /// 9 give 0x300.
        /// </summary>
        private int layerMask;

        public UnityEvent onEnterEvent;

        // Use this for initialization
        void Start () {
                if (door == null)
                        door = GetComponent<Door>();
                // SetOpen jumps to the end of the open state, so the door starts open without
                // animating.
                door.SetOpen();
                layerMask = 0;
            }


        // reset the main component
        public void Reset()
        {
            enabled = true;
            GetComponent<Collider>().enabled = true;
            layerMask = 0;
            door.SetOpen();
        }
        // close the door
        void Close()
        {
            // Closing disables this component and its collider, so it fires only once until Reset
            // is called. Reset re-enables this component and the collider.
            door.Close();
            enabled = false;
            layerMask = 0;
            GetComponent<Collider>().enabled = false;
        }

        void DispatchEvent()
        {
            if (onEnterEvent != null)
                onEnterEvent.Invoke();
        }

        void OnTriggerStay(Collider other)
        {
            // Trigger messages still reach a disabled component, so this guard keeps a closed door
            // from acting again.
            if (!isActiveAndEnabled)
                return;
            // Stay re-adds the bit every physics step. This restores a layer that an exit cleared
            // while another collider on that layer is still inside.
            layerMask |= 1 << other.gameObject.layer;
            CheckAction();
        }

        void OnTriggerEnter(Collider other)
        {
            if (!isActiveAndEnabled)
                return;
            layerMask |= 1 << other.gameObject.layer;
            CheckAction();
        }

        void OnTriggerExit(Collider other)
        {
            if (!isActiveAndEnabled)
                return;
            // Bits are kept per layer, not per collider: one of two colliders on the same layer
            // leaving clears the bit until the next Stay.
            layerMask &= ~(1 << other.gameObject.layer);
        }

        void CheckAction()
        {
            if (allRequired)
            {
                if (tags.AllLayersSet(layerMask))
                {
                    // Closing comes before the event, so listeners already see the door closing
                    // and this component disabled.
                    Close();
                    DispatchEvent();
                }
            }
            else
            {
                if (tags.AnyLayerSet(layerMask))
                {
                    Close();
                    DispatchEvent();
                }
            }
        }
    }
