// A plain stand-in for Unity's engine, not Unity: the UI classes the game uses, as values and
// events that the host's scenes wire and trigger; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class CanvasGroup : Component {
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}
}

namespace UnityEngine.Events {
	public class UnityEvent<T> {
		readonly List<Action<T>> listeners = new List<Action<T>>();
		public void AddListener(Action<T> call) { listeners.Add(call); }
		public void Invoke(T arg) { foreach (Action<T> a in listeners.ToArray()) a(arg); }
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Graphic : Behaviour {
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Selectable : Behaviour {
	}

	/// <summary>Keeps value within minValue..maxValue; a change of value raises onValueChanged.</summary>
	public class Slider : Selectable {
		[SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
		public bool wholeNumbers;
		[NonSerialized] public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public float value { get { return m_Value; } set { Set(value); } }

		void Set(float input) {
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (wholeNumbers) v = Mathf.Round(v);
			if (v == m_Value) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Toggle : Selectable {
		[SerializeField] bool m_IsOn;
		[NonSerialized] public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public bool isOn {
			get { return m_IsOn; }
			set { if (value == m_IsOn) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	/// <summary>A change of text raises onValueChanged; the host raises onEndEdit when typing ends.</summary>
	public class InputField : Selectable {
		[SerializeField] string m_Text = "";
		[NonSerialized] public UnityEvent<string> onValueChanged = new UnityEvent<string>();
		[NonSerialized] public UnityEvent<string> onEndEdit = new UnityEvent<string>();

		public string text {
			get { return m_Text; }
			set { string v = value ?? ""; if (v == m_Text) return; m_Text = v; onValueChanged.Invoke(v); }
		}
	}
}

namespace UnityEngine.EventSystems {
	public class BaseEventData {
	}

	public class PointerEventData : BaseEventData {
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

	public class EventSystem : Behaviour {
		static EventSystem last;
		/// <summary>Set by the host while the pointer is over a UI element.</summary>
		public bool pointerOverGameObject;

		public EventSystem() { last = this; }
		public static EventSystem current { get { return last == null ? null : last; } set { last = value; } }
		public bool IsPointerOverGameObject() { return pointerOverGameObject; }
	}
}
