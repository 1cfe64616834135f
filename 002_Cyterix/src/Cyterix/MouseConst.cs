/*
 * Mouse button numbers 0 to 2 and mouse press phases 0 to 3; each enum adds alias names that reuse
 * an existing value.
 */
namespace Cyterix
{
    public enum Mouse
    {
        L_Button = 0,
        R_Button,
        M_Button,
        Left = L_Button,
        LeftButton = L_Button,
    }
}

namespace Cyterix
{
    public enum MouseState
    {
        None,
        MouseDown,
        MousePress,
        MouseRelease,
        Down = MouseDown,
        Hold = MousePress,
        Release = MouseRelease,
        Up = MouseRelease,
    }
}
