/*
 * Builds the base widget object, then attaches an AdvanceText component to it.
 */
namespace Cyterix
{
  public class AdvanceTextFactory : WidgetFactory
  {
    public override UnityEngine.GameObject Create()
    {
      UnityEngine.GameObject re = base.Create();
      re.AddComponent(typeof(AdvanceText));

      return re;
    }
  }
}
