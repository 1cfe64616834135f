// Stands in for the cutscene plug-in's CutsceneActionAttribute: marks an action method and gives the name a cutscene event may call it by.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class CutsceneActionAttribute : Attribute
{
	private string mName;
	public string Name { get { return mName; } }

	public CutsceneActionAttribute(string name)
	{
		mName = name;
	}
}
