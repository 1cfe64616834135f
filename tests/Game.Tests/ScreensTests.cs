using System;
using System.Collections.Generic;
using System.Security;
using Cyterix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ScreensTests
	{
		static IEnumerable<SecurityElement> All(SecurityElement e)
		{
			yield return e;
			if (e.Children != null)
				foreach (SecurityElement c in e.Children)
					foreach (SecurityElement d in All(c)) yield return d;
		}

		/// <summary>
		/// MenuMainUIComp opens each page by firing "&lt;PageType&gt;_Event" (and each sub-page by
		/// "&lt;SubPageType&gt;_Event"): the menu's layout, read by the game's own LayoutService, must hold
		/// an event for every page, and the menu's components and page files named here must exist.
		/// </summary>
		[Fact]
		public void MenuLayoutHoldsAnEventForEveryPageAndItsComponentsExist()
		{
			using (GameRun run = new GameRun(withServer: false))
			{
				Assert.True(run.Until(() => Application.loadedLevelName == "Login", 300), run.Log);
				SecurityElement menu = InstanceService<LayoutService>.Instance.LoadLayoutToXml("MenuMainUI").ToXml();
				HashSet<string> events = new HashSet<string>();
				foreach (SecurityElement e in All(menu))
					if (e.Tag == "Event") events.Add(e.Attribute("name"));
				foreach (string page in Enum.GetNames(typeof(MenuMainUIComp.PageType)))
					if (page != "None") Assert.Contains(page + "_Event", events);
				foreach (string page in Enum.GetNames(typeof(MenuMainUIComp.SubPageType)))
					if (page != "None") Assert.Contains(page + "_Event", events);

				foreach (string file in new[] { "MenuMainUI", "NormalityUI", "MainFunctionUI", "WorldMapUI", "AdventureUI", "AreaSelectUI", "PlaceSelectUI", "HumanWorldUI", "MissionSelectUI", "MissionListItem" })
				{
					SecurityElement xml = InstanceService<LayoutService>.Instance.LoadLayoutToXml(file).ToXml();
					foreach (SecurityElement e in All(xml))
					{
						if (e.Tag == "Property" && (e.Attribute("key") == "Component" || e.Attribute("key") == "UserComp"))
							Assert.True(GuiService.GetType(e.Attribute("value")) != null, file + ": " + e.Attribute("value"));
						if (e.Tag == "Property" && e.Attribute("key") == "ItemLayoutFile")
							Assert.NotNull(Resources.Load("Layout/" + e.Attribute("value"), typeof(TextAsset)));
					}
				}
			}
		}
	}
}
