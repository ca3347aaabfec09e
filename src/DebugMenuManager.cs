/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class DebugMenuManager : MonoBehaviour 
{




}
