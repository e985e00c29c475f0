// Stand-in for UnityEngine's animation types (not Unity's code): nothing moves. Animators keep their parameters and
// run their controller's states (layer 0) once a frame after Update: a state plays for its length (at the speed its
// parameter gives), sends its events to the object's scripts and calls its StateMachineBehaviours (per-animator copies
// of those the host put on the controller); a transition leaves it on its trigger (which it consumes) or at its exit
// time. AnimationCurve evaluates its keys for real (Hermite between keys, clamped at the ends).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class RuntimeAnimatorController : Object
	{
		// Not Unity's members: what the controller asset would hold, filled by the host; the first state is the default.
		public readonly List<AnimatorState> states = new List<AnimatorState>();
	}

	// Not Unity's runtime API (the editor's AnimatorState and AnimatorStateTransition): a state as the asset holds it.
	public class AnimatorState
	{
		public string name, tag = "", speedParameter; // the float parameter its speed is multiplied by
		public float length = 1f; // the clip's, in seconds
		public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		public readonly List<(float time, string function)> events = new List<(float, string)>(); // at a time of the clip
		public readonly List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();
	}

	public class AnimatorStateTransition
	{
		public string destination, trigger;
		public float exitTime = -1f; // normalized; the default leaves on the trigger alone
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash;
		public int tagHash;
		public float normalizedTime;
		public bool IsTag(string tag) => tagHash == Animator.StringToHash(tag);
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		[NonSerialized] Dictionary<StateMachineBehaviour, StateMachineBehaviour> copies;
		[NonSerialized] RuntimeAnimatorController copiesOf;
		[NonSerialized] AnimatorState current;
		[NonSerialized] float time;
		public RuntimeAnimatorController runtimeAnimatorController;
		public bool keepAnimatorControllerStateOnDisable;

		/// <summary>A fixed 32-bit FNV-1a hash of the name, the same in every run.</summary>
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) { h ^= c; h *= 16777619; }
			return (int)h;
		}

		T Get<T>(int id) => parameters.TryGetValue(id, out var v) && v is T t ? t : default;
		public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => parameters[id] = value;
		/// <summary>Moves the value toward the target, covering deltaTime/dampTime of the gap.</summary>
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float now = GetFloat(id);
			parameters[id] = dampTime <= 0f ? value : now + (value - now) * Mathf.Clamp01(deltaTime / dampTime);
		}
		public float GetFloat(string name) => Get<float>(StringToHash(name));
		public float GetFloat(int id) => Get<float>(id);
		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => parameters[id] = value;
		public bool GetBool(string name) => Get<bool>(StringToHash(name));
		public bool GetBool(int id) => Get<bool>(id);
		public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
		public void SetInteger(int id, int value) => parameters[id] = value;
		public int GetInteger(string name) => Get<int>(StringToHash(name));
		public int GetInteger(int id) => Get<int>(id);
		// A trigger stays set (GetBool reads it) until a transition takes it or ResetTrigger.
		public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
		public void SetTrigger(int id) => parameters[id] = true;
		public void ResetTrigger(string name) => parameters[StringToHash(name)] = false;
		public void ResetTrigger(int id) => parameters[id] = false;

		AnimatorStateInfo Info(AnimatorState s) => s == null ? default : new AnimatorStateInfo { shortNameHash = StringToHash(s.name), tagHash = StringToHash(s.tag), normalizedTime = time / s.length };
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(current ?? runtimeAnimatorController?.states.FirstOrDefault());

		/// <summary>The frame's step: enters the default state, takes a transition that holds, then plays the state on.</summary>
		internal void Advance(float deltaTime)
		{
			var states = runtimeAnimatorController?.states;
			if (states == null || states.Count == 0) return;
			if (current == null) Enter(states[0]);
			var next = current.transitions.FirstOrDefault(t => (t.trigger == null || GetBool(t.trigger)) && time / current.length >= t.exitTime);
			if (next != null)
			{
				if (next.trigger != null) ResetTrigger(next.trigger);
				foreach (var b in Behaviours(current)) b.OnStateExit(this, Info(current), 0);
				Enter(states.First(s => s.name == next.destination));
			}
			float from = time;
			time += deltaTime * (current.speedParameter == null ? 1f : GetFloat(current.speedParameter));
			foreach (var e in current.events.Where(e => e.time >= from && e.time < time).ToArray()) gameObject.SendMessage(e.function);
			foreach (var b in Behaviours(current)) b.OnStateUpdate(this, Info(current), 0);
		}
		void Enter(AnimatorState s)
		{
			current = s;
			time = 0f;
			foreach (var b in Behaviours(s)) b.OnStateEnter(this, Info(s), 0);
		}

		StateMachineBehaviour[] Behaviours(AnimatorState s = null)
		{
			if (copiesOf != runtimeAnimatorController || copies == null)
			{
				copiesOf = runtimeAnimatorController;
				copies = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
			}
			var own = s != null ? s.behaviours : runtimeAnimatorController?.states.SelectMany(x => x.behaviours) ?? Enumerable.Empty<StateMachineBehaviour>();
			return own.Select(b => copies.TryGetValue(b, out var c) ? c : copies[b] = (StateMachineBehaviour)Instantiate(b)).ToArray();
		}
		public T GetBehaviour<T>() where T : StateMachineBehaviour => Behaviours().OfType<T>().FirstOrDefault();
		public T[] GetBehaviours<T>() where T : StateMachineBehaviour => Behaviours().OfType<T>().ToArray();
	}

	public sealed class Animation : Behaviour
	{
		[NonSerialized] bool playing;
		public bool isPlaying => playing;
		public bool Play() { playing = true; return true; }
		public void Stop() => playing = false;
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Keys = new Keyframe[0];

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = value.OrderBy(k => k.time).ToArray(); }
		public int length => m_Keys.Length;

		/// <summary>Clamped to the end keys; between two keys a cubic Hermite on their tangents (a step when one is infinite).</summary>
		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[m_Keys.Length - 1].time) return m_Keys[m_Keys.Length - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe a = m_Keys[i - 1], b = m_Keys[i];
			float dt = b.time - a.time;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
				+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}
	}
}
