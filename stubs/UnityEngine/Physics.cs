// Stand-in for UnityEngine.Physics (not Unity's code). Placeholder until the physics stand-in lands.
namespace UnityEngine
{
	public static class Physics
	{
		internal static void Simulate(float step) { }
	}
}
