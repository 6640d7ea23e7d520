/*
 * Turns outpatient prescription rows from two database row types into I_MenZhenCF objects, and
 * groups examination charge rows into payment records that hold per-category lists of detail
 * lines. It also holds standalone helpers for zipping and deleting folders, reading a file into
 * bytes, finding a coming weekday, filling the shared Params.Items collection and sending an HTTP
 * form POST. The two drug-mapping methods do not call each other and differ mainly in how they
 * convert column values. Both PackMenZhenJFXX overloads build the same three-level shape (record,
 * category, detail) and recompute category and record totals after every detail they add.
 */
using Brivivia.CSPAdapter.ORM;
using Brivivia.CSPAdapter.Entity;
using SWSoft.Framework;
using DBEntity_MivaNia = Brivivia.CSPAdapter.Entity.DBEntity_MivaNia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MediMCP.Entity.General;
using MediMCP.Entity.General.Entity;
using ICSharpCode.SharpZipLib.Zip;
namespace Brivivia.CSPAdapter.BizMenZhen
{
    public partial class BasicMethod
    {
        public static List<I_MenZhenCF> DbToI_Details_Drugs(List<I_MenZhenCF> bingRenCfxx, IList<Db_BingRenMZCFXX> dbListCf)
        {
            // The incoming bingRenCfxx argument is discarded and replaced by a new list, so
            // callers must use the return value. The output keeps the input row order, one object
            // per row.
            bingRenCfxx = new List<I_MenZhenCF>();
            I_MenZhenCF mzcf;
            foreach (var item in dbListCf)
            {
                mzcf = new I_MenZhenCF();
                mzcf.JiuZhenKH = item.JIUZHENKH;
                mzcf.JiuZhenJLID = item.JIUZHENXH;
                mzcf.ChuFangID = item.CHUFANGID;
                mzcf.TiaoMaH = item.TIAOMAH;
                // FaYaoZT is 1 whenever the row has a charge id and 0 when SHOUFEIID is null.
                mzcf.FaYaoZT = item.SHOUFEIID == null ? 0 : 1;
                mzcf.ChuFangMXID = item.CHUFANGMXID;
                // String concatenation treats a null SHOUFEIID as empty, so an uncharged row gets
                // just the drug code here while ShouFeiID below stays null.
                mzcf.ShouFeiMXID = item.SHOUFEIID + item.YAOPINGLDM;
                mzcf.ShouFeiID = item.SHOUFEIID ;
                mzcf.BingRenXM = item.BINGRENXM;
                mzcf.YaoPinCFLX = item.YAOPINCFLX;
                mzcf.YaoPinGLDM = item.YAOPINGLDM;
                mzcf.YaoPinGLMC = item.YAOPINGLMC;
                mzcf.YaoPinCDDM = item.YAOPINCDDM;
                mzcf.YaoPinCDMC = item.YAOPINCDMC;
                mzcf.YaoPinDM = item.YAOPINDM;
                mzcf.YaoPinMC = item.YAOPINMC;
                mzcf.YaoPinGG = item.YAOPINGG;
                mzcf.YaoPinJX = item.YAOPINJX;
                mzcf.BaoZhuangSL = item.BAOZHUANGSL.ToString();
                mzcf.BaoZhuangDW = item.BAOZHUANGDW;
                mzcf.ZuiXiaoJLDW = item.ZUIXIAOJLDW;
                mzcf.DanCiYL = item.DANCIYL;
                mzcf.YongLiangDW = item.YONGLIANGDW;
                // MEITIANCS goes through its text form; text that is not a whole number, such as
                // "1.5", makes int.Parse throw and stops the whole conversion.
                mzcf.MeiTianCS =int.Parse(item.MEITIANCS.ToString());
                mzcf.YongYaoTS = item.YONGYAOTS == null ? 0 : Convert.ToInt32(item.YONGYAOTS);
                mzcf.CaoYaoCFTS = item.CAOYAOCFTS == null ? 0 : Convert.ToInt32(item.CAOYAOCFTS);
                mzcf.QiangZhiZFBZ = item.QIANGZHIZFBZ.ToString();
                mzcf.ZiFuBL = item.ZIFUBL;
                mzcf.DanJia = item.DANJIA;
                mzcf.ShuLiang = item.SHULIANG;
                mzcf.JinE = item.JINE;
                mzcf.ZiLiJE = item.ZILIJE;
                mzcf.ZiFeiJE = item.ZIFEIJE;
                mzcf.ZiFuJE = item.ZIFUJE;
                mzcf.KaiDanKSDM = item.KAIDANKSDM;
                mzcf.KaiDanKSMC = item.KAIDANKSMC;
                mzcf.KaiDanYSDM = item.KAIDANYSDM;
                mzcf.KaiDanYSMC = item.KAIDANYSMC;
                mzcf.KaiDanRQ = item.KAIDANRQ;
                mzcf.GeiYaoFS = item.GEIYAOFS;
                mzcf.TaoCanYLXH = item.TAOCANYLXH;
                mzcf.TaoCanYLMC = item.TAOCANYLMC;
                mzcf.TaoCanSL = item.TAOCANSL;
                mzcf.PinLvDM = item.PINLVDM;
                mzcf.PinLvMC = item.PINLVMC;
                // When PINLVXQ contains '(', only the text between the first '(' and the next '('
                // (or the end) is kept, with ')' turned into a space: "tid(8:00,16:00)" becomes
                // "8:00,16:00 ". Otherwise the value, including null or empty, is copied
                // unchanged.
                mzcf.FuYaoTXSJ = !string.IsNullOrEmpty(item.PINLVXQ) && item.PINLVXQ.Contains('(') ? item.PINLVXQ.Split('(')[1].Replace(')', ' ') : item.PINLVXQ;
                mzcf.YiShengZT = item.YISHENZT;
                mzcf.WaiPeiCFBZ = Convert.ToInt32(item.WAIPEICFBZ);
                // int.Parse throws on a null or non-numeric GUIDINGBZBZ, which also aborts the
                // whole list.
                mzcf.GuiDingBZBZ = int.Parse(item.GUIDINGBZBZ);
                // For prescription type "4" only the route is kept; any other type joins
                // frequency, per-dose amount and route with '^', e.g. "tid", 2, "mg", "oral" gives
                // "tid^每次2mg^oral".
                mzcf.YaoPinKFK = item.YAOPINCFLX == "4" ? item.GEIYAOFS : item.PINLVMC + "^每次" + item.DANCIYL.ToString() + item.YONGLIANGDW + "^" + item.GEIYAOFS;
                mzcf.GuaHaoID =item.GUAHAOID;
                mzcf.YuanChuFID = item.YUANCHUFANGID;
                // This marks the row as voided (1) when any other row in the same input list names
                // this CHUFANGID as its YUANCHUFANGID (an original names itself). A row with no
                // such follower gets 0. The whole list is scanned for every row, so the cost grows
                // with the square of the row count.
                mzcf.ZuoFeiBZ =(dbListCf.Count(w => w.YUANCHUFANGID == item.CHUFANGID && w.CHUFANGID != item.CHUFANGID) > 0) ? 1 : 0;
                bingRenCfxx.Add(mzcf);
            }
            return bingRenCfxx;
        }

        public static List<I_MenZhenCF> DbToI_Details_Drugs2(List<I_MenZhenCF> bingRenCfxx, IList<DBEntity_MivaNia.Db_BingRenMZCFXX> dbListCf)
        {
            // Same mapping as DbToI_Details_Drugs, but for the DBEntity_MivaNia row type, whose
            // amount, dose and day columns are text here. A null text becomes 0, while empty or
            // non-numeric text makes decimal.Parse or int.Parse throw.
            bingRenCfxx = new List<I_MenZhenCF>();
            I_MenZhenCF mzcf;
            foreach (var item in dbListCf)
            {
                mzcf = new I_MenZhenCF();
                mzcf.JiuZhenKH = item.JIUZHENKH;
                mzcf.JiuZhenJLID = item.JIUZHENXH;
                mzcf.ChuFangID = item.CHUFANGID;
                mzcf.TiaoMaH = item.TIAOMAH;
                mzcf.FaYaoZT = item.SHOUFEIID==null?0:1;
                mzcf.ChuFangMXID = item.CHUFANGMXID;
                mzcf.ShouFeiMXID = item.SHOUFEIID.ToString() + item.YAOPINGLDM;
                // A missing charge id becomes "" here, whereas the first variant passes null
                // through.
                mzcf.ShouFeiID = item.SHOUFEIID==null?"":item.SHOUFEIID.ToString();
                mzcf.BingRenXM = item.BINGRENXM;
                mzcf.YaoPinCFLX = item.YAOPINCFLX;
                mzcf.YaoPinGLDM = item.YAOPINGLDM;
                mzcf.YaoPinGLMC = item.YAOPINGLMC;
                mzcf.YaoPinCDDM = item.YAOPINCDDM;
                mzcf.YaoPinCDMC = item.YAOPINCDMC;
                mzcf.YaoPinDM = item.YAOPINDM;
                mzcf.YaoPinMC = item.YAOPINMC;
                mzcf.YaoPinGG = item.YAOPINGG;
                mzcf.YaoPinJX = item.YAOPINJX;
                mzcf.BaoZhuangSL = item.BAOZHUANGSL;
                mzcf.BaoZhuangDW = item.BAOZHUANGDW;
                mzcf.ZuiXiaoJLDW = item.ZUIXIAOJLDW;
                mzcf.DanCiYL = item.DANCIYL == null ? 0 : decimal.Parse(item.DANCIYL);
                mzcf.YongLiangDW = item.YONGLIANGDW;
                mzcf.MeiTianCS = int.Parse(item.MEITIANCS.ToString());
                mzcf.YongYaoTS = item.YONGYAOTS == null ? 0 : int.Parse(item.YONGYAOTS);
                mzcf.CaoYaoCFTS = item.CAOYAOCFTS == null ? 0 : int.Parse(item.CAOYAOCFTS);
                mzcf.QiangZhiZFBZ = item.QIANGZHIZFBZ.ToString();
                mzcf.ZiFuBL = item.ZIFUBL == null ? 0 : decimal.Parse(item.ZIFUBL);
                mzcf.DanJia = item.DANJIA == null ? 0 : decimal.Parse(item.DANJIA);
                mzcf.ShuLiang = item.SHULIANG == null ? 0 : decimal.Parse(item.SHULIANG);
                mzcf.JinE = item.JINE == null ? 0 : decimal.Parse(item.JINE);
                mzcf.ZiLiJE = item.ZILIJE == null ? 0 : decimal.Parse(item.ZILIJE);
                mzcf.ZiFeiJE = item.ZIFEIJE == null ? 0 : decimal.Parse(item.ZIFEIJE);
                mzcf.ZiFuJE = item.ZIFUJE == null ? 0 : decimal.Parse(item.ZIFUJE);
                mzcf.KaiDanKSDM = item.KAIDANKSDM;
                mzcf.KaiDanKSMC = item.KAIDANKSMC;
                mzcf.KaiDanYSDM = item.KAIDANYSDM;
                mzcf.KaiDanYSMC = item.KAIDANYSMC;
                mzcf.KaiDanRQ = item.KAIDANRQ;
                mzcf.GeiYaoFS = item.GEIYAOFS;
                mzcf.TaoCanYLXH = item.TAOCANYLXH;
                mzcf.TaoCanYLMC = item.TAOCANYLMC;
                mzcf.TaoCanSL = item.TAOCANSL;
                mzcf.PinLvDM = item.PINLVDM;
                mzcf.PinLvMC = item.PINLVMC;
                mzcf.FuYaoTXSJ = !string.IsNullOrEmpty(item.PINLVXQ)  && item.PINLVXQ.Contains('(') ? item.PINLVXQ.Split('(')[1].Replace(')', ' ') : item.PINLVXQ;
                mzcf.YiShengZT =item.YISHENZT;
                mzcf.WaiPeiCFBZ = Convert.ToInt32(item.WAIPEICFBZ);
                mzcf.GuiDingBZBZ = int.Parse(item.GUIDINGBZBZ);
                // The dose is inserted as the raw stored text, not the parsed decimal, so "2.50"
                // stays "2.50" in the joined string.
                mzcf.YaoPinKFK = item.YAOPINCFLX == "4" ? item.GEIYAOFS : item.PINLVMC + "^每次" + item.DANCIYL + item.YONGLIANGDW + "^" + item.GEIYAOFS;
                mzcf.GuaHaoID = item.GUAHAOID;
                mzcf.YuanChuFID = item.YUANCHUFANGID;
                // This marks the row as voided (1) when any other row in the same input list names
                // this CHUFANGID as its YUANCHUFANGID. The whole list is scanned for every row.
                mzcf.ZuoFeiBZ = (dbListCf.Count(w => w.YUANCHUFANGID == item.CHUFANGID && w.CHUFANGID != item.CHUFANGID) > 0) ? 1 : 0;
                bingRenCfxx.Add(mzcf);
            }
            return bingRenCfxx;
        }

        public static void Compress(string source, ZipOutputStream s)
        {
            string[] filesOrDirectories;

            // A source folder that does not exist is created, so the archive then gets no entries
            // from it rather than an error.
            if (Directory.Exists(source)) //判断有没有目录
            {
                filesOrDirectories = Directory.GetFileSystemEntries(source);
            }
            else
            {
                DirectoryInfo di = new DirectoryInfo(source);
                di.Create();//新建目录
                filesOrDirectories = Directory.GetFileSystemEntries(source);
            }
            foreach (string file in filesOrDirectories)
            {
                // Subfolders are handled by recursion on the same stream. Folders are never added
                // as entries, so empty subfolders do not appear in the archive.
                if (Directory.Exists(file))//判断是否有文件夹有就递归调用本方法
                {
                    Compress(file, s);
                }
                else
                {
                    using (FileStream fs = File.OpenRead(file))//找到文件路径打开文件
                    {
                        byte[] buffer = new byte[4096];//创建4096字节的缓冲区
                        // The entry name is the full path minus its root, e.g. "C:\data\a\x.txt"
                        // is stored as "data\a\x.txt". The caller owns the ZipOutputStream and
                        // must finish and close it.
                        ZipEntry entry = new ZipEntry(file.Substring(Path.GetPathRoot(file).Length)); //压缩文件里面的存储路径
                        // The entry is stamped with the time of zipping, not the file's own
                        // modification time.
                        entry.DateTime = DateTime.Now;//记录时间
                        s.PutNextEntry(entry);
                        int sourceBytes;
                        // The loop ends only after a Read returns 0. That last zero-length Write
                        // adds nothing to the entry.
                        do
                        {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            s.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                    }
                }
            }

        }
        public static byte[] SetImageToByteArray(string fileName)
        {
            // Any exception while opening or reading, such as a missing file or denied access, is
            // swallowed and null is returned.
            byte[] bytes = null;
            try
            {
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                FileInfo fi = new FileInfo(fileName);
                int iLen = (int)fs.Length;
                bytes = new byte[iLen];
                fs.Read(bytes, 0, iLen);
                fs.Close();
                return bytes;
            }
            catch
            {
                return bytes;
            }
        }
        public static void DeleteDirectory(string path)
        {
            //删除这个目录下的所有子目录和文件
            DirectoryInfo dir = new DirectoryInfo(path);
            // A path that does not exist is silently ignored.
            if (dir.Exists)
            {
                System.IO.DirectoryInfo[] subDirectories = dir.GetDirectories();
                foreach (DirectoryInfo subDirectory in subDirectories)
                {
                    subDirectory.Delete(true);
                }

                // The recursive delete also removes the files left directly in the folder,
                // together with the folder itself.
                dir.Delete(true);
            }
           
        }

        /// <summary>
        /// 打包门诊交费数据
        /// </summary>
        /// <param name="listResult"></param>
        /// <param name="bingRenYjxx"></param>
        /// <returns></returns>
        public static List<I_TranMenZhenJFXX_Rep> PackMenZhenJFXX(List<I_TranMenZhenJFXX_Rep> listResult, List<I_MenZhenYJ> bingRenYjxx)
        {
            // Each item becomes one detail line. Items are grouped by YiJiID into records and,
            // inside a record, by ZhenLiaoGLDM into categories. A null listResult is created on
            // first need and a non-null one is added to in place. If the item list is empty,
            // listResult comes back unchanged, even when null.
            foreach (var item in bingRenYjxx)
            {
                // A new record is made only when no record has this ChuFangID yet. New records
                // start with FuKuanZT 0.
                if (listResult == null || listResult.Where(e => e.ChuFangID == item.YiJiID).ToList().Count == 0)
                {
                    I_TranMenZhenJFXX_Rep i_TranMenZhenJFXX_Rep = new I_TranMenZhenJFXX_Rep()
                    {
                        ChuFangID = item.YiJiID,
                        JiuZhenJLID = item.JiuZhenJLID,
                        FuKuanZT = 0,
                        KeShiDM = item.KaiDanKSDM,
                        KeShiMC = item.KaiDanKSMC,
                        YiShengDM = item.KaiDanYSDM,
                        YiShengMC = item.KaiDanYSMC,
                        JiuZhenSJ = item.KaiDanRQ
                    };
                    if (listResult == null)
                        listResult = new List<I_TranMenZhenJFXX_Rep>();
                    listResult.Add(i_TranMenZhenJFXX_Rep);
                }

                // Every record whose ChuFangID matches gets the item, so duplicates already
                // present in listResult would each receive a copy.
                foreach (var cf in listResult)
                {
                    if (cf.ChuFangID == item.YiJiID)
                    {
                        if (cf.ShouFeiGLJEList == null || cf.ShouFeiGLJEList.Where(e => e.GuiLeiDM == item.ZhenLiaoGLDM).ToList().Count == 0)
                        {
                            if (cf.ShouFeiGLJEList == null)
                                cf.ShouFeiGLJEList = new List<V_ShouFeiGLJE>();

                            V_ShouFeiGLJE v_ShouFeiGLJE = new V_ShouFeiGLJE()
                            {
                                GuiLeiDM = item.ZhenLiaoGLDM,
                                GuiLeiMC = item.ZhenLiaoGLMC
                            };
                            cf.ShouFeiGLJEList.Add(v_ShouFeiGLJE);
                        }
                        foreach (var gl in cf.ShouFeiGLJEList)
                        {
                            if (gl.GuiLeiDM == item.ZhenLiaoGLDM)
                            {
                                if (gl.MingXiJEs == null)
                                    gl.MingXiJEs = new List<V_ShouFeiMXJE>();
                                V_ShouFeiMXJE v_ShouFeiMXJE = new V_ShouFeiMXJE()
                                {
                                    JinE = item.JinE,
                                    DanWei = item.ZhenLiaoDW,
                                    XiangMuMC = item.ZhenLiaoMC,
                                    ShuLiang = item.ShuLiang,
                                    XiangMUGLDM = item.ZhenLiaoGLDM

                                };
                                gl.MingXiJEs.Add(v_ShouFeiMXJE);
                                // The category total is recomputed from all its details, e.g.
                                // details of 10 and 5.5 give 15.5.
                                gl.JinE = gl.MingXiJEs.Sum(e => e.JinE);
                            }
                        }
                        // The record total is the sum of its category totals, so it always follows
                        // the latest detail.
                        cf.ZongJinE = cf.ShouFeiGLJEList.Sum(e => e.JinE);
                    }
                }
            }
            return listResult;
        }

        /// <summary>
        /// 打包门诊交费数据
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="fkzt"></param>
        public static List<I_TranMenZhenJFXX_Rep_Ex> PackMenZhenJFXX(string sql, int fkzt=0)
        {
            #region 检查

            // Runs the SQL on the "ZJHIS" accessor and groups the rows by visit (JIUZHENXH), not
            // by YIJISB as the list overload groups them. A visit's ChuFangID is the YIJISB of its
            // first row. Each category gathers every YIJISB it has seen, comma-joined, and all
            // records get FuKuanZT fkzt.
            DBAccessor dBAccessor = new DBAccessor("ZJHIS");
            List<I_TranMenZhenJFXX_Rep_Ex> ListResult = new List<I_TranMenZhenJFXX_Rep_Ex>();
            DataTable dt = dBAccessor.ExecuteStoreQuery(sql);
            LogUtils.Info("医技数据库取数成功:"+dt.Rows.Count);
            IList<Db_BingRenMZYJXX> bingRenYjxx = ModelConvertHelper<Db_BingRenMZYJXX>.DataTableToModel(dt);
           
            foreach (var item in bingRenYjxx)
            {
                #region 处方
                IEnumerable<I_TranMenZhenJFXX_Rep_Ex> listResultEx = ListResult.Where(e => e.JiuZhenJLID == item.JIUZHENXH);
                // Where never returns null, so only the empty test decides whether the visit gets
                // a new record.
                if (listResultEx == null || listResultEx.ToList().Count == 0)
                {
                    I_TranMenZhenJFXX_Rep_Ex i_TranMenZhenJFXX_Rep = new I_TranMenZhenJFXX_Rep_Ex()
                    {
                        ChuFangID = item.YIJISB,
                        JiuZhenJLID = item.JIUZHENXH,
                        FuKuanZT = fkzt,
                        KeShiDM = item.KAIDANKSDM,
                        KeShiMC = item.KAIDANKSMC,
                        YiShengDM = item.KAIDANYSDM,
                        YiShengMC = item.KAIDANYSMC,
                        JiuZhenSJ = item.KAIDANRQ,
                        BingRenXM= item.BINGRENXM,
                        ShiFouBHHS=item.ShiFouBHHS
                    };
                    ListResult.Add(i_TranMenZhenJFXX_Rep);
                }
                #endregion
                #region 处方项目
                foreach (var cf in ListResult)
                {
                    if (cf.JiuZhenJLID == item.JIUZHENXH)
                    {
                        if (cf.ShouFeiGLJEList == null)
                        {                          
                            cf.ShouFeiGLJEList = new List<V_ShouFeiGLJE_Ex>();
                        }
                        if (cf.ShouFeiGLJEList.Count == 0 || !cf.ShouFeiGLJEList.Where(w => w.GuiLeiDM == item.ZHENLIAOGLDM).Any())
                        {
                            cf.ShouFeiGLJEList.Add(new V_ShouFeiGLJE_Ex 
                                        { GuiLeiDM = item.ZHENLIAOGLDM, GuiLeiMC = item.ZHENLIAOGLMC,ChuFangID=item.YIJISB });                           
                        }
                        // The branch above ensures a category with this code exists, so
                        // FirstOrDefault finds one here.
                        var gl = cf.ShouFeiGLJEList.Where(w => w.GuiLeiDM == item.ZHENLIAOGLDM).FirstOrDefault();
                        // The existing ids are one comma-joined string; it is split on ',' so that
                        // an id is not matched as a substring of a longer one. For example,
                        // starting from "A", adding B gives "A,B".
                        if (!gl.ChuFangID.Split(',').Contains(item.YIJISB))
                        {
                            gl.ChuFangID = gl.ChuFangID + "," + item.YIJISB;
                        }
                        foreach (var fy in cf.ShouFeiGLJEList)
                        {
                            if (fy.GuiLeiDM == item.ZHENLIAOGLDM)
                            {
                                if (fy.MingXiJEs == null)
                                    fy.MingXiJEs = new List<V_ShouFeiMXJE>();
                                // Each detail keeps the YIJISB of its own row, even when several
                                // ids share one category.
                                V_ShouFeiMXJE_Ex v_ShouFeiMXJE = new V_ShouFeiMXJE_Ex()
                                {
                                    JinE = item.JINE,
                                    DanWei = item.ZHENLIAODW,
                                    XiangMuMC = item.ZHENLIAOMC,
                                    ShuLiang = item.SHULIANG,
                                    XiangMUGLDM = item.ZHENLIAOGLDM,
                                    ChuFangID = item.YIJISB
                                };
                                fy.MingXiJEs.Add(v_ShouFeiMXJE);
                                fy.JinE = fy.MingXiJEs.Sum(e => e.JinE);
                            }
                        }

                        cf.ZongJinE = cf.ShouFeiGLJEList.Sum(e => e.JinE);
                        // Once any row of the visit has set the flag to "1" it stays "1".
                        // Otherwise the latest row's value wins, e.g. rows "0", "1", "0" give "1"
                        // and rows "0", "2" give "2".
                        if (cf.ShiFouBHHS != "1")
                        {
                            cf.ShiFouBHHS = item.ShiFouBHHS;
                        }
                    }
                }
                #endregion
            }
            return ListResult;
            #endregion
        }
        /// <summary>
        /// 获取下一日期的星期几
        /// </summary>
        /// <returns></returns>
        public static DateTime RQToXQ(string xq)
        {
            // Returns the current time moved forward to the next weekday xq, with 1 for Monday
            // through 7 for Sunday, always after today; the time of day is kept. On a Wednesday
            // (3), "1" gives 7 - 2 = 5 days, "5" gives 2 days and "3" gives 7. Values outside 1 to
            // 7 are not checked, and non-numeric text makes int.Parse throw.
            int[] weekdays = { 1, 2, 3, 4, 5, 6, 7 };
            //1,2,3,4,5,6,7（星期一到星期日）
            DateTime dt = System.DateTime.Now;
            int day = (int)dt.DayOfWeek;
            // DayOfWeek counts Sunday as 0, so it is mapped to 7 to fit the Monday-first
            // numbering.
            if (day == 0)//由于国际上把星期一作为第一天，所以要把星期天的Day换为七。
                day = 7;
            var todayWeekday = weekdays[day - 1];
            int daysAhead = 0;
            if (int.Parse(xq) - todayWeekday < 0)
            {
                daysAhead = 7 - Math.Abs(todayWeekday - int.Parse(xq));

            }
            else if (int.Parse(xq) - todayWeekday > 0)
            {
                daysAhead = Math.Abs(todayWeekday - int.Parse(xq));
            }
            else if (int.Parse(xq) - todayWeekday == 0)
            {
                daysAhead = 7;
            }
            else
            {
                return DateTime.Now;
            }
            return DateTime.Now.AddDays(daysAhead);
        }

        public static void SetParms(Dictionary<string, object> dic)
        {
            // The collection is cleared first, so after the call it holds exactly the dictionary's
            // entries in enumeration order. An empty dictionary leaves it empty.
            Params.Items.Clear();
            foreach (var item in dic)
            {
                Parameter parm = new Parameter()
                {
                    Name = item.Key,
                    Value = item.Value

                };
                Params.Items.Add(parm);
            }
        }

        /// <summary>
        /// HTTP POST方式请求数据
        /// </summary>
        /// <param name="strUrl">URL.</param>
        /// <param name="postDataStr">POST的数据</param>
        /// <returns></returns>
        public static string HttpPost(string strUrl, string postDataStr)
        {
            // The body is sent as given, so callers must URL-encode the form data themselves. Any
            // failure, including a non-success HTTP status that makes GetResponse throw, is
            // returned as "报错：" plus the message rather than thrown, so callers can tell it apart
            // only by that prefix.
            Encoding encoding = Encoding.GetEncoding("UTF-8");

            byte[] dataBytes = encoding.GetBytes(postDataStr);
            string result = "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(strUrl);
                request.Method = "post";
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the UTF-8 byte count, which is larger than the character count
                // for Chinese text. It must be set before the request stream is opened.
                request.ContentLength = dataBytes.Length;


                using (Stream requestStream = request.GetRequestStream())
                    requestStream.Write(dataBytes, 0, dataBytes.Length);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
                {
                    StringBuilder sbBuilder = new StringBuilder();
                    string line;
                    // ReadLine drops line breaks, so a response of "a" and "b" on two lines comes
                    // back as "ab".
                    while ((line = reader.ReadLine()) != null)
                    {
                        sbBuilder.Append(line);
                    }

                    result = sbBuilder.ToString();
                }
            }
            catch (Exception ex)
            {
                result = "报错：" + ex.Message;
            }
            return result;
        }
    }

}
