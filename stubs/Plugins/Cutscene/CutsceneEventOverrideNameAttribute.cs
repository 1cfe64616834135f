// Stands in for the cutscene plug-in's CutsceneEventOverrideNameAttribute: the name a cutscene event may give for an action component instead of its class name.
using System;

[AttributeUsage(AttributeTargets.Class)]
public class CutsceneEventOverrideNameAttribute : Attribute
{
	private string mName;
	public string Name { get { return mName; } }

	public CutsceneEventOverrideNameAttribute(string name)
	{
		mName = name;
	}
}
