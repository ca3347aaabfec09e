/*
 * Option picker that holds a list of strings and a selected index, shows the selected string in a
 * Text, and raises onValueChanged with the index when it changes. Horizontal navigation steps the
 * index by one without wrapping and raises onMoveEvent with -1 or 1; other directions move focus
 * as usual. Every change goes through Set, which clamps the index into the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISpinner : Selectable, ICanvasElement
{
	[System.Serializable]
	public class SpinnerEvent : UnityEvent<int>
	{
	}

	[System.Serializable]
	public class MoveEvent : UnityEvent<int>
	{
	}

	[SerializeField]
	private List<string> m_Values;

	[SerializeField]
	private Text m_TextValue;

	int m_Selection;

	[SerializeField]
	SpinnerEvent m_OnValueChanged = new SpinnerEvent();

	[SerializeField]
	MoveEvent m_OnMove = new MoveEvent();

	/// <summary>
	/// Replacing the list neither re-clamps the selection nor redraws; a later Set with force does
	/// both.
	/// </summary>
	public List<string> values
	{
		get
		{
			return m_Values;
		}
		set
		{
			m_Values = value;
		}
	}

	public SpinnerEvent onValueChanged
	{
		get
		{
			return m_OnValueChanged;
		}
		set
		{
			m_OnValueChanged = value;
		}
	}

	public MoveEvent onMoveEvent
	{
		get
		{
			return m_OnMove;
		}
		set
		{
			m_OnMove = value;
		}
	}

	public int selection
	{
		get
		{
			return m_Selection;
		}
		set
		{
			Set(value, true, false);
		}
	}

	public virtual void GraphicUpdateComplete()
	{
	}

	public virtual void LayoutComplete()
	{
	}

	public virtual void Rebuild(CanvasUpdate executing)
	{
		if (executing == CanvasUpdate.Prelayout)
		{
			m_OnValueChanged.Invoke(m_Selection);
		}
	}

	public void Set(int selection, bool sendCallback, bool force)
	{
		if (m_Values != null)
		{
			selection = Mathf.Clamp(selection, 0, m_Values.Count - 1);
		}
		else
		{
			selection = 0;
		}

		// With force set, an unchanged index is applied again, which redraws the text and can
		// resend the callback, for example after the list contents have changed.
		if (m_Selection != selection || force)
		{
			m_Selection = selection;
			UpdateVisuals();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(selection);
			}
		}
	}

	void UpdateVisuals()
	{
		if (m_TextValue != null & m_Values != null && m_Values.Count > 0)
		{
			m_TextValue.text = m_Values[m_Selection];
		}
	}

	public override Selectable FindSelectableOnLeft()
	{
		return null;
	}

	public override Selectable FindSelectableOnRight()
	{
		return null;
	}

	public override void OnMove(AxisEventData eventData)
	{
		if (!IsActive() || !IsInteractable())
		{
			base.OnMove(eventData);
			return;
		}

		switch (eventData.moveDir)
		{
			// At the ends the clamp keeps the index in place. For example, with three values at
			// index 2, Right leaves the index at 2 and sends no value callback, yet onMoveEvent
			// still fires.
			case MoveDirection.Left:
			Set(m_Selection - 1, true, false);
			m_OnMove.Invoke(-1);
			break;

		case MoveDirection.Right:
			Set(m_Selection + 1, true, false);
			m_OnMove.Invoke(1);
			break;

		default:
			base.OnMove(eventData);
			break;
		}
	}

	void Blink(Image image)
	{
		var blink = image.GetComponent<UIBlinkColor>();
		if (blink != null)
		{
			blink.TurnOn();
		}
	}

	Transform ICanvasElement.transform
	{
		get
		{
			return base.transform;
		}
	}

	bool ICanvasElement.IsDestroyed()
	{
		return base.IsDestroyed();
	}
}
