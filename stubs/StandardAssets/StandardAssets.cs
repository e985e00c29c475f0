// Stand-in for the Standard Assets scripts the game uses (not their code): the image-effect base and the water.
// Nothing renders, so every image effect is supported.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
		protected bool isSupported = true;

		protected virtual void Start() => CheckResources();
		public virtual bool CheckResources() => isSupported;
		protected bool CheckSupport(bool needDepth) => isSupported = true;
		protected void ReportAutoDisable() => Debug.LogWarning(ToString() + ": image effect not supported, disabled.");

		// The material given when it already uses the shader, else a new one of the shader; none without a shader.
		protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
		{
			if (!s) { Debug.Log(ToString() + ": no shader given."); enabled = false; return null; }
			if (m2Create && m2Create.shader == s) return m2Create;
			return new Material(s) { hideFlags = HideFlags.DontSave };
		}
	}
}

namespace UnityStandardAssets.Water
{
	public class WaterBase : MonoBehaviour
	{
		public Material sharedMaterial;
		// The map cell the world's origin was last shifted to (CellManager's cell swap); the water stays at the origin.
		public Vector2Int cell;
		public void CellShift(Vector2Int newCell) => cell = newCell;
	}

	public class PlanarReflection : MonoBehaviour
	{
		public Color clearColor = Color.grey;
	}
}
