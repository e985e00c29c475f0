// Placeholder (not Unity's code) for the Material and Shader of the render stand-in, which is written on another
// branch: only what PostEffectsBase, WaterBase and Graphic need. Delete this file when the render stand-in lands.
namespace UnityEngine
{
	public class Shader : Object { }
	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader;
	}
}
