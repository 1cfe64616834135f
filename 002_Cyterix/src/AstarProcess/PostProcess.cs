/*
 * Turns any integer into one of four repeating colors.
 */
namespace AstarProcess
{
	using UnityEngine;

	using CyterixSTL;

	public class PostProcess
	{
		public static Color LoopingColor(int i)
		{
			// Wraps i into 0..3: for example, -1 becomes 3 (yellow) and 6 becomes 2 (blue).
			while(i < 0){
				i += 4;
			}

			while(i >= 4){
				i -= 4;
			}

			switch(i){
				case 0:{ return Color.red; }
				case 1:{ return Color.green; }
				case 2:{ return Color.blue; }
				case 3:{ return Color.yellow; }
				
				default:{ return Color.red; }
			}
		}
	}
}
