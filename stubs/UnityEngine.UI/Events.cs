// Stand-in for UnityEngine.Events and the EventSystem of UnityEngine.EventSystems (not Unity's code): events that
// call the listeners added at run time, in order, and the one selected UI object. What the editor would wire into
// an event the host adds with AddListener; run-time listeners are not copied by Instantiate. An event of a prefab the
// host wires with AddPersistentListener (an object's method, with an optional object or bool argument): Instantiate points
// the copy's calls at the copy's own objects, and they run before the run-time listeners.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public Object argument;
		public bool boolArgument, isBool;
	}

	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> calls;
		List<PersistentCall> persistentCalls;
		public void AddListener(UnityAction call) => (calls ??= new List<UnityAction>()).Add(call);
		public void AddPersistentListener(Object target, string methodName, Object argument = null) =>
			(persistentCalls ??= new List<PersistentCall>()).Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		public void AddPersistentListener(Object target, string methodName, bool argument) =>
			(persistentCalls ??= new List<PersistentCall>()).Add(new PersistentCall { target = target, methodName = methodName, boolArgument = argument, isBool = true });
		public void RemoveListener(UnityAction call) => calls?.Remove(call);
		public void RemoveAllListeners() => calls?.Clear();
		public void Invoke()
		{
			if (persistentCalls != null)
				foreach (var p in persistentCalls.ToArray())
					if (p.target) Engine.Call(p.target, p.methodName, p.isBool ? new object[] { p.boolArgument } : p.argument ? new object[] { p.argument } : new object[0]);
			if (calls != null) foreach (var call in calls.ToArray()) call();
		}
	}

	public class UnityEvent<T0>
	{
		[NonSerialized] List<UnityAction<T0>> calls;
		public void AddListener(UnityAction<T0> call) => (calls ??= new List<UnityAction<T0>>()).Add(call);
		public void RemoveListener(UnityAction<T0> call) => calls?.Remove(call);
		public void RemoveAllListeners() => calls?.Clear();
		public void Invoke(T0 arg0) { if (calls != null) foreach (var call in calls.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	// The last one enabled is current. Selecting an object tells the Selectables of the old one and of the new one.
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		[NonSerialized] GameObject selected;
		[NonSerialized] bool selecting;
		public GameObject currentSelectedGameObject => selected;
		public bool alreadySelecting => selecting;

		void OnEnable() => current = this;
		void OnDisable() { if (ReferenceEquals(current, this)) current = null; }

		public void SetSelectedGameObject(GameObject go)
		{
			if (selecting) { Debug.LogError("Attempting to select " + go + " while already selecting an object."); return; }
			if (go == selected) return;
			selecting = true;
			try
			{
				GameObject old = selected;
				selected = go;
				if (old) foreach (var s in old.GetComponents<Selectable>()) s.Selected(false);
				if (go) foreach (var s in go.GetComponents<Selectable>()) s.Selected(true);
			}
			finally { selecting = false; }
		}
	}
}
