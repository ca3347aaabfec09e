/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DebugMenu : MonoBehaviour
{
}
