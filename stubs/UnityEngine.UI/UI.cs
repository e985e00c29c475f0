// Stand-in for Unity UI, namespace UnityEngine.UI (not Unity's code): the components keep their text, colours,
// materials and values and call their listeners; nothing is laid out or drawn. Host side: Button.Click().
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
	}
	public class MaskableGraphic : Graphic { }
	public class Text : MaskableGraphic { public string text = ""; }
	public class Image : MaskableGraphic { }

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public virtual void Select()
		{
			if (EventSystem.current && !EventSystem.current.alreadySelecting) EventSystem.current.SetSelectedGameObject(gameObject);
		}
		// The EventSystem's selection moved onto (true) or off (false) this object.
		internal virtual void Selected(bool on) { }
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
		/// <summary>Host side: the player clicks the button; an inactive or non-interactable one ignores it. An exception
		/// from a listener is logged, as the event system logs one, and the click ends there.</summary>
		public void Click()
		{
			if (!isActiveAndEnabled || !interactable) return;
			try { onClick.Invoke(); }
			catch (Exception ex) { Engine.LogException(ex); }
		}
	}

	public class Dropdown : Selectable
	{
		[SerializeField] int selectedIndex;
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();
		// Setting a different value raises onValueChanged.
		public int value
		{
			get => selectedIndex;
			set { if (value == selectedIndex) return; selectedIndex = value; onValueChanged.Invoke(value); }
		}
	}

	public class ScrollRect : UIBehaviour { public float horizontalNormalizedPosition; }

	public class LayoutGroup : UIBehaviour { public TextAnchor childAlignment; }
	public class VerticalLayoutGroup : LayoutGroup { }
}
