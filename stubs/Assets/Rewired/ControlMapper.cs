// Stand-in for Rewired's ControlMapper (the remapping screen): opens, keeps its language, closes with ScreenClosedEvent.
using System;
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public InputManager rewiredInputManager;
        public LanguageData language;

        public event Action ScreenClosedEvent;

        public bool isOpen { get; private set; }

        public void Open()
        {
            isOpen = true;
        }

        // The screen closes on UICancel, as the mapper's own cancel does.
        void Update()
        {
            if (isOpen && ReInput.players.GetPlayer(0).GetButtonDown("UICancel"))
            {
                Close(true);
            }
        }

        public void Close(bool save)
        {
            if (!isOpen)
            {
                return;
            }
            isOpen = false;
            if (ScreenClosedEvent != null)
            {
                ScreenClosedEvent();
            }
        }
    }

    public class LanguageData : ScriptableObject
    {
    }
}
