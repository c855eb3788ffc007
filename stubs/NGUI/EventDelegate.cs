// Stands in for NGUI (EventDelegate): real: lists of delegates (or of a method named on a behaviour) that
// widgets call when their event happens. A target and method set in a prefab are serialized fields, as in NGUI, so
// they survive Instantiate.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot;

	Callback call;
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public EventDelegate(Callback call)
	{
		this.call = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public MonoBehaviour target
	{
		get { return mTarget; }
	}

	public string methodName
	{
		get { return mMethodName; }
	}

	public bool isValid
	{
		get { return call != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	bool same(EventDelegate other)
	{
		return call != null ? call == other.call : other.call == null && mTarget == other.mTarget && mMethodName == other.mMethodName;
	}

	// Calls the delegate, or the named method with its parameters' default values.
	public bool Execute()
	{
		if (call != null)
		{
			call();
			return true;
		}
		if (!isValid) return false;
		foreach (MethodInfo m in mTarget.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (m.Name != mMethodName) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
			m.Invoke(mTarget, args);
			return true;
		}
		return false;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d.oneShot) list.Remove(d);
			d.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
	{
		return Add(list, new EventDelegate(callback), oneShot);
	}

	public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev, bool oneShot = false)
	{
		EventDelegate found = list.Find(d => d.same(ev));
		if (found != null) return found;
		ev.oneShot = oneShot;
		list.Add(ev);
		return ev;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		return Set(list, new EventDelegate(callback));
	}

	public static EventDelegate Set(List<EventDelegate> list, EventDelegate ev)
	{
		list.Clear();
		list.Add(ev);
		return ev;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return Remove(list, new EventDelegate(callback));
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		return list != null && list.RemoveAll(d => d.same(ev)) > 0;
	}
}
