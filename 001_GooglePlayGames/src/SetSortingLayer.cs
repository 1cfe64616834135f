/*
 * Applies the configured sorting layer name and order to this object's Renderer at Start, and
 * again every frame while _IsDebug is set; an object without a Renderer is left alone.
 */
using UnityEngine;

public class SetSortingLayer : MonoBehaviour {

	public bool _IsDebug = false;

	private Renderer mRenderer;
	public string _SortingLayerName;
	public int _SortingOrder = 0;
	
	void Start () 
	{
		mRenderer = GetComponent<Renderer>();
		if (mRenderer != null) 
		{
			mRenderer.sortingLayerName = _SortingLayerName;
			mRenderer.sortingOrder = _SortingOrder;
		}
	}

	void Update()
	{
		if (_IsDebug) 
        {
			if (mRenderer != null) 
            {
				mRenderer.sortingLayerName = _SortingLayerName;
				mRenderer.sortingOrder = _SortingOrder;
			}
		}
	}
}
