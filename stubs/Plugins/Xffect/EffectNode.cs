// Stands in for the Xffect library's Xft.EffectNode (one particle of an effect layer), with only what the in-tree Xft/Affector.cs uses.
using UnityEngine;

namespace Xft
{
	public class EffectNode
	{
		public EffectLayer Owner;
		public float RotateAngle;
		public Vector2 LowerLeftUV;
		public Vector2 UVDimensions;

		protected float ElapsedTime;
		protected float LifeTime;

		public EffectNode(EffectLayer owner, float lifeTime)
		{
			Owner = owner;
			LifeTime = lifeTime;
		}

		public float GetElapsedTime()
		{
			return ElapsedTime;
		}

		public float GetLifeTime()
		{
			return LifeTime;
		}
	}
}
