/*
 * Serializable data types for a pathfinding graph: mesh nodes carrying a 2D area polygon, center
 * nodes that also hold neighbour edges, and links between two positions.
 */
using UnityEngine;

namespace AstarClasses
{
	[System.Serializable]
	public class DataHolder : Object {
		public Node[][,] staticNodes;
	}

	[System.Serializable]
	public class MeshEdgeNode : Node {
		public Vector2[] area2D;

		public override Vector2[] GetArea () {
			return area2D;
		}
	}

	[System.Serializable]
	public class MeshCenterNode : MeshEdgeNode {

		public AstarProcess.Edge[] neighbourEdges;
	}

	/** Defines a link between two nodes. */
	[System.Serializable]
	public class NodeLink {
		public Vector3 fromVector;
		public Vector3 toVector;

		public LinkType linkType;

		/// <summary>
		/// Both grid indices default to -1 until they are assigned.
		/// </summary>
		public int fromGrid = -1;
		public int toGrid = -1;
		public bool oneWay = false;
	}
}
