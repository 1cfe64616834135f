/*
 * Neighbour count choice; Eight is 0, so it is the default.
 */
namespace AstarClasses
{
		public enum IsNeighbour
		{
			Eight,
			Four
		}
}
