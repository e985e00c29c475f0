// Stand-in for Unity's runtime services (not Unity's code): simulated Time, Debug printing to standard output,
// Application paths, PlayerPrefs kept in a file, Resources, JsonUtility (System.Text.Json) and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class Time
	{
		// Each frame advances time by one fixed step, so deltaTime is the fixed step everywhere.
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float deltaTime => fixedDeltaTime;
		public static float unscaledDeltaTime => fixedDeltaTime;
		public static float time { get; private set; }
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }
		internal static void BeginFrame() { frameCount++; time = frameCount * fixedDeltaTime; }
		internal static void Reset() { time = 0f; fixedTime = 0f; frameCount = 0; fixedDeltaTime = 0.02f; }
	}

	public interface ILogger { bool logEnabled { get; set; } }
	public static class Debug
	{
		class Logger : ILogger { public bool logEnabled { get; set; } = true; }
		public static ILogger unityLogger { get; } = new Logger();
		static void Print(string kind, object message)
		{
			if (!unityLogger.logEnabled) return;
			string line = kind + (message is Object o && !o ? "null" : message?.ToString() ?? "Null");
			Engine.Logs.Add(line);
			Console.WriteLine(line);
		}
		public static void Log(object message) => Print("", message);
		/// <summary>
		/// The kind is written into the line as a text prefix, while Unity records it as the log
		/// type and leaves the message text unchanged.
		/// </summary>
		public static void LogWarning(object message) => Print("Warning: ", message);
		public static void LogError(object message) => Print("Error: ", message);
		public static void LogException(Exception exception) => Print("Exception: ", exception);
	}

	public static class Application
	{
		/// <summary>
		/// Settable here, while Unity's Application.dataPath and persistentDataPath are read-only.
		/// </summary>
		public static string dataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-persistent");
		public static bool isEditor => false;
		public static bool isPlaying => true;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values != null) return values;
				values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, JsonElement>();
				return values;
			}
		}
		/// <summary>
		/// Every set writes the whole table to the file at once, while Unity keeps changes in
		/// memory until PlayerPrefs.Save or quitting.
		/// </summary>
		static void Put(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
		}
		internal static void Reset() => values = null;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		public static void SetInt(string key, int value) => Put(key, value);
		public static void SetFloat(string key, float value) => Put(key, value);
		public static void SetString(string key, string value) => Put(key, value);
	}

	public class TextAsset : Object
	{
		public TextAsset(byte[] bytes) { this.bytes = bytes; }
		public byte[] bytes { get; }
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
	}

	public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

	public static class Resources
	{
		public static Object Load(string path) => Engine.Resource(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Engine.Resource(path, typeof(T));
		public static ResourceRequest LoadAsync(string path)
		{
			// The asset is loaded before the request is returned, while Unity loads it in the
			// background and sets asset when the request is done.
			var request = new ResourceRequest { asset = Load(path) };
			Engine.Later(request);
			return request;
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			Engine.Later(op);
			return op;
		}
	}

	public static class JsonUtility
	{
		// Fields only, as Unity writes them; computed properties such as Vector3.normalized stay out.
		static readonly JsonSerializerOptions options = Options(false), pretty = Options(true);
		static JsonSerializerOptions Options(bool indented) => new JsonSerializerOptions
		{
			IncludeFields = true, WriteIndented = indented,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
		};
		/// <summary>
		/// System.Text.Json with IncludeFields takes public fields only, so private fields marked
		/// SerializeField are not written, while Unity's JsonUtility does write them.
		/// </summary>
		static void FieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			for (int i = info.Properties.Count - 1; i >= 0; i--)
				if (!(info.Properties[i].AttributeProvider is System.Reflection.FieldInfo f) || f.IsNotSerialized) info.Properties.RemoveAt(i);
		}
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default;
			try { return JsonSerializer.Deserialize<T>(json, options); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int index;
		public int buildIndex => index;
		public string name => Engine.SceneName(index).name;
		public bool IsValid() => Engine.SceneName(index).known;
		public override bool Equals(object o) => o is Scene s && s.index == index;
		public override int GetHashCode() => index;
		public static bool operator ==(Scene a, Scene b) => a.index == b.index;
		public static bool operator !=(Scene a, Scene b) => a.index != b.index;
	}

	public static class SceneManager
	{
		static Scene active = new Scene { index = -1 };
		public static event Action<Scene, Scene> activeSceneChanged;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		static Scene previous;
		public static Scene GetActiveScene() => active;
		public static void LoadScene(string sceneName) => LoadScene(Engine.SceneIndex(sceneName));
		public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex, null);
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			Engine.RequestScene(Engine.SceneIndex(sceneName), op);
			return op;
		}
		internal static void Activate(int index) { previous = active; active = new Scene { index = index }; }
		// A handler that throws is logged, as Unity does, and the others still run.
		internal static void RaiseLoaded()
		{
			foreach (var h in activeSceneChanged?.GetInvocationList() ?? new Delegate[0])
				try { ((Action<Scene, Scene>)h)(previous, active); } catch (Exception ex) { Engine.LogException(ex); }
			foreach (var h in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
				try { ((Action<Scene, LoadSceneMode>)h)(active, LoadSceneMode.Single); } catch (Exception ex) { Engine.LogException(ex); }
		}
		internal static void Reset() { active = new Scene { index = -1 }; activeSceneChanged = null; sceneLoaded = null; }
	}
}
