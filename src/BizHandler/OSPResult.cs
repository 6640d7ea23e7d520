namespace Brivivia.CSPAdapter.BizHandler
{
    /// <summary>
    /// 接口返回结果
    /// </summary>
    public class OSPResult
    {
        /// <summary>
        /// 结果代码（大于0成功，小于0失败）
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 返回数据（JSON文本）
        /// </summary>
        public string OutMsg { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg { get; set; }
    }
}
