// Stand-in for TextMeshPro, namespace TMPro (not Unity's code): text components keep their text and style; the
// input field keeps its text and focus and raises its events. Host side: TMP_InputField.Type(text) types into the
// focused field, Submit() is the player pressing Enter in it.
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

	// Focused while the EventSystem has it selected; losing focus ends the edit (onEndEdit).
	public class TMP_InputField : Selectable
	{
		public string text = "";
		public UnityEvent<string> onSubmit = new UnityEvent<string>();
		public UnityEvent<string> onEndEdit = new UnityEvent<string>();
		[NonSerialized] bool focused;
		public bool isFocused => focused;

		internal override void Selected(bool on)
		{
			if (on) focused = isActiveAndEnabled && interactable;
			else EndEdit();
		}
		void EndEdit()
		{
			if (!focused) return;
			focused = false;
			onEndEdit.Invoke(text);
		}

		/// <summary>Host side: the player types s; only a focused field takes it.</summary>
		public void Type(string s) { if (focused) text += s; }
		/// <summary>Host side: the player presses Enter in the focused field: the Enter key goes down this frame,
		/// onSubmit then onEndEdit get the text, and the field loses focus.</summary>
		public void Submit()
		{
			if (!focused) return;
			Keyboard.current?.enterKey.Press();
			onSubmit.Invoke(text);
			EndEdit();
			Keyboard.current?.enterKey.Release();
		}
	}
}
