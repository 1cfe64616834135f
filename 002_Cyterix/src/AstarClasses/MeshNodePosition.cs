/*
 * Mesh node placement, Edge or Center; Edge is the zero default.
 */
namespace AstarClasses
{
		public enum MeshNodePosition
		{
			Edge,
			Center
		}
}
