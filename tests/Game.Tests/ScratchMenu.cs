using System; using System.Linq; using Xunit; using Xunit.Abstractions; using Cyterix; using UnityEngine;
namespace Game.Tests { public class ScratchMenu { readonly ITestOutputHelper o; public ScratchMenu(ITestOutputHelper x){o=x;}
 string State() { var m = MenuMainUIComp.Instance; return Application.loadedLevelName + " page " + (m != null ? m.CurrentPage + "/" + m.CurrentSubPage : "-"); }
 [Fact] public void ScratchMenuProbe(){ using (var run = new GameRun()) {
   bool ok = run.LoginToMenu();
   run.Until(() => false, 30);
   o.WriteLine("login " + ok + " " + State());
   int mark = run.Log.Length;
   try {
   GameRun.Press("WorldMapUI_Panel/StartAdventure_Button");
   run.Until(() => MenuMainUIComp.Instance.CurrentPage == MenuMainUIComp.PageType.AreaSelectUIVisible, 200);
   o.WriteLine("1 " + State());
   GameRun.Press("AreaSelectUI_Panel/Area_Panel/FantasyWorldGateway_Button");
   run.Until(() => false, 3);
   var ge = GameObject.Find("GateEffect_Panel"); o.WriteLine("ge " + (ge != null));
   if (ge != null) { var an = ge.GetComponent<Cyterix.Animator>(); var f = typeof(Cyterix.Animator).GetField("mIsPlaying", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance); o.WriteLine("playing " + f.GetValue(an) + " dt " + Time.deltaTime);
     var bu = ge.GetComponent<Cyterix.Widget>().BaseUI; var ef = typeof(Cyterix.BaseUI).GetField("mEffectList", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance); o.WriteLine("effects " + string.Join(",", ((System.Collections.IEnumerable)ef.GetValue(bu).GetType().GetProperty("Keys").GetValue(ef.GetValue(bu))).Cast<object>()) + " pos " + bu.Pos);
     var asc = GameObject.Find("AreaSelectUI_Panel").GetComponent("AreaSelectUIComp"); var eg = asc.GetType().GetField("mEnterGate", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(asc); o.WriteLine("comps " + GameObject.Find("AreaSelectUI_Panel").GetComponents<Component>().Length + " objs " + UnityEngine.Object.FindObjectsOfType<GameObject>().Count(g => g.name == "AreaSelectUI_Panel")); var gb = (Cyterix.Button)GameObject.Find("AreaSelectUI_Panel").GetComponent<Cyterix.Widget>().BaseUI.GetChild("Area_Panel/FantasyWorldGateway_Button"); o.WriteLine("click target " + (gb.OnMouseClick == null ? "null" : gb.OnMouseClick.Method.Name + " " + (gb.OnMouseClick.Target == asc)));
     o.WriteLine("enter " + eg.GetType().GetField("GateButton").GetValue(eg) + " canclick " + asc.GetType().GetField("canGateClick", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(asc));
     var mm = MenuMainUIComp.Instance; var t = typeof(MenuMainUIComp); var bf = System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance;
     o.WriteLine("running " + t.GetField("mIsUieffectRunning", bf).GetValue(mm)); var ci = t.GetField("mCurrentChangeInfo", bf).GetValue(mm); o.WriteLine("wait " + ci.GetType().GetField("mWaitState").GetValue(ci) + " next " + ci.GetType().GetField("mNextPage").GetValue(ci)); }
   run.Until(() => MenuMainUIComp.Instance.CurrentPage == MenuMainUIComp.PageType.PlaceSelectUIVisible, 200);
   o.WriteLine("2 " + State() + " locked " + string.Join(",", InstanceService<StageService>.Instance.LockAreaList));
   GameRun.Press("PlaceSelectUI_Panel/PlaceSelectMap_Panel/Place_03_Button");
   run.Until(() => MenuMainUIComp.Instance.CurrentSubPage == MenuMainUIComp.SubPageType.MissionSelectUIVisible, 200);
   o.WriteLine("3 " + State());
   } catch (Exception e) { o.WriteLine(e.ToString()); }
   o.WriteLine(string.Join("\n", run.Log.Substring(mark).Split('\n').Where(l => !l.Contains("FPS") && !l.Contains("TABLE_DOWNLOAD") && !l.Contains("enable is false")).Take(120)));
 } } } }
