/*
 * Routes named function calls to methods on this same object through Unity's SendMessage, and
 * passes cutscene effect play and stop requests on to whichever delegates subscribers have
 * assigned.
 */
using UnityEngine;

public class FunctionEventService : Cyterix.InstanceService<FunctionEventService>
{
  public delegate void OnPlayCutsceneFxEffectFunPtr (string name);
  public OnPlayCutsceneFxEffectFunPtr OnPlayCutsceneFxEffect;
  public delegate void OnStopCutsceneFxEffectFunPtr (string name);
  public OnStopCutsceneFxEffectFunPtr OnStopCutsceneFxEffect;
  /// <summary>
  /// SendMessage searches this GameObject's components for a method with this name and passes the
  /// whole array as one argument, so targets take a single string[] parameter, as SetPedestalActive
  /// does.
  /// </summary>
  public void CallFunction (string functionName, string[] parameters)
  {
    SendMessage (functionName, parameters);
  }
  public void PlayCutsceneFxEffect (string name)
  {
    OnPlayCutsceneFxEffect (name);
  }
  public void StopCutsceneFxEffect (string name)
  {
    OnStopCutsceneFxEffect (name);
  }
  void SetPedestalActive (string[] param)
  {
    bool isActive = CyterixConvert.ToBool (param[0]);
    GameObject pedestalObj = null;
    pedestalObj.SetActive (isActive);
    pedestalObj.GetComponent<AnimationPlayer>().PlayAnimation("standbye_001", 1.0f, WrapMode.Default);
  }
  void SetPedestalEffectActive (string[] param)
  {
  }
}
