/*
 * Writes INFO, DEBUG and ERROR lines through LogUtils.Write with the shared "OSP_" prefix, using
 * one static wrapper per level.
 */
using Brivivia.CSPAdapter.ORM;

namespace Brivivia.CSPAdapter.BizHandler
{
    /// <summary>
    /// OSP接口日志（写入工作目录下 logs\OSP_yyyyMMdd.log）
    /// </summary>
    public static class LogUnitOSP
    {
        public static void Info(string msg)
        {
            LogUtils.Write("OSP_", "INFO", msg);
        }

        public static void Debug(string msg)
        {
            LogUtils.Write("OSP_", "DEBUG", msg);
        }

        public static void Error(string msg)
        {
            LogUtils.Write("OSP_", "ERROR", msg);
        }
    }
}
