// Stand-in of TextMesh Pro (namespace TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro (engine stand-in; see README)
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
	[Flags]
	public enum FontStyles { Normal = 0, Bold = 1 }

	public struct VertexGradient {
		public Color topLeft, topRight, bottomLeft, bottomRight;
	}

	public class TMP_Text : Graphic {
		public string text = "";
		public FontStyles fontStyle;
		public VertexGradient colorGradient;
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text { }
}
