using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// 特效的初始化数据
    /// </summary>
    public struct FxInitData
    {   
        /// <summary>
        /// 父节点
        /// </summary>
        public Transform parent;
        /// <summary>
        /// 初始位置
        /// </summary>
        public Vector3 pos;
        /// <summary>
        /// 移动方向
        /// </summary>
        public Vector3 moveDirection;
        /// <summary>
        /// 移动速度
        /// </summary>
        public float speed;
        /// <summary>
        /// 存活时间
        /// </summary>
        public float fxLifeTime;
    }
}
