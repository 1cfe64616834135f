/*
 * A Unity asset object that serializes an integer, an Int3, static node records and a grid.
 */
using System;
using UnityEngine;
using AstarClasses;
using CyterixSTL;

[System.Serializable]
public class AstarData : ScriptableObject {
	public int x;
    [SerializeField]
    public Int3 test;
    [SerializeField]
    public SerializedNode[] staticNodes;
    public Grid grid;	
}
