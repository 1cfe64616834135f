namespace Cyterix
{
    /// <summary>
    /// None is 0 and marks the value that is not used; Title is 1.
    /// </summary>
    public enum SceneConfig
    {
        /// <summary>
        /// 사용 안함
        /// </summary>
        None,
        Title,
    }
}
