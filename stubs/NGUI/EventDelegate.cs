// Stands in for NGUI (EventDelegate): real: lists of delegates (or of a method named on a behaviour) that
// widgets call when their event happens.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback call;
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate(Callback call)
	{
		this.call = call;
	}

	// The form a scene or prefab wires in (e.g. an input's onSubmit naming Console.onCommand).
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	// Calls the delegate, or the named method with its parameters' default values.
	public void Execute()
	{
		if (call != null)
		{
			call();
			return;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
		foreach (MethodInfo m in mTarget.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (m.Name != mMethodName) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
			m.Invoke(mTarget, args);
			return;
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}
