// Stands in for the A* Pathfinding Project 2.x types that its partial copy in 002 (AstarClasses/, AstarProcess/, AstarData.cs) names: Node, Int3, SerializedNode, Grid. Nothing in the game uses them.
using UnityEngine;

namespace AstarClasses
{
	[System.Serializable]
	public class Node
	{
		public virtual Vector2[] GetArea()
		{
			return null;
		}
	}

	[System.Serializable]
	public struct Int3
	{
	}

	[System.Serializable]
	public class SerializedNode
	{
	}

	[System.Serializable]
	public class Grid
	{
	}
}
