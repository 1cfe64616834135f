/*
 * Simplification levels None, Simple and Full, valued 0 to 2.
 */
namespace AstarClasses
{
		public enum Simplify
		{
			None,
			Simple,
			Full
		}
}
