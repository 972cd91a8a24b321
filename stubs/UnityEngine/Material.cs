// Stand-in for UnityEngine.Material (the Unity engine is not here): it holds its colour.
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1f, 1f);
		public Shader shader;
		public readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();

		public void SetFloat(string name, float value) {
			floats[name] = value;
		}
	}
}
