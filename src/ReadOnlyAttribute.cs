/*
 * Property attribute with no fields or members of its own.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}
