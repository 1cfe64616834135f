/*
 * Two-way direction choice: Up is 0 and Down is 1.
 */
namespace AstarClasses
{
		public enum UpDown 
		{
			Up,
			Down
		}
}
