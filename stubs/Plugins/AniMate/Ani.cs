// Stands in for the AniMate tweening library's Ani class: only its Animate mode, which Cyterix.Animator is started with.
public static class Ani
{
	public enum Animate
	{
		Once,
		Loop,
	}
}
