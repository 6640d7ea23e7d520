namespace MediMCP.Enum_Define
{
    /// <summary>
    /// 号源类型（与排班类型 PaiBanLX 一致：1一周排班，2当天排班）
    /// </summary>
    public enum HaoYuanLX
    {
        Week = 1,
        Day = 2
    }
}
