namespace Cyterix
{
    /// <summary>
    /// 在修改BuildTarget中有一些内容不根据代码改变需要手动修改其他地方
    /// </summary>
    public enum BuildTarget
    {
        //用于下载的地址
        web,
        /// <summary>
        /// Values are implicit, so web is 0, android is 1 and iphone is 2.
        /// </summary>
        android,
        iphone,
    }
}
