// Stands in for the cutscene plug-in's Cutscene component: a timeline of events, each calling a method by name on an action component at its time, played on Update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class Cutscene : MonoBehaviour
{
	/// <summary>
	/// One call on the timeline: at Time, Method (its name or its CutsceneAction name) is called with Parameters on
	/// the component named Component (class name or CutsceneEventOverrideName; empty: any that has the method) of
	/// Target (null: this object).
	/// </summary>
	[Serializable]
	public class CutsceneEvent
	{
		public float Time;
		public GameObject Target;
		public string Component = string.Empty;
		public string Method = string.Empty;
		public object[] Parameters;
	}

	/// <summary>
	/// Length of the cutscene in seconds; it plays until both this and its last event are reached.
	/// </summary>
	public float _Duration;
	public List<CutsceneEvent> _Events = new List<CutsceneEvent>();

	private bool mPlaying;
	private float mTime;
	private int mNextEvent;

	public bool playing { get { return mPlaying; } }

	public void Play()
	{
		// OrderBy is stable, so events with the same time fire in the order they were listed.
		_Events = _Events.OrderBy(e => e.Time).ToList();
		mTime = 0;
		mNextEvent = 0;
		mPlaying = true;
	}

	public void Stop()
	{
		mPlaying = false;
	}

	void Update()
	{
		if (!mPlaying)
			return;

		mTime += UnityEngine.Time.deltaTime;
		while (mPlaying && mNextEvent < _Events.Count && _Events[mNextEvent].Time <= mTime)
		{
			Fire(_Events[mNextEvent++]);
		}
		if (mNextEvent >= _Events.Count && mTime >= _Duration)
		{
			mPlaying = false;
		}
	}

	private void Fire(CutsceneEvent e)
	{
		GameObject target = e.Target != null ? e.Target : gameObject;
		object[] parameters = e.Parameters ?? new object[0];
		foreach (MonoBehaviour comp in target.GetComponents<MonoBehaviour>())
		{
			if (!string.IsNullOrEmpty(e.Component) && !IsNamed(comp.GetType(), e.Component))
				continue;
			MethodInfo method = FindMethod(comp.GetType(), e.Method, parameters);
			if (method != null)
			{
				method.Invoke(comp, parameters);
				return;
			}
		}
		Debug.LogWarning("Cutscene " + name + ": no " + e.Component + "." + e.Method + " on " + target.name);
	}

	private static bool IsNamed(Type type, string name)
	{
		if (type.Name == name)
			return true;
		CutsceneEventOverrideNameAttribute overrideName = (CutsceneEventOverrideNameAttribute)Attribute.GetCustomAttribute(type, typeof(CutsceneEventOverrideNameAttribute));
		return overrideName != null && overrideName.Name == name;
	}

	private static MethodInfo FindMethod(Type type, string name, object[] parameters)
	{
		foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			CutsceneActionAttribute action = (CutsceneActionAttribute)Attribute.GetCustomAttribute(method, typeof(CutsceneActionAttribute));
			if (method.Name != name && (action == null || action.Name != name))
				continue;
			ParameterInfo[] infos = method.GetParameters();
			if (infos.Length != parameters.Length)
				continue;
			bool match = true;
			for (int i = 0; i < infos.Length; i++)
			{
				if (parameters[i] == null ? infos[i].ParameterType.IsValueType : !infos[i].ParameterType.IsInstanceOfType(parameters[i]))
					match = false;
			}
			if (match)
				return method;
		}
		return null;
	}
}
