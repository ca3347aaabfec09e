/*
 * Forwards navigation and selection events to the nearest UIMenuScreen above this object;
 * eventMask limits which move axes are forwarded.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPlaySoundOnMove : MonoBehaviour, IMoveHandler, ISelectHandler
{
	/// <summary>
	/// Flag values, so All combines both bits and each test uses a bitwise and.
	/// </summary>
	[System.Flags] public enum MoveMask {
		UpDown = 1 << 0,
		LeftRight = 1 << 1,

		All = UpDown | LeftRight
	}

	public MoveMask eventMask;

	public void OnMove(AxisEventData eventData) {
		if (eventData.moveDir == MoveDirection.None) {
			return;
		}

		// Looked up on every event instead of cached; without a parent menu the event is ignored.
		UIMenuScreen menu = GetComponentInParent<UIMenuScreen>();
		if (menu == null) {
			return;
		}

		switch (eventData.moveDir) {
		case MoveDirection.Up:
			if ((eventMask & MoveMask.UpDown) != 0) {
				menu.MenuEvent_OnUp();
			}
			break;
		case MoveDirection.Down:
			if ((eventMask & MoveMask.UpDown) != 0) {
				menu.MenuEvent_OnDown();
			}
			break;
		case MoveDirection.Left:
			if ((eventMask & MoveMask.LeftRight) != 0) {
				menu.MenuEvent_OnLeft();
			}
			break;
		case MoveDirection.Right:
			if ((eventMask & MoveMask.LeftRight) != 0) {
				menu.MenuEvent_OnRight();
			}
			break;
		}
	}

	/// <summary>
	/// Selection is forwarded whatever eventMask holds.
	/// </summary>
	public void OnSelect(BaseEventData eventData) {
		UIMenuScreen menu = GetComponentInParent<UIMenuScreen>();
		if (menu == null) {
			return;
		}
		menu.MenuEvent_OnSelect();
	}
}
