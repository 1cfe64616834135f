/*
 * Once initialized, casts a ray each frame from the main camera through the mouse position, keeps
 * every hit on the enabled layers sorted nearest first, and answers queries about what lies under
 * the cursor. LateUpdate drives the raycast. While the GUI has an active widget, the stored hits
 * are cleared, so every query reports that nothing is picked. The layer mask starts with only the
 * Default layer and is widened or narrowed with AddLayerMask and RemoveLayerMask. Queries read the
 * hits left by the latest LateUpdate, so calls made earlier in a frame see the previous frame's
 * hits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CyterixSTL;

namespace Cyterix
{
    public class PickService : InstanceService<PickService>
    {
        private GameObject mPickedObject;
        /// <summary>
        /// ClearRaycastInfo does not reset this, so it keeps the last nearest hit even after later
        /// raycasts miss.
        /// </summary>
        private RaycastHit mPickedHit;
        private Ray mPickRay;
        private RaycastHit[] mRaycastHits;
        public LayerMask _PickLayerMask;

        public GameObject PickedObject
        {
            get { return mPickedObject; }
        }
        
        public RaycastHit PickedHit
        {
            get { return mPickedHit; }
        }

        public Ray PickRay
        {
            get { return mPickRay; }
        }

        public RaycastHit[] RaycastHits
        {
            get { return mRaycastHits; }
        }

        public bool IsAnyPicked
        {
            // True only when the latest raycast hit something, because cleared hits leave the
            // array null.
            get { return (mRaycastHits != null && mRaycastHits.Length > 0); }
        }
        protected override void OnConstructor()
        {
            _PickLayerMask = new LayerMask();
            // Only bit 0 is set, which enables layer 0 alone.
            _PickLayerMask.value = 0x1;
        }
        public void AddLayerMask(UnityLayerConfig layer)
        {
            // Sets that layer's bit. For example, layer 8 turns 0x1 into 0x101.
            _PickLayerMask.value |= (1 << (int)layer);
        }
        public void RemoveLayerMask(UnityLayerConfig layer)
        {
            // Clears only this layer's bit and leaves the other layers enabled.
            _PickLayerMask.value &= (~(1 << (int)layer));
        }
        protected void LateUpdate()
        {
            // No picking happens until the service has initialized.
            if (!mIsInited)
            {
                return;
            }

            OnLateUpdate(Time.deltaTime);
        }

        protected void OnLateUpdate(float dt)
        {
            if (!GuiService.IsNull()
                && GuiService.Instance.IsHasActiveWidget)
            {
                //while having active gui widget, disable pick.
                ClearRaycastInfo();
                return;
            }

            RaycastAll();
        }

        void ClearRaycastInfo()
        {
            mPickedObject = null;
            mRaycastHits = null;
        }

        /// <summary>
        /// Clears first, so a frame with no main camera or no hits leaves nothing picked.
        /// </summary>
        void RaycastAll()
        {
            ClearRaycastInfo();

            if (Camera.main == null)
            {
                return;
            }

            mPickRay = Camera.main.ScreenPointToRay(MouseService.Instance.MousePosition);
            Debug.DrawRay(mPickRay.origin, mPickRay.direction * 50f, Color.red);

            // The ray has unlimited length and is filtered by the current mask.
            mRaycastHits = Physics.RaycastAll(mPickRay, float.MaxValue, _PickLayerMask.value);

            if (mRaycastHits == null || mRaycastHits.Length == 0)
            {
                mPickedObject = null;
                return;
            }

            // Insertion sort by ascending distance, because the query methods treat earlier
            // entries as nearer and index 0 as the picked hit. For example, distances 5, 2, 8 end
            // up as 2, 5, 8.
            for (int i = 0; i < mRaycastHits.Length; ++i)
            {
                RaycastHit tmp = mRaycastHits[i];
                int j = i;
                while (j > 0 && mRaycastHits[j - 1].distance > tmp.distance)
                {
                    mRaycastHits[j] = mRaycastHits[j - 1];
                    --j;
                }
                mRaycastHits[j] = tmp;
            }

            mPickedObject = mRaycastHits[0].transform.gameObject;
            mPickedHit = mRaycastHits[0];
        }

        /// <summary>
        /// Searches all the sorted hits, not just the nearest. On a miss, hitInfo gets the stored
        /// nearest hit rather than an empty one.
        /// </summary>
        public bool IsPicked(GameObject obj, out RaycastHit hitInfo)
        {
            if(mRaycastHits == null)
            {
                hitInfo = mPickedHit;
                return false;
            }
            
            foreach(RaycastHit info in mRaycastHits)
            {
                if(info.transform != null && info.transform.gameObject == obj)
                {
                    hitInfo = info;
                    return true;
                }
            }
            
            hitInfo = mPickedHit;
            return false;
        }

        /// <summary>
        /// Walks the hits nearest first and searches from each hit's parent (or from the hit itself
        /// when it has no parent) down through the children. A component on a sibling of the
        /// collider can therefore match, and the first match wins.
        /// </summary>
        public T GetNearestPickObject<T>() where T : Component
        {
            if (mRaycastHits == null)
            {
                return null;
            }

            foreach (RaycastHit hit in mRaycastHits)
            {
                if (hit.transform != null)
                {
                    Transform target = (hit.transform.parent != null ? hit.transform.parent : hit.transform);
                    T comp = (T)target.GetComponentInChildren(typeof(T));
                    if (comp != null)
                    {
                        return comp;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Lazily yields at most one component per hit. It checks the hit's own object and children
        /// first, then each ancestor in turn up to the root. A component reached from several hits
        /// is yielded once for each of them.
        /// </summary>
        public IEnumerable<T> GetAllPickObject<T>() where T : Component
        {
            if (mRaycastHits == null)
            {
                yield break;
            }
            
            foreach (RaycastHit hit in mRaycastHits)
            {
                if (hit.transform != null)
                {
                    T comp = hit.transform.GetComponentInChildren<T>();
                    Transform parent = hit.transform.parent;
                    while (comp == null && parent != null)
                    {
                        comp = parent.GetComponent<T>();
                        parent = parent.parent;
                    }

                    if (comp != null)
                    {
                        yield return comp;
                    }
                }
            }
        }

        /// <summary>
        /// Checks hits nearest first. Returns the collider's object once a skinned mesh renderer
        /// under the hit's parent, or failing that a plain mesh renderer, has world bounds that the
        /// pick ray crosses. Bounds are axis-aligned boxes, so the ray can cross them without
        /// touching the mesh itself.
        /// </summary>
        public GameObject GetNearestPickObjectWithRenderer()
        {

            if (mRaycastHits == null)
            {
                return null;
            }

            foreach (RaycastHit hit in mRaycastHits)
            {
                if (hit.transform != null)
                {
                    Transform target = (hit.transform.parent != null ? hit.transform.parent : hit.transform);
                    Renderer[] renderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();
                    foreach(var renderer in renderers)
                    {
                        Bounds renderBounds = renderer.bounds;
                        if(renderBounds.IntersectRay(mPickRay))
                        {
                            return hit.transform.gameObject;
                        }
                    }


                    renderers = target.GetComponentsInChildren<MeshRenderer>();
                    foreach (var renderer in renderers)
                    {
                        Bounds renderBounds = renderer.bounds;
                        if (renderBounds.IntersectRay(mPickRay))
                        {
                            return hit.transform.gameObject;
                        }
                    }
                }
            }

            return null;
        }

    }
}
