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
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
	}

	public partial class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public partial class Text : Component
	{
		public string text;
		/// <summary>Stand-in addition: a tap on a &lt;link="id"&gt; inside the text.</summary>
		public UnityEvent<string> onLinkClicked = new UnityEvent<string>();
	}

	public partial class Button : Component
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public partial class InputField : Component
	{
		public string text = "";
	}

	public partial class Canvas : Component
	{
		public int sortingOrder;
	}

	/// <summary>Stand-in: a panel's backdrop; with no layout here it fills the screen and takes the touches it covers.</summary>
	public partial class Image : Component { }

	public partial class CanvasScaler : Component
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}
}
