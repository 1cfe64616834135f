namespace AstarClasses
{
    /// <summary>
    /// Values are implicit from Grid = 0 through Procedural = 5; append new generators at the end.
    /// </summary>
    public enum GridGenerator		//define the different methods the unique grid can make nodes to set which is walkable and which is not.
    {
        Grid,
        Texture,
        Mesh,
        Bounds,
        List,
        Procedural,
    }
}
