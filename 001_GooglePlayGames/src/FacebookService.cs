/*
 * Starts the Facebook SDK when the service initializes. When initialization completes, it logs the
 * login and init state, and records an app activation only if the SDK reports itself initialized.
 * The hide callback only logs the game-shown flag.
 */
using UnityEngine;
using Cyterix;
using Facebook.Unity;

public class FacebookService : InstanceService<FacebookService> {

  protected override void OnInit () {
    FB.Init (OnInitComplete, OnHideUnity);
  }
    
  void OnInitComplete () {
    CyterixDebug.Log (CyterixDebug.Type.CYTERIX, CyterixDebug.Level.INFO, "FB.OnInitComplete IsLoggedIn='" + FB.IsLoggedIn + "' IsInitialized='" + FB.IsInitialized + "'");

    if (FB.IsInitialized) {
      FB.ActivateApp ();
    }
  }

  void OnHideUnity (bool isGameShown) {
    CyterixDebug.Log (CyterixDebug.Type.CYTERIX, CyterixDebug.Level.INFO, "FB.Success Response: OnHideUnity Called " + isGameShown);
  }
}
