// Stands in for the Xffect library's Xft.EffectLayer (the owner of effect nodes), with only what the in-tree Xft/Affector.cs uses.
namespace Xft
{
	public class EffectLayer
	{
		public bool RandomStartFrame;
	}
}
