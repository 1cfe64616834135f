/*
 * Creates the base widget object and adds a FloatMessage component before returning it.
 */
namespace Cyterix
{
  internal class FloatMessageFactory : WidgetFactory
  {
    public override UnityEngine.GameObject Create()
    {
      UnityEngine.GameObject re = base.Create();
      re.AddComponent(typeof(FloatMessage));

      return re;
    }
  }
}
