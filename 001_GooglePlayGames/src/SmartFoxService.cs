/*
 * Game-side SmartFoxService whose type resolver is Type.GetType, set after base pre-init.
 * MINUTE_SECOND holds 60.
 */
using System;
using UnityEngine;

public class SmartFoxService : Cyterix.SmartFoxService
{
    public const int MINUTE_SECOND = 60;

    public static Type GetType( string type )
    {
        return Type.GetType( type );
    }

    // 主要成员变量初始化
    protected override void OnPreInit()
    {
        base.OnPreInit();
        GetOutsideType = GetType;
    }
}
