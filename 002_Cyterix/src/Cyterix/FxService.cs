/*
 * Keeps one live effect instance per name: CreateFx either reuses the cached FxComponent for that
 * name or loads the prefab through ResourceGroupService, instantiates it and caches its component
 * under the name. Every CreateFx overload fills in defaults and ends in the full form. That form
 * stores the placement in the component and then calls ResetFx, which applies it to the transform
 * and restarts the component. The Start, Stop, QuickStop and Destroy calls look an effect up by
 * name in the same dictionary, and their GameObject forms map an object back to its key. RemoveKey
 * and DestroyFx are separate: one drops the cache entry, the other only asks the component to
 * destroy itself.
 */
using UnityEngine;
using System;
using CyterixSTL;

namespace Cyterix
{
    public class FxService : InstanceService<FxService>
    {
        /// <summary>
        /// Cache
        /// </summary>
        private Dictionary<string, FxComponent> mFx;

        protected override void OnConstructor()
        {
            this.mFx = new Dictionary<string, FxComponent>();

        }

        public GameObject CreateFx( string fxName, string prefabName )
        {
            return this.CreateFx( fxName, prefabName, Vector3.zero );
        }

        public GameObject CreateFx( string fxName, string prefabName, Vector3 pos )
        {
            return this.CreateFx( fxName, prefabName, null, pos, Vector3.forward, 0.0f, 0.0f );
        }

        public GameObject CreateFx( string fxName, string prefabName, Transform parent )
        {
            return this.CreateFx( fxName, prefabName, parent, Vector3.zero, Vector3.forward, 0.0f, 0.0f );
        }


        public GameObject CreateFx( string fxName, string prefabName, Transform parent, float fxLifeTime )
        {
            return this.CreateFx( fxName, prefabName, parent, Vector3.zero, Vector3.forward, 0.0f, fxLifeTime );
        }

        public GameObject CreateFx( string fxName, string prefabName, Transform parent, Vector3 pos )
        {
            return this.CreateFx( fxName, prefabName, parent, pos, Vector3.forward, 0.0f, 0.0f );
        }

        public GameObject CreateFx( string fxName, string prefabName, Transform parent, Vector3 pos, Vector3 moveDirection, float speed )
        {
            return this.CreateFx( fxName, prefabName, parent, pos, moveDirection, speed, 0.0f );
        }

        /// <summary>
        /// isReallDestroy only reaches a newly instantiated effect; a reused one keeps the flag it
        /// was created with. A null return means the prefab could not be loaded.
        /// </summary>
        public GameObject CreateFx( string fxName, string prefabName, Transform parent, Vector3 pos, Vector3 moveDirection, float speed, float fxLifeTime, bool isReallDestroy = true )
        {
            FxComponent fxComp;
            if ( this.mFx.ContainsKey( fxName ) )
            {
                fxComp = this.mFx[fxName];
                // A destroyed component compares equal to null under Unity's equality, so the
                // stale entry is dropped and the code falls through to a fresh instantiation.
                if ( fxComp == null )
                {
                    this.mFx.Remove( fxName );
                }
                else
                {
                    // The data must be stored first, because ResetFx reads the placement back from
                    // FxComp.FxInitData rather than from arguments.
                    fxComp.SetInitData( parent, pos, moveDirection, speed, fxLifeTime );
                    this.ResetFx( fxComp );
                    fxComp.gameObject.SetActive( true );

                    return fxComp.gameObject;
                }
            }

            var fxObj = ResourceGroupService.Instance.LoadResource( ResourceGroupService.ResourceGroup.Fx, prefabName, null, true );
            if ( fxObj == null )
            {
                CyterixDebug.Log( CyterixDebug.Type.Game, CyterixDebug.Level.Error, "The fx which is named [" + prefabName + "] you want to Instantiate is null" );
                return null;
            }

            var goEffect = UnityEngine.Object.Instantiate( fxObj ) as GameObject;
            // The object's name is set to the cache key, which lets the GameObject overloads below
            // and FxStackService find the entry again from the object.
            goEffect.name = fxName;

            fxComp = goEffect.GetComponent<FxComponent>();
            if ( fxComp == null )
                Debug.LogWarning( goEffect.name + "  can't find FxComponent" );
            else
            {
                fxComp.SetInitData( parent, pos, moveDirection, speed, fxLifeTime );
                this.ResetFx( fxComp );
                fxComp.SetFxName( fxName );
                fxComp.IsRealDestroy = isReallDestroy;
            }

            // The component is cached even when it is null, so the next CreateFx with this name
            // removes that entry and instantiates the prefab again. Add cannot collide here,
            // because any existing key was removed above.
            mFx.Add( fxName, fxComp );

            return goEffect;
        }

        /// <summary>
        /// Reapplies the stored FxInitData to an effect's transform, re-enables its renderers and
        /// restarts its component; a null component is ignored.
        /// </summary>
        public void ResetFx( FxComponent FxComp )
        {
            if ( FxComp == null )
                return;

            var go = FxComp.gameObject;
            // The parent is cleared before the forward vector is set, so that vector is applied in
            // world space before the effect is attached to the stored parent.
            go.transform.parent = null;

            var parent = FxComp.FxInitData.parent;
            var pos = FxComp.FxInitData.pos;
            var moveDirection = FxComp.FxInitData.moveDirection;
            var speed = FxComp.FxInitData.speed;
            var fxLifeTime = FxComp.FxInitData.fxLifeTime;

            go.transform.forward = moveDirection;
            go.transform.parent = parent;

            if ( parent != null )
            {
                // The effect takes over the parent's layer only when there is a parent; without
                // one it keeps its current layer.
                CyterixComponent.SetObjectLayer( go, parent.gameObject.layer );
            }

            go.transform.localEulerAngles = Vector3.zero;
            // The direction is taken in the parent's space, as the position below is, so the
            // default forward keeps the parent's facing.
            go.transform.localRotation = Quaternion.LookRotation( moveDirection );
            go.transform.localScale = Vector3.one;
            // The effect is pushed along its direction by the component's own offset. For example,
            // pos (0,1,0), moveDirection (0,0,1) and an offset of 2 give the local position
            // (0,1,2).
            go.transform.localPosition = pos + moveDirection * FxComp.GetPosOffset();

            // Passing true also collects renderers on inactive children, so every renderer
            // switched off during a previous run is turned back on.
            Renderer[] rs = go.GetComponentsInChildren<Renderer>( true );
            if ( rs != null )
            {
                for ( int i = 0; i < rs.Length; ++i )
                {
                    rs[i].enabled = true;
                }
            }

            FxComp.Reset();
            FxComp.SetMoveDirection( moveDirection );

            // A zero speed or lifetime means no override: the setter is skipped and the component
            // keeps the value it has after Reset.
            if ( speed != 0.0f )
                FxComp.SetSpeed( speed );

            if ( fxLifeTime != 0.0f )
                FxComp.SetFxLifeTime( fxLifeTime );

            // Without _PlayImmediately the effect is only placed and reset, and StartFx must be
            // called to play it.
            if ( FxComp._PlayImmediately )
                FxComp.Play();
        }

        /// <summary>
        /// Returns null for an unknown name, and also when the cached component is null or
        /// destroyed.
        /// </summary>
        public FxComponent FindFx( string fxName )
        {
            if ( this.mFx.ContainsKey( fxName ) )
            {
                return this.mFx[fxName];
            }
            return null;
        }

        public void StartFx( string fxName )
        {
            if ( this.mFx == null || !this.mFx.ContainsKey( fxName ) )
                return;

            FxComponent fxComp = this.mFx[fxName];
            fxComp.Play();
        }

        public void StartFx( GameObject obj )
        {
            // TrimStart removes any run of the characters F, x and _, not just the exact prefix
            // "Fx_", so it is only used when the exact name is not a key.
            char[] arr = { 'F', 'x', '_' };
            var name = this.mFx != null && this.mFx.ContainsKey( obj.name ) ? obj.name : obj.name.TrimStart( arr );
            this.StartFx( name );
        }

        public void StopFx( string fxName )
        {
            if ( this.mFx == null || !this.mFx.ContainsKey( fxName ) )
                return;

            FxComponent fxComp = this.mFx[fxName];
            fxComp.Stop();
        }

        public void StopFx( GameObject obj )
        {
            char[] arr = { 'F', 'x', '_' };
            // As in StartFx, an object named Fx_Fire that is not itself a key is looked up as ire,
            // since each leading F, x or _ is trimmed.
            var name = this.mFx != null && this.mFx.ContainsKey( obj.name ) ? obj.name : obj.name.TrimStart( arr );
            this.StopFx( name );
        }
        public void DestroyFx( string fxName )
        {
            if ( this.mFx == null || !this.mFx.ContainsKey( fxName ) )
                return;

            FxComponent fxComp = this.mFx[fxName];
            // The entry stays in the cache. RemoveKey drops it, and a later CreateFx with this
            // name drops it too once the component compares equal to null.
            fxComp.Destroy();
        }

        public void DestroyFx( GameObject obj )
        {
            if ( obj == null )
                return;

            char[] arr = { 'F', 'x', '_' };
            var name = this.mFx != null && this.mFx.ContainsKey( obj.name ) ? obj.name : obj.name.TrimStart( arr );
            this.DestroyFx( name );
        }

        public void QuickStopFx( string fxName )
        {
            if ( this.mFx == null || !this.mFx.ContainsKey( fxName ) )
                return;

            FxComponent fxComp = this.mFx[fxName];
            fxComp.QuickStop();
        }

        public void QuickStopFx( GameObject obj )
        {
            char[] arr = { 'F', 'x', '_' };
            var name = this.mFx != null && this.mFx.ContainsKey( obj.name ) ? obj.name : obj.name.TrimStart( arr );
            this.QuickStopFx( name );
        }

        /// <summary>
        /// Only forgets the name; the effect object itself is left untouched and can no longer be
        /// reached through this service.
        /// </summary>
        public void RemoveKey( string CreateName )
        {
            if ( this.mFx == null || !this.mFx.ContainsKey( CreateName ) )
                return;

            this.mFx.Remove( CreateName );
        }

        /// <summary>
        /// Only the position is snapped to the new parent's origin; rotation and scale keep their
        /// local values. An unknown name does nothing.
        /// </summary>
        public void SetFxParent( string fxName, Transform transform )
        {
            FxComponent fx = this.FindFx( fxName );
            if ( fx != null )
            {
                fx.transform.parent = transform;
                fx.transform.localPosition = Vector3.zero;
            }
        }
    }
}
