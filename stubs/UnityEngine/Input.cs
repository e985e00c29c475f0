// Stand-in for UnityEngine's old Input class and Cursor (not Unity's code): keys read what the host set with
// Input.SetKey; the cursor keeps what the scripts set.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None, UpArrow, DownArrow }
	public enum CursorLockMode { None, Locked }

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

		/// <summary>Host side: presses (true) or releases (false) a key.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
		public static bool GetKey(KeyCode key) => held.Contains(key);

		internal static void Reset()
		{
			held.Clear();
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
		}
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}
}
