/*
 * Three options, HG, H and G, valued 0 to 2.
 */
namespace AstarClasses
{
		public enum Formula
		{
			HG,
			H,
			G
		}
}
