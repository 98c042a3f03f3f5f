// Stand-in for the engine (UnityEngine): LayerMask and the project's fixed table of layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_names = new string[32];
		int m_mask;

		/// <summary>
		/// These layer names are fixed in code here, whereas Unity reads layer names from the
		/// project's tag and layer settings.
		/// </summary>
		static LayerMask()
		{
			s_names[0] = "Default";
			s_names[1] = "TransparentFX";
			s_names[2] = "Ignore Raycast";
			s_names[4] = "Water";
			s_names[5] = "UI";
			s_names[8] = "Ghostmodel";
			s_names[9] = "GhostmodelSel";
			s_names[10] = "CastBlobShadows";
			s_names[11] = "ReceiveBlobShadows";
		}

		public int value { get { return m_mask; } set { m_mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_mask = intVal }; }

		public static int NameToLayer(string layerName) { return layerName == null ? -1 : System.Array.IndexOf(s_names, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_names[layer] ?? "" : ""; }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
