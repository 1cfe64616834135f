/*
 * Lets several copies of one effect run at once by keeping, per base name, a list of slots that
 * each hold one FxService instance named base_index. CreateFx reuses the first slot that is idle
 * and still alive. It passes that slot's object name to FxService, so the cached instance is reset
 * and returned; when no slot is free, it creates the next numbered instance. Each slot is marked
 * running when handed out and turned idle again by the component's _OnDestoryHandle callback.
 */
using System;
using UnityEngine;
using CyterixSTL;

namespace Cyterix
{
    public class FxStackService : InstanceService<FxStackService>
    {
        /// <summary>
        /// Value type: a copy taken from the list must be written back into the list for a change
        /// to stick.
        /// </summary>
        private struct FxStack
        {
            /// <summary>
            /// Number appended to the base name. It also equals the slot's position in its list,
            /// because slots are only appended, starting at 0 with the last index plus one, and
            /// never removed.
            /// </summary>
            public int index;
            public bool is_runing;
            public GameObject fxGameObject;

            public FxStack( int idx, GameObject obj )
            {
                this.index = idx;
                this.is_runing = false;
                this.fxGameObject = obj;
            }
        }

        private Dictionary<string, List<FxStack> > mFxStack;

        protected override void OnConstructor()
        {
            this.mFxStack = new Dictionary<string, List<FxStack>>();
        }

        protected override void OnInit()
        {
            // Slots are created through FxService.Instance, so a missing FxService is reported as
            // soon as this service initialises.
            if ( InstanceService<FxService>.IsNull() )
                CyterixDebug.Log( CyterixDebug.Type.System, CyterixDebug.Level.Error, "FxStackService can not found FxService" );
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

        public GameObject CreateFx( string fxName, string prefabName, Transform parent, Vector3 pos, Vector3 moveDirection, float speed, float fxLifeTime )
        {
            {
                List<FxStack> fxStackList;
                if ( !this.mFxStack.TryGetValue( fxName, out fxStackList ) )
                {
                    fxStackList = new List<FxStack>();

                    this.mFxStack.Add( fxName, fxStackList );
                }

                FxStack fxStack = new FxStack();
                GameObject newFxObj = null;

                for ( var i = 0; i < fxStackList.Count; i++ )
                {
                    fxStack = fxStackList[i];
                    // A slot whose object was destroyed, or which is still running, cannot be
                    // reused.
                    if ( fxStack.fxGameObject == null || fxStack.is_runing )
                        continue;

                    // The slot's object name is its FxService key. False keeps a newly created
                    // instance from being really destroyed, so it can be reused; prefabName only
                    // matters if FxService has to instantiate again.
                    newFxObj = FxService.Instance.CreateFx( fxStack.fxGameObject.name, prefabName, parent, pos, moveDirection, speed, fxLifeTime, false );
                    if ( newFxObj == null )
                        continue;

                    // A different object means FxService no longer had the old instance cached and
                    // created a new one under the same key, so the slot adopts it.
                    if ( fxStack.fxGameObject != newFxObj )
                    {
                        CyterixDebug.Log( CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "FxStackService::CreateFx fxName " + fxStack.fxGameObject.name + " use stack fail" );
                        fxStack.fxGameObject = newFxObj;
                    }

                    fxStack.is_runing = true;
                    fxStackList[i] = fxStack;
                    break;
                }

                if ( newFxObj == null )
                {
                    // The next index follows the last slot: with slots 0 and 1 both running, base
                    // name Fire gets index 2 and the name Fire_2.
                    var index = fxStackList.Count == 0 ? 0 : fxStackList[fxStackList.Count - 1].index + 1;
                    fxName = fxName + "_" + index;
                    newFxObj = FxService.Instance.CreateFx( fxName, prefabName, parent, pos, moveDirection, speed, fxLifeTime, false );
                    if ( newFxObj == null )
                        return null;

                    fxStack = new FxStack( index, newFxObj );
                    fxStack.is_runing = true;
                    fxStackList.Add( fxStack );
                }

                var fxComp = newFxObj.GetComponent<FxComponent>();
                if ( fxComp != null )
                {
                    // The lambda captures the fxStack variable and the list, and writes the idle
                    // state back at the slot's index; assignment replaces any handler from an
                    // earlier hand-out. Without a component no handler is set, so the slot stays
                    // marked running.
                    fxComp._OnDestoryHandle = ( FxComponent a ) =>
                    {
                        fxStack.is_runing = false;
                        fxStackList[fxStack.index] = fxStack;
                    };
                }

                return newFxObj;
            }

        }
    }
}
