/*
 * Holds an optional callback that shows a selected value, and logs an info message when no
 * callback is set.
 */
namespace Cyterix
{
  public class ComBoxSelectedItem : CyterixComponent
  {
    public delegate void OnRefreshDataFunPtr(object userData);
    public OnRefreshDataFunPtr OnRefreshData;

    public void RefreshData(object userData)
    {
      // Callers may pass any user data, including null; it is forwarded unchanged.
      if (OnRefreshData != null)
      {
        OnRefreshData(userData);
      }
      else
      {
        CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "OnRefreshData is null");
      }
    }
  }
}
