// Stand-in for the LeanTween plug-in: only delayed calls (with repeat), run by the frame loop in
// scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class LTDescr
{
	public int id;
	internal float delay, at;
	internal int repeat = 1;
	internal bool onCompleteOnRepeat;
	internal Action action;

	public LTDescr setRepeat(int count) { repeat = count; return this; }
	public LTDescr setOnCompleteOnRepeat(bool value) { onCompleteOnRepeat = value; return this; }
}

public static partial class LeanTween
{
	private static readonly List<LTDescr> tweens = new List<LTDescr>();
	private static int lastId;

	public static LTDescr delayedCall(float delay, Action callback)
	{
		var d = new LTDescr { id = ++lastId, delay = delay, at = Time.time + delay, action = callback };
		tweens.Add(d);
		return d;
	}

	public static void cancel(int id) { tweens.RemoveAll(t => t.id == id); }

	internal static void Update()
	{
		foreach (LTDescr d in tweens.ToArray())
		{
			if (!tweens.Contains(d) || Time.time < d.at) continue;
			if (d.repeat > 0) d.repeat--;
			if (d.repeat == 0) tweens.Remove(d); else d.at = Time.time + d.delay;
			if (d.repeat == 0 || d.onCompleteOnRepeat)
			{
				try { d.action(); } catch (Exception e) { Host.Report(e); }
			}
		}
	}

	internal static void Reset() { tweens.Clear(); }
}
