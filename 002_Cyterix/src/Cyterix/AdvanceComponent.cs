/*
 * Calls OnUpdate with Unity's frame delta time only once this component and every component in its
 * dependency list report initialized.
 */
using UnityEngine;

namespace Cyterix
{
public class AdvanceComponent : CyterixComponent
{
    protected void Update()
    {
        if (!mIsInited)
            return;

        if (mDependentComps != null)
        {
            foreach (var item in mDependentComps)
            {
                if (!item.IsInited)
                    return;
            }
        }

        OnUpdate(Time.deltaTime);
    }

    protected virtual void OnUpdate(float dt)
    {
    }
}

}
