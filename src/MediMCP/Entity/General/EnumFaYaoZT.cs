namespace MediMCP.Entity.General
{
    /// <summary>
    /// 发药状态
    /// </summary>
    public enum EnumFaYaoZT
    {
        WeiFaYao,
        YiFaYao
    }
}
