// Stand-in for Unity's UI and events: just the state the views set and the hooks the host's
// click/type/link commands call. Not Unity; only what the project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract partial class UnityEventBase { }

	public partial class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
	}

	public partial class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public partial class Text : Behaviour
	{
		public string text;
		public Color color = Color.black;
		/// <summary>Stand-in addition: a tap on a &lt;link="id"&gt; inside the text.</summary>
		public UnityEvent<string> onLinkClicked = new UnityEvent<string>();
	}

	public partial class Image : Behaviour
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public partial class Button : Behaviour
	{
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();
	}

	public partial class InputField : Behaviour
	{
		public string text = "";
		public UnityEvent<string> onValueChanged = new UnityEvent<string>();
		public UnityEvent<string> onEndEdit = new UnityEvent<string>();
	}

	public partial class Toggle : Behaviour
	{
		private bool on;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		public bool isOn
		{
			get { return on; }
			set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
		}
	}

	public partial class Canvas : Behaviour { }

	public partial class CanvasScaler : Behaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}
}
