/*
 * Gives subclasses a channel number and two helpers that run on the ZJHIS connection:
 * ChangeJiuZhenKH maps a card number to a JIUZHENKH, and InnerJianDang creates a patient.
 * InnerJianDang checks the name and ID number, normalises the birth date, draws two new keys from
 * FUN_GY_GETORDER, inserts into GY_BINGRENXX, then reads the row back from V_BINGRENXX_MCP and
 * returns it as JSON. A failed check (-1001) and an insert that touches no row (-4002) come back
 * as OSPResult codes instead of exceptions.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Brivivia.CSPAdapter.BizMenZhen;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.ORM;
using MediMCP.Entity.General;

namespace Brivivia.CSPAdapter.BizHandler
{
    /// <summary>
    /// OSP接口基类
    /// </summary>
    public class OSPBase
    {
        /// <summary>
        /// 当前调用的渠道（由宿主平台设置）
        /// </summary>
        public int resChanel { get; set; }

        /// <summary>
        /// 把渠道传入的卡号转换为HIS就诊卡号，找不到时返回空。
        /// 类型"0"：按就诊卡号或医保卡号查找；"1"：按医保卡号查找
        /// </summary>
        protected string ChangeJiuZhenKH(string jiuZhenKH, string type)
        {
            DBAccessor db = new DBAccessor("ZJHIS");
            // Type "1" matches YIBAOKH only; any other value, not just "0", takes the second
            // query, which matches either column.
            string sql = type == "1"
                ? "SELECT JIUZHENKH FROM V_BINGRENXX_MCP WHERE YIBAOKH=:PARM_KAHAO"
                : "SELECT JIUZHENKH FROM V_BINGRENXX_MCP WHERE JIUZHENKH=:PARM_KAHAO OR YIBAOKH=:PARM_KAHAO";
            // ?? string.Empty turns "no row" into an empty string, so callers test for empty
            // rather than null.
            return db.ExecuteSingle<string>(sql, db.CreateParameter(":PARM_KAHAO", DbType.AnsiString, jiuZhenKH, ParameterDirection.Input)) ?? string.Empty;
        }

        /// <summary>
        /// 在HIS中建档，返回新建病人的信息。source：1自助建档，2绑卡建档
        /// </summary>
        protected OSPResult InnerJianDang(I_JianDangXX jianDangXX, string source)
        {
            // A check failure is caught here and returned as -1001 with VerifyNullValue's message,
            // e.g. "HuanZheXM 为空".
            try
            {
                ToolMethod.VerifyNullValue("HuanZheXM", jianDangXX.HuanZheXM);
                ToolMethod.VerifyNullValue("ZhengJianHM", jianDangXX.ZhengJianHM);
            }
            catch (Exception ex)
            {
                return ToolMethod.PackResult(-1001, null, ex.Message);
            }
            DateTime chuShengRQ;
            // Three input formats are accepted and the result is always stored as yyyy-MM-dd
            // HH:mm:ss, e.g. "19800102" becomes "1980-01-02 00:00:00"; a missing or unparsable
            // date becomes null, not an error.
            string birthday = DateTime.TryParseExact(jianDangXX.ChuShengRQ, new[] { "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out chuShengRQ)
                ? chuShengRQ.ToString("yyyy-MM-dd HH:mm:ss") : null;
            DBAccessor db = new DBAccessor("ZJHIS");
            // Both keys are drawn before the insert so the same BINGRENID can read the new row
            // back afterwards.
            string bingRenID = db.ExecuteSingle<string>("SELECT FUN_GY_GETORDER('','GY_BINGRENXX',0) FROM DUAL");
            string jiuZhenKH = db.ExecuteSingle<string>("SELECT FUN_GY_GETORDER('','GY_JIUZHENKH',0) FROM DUAL");
            // JIANDANGRQ comes from the database's SYSDATE, not from this process's clock.
            int rows = db.ExecuteSql("INSERT INTO GY_BINGRENXX (BINGRENID,JIUZHENKH,XINGMING,XINGBIE,SHENFENZH,CHUSHENRQ,LIANXIDH,JIANDANGLY,JIANDANGRQ) VALUES (:PARM_BINGRENID,:PARM_JIUZHENKH,:PARM_XINGMING,:PARM_XINGBIE,:PARM_SHENFENZH,:PARM_CHUSHENRQ,:PARM_LIANXIDH,:PARM_JIANDANGLY,SYSDATE)",
                db.CreateParameter(":PARM_BINGRENID", DbType.AnsiString, bingRenID, ParameterDirection.Input),
                db.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, jiuZhenKH, ParameterDirection.Input),
                db.CreateParameter(":PARM_XINGMING", DbType.AnsiString, jianDangXX.HuanZheXM, ParameterDirection.Input),
                db.CreateParameter(":PARM_XINGBIE", DbType.AnsiString, jianDangXX.XingBie, ParameterDirection.Input),
                db.CreateParameter(":PARM_SHENFENZH", DbType.AnsiString, jianDangXX.ZhengJianHM, ParameterDirection.Input),
                db.CreateParameter(":PARM_CHUSHENRQ", DbType.AnsiString, birthday, ParameterDirection.Input),
                db.CreateParameter(":PARM_LIANXIDH", DbType.AnsiString, jianDangXX.ShouJiHao, ParameterDirection.Input),
                db.CreateParameter(":PARM_JIANDANGLY", DbType.AnsiString, source, ParameterDirection.Input));
            if (rows <= 0)
            {
                return ToolMethod.PackResult(-4002, null, "建档失败");
            }
            // First() throws if the view returns no row for the new BINGRENID, and that exception
            // is not caught here.
            Db_BingRenXX bingRen = db.ExecuteList<Db_BingRenXX>("SELECT * FROM V_BINGRENXX_MCP A WHERE A.BINGRENID=:PARM_BINGRENID",
                db.CreateParameter(":PARM_BINGRENID", DbType.AnsiString, bingRenID, ParameterDirection.Input)).First();
            // On success the code is 1 and OutMsg holds the BasicMethod.PatientInfoPack result
            // serialised to JSON.
            return ToolMethod.PackResult(1, ToolMethod.ToJson(BasicMethod.PatientInfoPack(bingRen)), null);
        }
    }
}
