/*
 * Holds per-item drag state: selection flag, attached user data and current dragged object.
 */
using UnityEngine;

public class DragData
{
    public DragItemState itemState;
    public bool isSelected;
    public object userData;
    public object nowDrag;
}
