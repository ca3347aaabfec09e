/*
 * Property attribute with one flag, UseDefaultTagFieldDrawer, false by default.
 */
using UnityEngine;

public class TagSelectorAttribute : PropertyAttribute
{
    public bool UseDefaultTagFieldDrawer = false;
}
