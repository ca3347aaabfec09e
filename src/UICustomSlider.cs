/*
 * Keeps a float between a minimum and maximum, optionally rounded to whole numbers, and shows it
 * by sizing a horizontal fill rect. Every value change goes through Set, which clamps the value,
 * redraws the fill through UpdateVisuals and raises onValueChanged. Changing the range or
 * wholeNumbers re-runs Set so the stored value stays in range. Left and right navigation step the
 * value and raise onMoveEvent with -1 or 1, while up and down use normal Selectable navigation.
 * UpdateVisuals depends on the fill references that UpdateCachedReferences reads from fillRect and
 * its parent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UICustomSlider : Selectable, ICanvasElement
{
	[Serializable]
	public class SliderEvent : UnityEvent<float>
	{
	}

	[Serializable]
	public class SliderMove : UnityEvent<int>
	{
	}

	private Image m_FillImage;

	private Transform m_FillTransform;

	private RectTransform m_FillContainerRect;

	[SerializeField]
	protected float m_Value;

	[SerializeField]
	private RectTransform m_FillRect;

	[SerializeField]
	private float m_MinValue;

	[SerializeField]
	private float m_MaxValue = 1f;

	[SerializeField]
	private float m_Resolution = 0.1f;

	[SerializeField]
	private bool m_WholeNumbers;

	[SerializeField]
	[Space]
	private SliderEvent m_OnValueChanged = new SliderEvent();

	[SerializeField]
	[Space]
	private SliderMove m_OnMove = new SliderMove();

	public RectTransform fillRect
	{
		get
		{
			return m_FillRect;
		}
		set
		{
			if (PropertyUtility.SetClass(ref m_FillRect, value))
			{
				UpdateCachedReferences();
				UpdateVisuals();
			}
		}
	}

	/// <summary>
	/// Setting either bound re-clamps the current value through Set, which can raise
	/// onValueChanged. It then always redraws, because the fill position moves even when the value
	/// itself stays the same.
	/// </summary>
	public float maxValue
	{
		get
		{
			return m_MaxValue;
		}
		set
		{
			if (PropertyUtility.SetStruct(ref m_MaxValue, value))
			{
				Set(m_Value);
				UpdateVisuals();
			}
		}
	}

	public float minValue
	{
		get
		{
			return m_MinValue;
		}
		set
		{
			if (PropertyUtility.SetStruct(ref m_MinValue, value))
			{
				Set(m_Value);
				UpdateVisuals();
			}
		}
	}

	/// <summary>
	/// Maps the value to 0..1 across the range; for example, min 0, max 10 and value 2.5 give 0.25.
	/// A zero-width range returns 0.
	/// </summary>
	public float normalizedValue
	{
		get
		{
			if (Mathf.Approximately(minValue, maxValue))
			{
				return 0f;
			}
			return Mathf.InverseLerp(minValue, maxValue, value);
		}
		set
		{
			this.value = Mathf.Lerp(minValue, maxValue, value);
		}
	}

	public SliderEvent onValueChanged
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

	public SliderMove onMoveEvent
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

	/// <summary>
	/// Step for navigation input: 1 in whole-number mode, otherwise a fraction of the range. For
	/// example, range 0..10 with resolution 0.1 steps by 1, and range 0..2 steps by 0.2.
	/// </summary>
	private float stepSize
	{
		get
		{
			return (!wholeNumbers) ? (maxValue - minValue) * m_Resolution : 1f;
		}
	}

	/// <summary>
	/// In whole-number mode the stored value is also rounded on read, since m_Value is a serialized
	/// field that can be written directly, for example by animation.
	/// </summary>
	public virtual float value
	{
		get
		{
			if (wholeNumbers)
			{
				return Mathf.Round(m_Value);
			}
			return m_Value;
		}
		set
		{
			Set(value);
		}
	}


	public bool wholeNumbers
	{
		get
		{
			return m_WholeNumbers;
		}
		set
		{
			if (PropertyUtility.SetStruct(ref m_WholeNumbers, value))
			{
				Set(m_Value);
				UpdateVisuals();
			}
		}
	}

	public virtual void GraphicUpdateComplete()
	{
	}

	public virtual void LayoutComplete()
	{
	}

	/// <summary>
	/// Clamps to the range, then rounds in whole-number mode; with range 0..5, input 7.6 becomes 5
	/// and 2.6 becomes 3.
	/// </summary>
	private float ClampValue(float input)
	{
		float num = Mathf.Clamp(input, minValue, maxValue);
		if (wholeNumbers)
		{
			num = Mathf.Round(num);
		}
		return num;
	}

	/// <summary>
	/// Returning null for horizontal neighbours keeps left and right input on the slider for value
	/// steps instead of moving focus away.
	/// </summary>
	public override Selectable FindSelectableOnLeft()
	{
		return null;
	}

	public override Selectable FindSelectableOnRight()
	{
		return null;
	}

	/// <summary>
	/// After an animation writes fields directly, the value is re-clamped and the old on-screen
	/// position is read back from the fill: fillAmount for a filled image, otherwise the anchor's
	/// x. After the redraw, listeners are told only if that old position differs from the new
	/// normalized value.
	/// </summary>
	protected override void OnDidApplyAnimationProperties()
	{
		m_Value = ClampValue(m_Value);
		float num = normalizedValue;
		if (m_FillContainerRect != null)
		{
			if (m_FillImage != null && m_FillImage.type == Image.Type.Filled)
			{
				num = m_FillImage.fillAmount;
			}
			else
			{
				num = m_FillRect.anchorMax.x;
			}
		}
		UpdateVisuals();
		if (num != normalizedValue)
		{
			onValueChanged.Invoke(m_Value);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		UpdateCachedReferences();
		// Restores the stored value without a callback, so enabling the slider doesn't notify
		// listeners.
		Set(m_Value, false);
		UpdateVisuals();
	}


	public virtual void OnInitializePotentialDrag(PointerEventData eventData)
	{
		eventData.useDragThreshold = false;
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
		// The step goes through Set, so at a range end the value stays put and no value callback
		// fires, but onMoveEvent still reports the direction.
		case MoveDirection.Left:
			Set(value - stepSize);
			m_OnMove.Invoke(-1);
			break;

		case MoveDirection.Up:
			base.OnMove(eventData);
			break;

		case MoveDirection.Right:
			Set(value + stepSize);
			m_OnMove.Invoke(1);
			break;

		case MoveDirection.Down:
			base.OnMove(eventData);
			break;
		}
	}

	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();
		if (IsActive())
		{
			UpdateVisuals();
		}
	}

	/// <summary>
	/// During the canvas Prelayout pass the current value is sent to listeners again.
	/// </summary>
	public virtual void Rebuild(CanvasUpdate executing)
	{
		if (executing == CanvasUpdate.Prelayout)
		{
			onValueChanged.Invoke(value);
		}
	}

	private void Set(float input)
	{
		Set(input, true);
	}

	/// <summary>
	/// Only a change in the clamped value redraws and notifies, so setting a value equal to the
	/// current one does nothing.
	/// </summary>
	protected virtual void Set(float input, bool sendCallback)
	{
		float num = ClampValue(input);
		if (m_Value != num)
		{
			m_Value = num;
			UpdateVisuals();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(num);
			}
		}
	}

	/// <summary>
	/// UpdateVisuals needs the fill's parent RectTransform as the container, so it is cached here
	/// along with the fill's Image, if any. With no fillRect, the container and image are cleared.
	/// </summary>
	private void UpdateCachedReferences()
	{
		if (m_FillRect)
		{
			m_FillTransform = m_FillRect.transform;
			m_FillImage = m_FillRect.GetComponent<Image>();
			if (m_FillTransform.parent != null)
			{
				m_FillContainerRect = m_FillTransform.parent.GetComponent<RectTransform>();
			}
		}
		else
		{
			m_FillContainerRect = null;
			m_FillImage = null;
		}
	}

	private void UpdateVisuals()
	{
		// Outside play mode the references are re-read on every redraw, so edits made in the
		// editor show without re-enabling the component.
		if (!Application.isPlaying)
		{
			UpdateCachedReferences();
		}
		if (m_FillContainerRect != null)
		{
			// A filled image shows the value as fillAmount. Otherwise the fill rect is stretched
			// from the container's left edge to the normalized x, keeping its top anchor; for
			// example, 0.25 covers the left quarter.
			if (m_FillImage != null && m_FillImage.type == Image.Type.Filled)
			{
				m_FillImage.fillAmount = normalizedValue;
				return;
			}
			Vector2 anchorMax = m_FillRect.anchorMax;
			anchorMax.x = normalizedValue;
			m_FillRect.anchorMin = Vector2.zero;
			m_FillRect.anchorMax = anchorMax;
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
