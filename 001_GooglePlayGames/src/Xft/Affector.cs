/*
 * Particle-node affectors for Xft effects: each holds an EffectNode and changes it in Update,
 * while Reset restores its start state. RotateAffector sets the node's rotation from a curve or at
 * a constant rate. UVRotAffector scrolls the node's lower-left UV. UVAffector steps through UV
 * animation frames at a fixed interval.
 */
using System;
using UnityEngine;

namespace Xft
{
    public class Affector
    {
        public EffectNode Node;
        public AFFECTORTYPE Type;

        public Affector( EffectNode node, AFFECTORTYPE type )
        {
            Node = node;
            Type = type;
        }

        /// <summary>
        /// The base Update and Reset do nothing; subclasses override what they need.
        /// </summary>
        public virtual void Update( float deltaTime )
        {
        }

        public virtual void Reset()
        {
        }
    }

    public class RotateAffector : Affector
    {
        protected AnimationCurve RotateCurve;
        protected RSTYPE RType;
        protected float	Delta;

        public RotateAffector( AnimationCurve curve, EffectNode node )
            : base( node, AFFECTORTYPE.RotateAffector )
        {
            RType = RSTYPE.CURVE;
            RotateCurve = curve;
        }

        public RotateAffector( float delta, EffectNode node )
            : base( node, AFFECTORTYPE.RotateAffector )
        {
            RType = RSTYPE.SIMPLE;
            Delta = delta;
        }

        public override void Update( float deltaTime )
        {
            var percent = Node.GetElapsedTime();
            if ( RType == RSTYPE.CURVE )
            {
                // The curve output is cast to int, so 12.7 becomes 12.
                Node.RotateAngle = ( int )RotateCurve.Evaluate( percent );
            }
            else if ( RType == RSTYPE.SIMPLE )
            {
                // At a constant rate, Delta 90 with deltaTime 0.02 adds 1.8 per update.
                var v = Node.RotateAngle + Delta * deltaTime;
                Node.RotateAngle = v;
            }
        }
    }

    public class UVRotAffector : Affector
    {
        protected float RotXSpeed;
        protected float RotYSpeed;
        protected bool FirstUpdate = true;

        public UVRotAffector( float rotXSpeed, float rotYSpeed, EffectNode node )
            : base( node, AFFECTORTYPE.UVRotAffector )
        {
            RotXSpeed = rotXSpeed;
            RotYSpeed = rotYSpeed;
        }

        public override void Reset()
        {
            FirstUpdate = true;
        }

        public override void Update( float deltaTime )
        {
            // On the first update after construction or Reset, if the owner asks for a random
            // start, each UV axis is shifted by a random amount from -1 to 1 before scrolling
            // begins.
            if ( FirstUpdate )
            {
                if ( Node.Owner.RandomStartFrame )
                {
                    Node.LowerLeftUV.x += UnityEngine.Random.Range
                        ( -1.0f, 1.0f );
                    Node.LowerLeftUV.y += UnityEngine.Random.Range
                        ( -1.0f, 1.0f );
                }
                FirstUpdate = false;
            }
            Vector2 v = Node.LowerLeftUV;
            v.x += RotXSpeed * deltaTime;
            v.y += RotYSpeed * deltaTime;

            Node.LowerLeftUV = v;
        }
    }

    public class UVAffector : Affector
    {
        protected UVAnimation Frames;
        protected float ElapsedTime = 0;
        protected float UVTime = 0f;
        protected bool RandomStartFrame;

        public UVAffector( UVAnimation frame, float time,
                  EffectNode node, bool randomStart )
            : base( node, AFFECTORTYPE.UVAffector )
        {
            Frames = frame;
            UVTime = time;
            RandomStartFrame = randomStart;
            if ( RandomStartFrame )
            {
                Frames.curFrame = UnityEngine.Random.Range
                    ( 0, Frames.frames.Length - 1 );
            }
        }

        public override void Reset()
        {
            // Restarts the timing and the frame, and picks a new random start frame when that is
            // enabled.
            ElapsedTime = 0.0f;
            Frames.curFrame = 0;
            if ( RandomStartFrame )
            {
                Frames.curFrame = UnityEngine.Random.Range
                    ( 0, Frames.frames.Length - 1 );
            }
        }

        public override void Update( float deltaTime )
        {
            ElapsedTime += deltaTime;
            float increment;
            if ( UVTime <= 0.0f )
            {
                // Time per frame is UVTime divided by the frame count, or the node lifetime
                // divided by the frame count when UVTime is not positive. For example, UVTime 1
                // with 10 frames gives 0.1.
                increment = Node.GetLifeTime() / Frames.frames.Length;
            }
            else
            {
                increment = ( UVTime / Frames.frames.Length );
            }

            // At most one frame advances per update, and subtracting increment keeps the
            // remainder. With deltaTime 0.25 and increment 0.1, it steps one frame and carries
            // 0.15, catching up on later updates.
            if ( ElapsedTime >= increment )
            {
                Vector2 uv = Vector2.zero, size = Vector2.zero;
                Frames.GetNextFrame( ref uv, ref size );

                Node.LowerLeftUV = uv;
                Node.UVDimensions = size;
                ElapsedTime -= increment;
            }
        }
    }
}
