/*
 * Runs a named function with string arguments for a cutscene action. When the receiver has
 * cutscene action data, the method is found by reflection on that object's runtime type and
 * invoked on it. Otherwise the call goes to FunctionEventService, if an instance of it exists. The
 * one-to-three-string overloads only pack their arguments into an array for the array form.
 */
using Cyterix;
using UnityEngine;

public class Action_Function_Event : ReceiveActionData 
{
    public string       _FunctionName       = string.Empty;
    public string[]     _FunctionParameters;

    /// <summary>
    /// Uses the function name and arguments set on the component.
    /// </summary>
    public void CallFunction( )
    {
        CallFunction( _FunctionName, _FunctionParameters );
    }

    public void CallFunction( string functionName, string functionParameter_1 )
    {
        CallFunction( functionName, new string[] { functionParameter_1 } );
    }

    public void CallFunction( string functionName, string functionParameter_1, string functionParameter_2 )
    {
        CallFunction( functionName, new string[] { functionParameter_1, functionParameter_2 } );
    }

    public void CallFunction( string functionName, string functionParameter_1, string functionParameter_2, string functionParameter_3 )
    {
        CallFunction( functionName, new string[] { functionParameter_1, functionParameter_2, functionParameter_3 } );
    }

    public void CallFunction( string functionName, string[] functionParameters )
    {
        if ( null != CutsceneActionData )
        {
            // Instance methods of any visibility match. A name that isn't found leaves methodInfo
            // null, and the call is dropped without notice.
            System.Reflection.MethodInfo methodInfo  = CutsceneActionData.GetType().GetMethod( functionName, ( System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic ) );
            if ( null != methodInfo )
            {
                // Each array element becomes one argument, so the target must take exactly that
                // many parameters that accept strings. A null array suits a parameterless method.
                methodInfo.Invoke( CutsceneActionData, functionParameters );
            }
        }
        else if ( !InstanceService<FunctionEventService>.IsNull() )
        {
            InstanceService<FunctionEventService>.Instance.CallFunction( functionName, functionParameters );
        }
    }
};
