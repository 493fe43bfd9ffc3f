namespace VELTATIA.model
{
    /// <summary>
    /// Numbering starts at 1, so a default-initialised value (0) names no member.
    /// </summary>
    public enum PhotonReboundType
    {
        /// <summary>
        /// 单帧
        /// </summary>
        单帧 = 1,
        /// <summary>
        /// 从文件中读取
        /// </summary>
        从文件 = 2
    }
}
