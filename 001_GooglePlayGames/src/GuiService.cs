/*
 * Game-side GuiService that resolves type names with Type.GetType. It fixes the screen size to 950
 * by 543 when UIEditorMain exists.
 */
using UnityEngine;
using Cyterix;

// 初始化时获取类型的方法
public class GuiService : Cyterix.GuiService 
{
    public static System.Type ToGetType( string type )
    {
        return System.Type.GetType( type );
    }
    


    protected override void OnConstructor()
    {
        // Set before the base constructor runs, so the resolver is already in place during that
        // call.
        GetOutsideType = ToGetType;
        base.OnConstructor();

        if ( !UIEditorMain.IsNull() )
        {
            ScreenWidth     = 950.0f;
            ScreenHeight    = 543.0f;
        }
    }
}
