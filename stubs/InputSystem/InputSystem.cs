// Stand-in for Unity's Input System, namespace UnityEngine.InputSystem (not Unity's code): actions, maps, assets,
// PlayerInput and the keyboard hold the values the host gives them. Host side: InputAction.Set(value), Press()
// and Release(); Keyboard.current.enterKey.Press() and Release(). An action takes input only while enabled
// (PlayerInput enables its current map), and disabling it clears its value. "This frame" is the running frame,
// or between frames the coming one, as Unity reads input at the start of a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
	public class InputAction
	{
		public string name;
		[NonSerialized] object value;
		[NonSerialized] int performedFrame = -1, releasedFrame = -1;
		[NonSerialized] bool on;
		public event Action<CallbackContext> performed;

		public InputAction(string name = null) { this.name = name; }
		internal static int Frame => Engine.inFrame ? Time.frameCount : Time.frameCount + 1;

		public bool triggered => on && performedFrame == Frame;
		public bool WasReleasedThisFrame() => on && releasedFrame == Frame;
		public TValue ReadValue<TValue>() where TValue : struct => on && value is TValue v ? v : default;
		public void Enable() => on = true;
		public void Disable() { on = false; value = null; performedFrame = releasedFrame = -1; }

		/// <summary>Host side: the bound control moves to v; a change to a non-zero value performs the action, a
		/// change back to zero releases it.</summary>
		public void Set<TValue>(TValue v) where TValue : struct
		{
			if (!on || v.Equals(value)) return;
			bool held = value != null;
			value = v;
			if (v.Equals(default(TValue))) { if (held) releasedFrame = Frame; return; }
			performedFrame = Frame;
			performed?.Invoke(new CallbackContext(this));
		}
		public void Press() => Set(1f);
		public void Release() => Set(0f);

		public struct CallbackContext
		{
			internal CallbackContext(InputAction action) { this.action = action; }
			public InputAction action { get; }
		}
	}

	public class InputActionMap
	{
		public string name;
		internal List<InputAction> actions = new List<InputAction>();
		public InputActionMap(string name = null) { this.name = name; }
		public InputAction AddAction(string name) { var a = new InputAction(name); actions.Add(a); return a; }
		// By name, ignoring case; null when there is none.
		public InputAction FindAction(string actionName) => actions.FirstOrDefault(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));
		public void Enable() { foreach (var a in actions) a.Enable(); }
		public void Disable() { foreach (var a in actions) a.Disable(); }
	}

	// Enumerates the actions of all its maps, map by map.
	public class InputActionAsset : Object, IEnumerable<InputAction>
	{
		internal List<InputActionMap> maps = new List<InputActionMap>();
		public InputActionMap AddActionMap(string name) { var m = new InputActionMap(name); maps.Add(m); return m; }
		public IEnumerator<InputAction> GetEnumerator() => maps.SelectMany(m => m.actions).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	// The current map is the one named defaultActionMap (the first when none is named); it is enabled with this.
	public class PlayerInput : MonoBehaviour
	{
		public InputActionAsset actions;
		public string defaultActionMap;
		[NonSerialized] InputActionMap current;
		public InputActionMap currentActionMap => current ?? (actions ? actions.maps.FirstOrDefault(m => string.IsNullOrEmpty(defaultActionMap) || m.name == defaultActionMap) : null);

		void OnEnable() { current = currentActionMap; current?.Enable(); }
		void OnDisable() => current?.Disable();
	}

	public class InputControl { }
	public class InputDevice : InputControl { }
	public class Keyboard : InputDevice
	{
		public static Keyboard current { get; internal set; } = new Keyboard();
		public KeyControl enterKey { get; } = new KeyControl();
	}
}

namespace UnityEngine.InputSystem.Controls
{
	public class KeyControl : InputControl
	{
		int pressedFrame = -1;
		bool down;
		public bool wasPressedThisFrame => pressedFrame == InputAction.Frame;
		/// <summary>Host side: the key goes down (once until released) and up.</summary>
		public void Press() { if (!down) { down = true; pressedFrame = InputAction.Frame; } }
		public void Release() => down = false;
	}
}
