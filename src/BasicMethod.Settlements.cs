/*
 * Turns outpatient rows into the interface objects for settlement records, lab requests and exam
 * requests. The settlement and exam packers each run a caller-supplied SQL statement on a "ZJHIS"
 * DBAccessor. The lab packer works only on exam items already loaded in memory. Each packer
 * replaces the list passed in only when there is something to pack, and otherwise returns that
 * list unchanged, so callers can pass a default list. Settlement rows come in flat, one per
 * charged item, and are folded into one header per charge with its detail lines attached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Brivivia.CSPAdapter.ORM;
using MediMCP.Entity.General;
using Brivivia.CSPAdapter.BizMenZhen.DBEntity;
using Brivivia.CSPAdapter.Common;
namespace Brivivia.CSPAdapter.BizMenZhen
{
   public partial class BasicMethod
    {
       /// <summary>
       /// 门诊收费
       /// </summary>
       /// <param name="bingRenZfxx"></param>
       /// <param name="arrayElements"></param>
       /// <param name="dynamicSql"></param>
       /// <param name="DbPara"></param>
       /// <returns></returns>
       public static List<I_MenZhenSF> PackMenZhenJsxx(List<I_MenZhenSF> bingRenZfxx, string[] arrayElements, string dynamicSql, List<DbParameter> DbPara)
        {
            // Opens its own accessor on each call; the SQL text and its parameters come from the
            // caller, so their order and types must match the statement.
            DBAccessor accessor = new DBAccessor("ZJHIS");
            var result = accessor.ExecuteList<Db_BingRenZFXX>(dynamicSql, DbPara.ToArray());

            if (result.Count > 0)
            {
                #region 填充
                // One charge (SHOUFEIID) comes back as one row per charged item, and every row
                // repeats the header columns, so grouping gives one header per charge.
                var groupInfo = from g in result
                                group g by g.SHOUFEIID;

                // The incoming list is dropped rather than appended to, so any entries the caller
                // put in it are lost once the query returns rows.
                bingRenZfxx = new List<I_MenZhenSF>();
                foreach (var oneInfo in groupInfo.ToList())
                {
                    I_MenZhenSF oneMenZhenSF = new I_MenZhenSF();
                    oneMenZhenSF.BingRenXM = oneInfo.First().BINGRENXM;
                    oneMenZhenSF.FeiYongLBDM = oneInfo.First().BINGRENLBDM;
                    oneMenZhenSF.FeiYongLBMC = oneInfo.First().BINGRENLBMC;
                    oneMenZhenSF.FeiYongXZDM = oneInfo.First().BINGRENXZDM;
                    oneMenZhenSF.FeiYongXZMC = oneInfo.First().BINGRENXZMC;
                    oneMenZhenSF.FeiYongZE = oneInfo.First().FEIYONGZE;
                    oneMenZhenSF.JiuZhenKH = oneInfo.First().JIUZHENKH;
                    oneMenZhenSF.ShouFeiFS = oneInfo.First().SHOUFEIFSDM;
                    oneMenZhenSF.ShouFeiID = oneInfo.First().SHOUFEIID;
                    oneMenZhenSF.ShouFeiJE = oneInfo.First().SHOUFEIJE;
                    oneMenZhenSF.ShouFeiLBDM = oneInfo.First().SHOUFEIFSDM;
                    oneMenZhenSF.ShouFeiLBMC = oneInfo.First().SHOUFEIFSMC;
                    oneMenZhenSF.ShouFeiRQ = oneInfo.First().SHOUFEIRQ;
                    oneMenZhenSF.YiBaoBXJE = oneInfo.First().YIBAOBXJE;
                    oneMenZhenSF.YuanShouFID = oneInfo.First().YUANSHOUFEIID;
                    oneMenZhenSF.ZiFeiJE = oneInfo.First().ZIFEIJE;
                    oneMenZhenSF.ZiLiJE = oneInfo.First().ZILIJE;
                    // Self-paid cash is derived from the cash total minus the self-pay-share and
                    // fully-self-funded parts, taken from the group's first row; for example
                    // XIANJINZF 100, ZILIJE 20 and ZIFEIJE 30 give ZiFuJE 50.
                    oneMenZhenSF.ZiFuJE = oneInfo.First().XIANJINZF - oneInfo.First().ZILIJE - oneInfo.First().ZIFEIJE;
                    oneMenZhenSF.BenNianZHZF = oneInfo.First().BENNIANZHZF;
                    oneMenZhenSF.LiNianZHZF = oneInfo.First().LINIANZHZF;
                    oneMenZhenSF.BenNianZHYE = oneInfo.First().BENNIANZHYE;
                    oneMenZhenSF.LiNianZHYE = oneInfo.First().LINIANZHYE;
                    oneMenZhenSF.TongChouZF = oneInfo.First().TONGCHOUJE;
                    oneMenZhenSF.JianMianJE = oneInfo.First().JIANMIANZE;
                    oneMenZhenSF.JiuZhenJLID = oneInfo.First().JiuZhenJLID;
                    // arrayElements must hold at least one element, and its first element picks
                    // the mode; the comparison ignores case by upper-casing both sides, so
                    // "charge" and "CHARGE" both match.
                    if (arrayElements[0].ToUpper() == "Charge".ToUpper())
                    {
                        oneMenZhenSF.JiaoYiLX = 1;//1为收费，5为退费
                        oneMenZhenSF.TuiFeiBZ = 0;
                        oneMenZhenSF.ChongXiaoBZ = 0;
                    }
                    else if (arrayElements[0].ToUpper() == "Refund".ToUpper())
                    {
                        // In refund mode the refund flag is set only when the row's transaction
                        // type is 1 and ZUOFEIGH is 1; for example JIAOYILX 1 with ZUOFEIGH 1
                        // gives TuiFeiBZ 1, and JIAOYILX 5 gives 0. The write-off flag is always
                        // cleared. Any other mode copies TUIFEIBZ and ZUOFEIGH straight from the
                        // row.
                        oneMenZhenSF.JiaoYiLX = oneInfo.First().JIAOYILX;//1为收费，5为退费
                        oneMenZhenSF.TuiFeiBZ = (oneInfo.First().JIAOYILX == 1 && oneInfo.First().ZUOFEIGH == 1) ? 1 : 0;
                        oneMenZhenSF.ChongXiaoBZ = 0;//冲销标志
                    }
                    else
                    {
                        oneMenZhenSF.JiaoYiLX = oneInfo.First().JIAOYILX;//1为收费，5为退费
                        oneMenZhenSF.TuiFeiBZ = oneInfo.First().TUIFEIBZ;//1为退费
                        oneMenZhenSF.ChongXiaoBZ = oneInfo.First().ZUOFEIGH;//冲销标志
                    }

                    // Payment status and take-drug status both depend on the mode string.
                    // Take-drug status uses code 0 for "Charge" and code 1 for every other mode.
                    oneMenZhenSF.ZhiFuZT = GetChargeStatus(arrayElements[0]);//1、为已支付，2、未支付，4、退款
                    oneMenZhenSF.ZhuangTai = arrayElements[0].ToUpper() == "Charge".ToUpper() ? GetTakeDrugStatus(0) : GetTakeDrugStatus(1);//状态1尚未取药，2已取药，3退药

                    // The detail lines are picked by scanning the whole result again for the
                    // group's SHOUFEIID, which yields the same rows as the group itself. The pick
                    // window is worked out per item from its item code and the window column.
                    oneMenZhenSF.MenZhenSFMXList = (from x in result
                                                    where x.SHOUFEIID == oneInfo.First().SHOUFEIID
                                                    select new I_MenZhenSFMX
                                                    {
                                                        BingRenXM = x.BINGRENXM,
                                                        HeSuanDM = x.SHOUFEIXMDM,
                                                        HeSuanMC = x.SHOUFEIXMMC,
                                                        JieSuanJE = (Decimal)x.SHOUFEIXMHJ,
                                                        JiuZhenKH = x.JIUZHENKH,
                                                        QuYaoCK = GetDrugWindow(x.SHOUFEIXMDM, x.QUYAOCK),
                                                        ShouFeiID = x.SHOUFEIID,
                                                        ShouFeiMXID = x.SHOUFEIID + x.SHOUFEIXMDM,
                                                        YuanShouFMXID = x.YUANSHOUFEIMXID,
                                                        JiuZhenJLID = x.JiuZhenJLID
                                                    }).ToList();

                    bingRenZfxx.Add(oneMenZhenSF);
                }
                #endregion
            }
            // When the query returns no rows, this is the caller's original list, which may be
            // null.
            return bingRenZfxx;
        }


       /// <summary>
       /// 门诊检验
       /// </summary>
       /// <param name="bingRenJysqd"></param>
       /// <param name="bingRenYjxx"></param>
       /// <returns></returns>
       public static List<I_JianYanSQD> PackMenZhenJydxx(List<I_JianYanSQD> bingRenJysqd, List<I_MenZhenYJ> bingRenYjxx)
       {
           // An instance is created only to read LabClass, the diagnosis-treatment class code that
           // marks lab items.
           BasicMethod bm = new BasicMethod();
           // The guard checks only the class code. If lab items exist but none has document type
           // 5, both queries below come up empty and the caller's list is replaced with an empty
           // list.
           if (bingRenYjxx.Count(w => w.ZhenLiaoGLDM == bm.LabClass)>0)
           {
               // Items of document type 5 that belong to no package (package number "0" or empty)
               // each become their own request, keyed by the item's request id. The barcode reuses
               // the visit record id.
               var standaloneList = (from s in bingRenYjxx where s.ZhenLiaoGLDM == bm.LabClass && s.DanJuLXDM == 5 where (s.TaoCanYLXH == "0" || string.IsNullOrEmpty(s.TaoCanYLXH)) select new I_JianYanSQD
                                {
                                    YeWuLX = "1",
                                    JiuZhenKH = s.JiuZhenKH,
                                    JiuZhenJLID = s.JiuZhenJLID,
                                    JianYanSQDID = s.ShenQingDID,
                                    TiaoMaHao = s.JiuZhenJLID,
                                    XiangMuDM = s.ZhenLiaoDM,
                                    XiangMuMC = s.ZhenLiaoMC,
                                    KaiDanRQ =s.KaiDanRQ,
                                    LinChuangZD = s.LinChuangZD,
                                    SongJianKSDM = s.KaiDanKSDM,
                                    SongJianKSMC = s.KaiDanKSMC,
                                    ZhiXingKSDM = s.ZhiXingKSDM,
                                    ZhiXingKSMC = s.ZhiXingKSMC,
                                    ZhuangTai = "1",
                                    ShuLiang = Convert.ToInt32(s.ShuLiang)
                                }).ToList();
               // Items that belong to a package are grouped by package number, and each group
               // becomes one request keyed by the first item's YiJiID. Code, name and note come
               // from the package fields. A missing package quantity is treated as "0", so
               // ShuLiang becomes 0.
               var groupYjxx = (from s in bingRenYjxx
                               where s.ZhenLiaoGLDM == bm.LabClass && s.DanJuLXDM == 5 && s.TaoCanYLXH!="0"&&!string.IsNullOrEmpty(s.TaoCanYLXH) group s by s.TaoCanYLXH).Select(s => new I_JianYanSQD
                                {
                                    YeWuLX = "1",
                                    JiuZhenKH = s.FirstOrDefault().JiuZhenKH,
                                    JiuZhenJLID = s.FirstOrDefault().JiuZhenJLID,
                                    JianYanSQDID = s.FirstOrDefault().YiJiID,
                                    TiaoMaHao = s.FirstOrDefault().JiuZhenJLID,
                                    XiangMuDM = s.FirstOrDefault().TaoCanYLXH,
                                    XiangMuMC = s.FirstOrDefault().TaoCanYLMC,
                                    KaiDanRQ = s.FirstOrDefault().KaiDanRQ,
                                    LinChuangZD = s.FirstOrDefault().LinChuangZD,
                                    SongJianKSDM = s.FirstOrDefault().KaiDanKSDM,
                                    SongJianKSMC = s.FirstOrDefault().KaiDanKSMC,
                                    ZhiXingKSDM = s.FirstOrDefault().ZhiXingKSDM,
                                    ZhiXingKSMC = s.FirstOrDefault().ZhiXingKSMC,
                                    ZhuangTai = "1",
                                    ShuLiang = Convert.ToInt32(s.FirstOrDefault().TaoCanYLSL ?? "0"),
                                    BeiZhu=s.FirstOrDefault().TaoCanYLBM,
                                }).ToList();

               // Union merges the standalone and package requests into a single list and drops any
               // entries the default equality of I_JianYanSQD treats as duplicates.
               bingRenJysqd = standaloneList.Union(groupYjxx).ToList();
           }
           
            // If no item carries the lab class, the caller's list comes back as it was passed in.
            return bingRenJysqd;
        }


       /// <summary>
       /// 门诊检查
       /// </summary>
       /// <param name="bingRenJcsqdxx"></param>
       /// <param name="dynamicSql"></param>
       /// <returns></returns>
       public static List<I_JianChaSQD> PackMenZhenJcdxx(List<I_JianChaSQD> bingRenJcsqdxx, string dynamicSql )
       {
           // Unlike the settlement packer, this query runs with an empty parameter array, so any
           // values it needs must already be part of the SQL text.
           DBAccessor accessor = new DBAccessor("ZJHIS");
           var result = accessor.ExecuteList<Db_BingRenJCSQDXX>(dynamicSql, new DbParameter[0]);

           // On an empty result the assignment below is skipped and the caller's list is returned.
           if (result.Count() > 0)
           {
               // Rows map one-to-one to requests. The numeric request id is turned into text and
               // used as both the request id and the barcode. Quantity is fixed at 1 and status at
               // "1".
               bingRenJcsqdxx = (from s in result
                                 select new I_JianChaSQD
                                 {
                                     YeWuLX = s.YEWULX,
                                     JiuZhenKH=s.JIUZHENKH,
                                     JianChaSQDID = s.SHENQINGDID.ToString(),
                                     BingRenXM = s.BINGRENXM,
                                     XiangMuMC = s.XIANGMUMC,
                                     KaiDanRQ = s.KAIDANRQ,
                                     BeiZhu = s.BEIZHUXX,
                                     SongJianKSDM = s.KAIDANKSDM,
                                     SongJianKSMC = s.KAIDANKSMC,
                                     ZhiXingKSDM = s.ZHIXINGKS,
                                     ZhiXingKSMC = s.ZHIXINGKSMC,
                                     KeShiWZ = s.ZHIXINGKSWZ,
                                     ZhuangTai = "1",
                                     TiaoMaHao =s.SHENQINGDID.ToString(),
                                     ShuLiang =1,
                                     JiuZhenJLID=s.JIUZHENXH.ToString()
                                 }).ToList();
           }
           // The result is either the freshly built list or, when the query returned nothing, the
           // caller's list unchanged.
           return bingRenJcsqdxx;
       }
   
    }
}
