/*
 * Extension methods that find an action in an input action map by name and read it as button, axis
 * or 2D vector state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;

static class GetInputs
{
    /// <summary>
    /// A button counts as held only for a read value above zero, so negative axis values read as
    /// not held.
    /// </summary>
    public static bool GetButton(this InputActionMap m, string inputName) {
        return m.FindAction(inputName).ReadValue<float>() > 0;
    }
    public static bool GetButtonDown(this InputActionMap m, string inputName) {
        return m.FindAction(inputName).triggered;
    }
    public static bool GetButtonUp(this InputActionMap m, string inputName) {
        return m.FindAction(inputName).WasReleasedThisFrame();
    }
    public static float GetAxis(this InputActionMap m, string inputName) {
        return m.FindAction(inputName).ReadValue<float>();
    }
    public static Vector2 GetVector2(this InputActionMap m, string inputName) {
        return m.FindAction(inputName).ReadValue<Vector2>();
    }
}
