// Stand-in of Unity's UI package (UnityEngine.UI): Graphic, Image, Text, Button, Slider, Toggle (engine stand-in; see README)
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		static Material defaultMaterial;
		Material mat;
		public Color color = Color.white;
		// like Unity, a graphic without its own material reports the shared default one
		public virtual Material material { get => mat ?? (defaultMaterial ??= new Material((Shader)null) { name = "Default UI Material" }); set => mat = value; }
	}

	public class Image : Graphic {
		float fill = 1;
		public Sprite sprite;
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Selectable : MonoBehaviour {
		/// <summary>
		/// interactable is a plain field in this stub; in Unity it is a property whose setter also
		/// refreshes the visual state.
		/// </summary>
		public bool interactable = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		[field: NonSerialized] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable {
		public class SliderEvent : UnityEvent<float> { }
		float min, max = 1, val;
		[field: NonSerialized] public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get => min; set { min = value; Set(val); } }
		public float maxValue { get => max; set { max = value; Set(val); } }
		public float value { get => val; set => Set(value); }
		void Set(float v) {
			v = Mathf.Clamp(v, min, max);
			if (v == val) return;
			val = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }
		bool on;
		[field: NonSerialized] public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public bool isOn {
			get => on;
			set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
		}
	}
}
