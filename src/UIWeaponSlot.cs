/*
 * One slot of a weapon selection screen: it holds a melee item and switches between its used and
 * empty child views. It forwards submit and select events to onConfirm and onSelect, passing
 * itself. A CanvasGroup found in Start gates submits and dims the slot when SetSelectable turns it
 * off. The focus graphic follows UI selection and the selected graphic marks a picked slot; both
 * are hidden when the slot is disabled.
 */
using Invector;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIWeaponSlot : MonoBehaviour, ISubmitHandler, ISelectHandler, IDeselectHandler
{
	public SlotType slotType = SlotType.Hand;

	public bool allowShield = true;

	public Graphic focus;
	public Graphic selected;
	public float interactionDisableAlpha;

	[Serializable]
	public class WeaponSlotEvent : UnityEvent<UIWeaponSlot>
	{
		public WeaponSlotEvent()
		{
		}
	}

	[HideInInspector]
	public WeaponSlotEvent onConfirm;
	[HideInInspector]
	public WeaponSlotEvent onSelect;

	[SerializeField]
	private RectTransform weaponSlot;

	[SerializeField]
	private RectTransform emptySlot;

	private vCollectableMelee m_currentMeleeItem;

	CanvasGroup m_group;

	/// <summary>
	/// Setting the item redraws the slot at once, but before Start has found unassigned child views
	/// this can do nothing; Start redraws it again.
	/// </summary>
	public vCollectableMelee currentMeleeItem
	{
		get
		{
			return m_currentMeleeItem;
		}
		set
		{
			m_currentMeleeItem = value;
			UpdateSlotType();
		}
	}

	public enum SlotType
	{
		Hand,
		Back,
		Ground
	}

	public void SetPicked(bool isPicked)
	{
		this.selected.enabled = isPicked;
	}

    public void OnSubmit(BaseEventData eventData)
	{
		// Submits are ignored until Start has found the CanvasGroup, and whenever the group is not
		// interactable.
		if (m_group == null || m_group.interactable == false)
			return;

        if (this.enabled && this.gameObject.activeInHierarchy)
		{
			if (onConfirm != null)
			{
				onConfirm.Invoke(this);
			}
        }
	}

	public void SetSelectable(bool selectable)
	{
		this.enabled = selectable;
		this.m_group.interactable = selectable;

		if (selectable == false)
		{
			this.m_group.alpha = interactionDisableAlpha;
		}
		else
		{
			this.m_group.alpha = 1.0f;
		}
	}

    public void OnSelect(BaseEventData eventData)
    {
        // Focus is shown even on a disabled slot, but onSelect fires only for an enabled, active
        // one.
        this.focus.enabled = true;

        if (this.enabled && this.gameObject.activeInHierarchy)
        {
			if (onSelect != null)
			{
				onSelect.Invoke(this);
			}
		}
    }

    public void OnDeselect(BaseEventData eventData)
    {
        this.focus.enabled = false;
    }

    /// <summary>
    /// Copies this slot's item into the first ground slot that has none. This slot keeps its item,
    /// and nothing happens if every ground slot is full.
    /// </summary>
    public void Drop(UIWeaponSlot[] groundSlots)
    {
        if (this.currentMeleeItem != null)
        {
			for (int i = 0; i < groundSlots.Length; i++)
            {
                if (groundSlots[i].currentMeleeItem == null)
                {
                    groundSlots[i].currentMeleeItem = this.currentMeleeItem;
                    break;
				}
            }
        }
    }

    // Use this for initialization
    private void Start()
    {
		this.FindComponents();
        this.UpdateSlotType();
    }
    
    private void OnDisable()
    {
        if (this.focus != null)
        {
            this.focus.enabled = false;
        }
        if (this.selected != null)
        {
            this.selected.enabled = false;
        }
    }

    private void FindComponents()
    {
        if (this.weaponSlot == null)
        {
            // Unassigned views fall back to children named used and empty.
            this.weaponSlot = this.transform.Find("used") as RectTransform;
        }

        if (this.emptySlot == null)
        {
			this.emptySlot = this.transform.Find("empty") as RectTransform;
        }

        this.m_group = GetComponent<CanvasGroup>();
    }
    
    private void UpdateSlotType()
    {
		if (this.weaponSlot != null && this.emptySlot != null)
		{
            if (this.m_currentMeleeItem == null)
            {
                // The info view is cleared before it is deactivated; when filled, it is activated
                // first and then given the item.
                this.weaponSlot.GetComponent<UIWeaponInfo>().SetEmpty();
                this.weaponSlot.gameObject.SetActive(false);
                this.emptySlot.gameObject.SetActive(true);
            }
            else
            {
                this.emptySlot.gameObject.SetActive(false);
                this.weaponSlot.gameObject.SetActive(true);
				
                this.weaponSlot.GetComponent<UIWeaponInfo>().SetWeapon(m_currentMeleeItem);
            }
        }
    }
}
