// Stand-in for UnityEngine.LayerMask (the Unity engine is not here): layer names to numbers. Unity's
// built-in layers are here; the project's own layers are its settings, which it adds to names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		public static readonly string[] names = new string[32];

		static LayerMask() {
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
		}

		// -1 for a name that no layer has.
		public static int NameToLayer(string layerName) {
			return Array.IndexOf(names, layerName);
		}

		public static string LayerToName(int layer) {
			return layer >= 0 && layer < names.Length ? names[layer] ?? string.Empty : string.Empty;
		}
	}
}
