/*
 * Plays and stops animations on AnimationPlayer components found under the connected objects, or
 * under this object when there are none. The players are found lazily on the first read of
 * AnimPlayer and cached until the connected objects change. Play calls fill a missing speed, wrap
 * mode and blend time from the public defaults. They then apply to every cached player, asking the
 * cutscene data per object whether the clip may play.
 */
using UnityEngine;

public class Action_PlayAnimation : ActionReceiveComp 
{
    private AnimationPlayer[] mAnimPlayer;
    /// <summary>
    /// Builds the cache on first read. Each slot holds the first AnimationPlayer in the children of
    /// the connect object at that index. With no connect objects it is a one-slot array taken from
    /// this object's own children. A null connect object leaves a null slot and logs an error.
    /// </summary>
    private AnimationPlayer[] AnimPlayer
    {
        get
        {
            if ( null == mAnimPlayer )
            {
                if ( null != mConnectObjects )
                {
                    mAnimPlayer = new AnimationPlayer[ mConnectObjects.Length ];
                    for ( int i = 0; i < mAnimPlayer.Length; ++ i )
                    {
                        if ( null != mConnectObjects[i] )
                        {
                            mAnimPlayer[i] = mConnectObjects[i].GetComponentInChildren<AnimationPlayer>();
                        }
                        else
                        {
                            CyterixDebug.Log( CyterixDebug.Type.Animation, CyterixDebug.Level.Error, "Action_PlayAnimation : AnimPlayer => mConnectObjects is Null, name = " + name );
                        }
                    }
                }
                else
                {
                    mAnimPlayer = new AnimationPlayer[1] { GetComponentInChildren<AnimationPlayer>() };
                }
            }
            return mAnimPlayer;
        }
    }

    public float        _BlendTime  = 0.0f;
    public float        _Speed      = 1.0f;
    public WrapMode     _Mode;


    override protected void ChangeConnectObject()
    {
        base.ChangeConnectObject();
        // Clearing the cache makes the next AnimPlayer read rebuild it from the new connect
        // objects.
        mAnimPlayer = null;
    }

    public void PlayAnimation( string animName )
    {
        PlayAnimation( animName, _Speed, _Mode );
    }

    public void PlayAnimation( string animName, float speed )
    {
        PlayAnimation( animName, speed, _Mode );
    }

    public void PlayAnimation( string animName, float speed, WrapMode mode )
    {
        PlayAnimation( animName, speed, mode, _BlendTime );
    }

    public void PlayAnimation( string animName, float speed, WrapMode mode, float blendTime )
    {
        if ( null != AnimPlayer )
        {
            // Reading AnimPlayer above builds the cache, so mAnimPlayer is filled before the loop
            // reads it directly. mConnectObjects[i] lines up with mAnimPlayer[i] because the cache
            // was sized from that array.
            for ( int i = 0; i < mAnimPlayer.Length; ++ i )
            {
                AnimationPlayer animPlayer = mAnimPlayer[i];
                // With cutscene data and connect objects, each object must be allowed to play the
                // clip. Without them, every non-null player plays unconditionally.
                if ( null != animPlayer && null != CutsceneActionData && null != mConnectObjects )
                {
                    if ( CutsceneActionData.CanPlayAnim( animName, mConnectObjects[i] ) )
                    {
                        animPlayer.PlayAnimation( animName, speed, mode, blendTime );
                    }
                }
                else if ( null != animPlayer )
                {
                    animPlayer.PlayAnimation( animName, speed, mode, blendTime );
                }
            }
        }
        else
        {
            CyterixDebug.Log( CyterixDebug.Type.Animation, CyterixDebug.Level.Error, "Action_PlayAnimation : PlayAnimation => AnimPlayer is Null, name = " + name );
        }
    }

    public void StopAnimation()
    {
        if ( null != AnimPlayer )
        {
            foreach ( AnimationPlayer animPlayer in AnimPlayer )
            {
                if ( null != animPlayer )
                {
                    animPlayer.StopAllAnimation();
                }
            }
        }
    }

    public void StopAnimation( string animName )
    {
        if ( null != AnimPlayer )
        {
            foreach ( AnimationPlayer animPlayer in AnimPlayer )
            {
                if ( null != animPlayer )
                {
                    animPlayer.StopAnimation( animName );
                }
            }
        }
    }
    public void SetSpeed( float speed )
    {
        // Changes only the default used by later PlayAnimation calls that pass no speed. Players
        // already running are not touched.
        _Speed = speed;
    }

};
