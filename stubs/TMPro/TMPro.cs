// Stand-in for TextMeshPro, namespace TMPro (not Unity's code): text components keep their text and style; the
// input field keeps its text and focus and raises its events. Host side: TMP_InputField.Click() is the player clicking into
// it, Type(text) types into the focused field, Submit() is the player pressing Enter in it.
using System;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TMPro
{
	[Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2 }
	public enum TextAlignmentOptions { MidlineLeft, MidlineRight }

	public class TMP_Text : MaskableGraphic
	{
		public string text = "";
		public FontStyles fontStyle;
		public TextAlignmentOptions alignment;
	}
	public class TextMeshProUGUI : TMP_Text { }

	// Focused when the EventSystem selects it or it is clicked; losing focus or Enter ends the edit (onEndEdit).
	// Gaining focus selects all its text, so what is typed next replaces it.
	public class TMP_InputField : Selectable
	{
		public string text = "";
		public UnityEvent<string> onSubmit = new UnityEvent<string>();
		public UnityEvent<string> onEndEdit = new UnityEvent<string>();
		[NonSerialized] bool focused, allSelected;
		public bool isFocused => focused;

		internal override void Selected(bool on)
		{
			if (on) Focus();
			else EndEdit();
		}
		void Focus() => focused = allSelected = isActiveAndEnabled && interactable;
		/// <summary>Host side: the player clicks into the field: it is selected, and focused again if its edit
		/// ended while it stayed selected.</summary>
		public void Click()
		{
			Select();
			if (!focused) Focus();
		}
		void EndEdit()
		{
			if (!focused) return;
			focused = false;
			onEndEdit.Invoke(text);
		}

		/// <summary>Host side: the player types s; only a focused field takes it.</summary>
		public void Type(string s)
		{
			if (!focused) return;
			text = (allSelected ? "" : text) + s;
			allSelected = false;
		}
		/// <summary>Host side: the player presses Enter in the focused field: the Enter key goes down this frame,
		/// onSubmit then onEndEdit get the text, and the field loses focus. An exception from a listener is logged,
		/// as the event system logs one, and the edit ends there.</summary>
		public void Submit()
		{
			if (!focused) return;
			Keyboard.current?.enterKey.Press();
			try { onSubmit.Invoke(text); EndEdit(); }
			catch (Exception ex) { UnityEngine.Engine.LogException(ex); }
			Keyboard.current?.enterKey.Release();
		}
	}
}
