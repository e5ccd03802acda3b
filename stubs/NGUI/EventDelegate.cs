// Stand-in for NGUI's EventDelegate (the NGUI plug-in is not available here): our own code, written from the game's calls.
// A scene sets these in the inspector (a target behaviour and the name of one of its methods, public or private, without
// parameters); code may give a callback instead. Tweens and the typewriter execute their onFinished lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate {
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	[NonSerialized] Callback callback;

	public EventDelegate() {
	}

	public EventDelegate(MonoBehaviour target, string methodName) {
		this.target = target;
		this.methodName = methodName;
	}

	public EventDelegate(Callback call) {
		callback = call;
	}

	public void Execute() {
		if (callback != null) {
			callback();
			return;
		}
		if (target == null || string.IsNullOrEmpty(methodName))
			return;
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null) {
				((Action)Delegate.CreateDelegate(typeof(Action), target, m))();
				return;
			}
		}
		Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
	}

	public static void Execute(List<EventDelegate> list) {
		if (list == null)
			return;
		foreach (EventDelegate d in list.ToArray())
			if (d != null)
				d.Execute();
	}
}
