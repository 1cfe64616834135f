/*
 * Creates the base widget object with a Slider component attached.
 */
namespace Cyterix
{
  internal class  SliderFactory : WidgetFactory
  {
    public override UnityEngine.GameObject Create()
    {
      UnityEngine.GameObject re = base.Create();
      re.AddComponent(typeof(Slider));

      return re;
    }
  }
}
