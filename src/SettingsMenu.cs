using UnityEngine;

// The settings panel of the hangar menu.
public class SettingsMenu : MonoBehaviour
{
}
