// Not part of Unity's API: the host side of the engine stand-in. It keeps the scene's objects, sends the
// messages in Unity's order (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy),
// runs coroutines, invokes and the animators (after Update), destroys at the end of the frame, copies objects for
// Instantiate and loads scenes.
// A host (the example or a test) builds the objects a scene would hold, then runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal static int assetDepth;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
		static readonly List<(Object obj, float at)> timedDestroys = new List<(Object, float)>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
		internal static (int index, AsyncOperation op)? pendingScene;
		internal static bool inFrame;

		/// <summary>Every line Debug printed, and the exceptions the scripts threw (logged, as Unity does).</summary>
		public static readonly List<string> Logs = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>A folder searched for Resources.Load when nothing is registered under the path.</summary>
		public static string ResourcesFolder;

		public static void Reset()
		{
			foreach (var go in objects.ToArray()) if (go.transform.parentRef == null) DestroyNow(go);
			objects.Clear(); coroutines.Clear(); invokes.Clear(); timedDestroys.Clear(); pendingDestroys.Clear();
			resources.Clear(); scenes.Clear(); later.Clear(); pendingScene = null; Logs.Clear(); Exceptions.Clear();
			Time.Reset();
			SceneManagement.SceneManager.Reset();
			PlayerPrefs.Reset();
			Steamworks.SteamHost.Reset();
			Input.Reset();
			RenderSettings.Reset();
			InputSystem.Keyboard.current = new InputSystem.Keyboard();
			Networking.NetworkServer.Reset();
			// Every Reset gives the random generator the same fixed seed, so runs repeat, whereas
			// Unity seeds it differently each time the player starts.
			Random.InitState(0);
		}

		// ---- host calls ----
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
			return condition();
		}
		/// <summary>An asset GameObject: not in the scene, no messages; Instantiate gives live copies.</summary>
		public static GameObject Prefab(string name, params Type[] components)
		{
			assetDepth++;
			try { return new GameObject(name, components); }
			finally { assetDepth--; }
		}
		public static void Set(object target, string field, object value)
		{
			var f = Field(target, field);
			f.SetValue(f.IsStatic ? null : target, value);
		}
		public static object Get(object target, string field)
		{
			var f = Field(target, field);
			return f.GetValue(f.IsStatic ? null : target);
		}
		static FieldInfo Field(object target, string field)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}
		public static object Call(object target, string method, params object[] args) => Invoke(target, method, args);
		public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);
		public static void RegisterResource(string path, Object asset) => resources[path] = asset;

		// ---- the frame ----
		public static void Frame()
		{
			inFrame = true;
			Time.BeginFrame();
			Networking.NetworkConnection.DeliverLocal();
			RunStarts();
			// Exactly one fixed step runs per frame, whatever the frame's length, whereas Unity
			// runs as many FixedUpdate steps as the elapsed time calls for, possibly none.
			Time.fixedTime += Time.fixedDeltaTime;
			Broadcast("FixedUpdate");
			Physics.Simulate(Time.fixedDeltaTime);
			Resume(1);
			RunStarts();
			Broadcast("Update");
			Resume(0);
			RunInvokes();
			foreach (var a in objects.ToArray().Where(g => g.Live).SelectMany(g => g.components.OfType<Animator>()).ToArray())
				if (a.enabled && !a.destroyed && a.gameObject.Live)
					try { a.Advance(Time.deltaTime); } catch (Exception ex) { LogException(ex); }
			Broadcast("LateUpdate");
			// OnGUI is sent once per frame here, whereas Unity calls it at least twice per frame,
			// for the layout and repaint events, and again for each input event.
			Broadcast("OnGUI");
			Resume(2);
			foreach (var d in timedDestroys.Where(d => d.at <= Time.time).ToList()) { timedDestroys.Remove(d); DestroyAtEndOfFrame(d.obj); }
			FlushDestroys();
			foreach (var op in later.ToArray()) { later.Remove(op); op.Complete(); }
			inFrame = false;
			// A scene requested during a frame loads as soon as that frame's work ends, and its
			// AsyncOperation completes right then. Unity's asynchronous loads take at least one
			// further frame and report progress along the way.
			if (pendingScene != null) { var (index, op) = pendingScene.Value; pendingScene = null; LoadScene(index); op?.Complete(); }
		}

		static IEnumerable<MonoBehaviour> Behaviours() =>
			objects.ToArray().Where(g => g.Live).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();

		static void RunStarts()
		{
			foreach (var b in Behaviours().ToArray())
				if (!b.started && b.enabled && b.awoken && !b.destroyed && b.gameObject.Live && !Doomed(b)) { b.started = true; Send(b, "Start", null); }
		}
		// Its object (or a parent) or itself is to be destroyed at the end of the frame: Unity sends it no Start.
		static bool Doomed(Component c)
		{
			for (Transform t = c.transform; t != null; t = t.parentRef) if (t.gameObject.destroyPending) return true;
			return c.destroyPending;
		}
		static void Broadcast(string message)
		{
			foreach (var b in Behaviours().ToArray())
				if (b.started && b.enabled && !b.destroyed && b.gameObject.Live) Send(b, message, null);
		}

		// ---- messages ----
		static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out var m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[(type, name, args)] = m;
		}
		/// <summary>Calls a message method by name, as Unity does; exceptions are logged. False when there is none.</summary>
		internal static bool Send(MonoBehaviour b, string name, object arg)
		{
			var m = Method(b.GetType(), name, arg == null ? 0 : 1) ?? (arg == null ? null : Method(b.GetType(), name, 0));
			if (m == null) return false;
			try
			{
				object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e && b.gameObject.Live) StartCoroutine(b, e).MethodName = name;
			}
			catch (TargetInvocationException ex) { LogException(ex.InnerException); }
			return true;
		}
		internal static object Invoke(object target, string name, params object[] args)
		{
			var m = Method(target.GetType(), name, args.Length) ?? throw new MissingMethodException(target.GetType().Name, name);
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException ex) { throw ex.InnerException; }
		}
		internal static void LogException(Exception ex)
		{
			Exceptions.Add(ex);
			Debug.LogException(ex);
		}

		// ---- registry and lifecycle ----
		internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }
		internal static IEnumerable<Object> Find(Type type, bool includeInactive)
		{
			// The matches are taken before any is handed out; the active test only for objects that have one.
			var found = new List<Object>();
			foreach (var go in objects)
			{
				if (go.destroyed || go.isAsset) continue;
				if (type == typeof(GameObject)) { if (includeInactive || go.activeInHierarchy) found.Add(go); continue; }
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed && (includeInactive || go.activeInHierarchy)) found.Add(c);
			}
			return found;
		}
		internal static void Added(Component c)
		{
			if (c is MonoBehaviour b && c.gameObject.Live) Wake(b);
		}
		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken) { b.awoken = true; Send(b, "Awake", null); }
			if (b.enabled && !b.destroyed && b.gameObject.Live && !b.enableSent) { b.enableSent = true; Send(b, "OnEnable", null); }
		}
		static IEnumerable<GameObject> Tree(GameObject go) =>
			new[] { go }.Concat(go.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));
		internal static void ActivationChanged(GameObject go, bool wasLive)
		{
			if (go.Live == wasLive) return;
			foreach (var g in Tree(go).ToArray())
			{
				if (go.Live)
				{
					if (g.Live) foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) Wake(b);
				}
				else foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) Disable(b);
			}
		}
		static void Disable(MonoBehaviour b)
		{
			StopCoroutines(b, c => true);
			if (b.enableSent) { b.enableSent = false; if (b.enabled) Send(b, "OnDisable", null); }
		}
		internal static void EnableChanged(MonoBehaviour b)
		{
			if (!b.awoken || !b.gameObject.Live) return;
			if (b.enabled && !b.enableSent) { b.enableSent = true; Send(b, "OnEnable", null); }
			else if (!b.enabled && b.enableSent) { b.enableSent = false; Send(b, "OnDisable", null); }
		}

		// ---- destroy ----
		internal static void DestroyLater(Object obj, float t) => timedDestroys.Add((obj, Time.time + t));
		internal static void DestroyAtEndOfFrame(Object obj)
		{
			if (obj.destroyPending) return;
			obj.destroyPending = true;
			pendingDestroys.Add(obj);
		}
		static void FlushDestroys()
		{
			while (pendingDestroys.Count > 0)
			{
				var list = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (var c in go.components.ToArray().Reverse()) if (!(c is Transform)) DestroyNow(c);
				go.transform.parentRef?.children.Remove(go.transform);
				go.transform.destroyed = true;
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Transform t) { DestroyNow(t.gameObject); return; }
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b)
				{
					if (c.gameObject.Live) Disable(b);
					if (b.awoken) Send(b, "OnDestroy", null);
					CancelInvoke(b, null);
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				return;
			}
			obj.destroyed = true;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, Root = routine };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) { co.done = true; coroutines.Remove(co); }
		}
		// phase 0: after Update; 1: after FixedUpdate; 2: end of frame
		static void Resume(int phase)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed || !co.owner.gameObject.Live) { if (!co.done && co.owner.destroyed) { co.done = true; coroutines.Remove(co); } continue; }
				if (Ready(co, phase)) Step(co);
			}
		}
		static bool Ready(Coroutine co, int phase)
		{
			switch (co.waitingOn)
			{
				case WaitForFixedUpdate _: return phase == 1;
				case WaitForEndOfFrame _: return phase == 2;
				case WaitForSeconds _: return phase == 0 && Time.time + 1e-4f >= co.resumeAt;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction c: return phase == 0 && !c.keepWaiting;
				default: return phase == 0 && Time.frameCount >= co.readyFrame;
			}
		}
		static void Step(Coroutine co)
		{
			co.waitingOn = null;
			while (co.stack.Count > 0)
			{
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { LogException(ex); more = false; co.stack.Clear(); break; }
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is CustomYieldInstruction cy) { if (!cy.keepWaiting) continue; co.waitingOn = cy; return; }
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is Coroutine other && other.done) continue;
				if (y is AsyncOperation op && op.isDone) continue;
				if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
				co.readyFrame = Time.frameCount + 1;
				co.waitingOn = y;
				return;
			}
			co.done = true;
			coroutines.Remove(co);
		}

		// ---- invokes ----
		internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat) => invokes.Add((b, method, Time.time + time, repeat));
		internal static void CancelInvoke(MonoBehaviour b, string method) => invokes.RemoveAll(i => i.owner == (object)b && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour b, string method) => invokes.Any(i => i.owner == (object)b && i.method == method);
		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				if (i.owner.destroyed) continue;
				if (i.repeat >= 0f) invokes.Add((i.owner, i.method, i.at + Math.Max(i.repeat, Time.fixedDeltaTime), i.repeat));
				// An invoked method that does not exist is skipped silently, because Send just
				// returns false, whereas Unity logs an error saying the method couldn't be called.
				if (i.owner.gameObject.Live || i.repeat < 0f) Send(i.owner, i.method, null);
			}
		}

		static readonly List<AsyncOperation> later = new List<AsyncOperation>();
		internal static void Later(AsyncOperation op) => later.Add(op);

		// ---- scenes and resources ----
		internal static (string name, bool known) SceneName(int index) => scenes.TryGetValue(index, out var s) ? (s.name, true) : ("", false);
		internal static int SceneIndex(string name) => scenes.Where(s => s.Value.name == name).Select(s => s.Key).DefaultIfEmpty(-1).First();
		internal static void RequestScene(int index, AsyncOperation op)
		{
			if (!scenes.ContainsKey(index)) { Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings"); return; }
			if (inFrame) pendingScene = (index, op);
			else { LoadScene(index); op?.Complete(); }
		}
		static void LoadScene(int index)
		{
			foreach (var go in objects.ToArray()) if (go.transform.parentRef == null && !go.keepOnLoad) DestroyNow(go);
			SceneManagement.SceneManager.Activate(index);
			scenes[index].build?.Invoke();
			SceneManagement.SceneManager.RaiseLoaded();
		}
		internal static Object Resource(string path, Type type)
		{
			if (resources.TryGetValue(path, out var o)) return type.IsInstanceOfType(o) ? o : null;
			if (ResourcesFolder != null && typeof(TextAsset).IsAssignableFrom(type))
				foreach (var ext in new[] { ".txt", ".json", ".bytes" })
				{
					string f = System.IO.Path.Combine(ResourcesFolder, path + ext);
					if (System.IO.File.Exists(f)) return new TextAsset(System.IO.File.ReadAllBytes(f)) { name = System.IO.Path.GetFileNameWithoutExtension(f) };
				}
			return null;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.CloneObject();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component from) CopyFields(from, pair.Value, from.GetType(), map);
			copy.name = source.name + "(Clone)";
			Transform t = copy.transform;
			if (parent != null) { t.parentRef = parent; parent.children.Add(t); if (parent.gameObject.isAsset) MarkAsset(copy); }
			if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
			else if (parent == null || worldPositionStays) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
			if (copy.Live) ActivationChanged(copy, false);
			return (Object)map[original];
		}
		static void MarkAsset(GameObject go) { foreach (var g in Tree(go)) { g.isAsset = true; objects.Remove(g); } }
		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelfValue = source.activeSelfValue };
			map[source] = copy;
			var st = source.transform;
			Transform ct = copy.transform;
			if (st is RectTransform) ct = (Transform)copy.AddComponent(typeof(RectTransform));
			map[st] = ct;
			foreach (var c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (var child in st.children)
			{
				var cc = CopyTree(child.gameObject, map);
				cc.transform.parentRef = ct;
				ct.children.Add(cc.transform);
			}
			return copy;
		}
		static readonly Assembly engineAssembly = typeof(Engine).Assembly;
		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
		}
		static bool Serialized(FieldInfo f)
		{
			if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
			return (f.IsPublic || f.DeclaringType.Assembly == engineAssembly || f.IsDefined(typeof(SerializeField))) && SerializableType(f.FieldType);
		}
		static bool SerializableType(Type t)
		{
			// Arrays of arrays and lists of lists pass this test and are copied by Instantiate,
			// whereas Unity's serializer drops such nested containers.
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.Assembly == engineAssembly && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface
				|| t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
		}
		// Unity's serializer never leaves a string, array, list or serializable class null, so neither does a copy.
		static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth)
		{
			if (v == null && depth <= 7 && SerializableType(declared))
			{
				if (declared == typeof(string)) v = "";
				else if (declared.IsArray) v = Array.CreateInstance(declared.GetElementType(), 0);
				else if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(declared);
				else if (declared.IsClass && declared.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(declared))
					v = declared.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(declared, true) : RuntimeHelpers.GetUninitializedObject(declared);
			}
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (depth > 10 || v is Delegate) return v;
			Type t = v.GetType();
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return na;
			}
			if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in list) nl.Add(CopyValue(e, t.GetGenericArguments()[0], map, depth + 1));
				return nl;
			}
			if (t.IsValueType && t.Assembly == engineAssembly) return v;
			if (!SerializableType(t)) return t.IsValueType ? v : null;
			object n = RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, n, t, map);
			return n;
		}
	}
}
