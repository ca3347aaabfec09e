using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Manual navigation graph between widgets that skips entries which are not interactable.
/// </summary>
public class UIWidgetSlotNavigation : UIBehaviour
{
    #region Movement
    [Header("Navigation")]
    public UIWidgetSlotNavigation selectOnLeft;

    public UIWidgetSlotNavigation selectOnRight;

    public UIWidgetSlotNavigation selectOnUp;

    public UIWidgetSlotNavigation selectOnDown;

    #endregion

    #region Group ignore

    [Header("interaction")]
    public bool interactable = true;

    private bool allowGroupInteraction = true;

    #endregion

    protected override void Awake()
    {
        base.Awake();
        this.allowGroupInteraction = true;
    }

    protected override void Start()
    {
        // OnCanvasGroupChanged fires only on changes, so the initial state is computed here.
        this.OnCanvasGroupChanged();
    }

    /// <summary>
    /// Both the widget's own flag and the enclosing CanvasGroups must allow interaction.
    /// </summary>
    public bool IsInteractable()
    {
        return this.interactable && this.allowGroupInteraction;
    }

    public UIWidgetSlotNavigation SelectOnRight()
    {
        UIWidgetSlotNavigation current = this.selectOnRight;

        // Walking stops at the first interactable entry, at the end of the chain, or on getting
        // back to this one.
        while (current != null && (current.IsInteractable() == false && current != this))
        {
            // All right elements are disabled,
            // Lets check the right elements of this child
            current = current.selectOnRight;
        }

        // Lets check that we are not selecting the same element (0 widgets enabled => returns this).
        if (current != null && current != this)
        {
            // Lets do the selecting of while going down the hierarchy.
            current.Select();
        }
        
        // May return null or this. Callers get this when nothing else is enabled.
        return current;
    }
    
    public UIWidgetSlotNavigation SelectOnLeft()
    {
        UIWidgetSlotNavigation current = this.selectOnLeft;

        while (current != null && (current.IsInteractable() == false && current != this))
        {
            // All left elements are disabled,
            // Lets check the left elements of this child
            current = current.selectOnLeft;
        }

        // Lets check that we are not selecting the same element (0 widgets enabled => returns this).
        if (current != null && current != this)
        {
            // Lets do the selecting of while going down the hierarchy.
            current.Select();
        }

        return current;
    }

    public UIWidgetSlotNavigation SelectOnUp()
    {
        UIWidgetSlotNavigation current = this.selectOnUp;

        // A disabled target above passes on to the first interactable entry along its right chain.
        // It can come back unselected when that chain has none.
        if (current != null)
        {
            if (current.IsInteractable())
            {
                current.Select();
            }
            else
            {
                // Is using right to get down the hierarchy
                current = current.SelectOnRight();
            }
        }

        return current;
    }

    public UIWidgetSlotNavigation SelectOnDown()
    {
        UIWidgetSlotNavigation current = this.selectOnDown;

        // Same rule as SelectOnUp, applied downward.
        if (current != null)
        {
            if (current.IsInteractable())
            {
                current.Select();
            }
            else
            {
                // Is using right to get down the hierarchy
                current = current.SelectOnRight();
            }
        }

        return current;
    }
    
    public void Select()
    {
        // Skipped with no EventSystem, or while a selection is already in progress, where Unity
        // rejects a nested SetSelectedGameObject.
        if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            return;

        EventSystem.current.SetSelectedGameObject(this.gameObject);
    }


    /// <summary>
    /// Recomputes allowGroupInteraction from every CanvasGroup between this object and the root.
    /// </summary>
    protected override void OnCanvasGroupChanged()
    {
        // Figure out if parent groups allow interaction
        var groupAllowInteraction = true;
        var t = transform;
        while (t != null)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null)
            {
                if (group.ignoreParentGroups)
                {
                    groupAllowInteraction = true;
                }
                else
                {
                    groupAllowInteraction &= group.interactable;
                }
            }

            t = t.parent;
        }

        allowGroupInteraction = groupAllowInteraction;
    }
}
