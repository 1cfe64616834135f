// Stands in for the Xffect library's Xft.AFFECTORTYPE, with the kinds the in-tree Xft/Affector.cs names.
namespace Xft
{
	public enum AFFECTORTYPE
	{
		RotateAffector,
		UVRotAffector,
		UVAffector,
	}
}
