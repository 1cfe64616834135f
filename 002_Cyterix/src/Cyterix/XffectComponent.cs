/*
 * A MonoBehaviour base whose effect hooks are empty virtual methods that subclasses override when
 * needed.
 */
using UnityEngine;

namespace Cyterix
{
  public class XffectComponent : MonoBehaviour
  {
    public virtual void Active()
    {
    }

    public virtual void DeActive()
    {
    }

    public virtual void Reset()
    {
    }

    public virtual void Play()
    {
    }

    public virtual void Stop()
    {
    }
  }
}
