// Stand-in for UnityEngine's immediate-mode drawing (GL, GUI, Gizmos) and UnityEngine.Profiling.Profiler
// (not Unity's code): nothing is drawn or profiled; the calls do nothing and the settings are kept.
namespace UnityEngine
{
	public static class GL
	{
		public const int QUADS = 7;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void MultiTexCoord2(int unit, float x, float y) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class GUI
	{
		/// <summary>Nobody types here: the text comes back unchanged.</summary>
		public static string TextArea(Rect position, string text) => text;
	}

	// Editor-only drawing.
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static bool enabled, enableBinaryLog;
		public static string logFile = "";
	}
}
