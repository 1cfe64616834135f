/*
 * Height sources Flat, Terrain and Raycast; Flat is the zero default.
 */
namespace AstarClasses
{
		public enum Height
		{
			Flat,
			Terrain,
			Raycast
		}
}
