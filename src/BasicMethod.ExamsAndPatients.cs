/*
 * Turns rows from the ZJHIS database into outpatient exam and test objects, and looks up a
 * patient's age and records. PackMenZhenYjxx and its JiaXingSDRYY variant run the caller's SQL,
 * hand the raw rows back through a ref parameter and project them into I_MenZhenYJ items. When any
 * lab-class item has no charge id, they pass the list to a binding method.
 * BingRenBindChargeDetails totals tube and blood quantities from the raw rows and calls
 * AddLabItemIntoOspChargeDetails, which appends one priced charge line per code. GetPatientInfo
 * packs every matching patient row through PatientInfoPack and returns JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MediMCP.Entity.General;
using DBEntity_JiaXingSDRYY = Brivivia.CSPAdapter.Entity.DBEntity_JiaXingSDRYY;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.Entity;
using Brivivia.CSPAdapter.ORM;
using System.Data;

namespace Brivivia.CSPAdapter.BizMenZhen
{
    public partial class BasicMethod
    {
        /// <summary>
        /// Runs dynamicSql with DbPara and stores the raw rows in dbListYj, so the caller sees them
        /// even when the projection adds more items. When the query returns no rows, the
        /// bingRenYjxx passed in is returned unchanged.
        /// </summary>
        public static List<I_MenZhenYJ> PackMenZhenYjxx(List<I_MenZhenYJ> bingRenYjxx, string dynamicSql, List<System.Data.Common.DbParameter> DbPara, ref IList<DBEntity.Db_BingRenYJXX> dbListYj)
        {
            var DAL = new DBAccessor("ZJHIS");
            dbListYj = DAL.ExecuteList<DBEntity.Db_BingRenYJXX>(dynamicSql, DbPara.ToArray());
            if (dbListYj.Count > 0)
            {
                // Takes the first row with a real visit number as a fallback for rows whose
                // JIUZHENXH is null or "-1". For example, rows with "-1" and "1001" both get
                // "1001"; if no row has one, such rows get an empty string.
                DBEntity.Db_BingRenYJXX yj = dbListYj.FirstOrDefault(w => w.JIUZHENXH != null && w.JIUZHENXH != "-1");
                bingRenYjxx = dbListYj.Select(s => new I_MenZhenYJ
                {
                    JiuZhenKH = s.JIUZHENKH,
                    JiuZhenJLID = s.JIUZHENXH == null || s.JIUZHENXH == "-1" ? (yj == null ? string.Empty : yj.JIUZHENXH) : s.JIUZHENXH,
                    YiJiID = s.YIJISB,
                    YiJiMXID = s.YIJIMXID,
                    GuaHaoID = s.GUAHAOID,
                    ShouFeiID = s.SHOUFEIID,
                    ShouFeiMXID = s.SHOUFEIID + s.ZHENLIAOGLDM,
                    KaiDanKSDM = s.KAIDANKSDM,
                    KaiDanKSMC = s.KAIDANKSMC,
                    KaiDanYSDM = s.KAIDANYSDM,
                    KaiDanYSMC = s.KAIDANYSMC,
                    KaiDanRQ = s.KAIDANRQ,
                    ZhiXingKSDM = s.ZHIXINGKSDM,
                    ZhiXingKSMC = s.ZHIXINGKSMC,
                    ZhiXingYSDM = s.ZHIXINGYSDM,
                    ZhiXingYSMC = s.ZHIXINGYSMC,
                    ZhiXingRQ = s.ZHIXINGRQ,
                    ZhenLiaoGLDM = s.ZHENLIAOGLDM,
                    ZhenLiaoGLMC = s.ZHENLIAOGLMC,
                    ZhenLiaoDM = s.ZHENLIAODM,
                    ZhenLiaoMC = s.ZHENLIAOMC,
                    TaoCanYLXH = s.TAOCANYLXH ?? string.Empty, 
                    TaoCanYLMC = s.TAOCANYLMC,
                    TaoCanYLBM = s.TAOCANYLBM,
                    TaoCanYLSL = s.TAOCANYLSL,
                    QiangZhiZFBZ = s.QIANGZHIZFBZ.ToString(),
                    ZiFuBL = s.ZIFUBL,
                    DanJia = s.DANJIA,
                    ShuLiang = s.SHULIANG,
                    ZhenLiaoDW = s.ZHENLIAODW,
                    JinE = s.JINE,
                    ZiLiJE = s.ZILIJE,
                    ZiFeiJE = s.ZIFEIJE,
                    ZiFuJE = s.ZIFUJE,
                    LinChuangZD = s.LINCHUANGZD,
                    DanJuLXDM = string.IsNullOrEmpty(s.DANJULXDM) ? 0 : int.Parse(s.DANJULXDM),
                    DanJuLXMC = s.DANJULXMC,
                    ShenQingDID = s.YINGXIANGSQDID == null ? string.Empty : s.YINGXIANGSQDID.ToString()
                }).ToList();

                // An instance is needed to read the instance member LabClass and call the virtual
                // binding method. Binding runs only when at least one lab item has an empty
                // ShouFeiID, and it appends to bingRenYjxx through ref.
                var bm = new BasicMethod();
                if (bingRenYjxx.Count(w => w.ZhenLiaoGLDM == bm.LabClass && string.IsNullOrEmpty(w.ShouFeiID)) > 0)
                {
                    bm.BingRenBindChargeDetails(ref bingRenYjxx, dbListYj);
                }
            }
            return bingRenYjxx;
        }

        /// <summary>
        /// Follows the same steps as PackMenZhenYjxx, but for an entity whose amount fields are
        /// text. Each amount is parsed here, and the list is bound by
        /// BingRenBindChargeDetails_MivaNia.
        /// </summary>
        public static List<I_MenZhenYJ> PackMenZhenYjxx_JiaXingSDRYY(List<I_MenZhenYJ> bingRenYjxx, string dynamicSql, List<System.Data.Common.DbParameter> DbPara, ref IList<DBEntity_JiaXingSDRYY.Db_BingRenYJXX> dbListYj)
        {
            var DAL = new DBAccessor("ZJHIS");
            dbListYj = DAL.ExecuteList<DBEntity_JiaXingSDRYY.Db_BingRenYJXX>(dynamicSql, DbPara.ToArray());
            if (dbListYj.Count > 0)
            {
                DBEntity_JiaXingSDRYY.Db_BingRenYJXX yj = dbListYj.FirstOrDefault(w => w.JIUZHENXH != null && w.JIUZHENXH != "-1");
                bingRenYjxx = dbListYj.Select(s => new I_MenZhenYJ
                {
                    JiuZhenKH = s.JIUZHENKH,
                    JiuZhenJLID = s.JIUZHENXH == null || s.JIUZHENXH == "-1" ? (yj == null ? string.Empty : yj.JIUZHENXH) : s.JIUZHENXH,
                    YiJiID = s.YIJISB.ToString(),
                    YiJiMXID = s.YIJIMXID,
                    GuaHaoID = s.GUAHAOID,
                    ShouFeiID = (s.SHOUFEIID == null ? "" : s.SHOUFEIID.ToString()),
                    ShouFeiMXID = s.SHOUFEIID.ToString() + s.ZHENLIAOGLDM,
                    KaiDanKSDM = s.KAIDANKSDM,
                    KaiDanKSMC = s.KAIDANKSMC,
                    KaiDanYSDM = s.KAIDANYSDM,
                    KaiDanYSMC = s.KAIDANYSMC,
                    KaiDanRQ = s.KAIDANRQ,
                    ZhiXingKSDM = s.ZHIXINGKSDM,
                    ZhiXingKSMC = s.ZHIXINGKSMC,
                    ZhiXingYSDM = s.ZHIXINGYSDM,
                    ZhiXingYSMC = s.ZHIXINGYSMC,
                    ZhiXingRQ = s.ZHIXINGRQ,
                    ZhenLiaoGLDM = s.ZHENLIAOGLDM,
                    ZhenLiaoGLMC = s.ZHENLIAOGLMC,
                    ZhenLiaoDM = s.ZHENLIAODM,
                    ZhenLiaoMC = s.ZHENLIAOMC,
                    TaoCanYLXH = s.TAOCANYLXH ?? string.Empty,
                    TaoCanYLMC = s.TAOCANYLMC,
                    TaoCanYLBM = s.TAOCANYLBM,
                    TaoCanYLSL = s.TAOCANYLSL,
                    QiangZhiZFBZ = s.QIANGZHIZFBZ,
                    ZiFuBL = string.IsNullOrEmpty(s.ZIFUBL) ? 0 : decimal.Parse(s.ZIFUBL),
                    DanJia = string.IsNullOrEmpty(s.DANJIA) ? 0 : decimal.Parse(s.DANJIA),
                    ShuLiang = string.IsNullOrEmpty(s.SHULIANG) ? 0 : decimal.Parse(s.SHULIANG),
                    ZhenLiaoDW = s.ZHENLIAODW,
                    JinE = string.IsNullOrEmpty(s.JINE) ? 0 : decimal.Parse(s.JINE),
                    ZiLiJE = string.IsNullOrEmpty(s.ZILIJE) ? 0 : decimal.Parse(s.ZILIJE),
                    ZiFeiJE = string.IsNullOrEmpty(s.ZIFEIJE) ? 0 : decimal.Parse(s.ZIFEIJE),
                    ZiFuJE = string.IsNullOrEmpty(s.ZIFUJE) ? 0 : decimal.Parse(s.ZIFUJE),
                    LinChuangZD = s.LINCHUANGZD,
                    DanJuLXDM = string.IsNullOrEmpty(s.DANJULXDM) ? 0 : int.Parse(s.DANJULXDM),
                    DanJuLXMC = s.DANJULXMC,
                    ShenQingDID = s.YINGXIANGSQDID == null ? string.Empty : s.YINGXIANGSQDID.ToString()
                }).ToList();

                var bm = new BasicMethod();
                if (bingRenYjxx.Count(w => w.ZhenLiaoGLDM == bm.LabClass && string.IsNullOrEmpty(w.ShouFeiID)) > 0)
                {
                    bm.BingRenBindChargeDetails_MivaNia(ref bingRenYjxx, dbListYj);
                }
            }
            return bingRenYjxx;
        }
        
        /// <summary>
        /// 取患者年龄
        /// </summary>
        /// <returns></returns>
        public static string GetAge(string birthday)
        {
            var DbAccess = new DBAccessor("ZJHIS");
            var paramVal = new System.Collections.Generic.List<System.Data.Common.DbParameter>
            {
               DbAccess.CreateParameter(":PARM_BIRTHDAY", DbType.AnsiString, birthday, ParameterDirection.Input)
            };
            var DAL = new DBAccessor("ZJHIS");
            return DAL.ExecuteSingle<string>("SELECT FUN_GET_AGE(TO_DATE(:PARM_BIRTHDAY,'yyyy-mm-dd hh24:mi:ss'),SYSDATE,0) AGE  FROM DUAL ", paramVal.ToArray());
        }
       
        /// <summary>
        /// 发药状态
        /// </summary>
        /// <returns></returns>
        public static int GetTakeDrugStatus(int status)
        {
            if (status == 0)
            {
                return 1;
            }
            if (status == 1)
            {
                return 3;
            }
            return 1;
        }
        
        /// <summary>
        /// 绑定所需要收费的项目
        /// </summary>
        /// <param name="ospChargeDetails">传入患者医技项目</param>
        /// <param name="hisChargeDetails">查询病人医技信息</param>
        public virtual void BingRenBindChargeDetails(ref List<I_MenZhenYJ> ospChargeDetails, IList<DBEntity.Db_BingRenYJXX> hisChargeDetails)
        {
            var data = from w in hisChargeDetails
                       where  w.ZHENLIAOGLDM == LabClass && string.IsNullOrEmpty(w.SHOUFEIID) 
                       && w.ZHENLIAODM != "0" && Convert.ToDecimal(w.DANJIA) != 0
                       && !string.IsNullOrEmpty(w.YANGBENLX) && "O,d,k,Q,C,c,f,*,".Contains(w.YANGBENLX)
                       group w by new { w.ZHIXINGKSDM, w.HUAYANFL, w.HUAYANDBH, w.YANGBENLX }
                           into g
                           select new
                           {
                               g.Key.ZHIXINGKSDM,
                               sum = g.Sum(w => w.TAOCANYLXH != "0" && w.TAOCANYLXH != null && w.TAOCANYLSL != null ? Convert.ToDecimal(w.TAOCANYLSL) : Convert.ToDecimal(w.SHULIANG)),
                               bloodSum = g.Max(w => w.TAOCANYLXH != "0" && w.TAOCANYLXH != null && w.TAOCANYLSL != null ? Convert.ToInt32(w.TAOCANYLSL) : Convert.ToDecimal(w.SHULIANG))
                           };
            if (data != null && data.Count() > 0)
            {
                int vacuumNumSum = 0;
                // Convert.ToInt32 rounds a decimal to the nearest integer with ties going to the
                // even number, so 2.5 counts as 2 and 3.5 as 4.
                int bloodsum = 0;
                foreach (var one in data)
                {
                    // The decimal totals are converted as numbers, so a stored scale such as 2.00
                    // still counts as 2.
                    vacuumNumSum += Convert.ToInt32(one.sum);
                    if (bloodsum < one.bloodSum)
                        bloodsum = Convert.ToInt32(one.bloodSum);
                }
                // The blood count is capped at the tube total and raised to at least 1 when there
                // are tubes. For example, groups with sums 2 and 3 and maxima 1 and 2 give 5 tubes
                // and 2 blood draws. A single group with sum 0 gives no charges at all.
                if (vacuumNumSum < bloodsum)
                    bloodsum = vacuumNumSum;
                if (vacuumNumSum > 0 && bloodsum == 0)
                    bloodsum = 1;
                // Three charge codes are added: the first and third take the tube total and the
                // second takes the blood count. long.Parse throws if any code string is not
                // numeric.
                if (vacuumNumSum > 0)
                {
                    List<Medical> medical = new List<Medical>();
                    medical.Add(new Medical() { MedicalNum = long.Parse(VacuumNum), MedicalAmount = vacuumNumSum });
                    medical.Add(new Medical() { MedicalNum = long.Parse(VenousBlood), MedicalAmount = bloodsum });
                    medical.Add(new Medical() { MedicalNum = long.Parse(VacuumBlood), MedicalAmount = vacuumNumSum });
                    AddLabItemIntoOspChargeDetails(ref ospChargeDetails, medical);
                }
            }
        }

        /// <summary>
        /// 向病人医技信息添加检验项目
        /// </summary>
        /// <param name="ospChargeDetails">病人医技集合</param>
        /// <param name="medical">医学指标集合</param>
        private void AddLabItemIntoOspChargeDetails(ref List<I_MenZhenYJ> ospChargeDetails,
                                                  List<Medical> medical)
        {
            // mx stays 1 and is written into ZiFuBL of every appended item.
            int mx = 1;//明细序号
            var DAL = new DBAccessor("ZJHIS");
            foreach (var one in medical)
            {
                // A code of 0 is skipped, so no lookup or charge line is made for it.
                if (one.MedicalNum == 0)
                    continue;
                // The code is a long formatted straight into the SQL. The self-join on GY_YLSF
                // finds the item's name, price and unit from row A and its parent category name
                // from row B, where A.SFXM equals B.YLXH.
                var sql = string.Format(@"SELECT A.YLMC ClinicName, A.SFXM ClinicLargeCode,
                                                          B.YLMC ClinicLargeName,
                                                          A.DJ ClinicPrice,
                                                          A.DW ClinicUnit 
                                                     FROM GY_YLSF A,GY_YLSF B 
                                                    WHERE A.SFXM = B.YLXH 
                                                      AND A.YLXH = {0}", one.MedicalNum);
                var clinic = DAL.ExecuteSingle<Clinic>(sql);
                var item = new I_MenZhenYJ();
                // The template is the last lab item with an empty ShouFeiID, and its visit, order
                // and department fields are copied. This assumes such an item exists, which
                // PackMenZhenYjxx checks before binding. Appended items also have an empty
                // ShouFeiID, so if the category found equals LabClass, an item added earlier
                // becomes the template for the next code.
                var yJ = ospChargeDetails.Where(w => w.ZhenLiaoGLDM == LabClass && string.IsNullOrEmpty(w.ShouFeiID)).LastOrDefault();
                item.JiuZhenKH = yJ.JiuZhenKH;
                item.JiuZhenJLID = yJ.JiuZhenJLID;
                item.YiJiID = yJ.YiJiID;
                // Joins the exam id and the code as text, so an id "123" and code 456 give
                // "123456".
                item.YiJiMXID = yJ.YiJiID + one.MedicalNum;
                item.GuaHaoID = yJ.GuaHaoID;
                item.ShouFeiID = yJ.ShouFeiID;
                item.KaiDanKSDM = yJ.KaiDanKSDM;
                item.KaiDanKSMC = yJ.KaiDanKSMC;
                item.KaiDanYSDM = yJ.KaiDanYSDM;
                item.KaiDanYSMC = yJ.KaiDanYSMC;
                item.KaiDanRQ = yJ.KaiDanRQ;
                item.ZhiXingKSDM = yJ.ZhiXingKSDM;
                item.ZhiXingKSMC = yJ.ZhiXingKSMC;
                item.ZhiXingYSDM = yJ.ZhiXingYSDM;
                item.ZhiXingYSMC = yJ.ZhiXingYSMC;
                item.ZhiXingRQ = yJ.ZhiXingRQ;
                item.ZhenLiaoGLDM = clinic.ClinicLargeCode.ToString();
                item.ZhenLiaoGLMC = clinic.ClinicLargeName;
                item.ZhenLiaoDM = one.MedicalNum.ToString();
                item.ZhenLiaoMC = clinic.ClinicName;
                item.TaoCanYLXH = "";
                item.TaoCanYLMC = "";
                item.TaoCanYLBM = "";
                item.TaoCanYLSL = "0";
                item.QiangZhiZFBZ = "0";
                item.ZiFuBL = mx;
                item.DanJia = clinic.ClinicPrice;
                item.ShuLiang = one.MedicalAmount;
                item.ZhenLiaoDW = clinic.ClinicUnit;
                // The amount is the unit price times the quantity, so a price of 0.5 with 4 tubes
                // gives 2.0.
                item.JinE = item.DanJia * item.ShuLiang;
                item.ZiLiJE = 0;
                item.ZiFeiJE = 0;
                item.ZiFuJE = 0;
                item.LinChuangZD = yJ.LinChuangZD;
                // Inserting at Count appends to the end of the list, and because the list was
                // passed by ref, the caller sees the new lines.
                ospChargeDetails.Insert(ospChargeDetails.Count, item);
            }
        }

        /// <summary>
        /// A single parameter is matched against both the visit card number and the insurance card
        /// number, so one value can return several patient rows. If nothing matches, the result is
        /// an empty string instead of JSON.
        /// </summary>
        public static string GetPatientInfo(DBAccessor DbAccess, string bingRenJZKH)
        {
            var paramVal = new System.Collections.Generic.List<System.Data.Common.DbParameter>
            {
               DbAccess.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, bingRenJZKH, ParameterDirection.Input)
            };
            IList<Db_BingRenXX>
                dbListBh = DbAccess.ExecuteList<Db_BingRenXX>("SELECT * FROM V_BINGRENXX_MCP  A  WHERE A.JIUZHENKH=:PARM_JIUZHENKH OR A.YIBAOKH=:PARM_JIUZHENKH ",
                    paramVal.ToArray());
            if (dbListBh.Count > 0)
            {
                List<I_TranBingRenXXBD_Rep> data = new List<I_TranBingRenXXBD_Rep>();
                foreach (var item in dbListBh)
                {
                    I_TranBingRenXXBD_Rep PatientInfo = PatientInfoPack(item);
                    data.Add(PatientInfo);
                }
                data = data.OrderByDescending(patient => patient.JianDangRQ).ToList(); //按建档时间ID倒叙 
                return ToolMethod.ToJson(data);
            }
            return string.Empty;
        }
        public static I_TranBingRenXXBD_Rep PatientInfoPack(Db_BingRenXX item)
        {
            I_TranBingRenXXBD_Rep FanHui = new I_TranBingRenXXBD_Rep();
            FanHui.JiuZhenKH = item.JIUZHENKH;
            FanHui.SheBaoBH = item.SHEBAOBH;
            FanHui.YiBaoKH = item.YIBAOKH;
            FanHui.FeiYongLBDM = item.FEIYONGLB;
            FanHui.FeiYongLBMC = item.FEIYONGLBMC;
            FanHui.FeiYongXZDM = item.FEIYONGXZ;
            FanHui.FeiYongXZMC = item.FEIYONGXZMC;
            FanHui.BingRenXM = item.XINGMING;
            FanHui.XingBieDM = item.XINGBIEDM;
            FanHui.XingBieMC = item.XINGBIE;
            FanHui.ZhengJianLX = item.ZHENGJIANLX;
            FanHui.ZhengJianHM = item.ZHENGJIANHM;
            // A missing birth date or the all-zero date text becomes null; any other text must
            // parse with Convert.ToDateTime, or the call throws.
            FanHui.ChuShengRQ = string.IsNullOrEmpty(item.CHUSHENRQ) || item.CHUSHENRQ == "0000-00-00 00:00:00" ? (DateTime?)null : Convert.ToDateTime(item.CHUSHENRQ);
            FanHui.DanWeiDM = item.DANWEIBH;
            FanHui.DanWeiMC = item.GONGZUODW;
            FanHui.DanWeiDZ = "";
            FanHui.DanWeiDH = "";
            FanHui.DanWeiYB = "";
            FanHui.JiaTingDZ = item.JIATINGDZ;
            FanHui.JiaTingDH = item.JIATINGDH;
            FanHui.JiaTingYB = "";
            FanHui.LianXiRen = item.LIANXIREN;
            FanHui.LianXiRDZ = item.LIANXIRDZ;
            FanHui.LianXiRDH = item.LIANXIRDH;
            FanHui.LianXiRYB = "";
            FanHui.XueXingDM = "";
            FanHui.XueXingMC = "";
            FanHui.HunYinDM = item.HUNYINDM;
            FanHui.HunYinMC = item.HUNYIN;
            FanHui.ZhiYeDM = item.ZHIYEDM;
            FanHui.ZhiYeMC = item.ZHIYE;
            FanHui.MinZuDM = item.MINZUDM;
            FanHui.MinZuMC = item.MINZU;
            FanHui.GuoJiDM = item.GUOJIDM;
            FanHui.GuoJiMC = item.GUOJI;
            FanHui.JiGuanDM = string.IsNullOrEmpty(item.JIGUANDM) ? "" : item.JIGUANDM.ToString();
            FanHui.JiGuanMC = item.JIGUANMC;
            FanHui.ShengFenDM = item.SHENGFENDM;
            FanHui.ShengFenMC = item.SHENGFEN;
            FanHui.JiWangShi = item.JIWANGSHI;
            FanHui.GuoMinShi = item.GUOMINSHI;
            FanHui.GuanXiDM = item.GUANXI;
            FanHui.GuanXiMC = item.GUANXIMC;
            FanHui.DianHua = item.JIATINGDH;
            FanHui.BaoMiJB = item.BAOMIJB;
            FanHui.YiBaoBRXX = item.YIBAOBRXX;
            FanHui.JianDangRQ = item.JIANDANGRQ;
            // Convert.ToInt16 turns the stored flag into a short and throws if the value cannot be
            // converted.
            FanHui.ZuoFeiBZ = Convert.ToInt16(item.ZUOFEIBZ);
            return FanHui;
        }
        /// <summary>
        /// 修改数据库
        /// </summary>
        /// <returns>影响的行数</returns>
        public static int ModifyZhanYongHY(string dynamicSql)
        {
            var DAL = new DBAccessor("ZJHIS");
            return DAL.ExecuteSql(dynamicSql);
        }

    }
}
