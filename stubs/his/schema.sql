-- HIS stand-in: schema
--
-- Stands in for the hospital's HIS database (an Oracle database with views, tables and
-- PL/SQL packages), emulated on PostgreSQL 15. Only what the adapter's SQL touches is here,
-- named as the SQL names it (unquoted, so upper-case names fold to lower case).
--   * schema oracompat: Oracle behaviour PostgreSQL can take server-side (dual, nvl,
--     to_date returning timestamp, one-argument to_char, date minus number); the database's
--     search_path is oracompat, pg_catalog, public so these win.
--   * public: base tables, the *_MCP views over them, HIS functions (fun_get_age,
--     fun_gy_getorder, func_sfzh18to15), and the standalone procedure prc_ddjy_yaopinpckcxx.
--   * one schema per package (pkg_mz_yuyue, pkg_gy_webjk, pkg_gy_yptjs, pkg_gy_yinyijk)
--     holding its procedures; outputs are INOUT parameters, in the callers' order.
-- Loaded by up.sh, followed by seed.sql.

SET client_min_messages = warning;
SET search_path = public, pg_catalog;

CREATE SCHEMA oracompat;
CREATE SCHEMA pkg_mz_yuyue;
CREATE SCHEMA pkg_gy_webjk;
CREATE SCHEMA pkg_gy_yptjs;
CREATE SCHEMA pkg_gy_yinyijk;

------------------------------------------------------------------------------------------
-- Oracle compatibility
------------------------------------------------------------------------------------------
CREATE VIEW oracompat.dual AS SELECT 'X'::varchar(1) AS dummy;

CREATE FUNCTION oracompat.nvl(anycompatible, anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2)';

-- TO_DATE keeps the time of day, as Oracle's does.
CREATE FUNCTION oracompat.to_date(text, text) RETURNS timestamp
    LANGUAGE sql STABLE STRICT AS 'SELECT pg_catalog.to_timestamp($1, $2)::timestamp';

CREATE FUNCTION oracompat.to_char(text) RETURNS text
    LANGUAGE sql IMMUTABLE STRICT AS 'SELECT $1';
CREATE FUNCTION oracompat.to_char(numeric) RETURNS text
    LANGUAGE sql IMMUTABLE STRICT AS 'SELECT $1::text';

-- date minus a number of days (SYSDATE - 3, sysdate-1)
CREATE FUNCTION oracompat.timestamp_minus_days(timestamp, integer) RETURNS timestamp
    LANGUAGE sql IMMUTABLE STRICT AS 'SELECT $1 - make_interval(days => $2)';
CREATE FUNCTION oracompat.timestamp_minus_days(timestamp, numeric) RETURNS timestamp
    LANGUAGE sql IMMUTABLE STRICT AS 'SELECT $1 - $2 * interval ''1 day''';
CREATE OPERATOR oracompat.- (LEFTARG = timestamp, RIGHTARG = integer,
    FUNCTION = oracompat.timestamp_minus_days);
CREATE OPERATOR oracompat.- (LEFTARG = timestamp, RIGHTARG = numeric,
    FUNCTION = oracompat.timestamp_minus_days);

------------------------------------------------------------------------------------------
-- Serial numbers
------------------------------------------------------------------------------------------
-- One counter per table name (GY_ZHANGHUJYMX, MZ_JIAOYILSH, MZ_GUAHAO1, ...).
CREATE TABLE gy_xuhao (
    biaoming    text PRIMARY KEY,
    dangqianzhi bigint NOT NULL
);

-- FUN_GY_GETORDER(yuanquid, table name, length): next serial of that table, as text;
-- a positive length pads it with leading zeros.
CREATE FUNCTION fun_gy_getorder(p_yuanquid text, p_biaoming text, p_changdu integer)
    RETURNS text LANGUAGE plpgsql VOLATILE AS $$
DECLARE
    v_zhi bigint;
BEGIN
    INSERT INTO gy_xuhao AS x (biaoming, dangqianzhi) VALUES (upper(p_biaoming), 1)
    ON CONFLICT (biaoming) DO UPDATE SET dangqianzhi = x.dangqianzhi + 1
    RETURNING x.dangqianzhi INTO v_zhi;
    IF coalesce(p_changdu, 0) > 0 THEN
        RETURN lpad(v_zhi::text, p_changdu, '0');
    END IF;
    RETURN v_zhi::text;
END $$;

-- FUN_GET_AGE(birth date, reference date, 0): age as text, '35岁'; under one year '5月' or '20天'.
CREATE FUNCTION fun_get_age(p_chushenrq timestamp, p_cankaorq timestamp, p_leixing integer)
    RETURNS text LANGUAGE plpgsql STABLE AS $$
DECLARE
    v_age interval;
BEGIN
    IF p_chushenrq IS NULL OR p_cankaorq IS NULL THEN
        RETURN NULL;
    END IF;
    v_age := age(p_cankaorq::date, p_chushenrq::date);
    IF extract(year FROM v_age) >= 1 THEN
        RETURN extract(year FROM v_age)::integer || '岁';
    ELSIF extract(month FROM v_age) >= 1 THEN
        RETURN extract(month FROM v_age)::integer || '月';
    END IF;
    RETURN greatest(extract(day FROM v_age)::integer, 0) || '天';
END $$;

-- FUNC_SFZH18TO15: 18-digit ID number to the 15-digit form (two-digit year, no check digit).
CREATE FUNCTION func_sfzh18to15(p_sfzh text) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE WHEN length(p_sfzh) = 18 THEN substr(p_sfzh, 1, 6) || substr(p_sfzh, 9, 9)
                ELSE p_sfzh END
$$;

------------------------------------------------------------------------------------------
-- Patients
------------------------------------------------------------------------------------------
CREATE TABLE gy_bingrenxx (
    bingrenid     text PRIMARY KEY,
    jiuzhenkh     text,              -- visit card
    yibaokh       text,              -- insurance card
    shebaobh      text,
    ejiankangkh   text,              -- electronic health card
    xingming      text NOT NULL,
    xingbiedm     text,
    xingbie       text,
    zhengjianlx   text DEFAULT '01',
    shenfenzh     text,              -- ID number
    jianhurensfzh text,              -- guardian's ID number
    chushenrq     timestamp,
    feiyonglb     text DEFAULT '01',
    feiyonglbmc   text DEFAULT '自费',
    feiyongxz     text DEFAULT 'XJ01',
    feiyongxzmc   text DEFAULT '现金',
    bingrenyhlbdm integer DEFAULT 0, -- discount category
    lianxidh      text,              -- mobile phone
    jiatingdz     text,
    jiatingdh     text,
    lianxiren     text,
    lianxirdz     text,
    lianxirdh     text,
    guanxi        text,
    guanximc      text,
    hunyindm      text,
    hunyin        text,
    zhiyedm       text,
    zhiye         text,
    minzudm       text,
    minzu         text,
    guojidm       text,
    guoji         text,
    jiguandm      text,
    jiguanmc      text,
    shengfendm    text,
    shengfen      text,
    danweibh      text,
    gongzuodw     text,
    jiwangshi     text,
    guominshi     text,
    baomijb       text,
    yibaobrxx     text,
    bindflag      integer,
    zuofeibz      integer NOT NULL DEFAULT 0,
    jiandangly    text,              -- where the record was made: 1 self-service, 2 card binding
    jiandangrq    timestamp DEFAULT LOCALTIMESTAMP(0),
    xiugaisj      timestamp DEFAULT LOCALTIMESTAMP(0)
);

CREATE VIEW v_bingrenxx_mcp AS
SELECT b.bingrenid     AS BINGRENID,
       b.jiuzhenkh     AS JIUZHENKH,
       b.yibaokh       AS YIBAOKH,
       b.shebaobh      AS SHEBAOBH,
       b.xingming      AS XINGMING,
       b.xingbiedm     AS XINGBIEDM,
       b.xingbie       AS XINGBIE,
       b.zhengjianlx   AS ZHENGJIANLX,
       b.shenfenzh     AS ZHENGJIANHM,
       to_char(b.chushenrq, 'yyyy-mm-dd hh24:mi:ss') AS CHUSHENRQ,
       b.feiyonglb     AS FEIYONGLB,
       b.feiyonglbmc   AS FEIYONGLBMC,
       b.feiyongxz     AS FEIYONGXZ,
       b.feiyongxzmc   AS FEIYONGXZMC,
       b.bingrenyhlbdm AS BINGRENYHLBDM,
       b.danweibh      AS DANWEIBH,
       b.gongzuodw     AS GONGZUODW,
       b.jiatingdz     AS JIATINGDZ,
       b.jiatingdh     AS JIATINGDH,
       b.lianxidh      AS LIANXIDH,
       b.lianxiren     AS LIANXIREN,
       b.lianxirdz     AS LIANXIRDZ,
       b.lianxirdh     AS LIANXIRDH,
       b.hunyindm      AS HUNYINDM,
       b.hunyin        AS HUNYIN,
       b.zhiyedm       AS ZHIYEDM,
       b.zhiye         AS ZHIYE,
       b.minzudm       AS MINZUDM,
       b.minzu         AS MINZU,
       b.guojidm       AS GUOJIDM,
       b.guoji         AS GUOJI,
       b.jiguandm      AS JIGUANDM,
       b.jiguanmc      AS JIGUANMC,
       b.shengfendm    AS SHENGFENDM,
       b.shengfen      AS SHENGFEN,
       b.jiwangshi     AS JIWANGSHI,
       b.guominshi     AS GUOMINSHI,
       b.guanxi        AS GUANXI,
       b.guanximc      AS GUANXIMC,
       b.baomijb       AS BAOMIJB,
       b.yibaobrxx     AS YIBAOBRXX,
       b.jiandangrq    AS JIANDANGRQ,
       b.zuofeibz      AS ZUOFEIBZ,
       b.bindflag      AS BINDFLAG,
       b.ejiankangkh   AS EJIANKANGKH
  FROM gy_bingrenxx b;

-- Patient basic info as the card-binding statements see it; the name is spelled both ways.
CREATE VIEW gy_brjbxxk AS
SELECT b.bingrenid     AS BINGRENID,
       b.jiuzhenkh     AS JZKH,
       b.yibaokh       AS YBKH,
       b.shenfenzh     AS SFZH,
       b.jianhurensfzh AS JHRSFZH,
       b.xingming      AS XINGMING,
       b.xingming      AS XM,
       b.lianxidh      AS LXDH,
       b.feiyonglb     AS FEIYONGLB,
       b.feiyongxz     AS FEIYONGXZ,
       b.xiugaisj      AS XIUGAISJ,
       b.zuofeibz      AS ZFPB
  FROM gy_bingrenxx b;

-- Automatic-deduction bindings.
CREATE TABLE gy_bangdinggx (
    jiuzhenkh  text,
    shenfenzh  text,
    bingrenxm  text,
    xieyihm    text,
    lianxidh   text,
    bingrensb  text,
    bangdingrq timestamp,
    caozuorq   timestamp,
    caozuogh   text,
    beizhuxx   text,
    bangdinglx text,
    zuofeipb   integer NOT NULL DEFAULT 0,
    jiebangrq  timestamp
);

-- Electronic health card use records.
CREATE SEQUENCE seq_jiankangkyksb;
CREATE TABLE jiankangkyksb (
    jiankankyksbid bigint PRIMARY KEY,
    xitongbs       text,
    bingrenxm      text,
    jiuzhenkh      text,
    jiankangkewm   text,
    keshimc        text,
    feiyonglbdm    text,
    yongkahj       text,
    yongkaqd       text,
    jilusj         timestamp DEFAULT LOCALTIMESTAMP(0)
);

------------------------------------------------------------------------------------------
-- Parameters and dictionaries
------------------------------------------------------------------------------------------
CREATE TABLE gy_canshu (
    yingyongid text NOT NULL,
    canshuid   text NOT NULL,
    canshuzhi  text,
    canshulx   text NOT NULL DEFAULT '2',   -- parameter kind
    beizhu     text,
    PRIMARY KEY (yingyongid, canshuid)
);

-- Charge items; category rows are items too (SFXM names the category's YLXH).
CREATE TABLE gy_ylsf (
    ylxh integer PRIMARY KEY,
    ylmc text NOT NULL,
    sfxm integer,
    dj   numeric,
    dw   text
);

-- Outpatient categories and their registration-fee item.
CREATE TABLE gh_mzlbk (
    mzlbxh   text PRIMARY KEY,
    mzlbmc   text,
    ghf_ylxh integer
);

-- Holidays.
CREATE TABLE gyzd_rsgl_jjr (
    rq       date PRIMARY KEY,
    mingcheng text
);

-- Registration discount ratios per discount category and registration category.
CREATE TABLE v_yiyuanghyhlbxx_mcp (
    youhuilbdm    integer NOT NULL,
    youhuilbmc    text,
    guahaolbdm    numeric NOT NULL,
    zhenliaofzfbl numeric NOT NULL,
    guahaofeizfbl numeric NOT NULL,
    PRIMARY KEY (youhuilbdm, guahaolbdm)
);

-- Waiting-time ranges per department/doctor/session and slot range.
CREATE TABLE v_houzhensj_mcp (
    keshiid     text NOT NULL,
    yishengid   text,
    shangxiawbz integer NOT NULL,   -- 1 morning, 2 afternoon
    qishighxh   integer NOT NULL,
    jieshughxh  integer NOT NULL,
    kaishisj    text,
    jieshusj    text
);

------------------------------------------------------------------------------------------
-- Schedules
------------------------------------------------------------------------------------------
-- Week schedule: one row per clinic and weekday; slot numbers as '^' lists ('0' = stopped).
CREATE TABLE mz_yizhoupb (
    yizhoupbid      text PRIMARY KEY,
    yizhouxq        integer NOT NULL CHECK (yizhouxq BETWEEN 1 AND 7),  -- 1 Monday .. 7 Sunday
    yizhoupblbdm    numeric NOT NULL,   -- registration category: 1 general, 2 expert
    keshidm         text NOT NULL,
    keshimc         text,
    guahaokswzmc    text,               -- clinic location
    yishengdm       text,               -- NULL for a general clinic
    yishengxm       text,
    swxh            text,               -- morning slot numbers, '1^2^3'
    xwxh            text,               -- afternoon slot numbers
    jiuzhensjd      text,
    zhenliaofei     numeric,            -- consultation fee
    zhenliaofeidm   text,
    zhenliaofeimc   text,
    zhenliaofeigldm text,
    zhenliaofeiglmc text,
    zhenliaojsf     numeric,            -- registration fee
    zhenliaojsfdm   text,
    zhenliaojsfmc   text,
    zhenliaojsfgldm text,
    zhenliaojsfglmc text,
    keishitspb      text NOT NULL DEFAULT '0'   -- 0 adult department, 1 children's department
);

-- Day schedule: a week schedule held on one date; SWXH/XWXH are slot counts, -1 = closed.
CREATE TABLE mz_dangtianpb (
    dangtianpbid  text PRIMARY KEY,
    yizhoupbid    text NOT NULL REFERENCES mz_yizhoupb,
    dangtianpbrq  date NOT NULL,
    swxh          integer NOT NULL,
    xwxh          integer NOT NULL,
    UNIQUE (yizhoupbid, dangtianpbrq)
);

------------------------------------------------------------------------------------------
-- Bookings and registrations
------------------------------------------------------------------------------------------
-- Bookings. ZHUANGTAI: '0' booked, '1' picked up, '-1' cancelled.
CREATE TABLE mz_yuyue (
    yuyuexh    text PRIMARY KEY,        -- booking id
    yuyuehao   text NOT NULL UNIQUE,    -- booking number given to the patient (QuHaoMM)
    bingrenid  text NOT NULL REFERENCES gy_bingrenxx,
    xingming   text,
    zhengjianhm text,
    lianxidh   text,
    yizhoupbid text NOT NULL REFERENCES mz_yizhoupb,
    yuyuerq    date NOT NULL,           -- visit date
    guahaobc   integer NOT NULL,        -- 1 morning, 2 afternoon
    guahaoxh   text NOT NULL,           -- slot number
    haoyuanlx  text,
    guahaolx   text,
    laiyuan    text,
    caozuoyuan text,
    zhuangtai  text NOT NULL DEFAULT '0',
    yuyuesj    timestamp NOT NULL DEFAULT LOCALTIMESTAMP(0),
    guahaoid   bigint,                  -- registration made at pick-up
    quhaosj    timestamp,
    quxiaosj   timestamp
);

-- Registrations.
CREATE TABLE mz_guahao1 (
    guahaoid     bigint PRIMARY KEY,
    shoufeiid    text,
    bingrenid    text NOT NULL REFERENCES gy_bingrenxx,
    yizhoupbid   text,
    dangtianpbid text,
    yuyuexh      text,
    jiuzhenrq    date NOT NULL,
    guahaobc     integer NOT NULL,      -- 1 morning, 2 afternoon
    guahaoxh     text,
    keshidm      text,
    keshimc      text,
    yishengdm    text,
    yishengxm    text,
    feiyonglb    text,
    feiyongxz    text,
    houzhendd    text,
    houzhensj    text,
    zongje       numeric(12,2),
    zhifufs      text,
    caozuoyuan   text,
    guahaosj     timestamp NOT NULL DEFAULT LOCALTIMESTAMP(0),
    jiuzhenbz    integer NOT NULL DEFAULT 0,   -- 1 seen by the doctor
    guahaozfpb   integer NOT NULL DEFAULT 0,   -- 1 voided
    guahaothbz   integer NOT NULL DEFAULT 0,   -- 1 cancelled and refunded
    tuihaosj     timestamp
);

-- Registration fee lines.
CREATE TABLE mz_guahao2 (
    guahaoid    bigint NOT NULL REFERENCES mz_guahao1,
    xh          integer NOT NULL,
    xiangmudm   text,
    xiangmumc   text,
    xiangmugldm text,
    xiangmuglmc text,
    xiangmudj   numeric,
    shuliang    numeric NOT NULL DEFAULT 1,
    PRIMARY KEY (guahaoid, xh)
);

------------------------------------------------------------------------------------------
-- Prescriptions and exam orders
------------------------------------------------------------------------------------------
CREATE TABLE mz_chufang1 (
    chufangid     text PRIMARY KEY,
    yuanchufangid text,
    bingrenid     text NOT NULL REFERENCES gy_bingrenxx,
    guahaoid      bigint,
    jiuzhenxh     text,                 -- visit id (the registration's GUAHAOID)
    shoufeiid     text,                 -- NULL until paid
    jiaoyilsh     text,
    xiugaibz      integer NOT NULL DEFAULT 0,
    zuofeibz      integer NOT NULL DEFAULT 0,
    fayaopb       integer NOT NULL DEFAULT 0,
    kucunbz       integer NOT NULL DEFAULT 0,   -- 1 stock already taken
    fenyuandm     text NOT NULL DEFAULT '0',
    yaopincflx    text DEFAULT '1',
    tiaomah       text,
    kaidanksdm    text,
    kaidanksmc    text,
    kaidanysdm    text,
    kaidanysmc    text,
    kaidanrq      timestamp NOT NULL DEFAULT LOCALTIMESTAMP(0),
    guidingbzbz   text NOT NULL DEFAULT '0',
    waipeicfbz    integer NOT NULL DEFAULT 0,
    caoyaocfts    integer,
    yishenzt      text,
    pishibz       text DEFAULT '0',
    yxjg          text
);

CREATE TABLE mz_chufang2 (
    chufangmxid  text PRIMARY KEY,
    chufangid    text NOT NULL REFERENCES mz_chufang1,
    yaopindm     text,
    yaopinmc     text,
    yaopingg     text,
    yaopinjx     text,
    yaopingldm   text,
    yaopinglmc   text,
    yaopincddm   text,
    yaopincdmc   text,
    yaopindw     text,
    baozhuangsl  numeric,
    baozhuangdw  text,
    zuixiaojldw  text,
    danciyl      numeric,
    yongliangdw  text,
    meitiancs    integer NOT NULL DEFAULT 1,
    yongyaots    integer,
    geiyaofs     text,
    geiyaofsdm   text,
    pinlvdm      text,
    pinlvmc      text,
    pinlvxq      text,
    danjia       numeric(12,2),
    shuliang     numeric NOT NULL,
    jine         numeric(12,2) NOT NULL,
    jiesuanje    numeric(12,2),
    zifubl       numeric NOT NULL DEFAULT 1,
    zilije       numeric(12,2) NOT NULL DEFAULT 0,
    zifeije      numeric(12,2) NOT NULL DEFAULT 0,
    zifuje       numeric(12,2) NOT NULL DEFAULT 0,
    yibaobxje    numeric(12,2) NOT NULL DEFAULT 0,
    qiangzhizfbz text NOT NULL DEFAULT '0',
    taocanylxh   text,
    taocanylmc   text,
    taocansl     text
);

-- Exam orders. DAISHOUBZ 1: collected with a registration (shown to GuaHaoTH through
-- V_BINGRENYIJIK1/2_MCP, not in the patient's list of unpaid exam items).
CREATE TABLE mz_yiji1 (
    yijiid         text PRIMARY KEY,
    yuanyijid      text,
    bingrenid      text NOT NULL REFERENCES gy_bingrenxx,
    guahaoid       bigint,
    jiuzhenxh      text,                -- visit id, '-1' when not tied to a visit
    shoufeiid      text,                -- NULL until paid
    jiaoyilsh      text,
    xiugaibz       integer NOT NULL DEFAULT 0,
    zuofeibz       integer NOT NULL DEFAULT 0,
    daishoubz      integer NOT NULL DEFAULT 0,
    fenyuandm      text NOT NULL DEFAULT '0',
    kaidanksdm     text,
    kaidanksmc     text,
    kaidanysdm     text,
    kaidanysmc     text,
    kaidanrq       timestamp NOT NULL DEFAULT LOCALTIMESTAMP(0),
    zhixingksdm    text,
    zhixingksmc    text,
    zhixingysdm    text,
    zhixingysmc    text,
    zhixingrq      timestamp,
    danjulxdm      text NOT NULL DEFAULT '1',
    danjulxmc      text,
    linchuangzd    text,
    yingxiangsqdid text
);

CREATE TABLE mz_yiji2 (
    yijimxid     text PRIMARY KEY,
    yijiid       text NOT NULL REFERENCES mz_yiji1,
    zhenliaodm   text,
    zhenliaomc   text,
    zhenliaogldm text,
    zhenliaoglmc text,
    zhenliaodw   text,
    danjia       numeric(12,2),
    shuliang     numeric NOT NULL,
    jine         numeric(12,2) NOT NULL,
    zifubl       numeric NOT NULL DEFAULT 1,
    zilije       numeric(12,2) NOT NULL DEFAULT 0,
    zifeije      numeric(12,2) NOT NULL DEFAULT 0,
    zifuje       numeric(12,2) NOT NULL DEFAULT 0,
    qiangzhizfbz text NOT NULL DEFAULT '0',
    taocanylxh   text,
    taocanylmc   text,
    taocanylbm   text,
    taocanylsl   text,
    yangbenlx    text,
    huayanfl     text,
    huayandbh    text,
    requestmode  text NOT NULL DEFAULT '0',   -- '1' exam done
    shifoubhhs   text NOT NULL DEFAULT '0'
);

-- Pharmacy stock per drug.
CREATE TABLE yf_yaopinpckc (
    yaopindm text PRIMARY KEY,
    yaopinmc text,
    shuliang numeric NOT NULL
);

------------------------------------------------------------------------------------------
-- Account transactions (charges and refunds)
------------------------------------------------------------------------------------------
CREATE TABLE gy_zhanghujymx (
    zhanghujymxid text PRIMARY KEY,
    yuanquid      text,
    yingyongid    text,
    jiaoyije      numeric(12,2),
    caozuosj      timestamp,
    caozuoyuan    text,
    zifu1         text,       -- order number
    zifu2         text,       -- merchant order number
    zifu6         text,
    zhifufs       text,
    zhanghuid     text,
    guahaobz      integer,
    yewulx        text,
    tuifeibz      integer,
    zuofeibz      integer,
    shoufeiid     text,
    menzhenid     text,       -- the registration's GUAHAOID for registration charges
    jiaoyilsh     text
);

------------------------------------------------------------------------------------------
-- Views
------------------------------------------------------------------------------------------
-- Slots in use: bookings still open and registrations not voided or refunded.
CREATE VIEW v_haoyuanzy AS
SELECT 'YY'::text     AS laiyuanlx,
       y.yuyuexh      AS jiluid,
       y.yizhoupbid   AS paibanid,
       y.yuyuerq      AS rq,
       y.guahaobc     AS bc,
       y.guahaoxh     AS xh,
       p.keshidm      AS keshidm,
       p.yishengdm    AS yishengdm,
       p.yizhoupblbdm AS guahaolb,
       y.bingrenid    AS bingrenid
  FROM mz_yuyue y
  JOIN mz_yizhoupb p ON p.yizhoupbid = y.yizhoupbid
 WHERE y.zhuangtai = '0'
UNION ALL
SELECT 'GH', g.guahaoid::text, g.yizhoupbid, g.jiuzhenrq, g.guahaobc, g.guahaoxh,
       g.keshidm, g.yishengdm, p.yizhoupblbdm, g.bingrenid
  FROM mz_guahao1 g
  LEFT JOIN mz_yizhoupb p ON p.yizhoupbid = g.yizhoupbid
 WHERE g.guahaothbz = 0 AND g.guahaozfpb = 0;

-- Week schedule with the next date of its weekday (never today) and the slots left then.
CREATE VIEW v_yiyuanyzpbxx_mcp AS
SELECT p.yizhoupbid   AS YIZHOUPBID,
       p.yizhouxq     AS YIZHOUXQ,
       p.yizhoupblbdm AS YIZHOUPBLBDM,
       p.guahaokswzmc AS GUAHAOKSWZMC,
       p.keshidm      AS YIZHOUKSDM,
       p.keshimc      AS YIZHOUKSMC,
       p.yishengdm    AS YIZHOUYSDM,
       p.yishengxm    AS YIZHOUYSXM,
       p.swxh         AS YIZHOUSWXH,
       s.swzs         AS YIZHOUSWZGXH,
       greatest(s.swzs - (SELECT count(*) FROM v_haoyuanzy z
                           WHERE z.paibanid = p.yizhoupbid AND z.rq = s.rq AND z.bc = 1), 0)::integer
                      AS SHANGWUHYSYS,
       p.xwxh         AS YIZHOUXWXH,
       s.xwzs         AS YIZHOUXWZGXH,
       greatest(s.xwzs - (SELECT count(*) FROM v_haoyuanzy z
                           WHERE z.paibanid = p.yizhoupbid AND z.rq = s.rq AND z.bc = 2), 0)::integer
                      AS XIAWUHYSYS,
       p.jiuzhensjd   AS JIUZHENSJD,
       to_char(s.rq, 'yyyy-mm-dd hh24:mi:ss') AS SCHEDULINGDATE,
       p.zhenliaofei     AS ZHENLIAOFEI,
       p.zhenliaofeidm   AS ZHENLIAOFEIDM,
       p.zhenliaofeimc   AS ZHENLIAOFEIMC,
       p.zhenliaofeigldm AS ZHENLIAOFEIGLDM,
       p.zhenliaofeiglmc AS ZHENLIAOFEIGLMC,
       p.zhenliaojsf     AS ZHENLIAOJSF,
       p.zhenliaojsfdm   AS ZHENLIAOJSFDM,
       p.zhenliaojsfmc   AS ZHENLIAOJSFMC,
       p.zhenliaojsfgldm AS ZHENLIAOJSFGLDM,
       p.zhenliaojsfglmc AS ZHENLIAOJSFGLMC,
       p.keishitspb      AS KEISHITSPB
  FROM mz_yizhoupb p
 CROSS JOIN LATERAL (
       SELECT CASE WHEN coalesce(p.swxh, '0') IN ('', '0') THEN 0
                   ELSE cardinality(array_remove(string_to_array(p.swxh, '^'), '')) END AS swzs,
              CASE WHEN coalesce(p.xwxh, '0') IN ('', '0') THEN 0
                   ELSE cardinality(array_remove(string_to_array(p.xwxh, '^'), '')) END AS xwzs,
              current_date + ((p.yizhouxq - extract(isodow FROM current_date)::integer + 6) % 7) + 1 AS rq
       ) s;

-- Day schedule: counts (-1 closed) and the slots left on its date; the rest from its week row.
CREATE VIEW v_yiyuandtpbxx_mcp AS
SELECT d.dangtianpbid AS DANGTIANPBID,
       d.yizhoupbid   AS YIZHOUPBID,
       to_char(d.dangtianpbrq, 'yyyy-mm-dd hh24:mi:ss') AS DANGTIANPBRQ,
       p.yizhoupblbdm AS DANGTIANPBLBDM,
       p.guahaokswzmc AS GUAHAOKSWZMC,
       p.keshidm      AS DANGTIANKSDM,
       p.keshimc      AS DANGTIANKSMC,
       p.yishengdm    AS DANGTIANYSDM,
       p.yishengxm    AS DANGTIANYSXM,
       d.swxh         AS DANGTIANSWXH,
       d.xwxh         AS DANGTIANXWXH,
       CASE WHEN d.swxh < 0 THEN 0
            ELSE greatest(d.swxh - (SELECT count(*) FROM v_haoyuanzy z
                                     WHERE z.paibanid = d.yizhoupbid AND z.rq = d.dangtianpbrq AND z.bc = 1), 0)
       END::integer   AS SHANGWUHYSYS,
       CASE WHEN d.xwxh < 0 THEN 0
            ELSE greatest(d.xwxh - (SELECT count(*) FROM v_haoyuanzy z
                                     WHERE z.paibanid = d.yizhoupbid AND z.rq = d.dangtianpbrq AND z.bc = 2), 0)
       END::integer   AS XIAWUHYSYS,
       p.zhenliaofei     AS ZHENLIAOFEI,
       p.zhenliaofeidm   AS ZHENLIAOFEIDM,
       p.zhenliaofeimc   AS ZHENLIAOFEIMC,
       p.zhenliaofeigldm AS ZHENLIAOFEIGLDM,
       p.zhenliaofeiglmc AS ZHENLIAOFEIGLMC,
       p.zhenliaojsf     AS ZHENLIAOJSF,
       p.zhenliaojsfdm   AS ZHENLIAOJSFDM,
       p.zhenliaojsfmc   AS ZHENLIAOJSFMC,
       p.zhenliaojsfgldm AS ZHENLIAOJSFGLDM,
       p.zhenliaojsfglmc AS ZHENLIAOJSFGLMC,
       p.keishitspb      AS KEISHITSPB
  FROM mz_dangtianpb d
  JOIN mz_yizhoupb p ON p.yizhoupbid = d.yizhoupbid;

-- Every slot of every week schedule.
CREATE VIEW v_yiyuanghhyxx_mcp AS
SELECT p.yizhoupbid  AS YIZHOUPBID,
       p.keshidm     AS YIZHOUKSDM,
       p.yishengdm   AS YIZHOUYSDM,
       l.bc::text    AS GUAHAOBC,
       l.xh::numeric AS GUAHAOXH,
       p.jiuzhensjd  AS JIUZHENSJD,
       '2'::text     AS PAIBANLX,
       1             AS YUYUELXDM
  FROM mz_yizhoupb p
 CROSS JOIN LATERAL (
       SELECT 1 AS bc, x AS xh FROM unnest(string_to_array(p.swxh, '^')) x WHERE x ~ '^[0-9]+$' AND x <> '0'
       UNION ALL
       SELECT 2, x FROM unnest(string_to_array(p.xwxh, '^')) x WHERE x ~ '^[0-9]+$' AND x <> '0'
       ) l;

-- Taken slots (bookings and registrations) with their visit time.
CREATE VIEW v_yguahaohyxx_mcp AS
SELECT z.rq + CASE z.bc WHEN 1 THEN time '08:00' ELSE time '14:00' END AS JIUZHENSJ,
       z.xh        AS GUAHAOXH,
       z.bc::numeric AS GUAHAOBC,
       z.paibanid  AS PAIBANID,
       z.yishengdm AS GUAHAOYSGH,
       z.keshidm   AS GUAHAOKSDM,
       z.bingrenid AS BINGRENID
  FROM v_haoyuanzy z;

-- Used slots with the patient's card and ID number.
CREATE VIEW v_guahaoysyhyxx_mcp AS
SELECT z.rq::timestamp    AS HAOYUANSYRQ,
       z.xh               AS HAOYUANSYXH,
       z.bc::text         AS HAOYUANSYSJ,
       z.paibanid         AS PAIBANID,
       z.keshidm          AS PAIBANKSDM,
       z.yishengdm        AS PAIBANYSGH,
       z.guahaolb::text   AS PAIBANGHLB,
       b.jiuzhenkh        AS JIUZHENKH,
       b.shenfenzh        AS ZHENGJIANHM,
       b.xingming         AS BINGRENXM
  FROM v_haoyuanzy z
  JOIN gy_bingrenxx b ON b.bingrenid = z.bingrenid;

-- Bookings by booking number.
CREATE VIEW v_bingrenmzghyyxx_mcp AS
SELECT y.yuyuehao        AS YUYUEHAO,
       y.yuyuexh         AS YUYUEXH,
       y.xingming        AS XINGMING,
       y.zhuangtai       AS ZHUANGTAI,
       y.guahaobc::text  AS YUYUELB,
       y.yizhoupbid      AS PAIBANXH,
       y.yuyuerq::timestamp AS YUYUERQ1,
       y.guahaoxh        AS GUAHAOXH,
       y.bingrenid       AS BINGRENID,
       b.jiuzhenkh       AS JIUZHENKH,
       y.zhengjianhm     AS ZHENGJIANHM,
       y.lianxidh        AS LIANXIDH,
       p.keshidm         AS KESHIDM,
       p.keshimc         AS KESHIMC,
       p.yishengdm       AS YISHENGDM,
       p.yishengxm       AS YISHENGXM,
       y.laiyuan         AS LAIYUAN,
       y.guahaoid::text  AS GUAHAOID,
       y.yuyuesj         AS YUYUESJ
  FROM mz_yuyue y
  JOIN mz_yizhoupb p ON p.yizhoupbid = y.yizhoupbid
  JOIN gy_bingrenxx b ON b.bingrenid = y.bingrenid;

-- Booking list per card.
CREATE VIEW v_yuyuexx_mcp AS
SELECT b.jiuzhenkh       AS JIUZHENKH,
       b.yibaokh         AS YIBAOKH,
       coalesce(y.guahaoid::text, y.yuyuexh) AS JIUZHENJLID,
       coalesce(p.zhenliaofei, 0) + coalesce(p.zhenliaojsf, 0) AS ZHENLIAOFEI,
       y.guahaoid::text  AS GUAHAOID,
       y.guahaoxh        AS GUAHAOXH,
       y.yuyuehao        AS QUHAOMM,
       p.keshidm         AS KESHIDM,
       p.keshimc         AS KESHIMC,
       p.yishengdm       AS YISHENGDM,
       p.yishengxm       AS YISHENGXM,
       b.feiyongxz       AS JIUZHENKLX,
       to_char(y.yuyuerq, 'yyyy-mm-dd') || CASE y.guahaobc WHEN 1 THEN ' 上午' ELSE ' 下午' END
                         AS JIUZHENSJ,
       p.guahaokswzmc    AS JIUZHENDD,
       y.zhuangtai::integer AS ZHUANGTAI,
       y.yuyuexh         AS YUYUEXH,
       y.yuyuerq::timestamp AS YUYUERQ
  FROM mz_yuyue y
  JOIN mz_yizhoupb p ON p.yizhoupbid = y.yizhoupbid
  JOIN gy_bingrenxx b ON b.bingrenid = y.bingrenid;

-- Registrations (with their collected fees).
CREATE VIEW v_bingrenmzghdsxx_mcp AS
SELECT g.guahaoid::text AS GUAHAOID,
       g.bingrenid      AS BINGRENID,
       b.jiuzhenkh      AS JIUZHENKH,
       b.xingming       AS BINGRENXM,
       g.jiuzhenbz      AS JIUZHENBZ,
       g.guahaozfpb     AS GUAHAOZFPB,
       g.guahaothbz     AS GUAHAOTHBZ,
       g.shoufeiid      AS SHOUFEIID,
       g.jiuzhenrq::timestamp AS JIUZHENRQ,
       g.guahaobc       AS GUAHAOBC,
       g.guahaoxh       AS GUAHAOXH,
       g.yizhoupbid     AS YIZHOUPBID,
       g.dangtianpbid   AS DANGTIANPBID,
       g.keshidm        AS KESHIDM,
       g.keshimc        AS KESHIMC,
       g.yishengdm      AS YISHENGDM,
       g.yishengxm      AS YISHENGXM,
       g.zongje         AS ZONGJE,
       g.guahaosj       AS GUAHAOSJ
  FROM mz_guahao1 g
  JOIN gy_bingrenxx b ON b.bingrenid = g.bingrenid;

-- Registration fee lines.
CREATE VIEW v_guahao2_mcp AS
SELECT f.guahaoid::text AS GUAHAOID,
       f.xh             AS XH,
       f.xiangmudj      AS XIANGMUDJ,
       f.shuliang       AS XIANGMUSL,
       f.xiangmugldm    AS XIANGMUGLDM,
       f.xiangmuglmc    AS XIANGMUGLMC,
       f.xiangmudm      AS XIANGMUDM,
       f.xiangmumc      AS XIANGMUMC
  FROM mz_guahao2 f;

-- Patients registered and not yet seen.
CREATE VIEW v_bingrenmzjhxx_mcp AS
SELECT g.guahaoid::text AS GUAHAOID,
       g.guahaosj       AS GUAHAORQ,
       g.jiuzhenrq::timestamp AS JIUZHENRQ,
       g.keshidm        AS KESHIDM,
       g.keshimc        AS KESHIMC,
       g.yishengdm      AS YISHENGDM,
       g.yishengxm      AS YISHENGXM,
       '0'::text        AS FENYUANDM,
       g.guahaobc       AS GUAHAOBC,
       g.guahaoxh       AS GUAHAOXH,
       b.jiuzhenkh      AS JIUZHENKH,
       b.xingming       AS BINGRENXM
  FROM mz_guahao1 g
  JOIN gy_bingrenxx b ON b.bingrenid = g.bingrenid
 WHERE g.jiuzhenbz = 0 AND g.guahaothbz = 0 AND g.guahaozfpb = 0;

-- Visit records: registrations seen by the doctor; JIUZHENJLID is the visit id (JIUZHENXH).
CREATE VIEW v_menzhenjzjl_mcp AS
SELECT g.guahaoid::text AS JIUZHENJLID,
       g.jiuzhenrq + CASE g.guahaobc WHEN 1 THEN time '08:00' ELSE time '14:00' END AS JIUZHENSJ,
       g.keshidm        AS KESHIDM,
       g.keshimc        AS KESHIMC,
       g.yishengdm      AS YISHENGDM,
       g.yishengxm      AS YISHENGMC,
       b.jiuzhenkh      AS JIUZHENKH,
       b.xingming       AS BINGRENXM
  FROM mz_guahao1 g
  JOIN gy_bingrenxx b ON b.bingrenid = g.bingrenid
 WHERE g.jiuzhenbz = 1 AND g.guahaothbz = 0 AND g.guahaozfpb = 0;

-- Exam order headers and lines (all orders, including those collected with a registration).
CREATE VIEW v_bingrenyijik1_mcp AS
SELECT h.yijiid         AS YIJIID,
       h.bingrenid      AS BINGRENID,
       h.guahaoid::text AS GUAHAOID,
       h.jiuzhenxh      AS JIUZHENXH,
       h.shoufeiid      AS SHOUFEIID,
       h.jiaoyilsh      AS JIAOYILSH,
       h.kaidanksdm     AS KAIDANKSDM,
       h.kaidanksmc     AS KAIDANKSMC,
       h.kaidanysdm     AS KAIDANYSDM,
       h.kaidanysmc     AS KAIDANYSMC,
       h.kaidanrq       AS KAIDANRQ,
       h.daishoubz      AS DAISHOUBZ
  FROM mz_yiji1 h
 WHERE h.zuofeibz = 0;

CREATE VIEW v_bingrenyijik2_mcp AS
SELECT l.yijiid       AS YIJIID,
       l.yijimxid     AS YIJIMXID,
       l.requestmode  AS REQUESTMODE,
       l.jine         AS JIESUANJE,
       l.danjia       AS XIANGMUDJ,
       l.shuliang     AS XIANGMUSL,
       l.zhenliaogldm AS XIANGMUGLDM,
       l.zhenliaoglmc AS XIANGMUGLMC,
       l.zhenliaodm   AS XIANGMUDM,
       l.zhenliaomc   AS XIANGMUMC
  FROM mz_yiji2 l
  JOIN mz_yiji1 h ON h.yijiid = l.yijiid
 WHERE h.zuofeibz = 0;

-- Outpatient exam items, one row per line (PKID). SHOUFEIID is numeric here, SHOUFEIBZ 1 once paid.
CREATE VIEW v_bingrenmzyjxx_mcp AS
SELECT l.yijimxid       AS PKID,
       h.yijiid         AS YIJIID,
       h.yuanyijid      AS YUANYIJID,
       h.yijiid         AS YIJISB,
       l.yijimxid       AS YIJIMXID,
       b.jiuzhenkh      AS JIUZHENKH,
       b.xingming       AS BINGRENXM,
       h.bingrenid      AS BINGRENID,
       h.jiuzhenxh      AS JIUZHENXH,
       h.guahaoid::text AS GUAHAOID,
       h.shoufeiid::numeric AS SHOUFEIID,
       CASE WHEN h.shoufeiid IS NULL THEN 0 ELSE 1 END AS SHOUFEIBZ,
       h.xiugaibz       AS XIUGAIBZ,
       h.jiaoyilsh      AS JIAOYILSH,
       h.fenyuandm      AS FENYUANDM,
       h.kaidanksdm     AS KAIDANKSDM,
       h.kaidanksmc     AS KAIDANKSMC,
       h.kaidanysdm     AS KAIDANYSDM,
       h.kaidanysmc     AS KAIDANYSMC,
       h.kaidanrq       AS KAIDANRQ,
       h.zhixingksdm    AS ZHIXINGKSDM,
       h.zhixingksmc    AS ZHIXINGKSMC,
       h.zhixingysdm    AS ZHIXINGYSDM,
       h.zhixingysmc    AS ZHIXINGYSMC,
       h.zhixingrq      AS ZHIXINGRQ,
       l.zhenliaodm     AS ZHENLIAODM,
       l.zhenliaomc     AS ZHENLIAOMC,
       l.zhenliaogldm   AS ZHENLIAOGLDM,
       l.zhenliaoglmc   AS ZHENLIAOGLMC,
       l.zhenliaodw     AS ZHENLIAODW,
       l.taocanylxh     AS TAOCANYLXH,
       l.taocanylmc     AS TAOCANYLMC,
       l.taocanylbm     AS TAOCANYLBM,
       l.taocanylsl     AS TAOCANYLSL,
       l.qiangzhizfbz   AS QIANGZHIZFBZ,
       l.zifubl         AS ZIFUBL,
       l.danjia         AS DANJIA,
       l.shuliang       AS SHULIANG,
       l.jine           AS JINE,
       l.zilije         AS ZILIJE,
       l.zifeije        AS ZIFEIJE,
       l.zifuje         AS ZIFUJE,
       h.linchuangzd    AS LINCHUANGZD,
       h.danjulxdm      AS DANJULXDM,
       h.danjulxmc      AS DANJULXMC,
       h.yingxiangsqdid AS YINGXIANGSQDID,
       l.yangbenlx      AS YANGBENLX,
       l.huayanfl       AS HUAYANFL,
       l.huayandbh      AS HUAYANDBH,
       l.shifoubhhs     AS SHIFOUBHHS
  FROM mz_yiji1 h
  JOIN mz_yiji2 l ON l.yijiid = h.yijiid
  JOIN gy_bingrenxx b ON b.bingrenid = h.bingrenid
 WHERE h.zuofeibz = 0 AND h.daishoubz = 0;

-- Outpatient prescription items, one row per line (PKID). SHOUFEIID numeric, SHOUFEIBZ 1 once paid.
CREATE VIEW v_bingrenmzcfxx_mcp AS
SELECT l.chufangmxid    AS PKID,
       h.chufangid      AS CHUFANGID,
       h.yuanchufangid  AS YUANCHUFANGID,
       l.chufangmxid    AS CHUFANGMXID,
       b.jiuzhenkh      AS JIUZHENKH,
       b.xingming       AS BINGRENXM,
       h.bingrenid      AS BINGRENID,
       h.jiuzhenxh      AS JIUZHENXH,
       h.guahaoid::text AS GUAHAOID,
       h.shoufeiid::numeric AS SHOUFEIID,
       CASE WHEN h.shoufeiid IS NULL THEN 0 ELSE 1 END AS SHOUFEIBZ,
       h.xiugaibz       AS XIUGAIBZ,
       h.fayaopb        AS FAYAOPB,
       h.jiaoyilsh      AS JIAOYILSH,
       h.fenyuandm      AS FENYUANDM,
       h.tiaomah        AS TIAOMAH,
       h.yaopincflx     AS YAOPINCFLX,
       h.kaidanksdm     AS KAIDANKSDM,
       h.kaidanksmc     AS KAIDANKSMC,
       h.kaidanysdm     AS KAIDANYSDM,
       h.kaidanysmc     AS KAIDANYSMC,
       h.kaidanrq       AS KAIDANRQ,
       h.guidingbzbz    AS GUIDINGBZBZ,
       h.waipeicfbz     AS WAIPEICFBZ,
       h.caoyaocfts     AS CAOYAOCFTS,
       h.yishenzt       AS YISHENZT,
       h.pishibz        AS PISHIBZ,
       h.yxjg           AS YXJG,
       l.yaopindm       AS YAOPINDM,
       l.yaopinmc       AS YAOPINMC,
       l.yaopingg       AS YAOPINGG,
       l.yaopinjx       AS YAOPINJX,
       l.yaopingldm     AS YAOPINGLDM,
       l.yaopinglmc     AS YAOPINGLMC,
       l.yaopincddm     AS YAOPINCDDM,
       l.yaopincdmc     AS YAOPINCDMC,
       l.yaopindw       AS YAOPINDW,
       l.baozhuangsl    AS BAOZHUANGSL,
       l.baozhuangdw    AS BAOZHUANGDW,
       l.zuixiaojldw    AS ZUIXIAOJLDW,
       l.danciyl        AS DANCIYL,
       l.yongliangdw    AS YONGLIANGDW,
       l.meitiancs      AS MEITIANCS,
       l.yongyaots      AS YONGYAOTS,
       l.geiyaofs       AS GEIYAOFS,
       l.geiyaofsdm     AS GEIYAOFSDM,
       l.pinlvdm        AS PINLVDM,
       l.pinlvmc        AS PINLVMC,
       l.pinlvxq        AS PINLVXQ,
       l.qiangzhizfbz   AS QIANGZHIZFBZ,
       l.zifubl         AS ZIFUBL,
       l.danjia         AS DANJIA,
       l.shuliang       AS SHULIANG,
       l.jine           AS JINE,
       l.zilije         AS ZILIJE,
       l.zifeije        AS ZIFEIJE,
       l.zifuje         AS ZIFUJE,
       l.yibaobxje      AS YIBAOBXJE,
       l.taocanylxh     AS TAOCANYLXH,
       l.taocanylmc     AS TAOCANYLMC,
       l.taocansl       AS TAOCANSL
  FROM mz_chufang1 h
  JOIN mz_chufang2 l ON l.chufangid = h.chufangid
  JOIN gy_bingrenxx b ON b.bingrenid = h.bingrenid
 WHERE h.zuofeibz = 0;

------------------------------------------------------------------------------------------
-- Registration (shared by PRC_MZ_WEBGH and PRC_GUAHAOZFDS)
------------------------------------------------------------------------------------------
-- Registers a patient on a schedule: P_PAIBANID is a day-schedule id (DANGTIANPBID, its date)
-- or a week-schedule id (YIZHOUPBID, its next date from today on). P_YUYUEXH picks up that
-- booking (its schedule, date, session and slot). P_BC 1 morning, 2 afternoon; P_GUAHAOXH
-- NULL takes the first free slot.
-- Writes mz_guahao1, its fee lines (mz_guahao2) and one collected exam order (mz_yiji1/2).
-- O_ERRMSG is set (and nothing written) when the registration is refused.
CREATE FUNCTION mz_guahao_xinjian(
        p_bingrenid text, p_paibanid text, p_bc integer, p_guahaoxh text, p_yuyuexh text,
        p_caozuoyuan text, p_feiyonglb text, p_feiyongxz text,
        OUT o_errmsg text, OUT o_guahaoid bigint, OUT o_guahaoxh text, OUT o_houzhendd text,
        OUT o_houzhensj text, OUT o_rq date, OUT o_yijiid text, OUT o_zongje numeric,
        OUT o_keshimc text)
    LANGUAGE plpgsql VOLATILE AS $$
DECLARE
    v_br       gy_bingrenxx%ROWTYPE;
    v_pb       mz_yizhoupb%ROWTYPE;
    v_dt       mz_dangtianpb%ROWTYPE;
    v_yy       mz_yuyue%ROWTYPE;
    v_pbid     text;
    v_bc       integer := p_bc;
    v_xh       text := p_guahaoxh;
    v_xhnum    numeric;
    v_liebiao  text;
BEGIN
    SELECT * INTO v_br FROM gy_bingrenxx WHERE bingrenid = p_bingrenid;
    IF NOT FOUND THEN
        o_errmsg := '病人[' || coalesce(p_bingrenid, '') || ']不存在';
        RETURN;
    END IF;

    IF p_yuyuexh IS NOT NULL THEN
        SELECT * INTO v_yy FROM mz_yuyue WHERE yuyuexh = p_yuyuexh FOR UPDATE;
        IF NOT FOUND THEN
            o_errmsg := '预约[' || p_yuyuexh || ']不存在';
            RETURN;
        ELSIF v_yy.zhuangtai = '1' THEN
            o_errmsg := '预约[' || p_yuyuexh || ']已取号';
            RETURN;
        ELSIF v_yy.zhuangtai <> '0' THEN
            o_errmsg := '预约[' || p_yuyuexh || ']已取消';
            RETURN;
        END IF;
        -- the booking fixes schedule and date; P_PAIBANID must name its week or day schedule
        v_pbid := v_yy.yizhoupbid;
        o_rq := v_yy.yuyuerq;
        SELECT * INTO v_dt FROM mz_dangtianpb WHERE yizhoupbid = v_pbid AND dangtianpbrq = o_rq;
        IF p_paibanid IS DISTINCT FROM v_pbid AND p_paibanid IS DISTINCT FROM v_dt.dangtianpbid THEN
            o_errmsg := '预约[' || p_yuyuexh || ']不属于排班[' || coalesce(p_paibanid, '') || ']';
            RETURN;
        END IF;
    ELSE
        SELECT * INTO v_dt FROM mz_dangtianpb WHERE dangtianpbid = p_paibanid;
        IF FOUND THEN
            v_pbid := v_dt.yizhoupbid;
            o_rq := v_dt.dangtianpbrq;
        ELSE
            -- a week schedule: its next date from today on
            SELECT yizhoupbid, current_date + ((yizhouxq - extract(isodow FROM current_date)::integer + 7) % 7)
              INTO v_pbid, o_rq
              FROM mz_yizhoupb WHERE yizhoupbid = p_paibanid;
            IF NOT FOUND THEN
                o_errmsg := '排班[' || coalesce(p_paibanid, '') || ']不存在';
                RETURN;
            END IF;
            SELECT * INTO v_dt FROM mz_dangtianpb WHERE yizhoupbid = v_pbid AND dangtianpbrq = o_rq;
        END IF;
    END IF;
    -- one registration at a time per schedule
    SELECT * INTO v_pb FROM mz_yizhoupb WHERE yizhoupbid = v_pbid FOR UPDATE;
    IF p_yuyuexh IS NOT NULL THEN
        v_bc := v_yy.guahaobc;
        v_xh := v_yy.guahaoxh;
    END IF;
    IF v_bc IS NULL OR v_bc NOT IN (1, 2) THEN
        o_errmsg := '上下午标志有误';
        RETURN;
    END IF;
    IF o_rq < current_date THEN
        o_errmsg := '就诊日期' || to_char(o_rq, 'yyyy-mm-dd') || '已过';
        RETURN;
    END IF;
    IF extract(isodow FROM o_rq) <> v_pb.yizhouxq THEN
        o_errmsg := '排班[' || v_pbid || ']在' || to_char(o_rq, 'yyyy-mm-dd') || '不出诊';
        RETURN;
    END IF;
    IF v_dt.dangtianpbid IS NOT NULL AND (CASE v_bc WHEN 1 THEN v_dt.swxh ELSE v_dt.xwxh END) < 0 THEN
        o_errmsg := '该日期' || CASE v_bc WHEN 1 THEN '上午' ELSE '下午' END || '已停诊';
        RETURN;
    END IF;
    v_liebiao := CASE v_bc WHEN 1 THEN v_pb.swxh ELSE v_pb.xwxh END;
    IF coalesce(v_liebiao, '0') IN ('', '0') THEN
        o_errmsg := '该排班' || CASE v_bc WHEN 1 THEN '上午' ELSE '下午' END || '不出诊';
        RETURN;
    END IF;

    IF v_xh IS NULL THEN
        SELECT u.x INTO v_xh
          FROM unnest(string_to_array(v_liebiao, '^')) WITH ORDINALITY AS u(x, n)
         WHERE u.x <> ''
           AND NOT EXISTS (SELECT 1 FROM v_haoyuanzy z
                            WHERE z.paibanid = v_pbid AND z.rq = o_rq AND z.bc = v_bc AND z.xh = u.x)
         ORDER BY u.n
         LIMIT 1;
        IF v_xh IS NULL THEN
            o_errmsg := '该排班' || to_char(o_rq, 'yyyy-mm-dd') || CASE v_bc WHEN 1 THEN '上午' ELSE '下午' END || '号源已满';
            RETURN;
        END IF;
    ELSE
        IF NOT v_xh = ANY (string_to_array(v_liebiao, '^')) THEN
            o_errmsg := '挂号序号[' || v_xh || ']不在该排班号源内';
            RETURN;
        END IF;
        IF EXISTS (SELECT 1 FROM v_haoyuanzy z
                    WHERE z.paibanid = v_pbid AND z.rq = o_rq AND z.bc = v_bc AND z.xh = v_xh
                      AND NOT (z.laiyuanlx = 'YY' AND z.jiluid IS NOT DISTINCT FROM p_yuyuexh)) THEN
            o_errmsg := '挂号序号[' || v_xh || ']已被占用';
            RETURN;
        END IF;
    END IF;

    v_xhnum := CASE WHEN v_xh ~ '^[0-9]+$' THEN v_xh::numeric END;
    SELECT h.kaishisj || '-' || h.jieshusj INTO o_houzhensj
      FROM v_houzhensj_mcp h
     WHERE h.keshiid = v_pb.keshidm AND h.yishengid IS NOT DISTINCT FROM v_pb.yishengdm
       AND h.shangxiawbz = v_bc AND v_xhnum BETWEEN h.qishighxh AND h.jieshughxh
     ORDER BY h.qishighxh
     LIMIT 1;
    o_houzhensj := coalesce(o_houzhensj, CASE v_bc WHEN 1 THEN '08:00-12:00' ELSE '14:00-17:30' END);
    o_houzhendd := v_pb.guahaokswzmc;
    o_guahaoxh := v_xh;
    o_keshimc := v_pb.keshimc;
    o_guahaoid := fun_gy_getorder('', 'MZ_GUAHAO1', 0)::bigint;

    INSERT INTO mz_guahao1 (guahaoid, bingrenid, yizhoupbid, dangtianpbid, yuyuexh, jiuzhenrq, guahaobc,
                            guahaoxh, keshidm, keshimc, yishengdm, yishengxm, feiyonglb, feiyongxz,
                            houzhendd, houzhensj, caozuoyuan)
    VALUES (o_guahaoid, v_br.bingrenid, v_pbid, v_dt.dangtianpbid, p_yuyuexh, o_rq, v_bc,
            v_xh, v_pb.keshidm, v_pb.keshimc, v_pb.yishengdm, v_pb.yishengxm,
            coalesce(p_feiyonglb, v_br.feiyonglb), coalesce(p_feiyongxz, v_br.feiyongxz),
            o_houzhendd, o_houzhensj, p_caozuoyuan);

    INSERT INTO mz_guahao2 (guahaoid, xh, xiangmudm, xiangmumc, xiangmugldm, xiangmuglmc, xiangmudj, shuliang)
    SELECT o_guahaoid, f.xh, f.dm, f.mc, f.gldm, f.glmc, f.dj, 1
      FROM (VALUES (1, v_pb.zhenliaofeidm, v_pb.zhenliaofeimc, v_pb.zhenliaofeigldm, v_pb.zhenliaofeiglmc, v_pb.zhenliaofei),
                   (2, v_pb.zhenliaojsfdm, v_pb.zhenliaojsfmc, v_pb.zhenliaojsfgldm, v_pb.zhenliaojsfglmc, v_pb.zhenliaojsf)
           ) AS f(xh, dm, mc, gldm, glmc, dj)
     WHERE coalesce(f.dj, 0) > 0;
    SELECT coalesce(sum(xiangmudj * shuliang), 0) INTO o_zongje FROM mz_guahao2 WHERE guahaoid = o_guahaoid;
    UPDATE mz_guahao1 SET zongje = o_zongje WHERE guahaoid = o_guahaoid;

    IF EXISTS (SELECT 1 FROM mz_guahao2 WHERE guahaoid = o_guahaoid) THEN
        o_yijiid := fun_gy_getorder('', 'MZ_YIJI1', 0);
        INSERT INTO mz_yiji1 (yijiid, yuanyijid, bingrenid, guahaoid, jiuzhenxh, daishoubz,
                              kaidanksdm, kaidanksmc, kaidanysdm, kaidanysmc, kaidanrq,
                              zhixingksdm, zhixingksmc, danjulxdm, danjulxmc)
        VALUES (o_yijiid, o_yijiid, v_br.bingrenid, o_guahaoid, o_guahaoid::text, 1,
                v_pb.keshidm, v_pb.keshimc, v_pb.yishengdm, v_pb.yishengxm, LOCALTIMESTAMP(0),
                v_pb.keshidm, v_pb.keshimc, '1', '挂号代收');
        INSERT INTO mz_yiji2 (yijimxid, yijiid, zhenliaodm, zhenliaomc, zhenliaogldm, zhenliaoglmc,
                              zhenliaodw, danjia, shuliang, jine)
        SELECT fun_gy_getorder('', 'MZ_YIJI2', 0), o_yijiid, f.xiangmudm, f.xiangmumc, f.xiangmugldm,
               f.xiangmuglmc, '次', f.xiangmudj, f.shuliang, f.xiangmudj * f.shuliang
          FROM mz_guahao2 f
         WHERE f.guahaoid = o_guahaoid
         ORDER BY f.xh;
    END IF;

    IF p_yuyuexh IS NOT NULL THEN
        UPDATE mz_yuyue SET zhuangtai = '1', guahaoid = o_guahaoid, quhaosj = LOCALTIMESTAMP(0)
         WHERE yuyuexh = p_yuyuexh;
    END IF;
END $$;

------------------------------------------------------------------------------------------
-- PKG_MZ_YUYUE
------------------------------------------------------------------------------------------
-- Submit a booking. PRM_JIAOYIZFC is the 29-field '|' string of YuYueGH:
-- [0] BINGRENID (empty: new patient from [3] name, [5] ID number, [28] phone), [18] 'S'
-- (morning) or 'X' (afternoon) + YIZHOUPBID, [19] source type, [20] visit date yyyy-MM-dd,
-- [21] type, [22] channel, [23] slot number (empty: first free), [26] operator, [28] phone.
-- Answer: 'OK|<YUYUEHAO>|<YUYUEXH>|<GUAHAOXH>|<JIUZHENKH>', or an error text (APPCODE -1).
CREATE PROCEDURE pkg_mz_yuyue.prc_gy_tijiaoyuyuexx(
        prm_jiaoyizfc text, INOUT prm_appcode integer, INOUT prm_databuffer text)
    LANGUAGE plpgsql AS $$
DECLARE
    f          text[];
    v_br       gy_bingrenxx%ROWTYPE;
    v_pb       mz_yizhoupb%ROWTYPE;
    v_xingming text;
    v_sfzh     text;
    v_dianhua  text;
    v_changci  text;
    v_pbid     text;
    v_bc       integer;
    v_rq       date;
    v_xh       text;
    v_liebiao  text;
    v_yuyuexh  text;
    v_yuyuehao text;
    v_csrq     timestamp;
BEGIN
    prm_appcode := -1;
    f := string_to_array(coalesce(prm_jiaoyizfc, ''), '|');
    IF cardinality(f) < 29 THEN
        prm_databuffer := '预约信息格式有误,应为29个字段';
        RETURN;
    END IF;
    v_xingming := nullif(trim(f[4]), '');
    v_sfzh := nullif(trim(f[6]), '');
    v_dianhua := coalesce(nullif(trim(f[29]), ''), nullif(trim(f[18]), ''));
    v_changci := upper(coalesce(trim(f[19]), ''));

    -- schedule and session
    IF left(v_changci, 1) = 'S' THEN
        v_bc := 1;
    ELSIF left(v_changci, 1) = 'X' THEN
        v_bc := 2;
    ELSE
        prm_databuffer := '场次[' || v_changci || ']有误,应为S或X加排班ID';
        RETURN;
    END IF;
    v_pbid := substr(trim(f[19]), 2);
    SELECT * INTO v_pb FROM mz_yizhoupb WHERE yizhoupbid = v_pbid FOR UPDATE;
    IF NOT FOUND THEN
        prm_databuffer := '排班[' || v_pbid || ']不存在';
        RETURN;
    END IF;
    BEGIN
        v_rq := trim(f[21])::date;
    EXCEPTION WHEN others THEN
        v_rq := NULL;
    END;
    IF v_rq IS NULL THEN
        prm_databuffer := '就诊日期[' || coalesce(f[21], '') || ']有误';
        RETURN;
    ELSIF v_rq < current_date THEN
        prm_databuffer := '就诊日期' || to_char(v_rq, 'yyyy-mm-dd') || '已过';
        RETURN;
    ELSIF extract(isodow FROM v_rq) <> v_pb.yizhouxq THEN
        prm_databuffer := '排班[' || v_pbid || ']在' || to_char(v_rq, 'yyyy-mm-dd') || '不出诊';
        RETURN;
    END IF;
    IF EXISTS (SELECT 1 FROM mz_dangtianpb d
                WHERE d.yizhoupbid = v_pbid AND d.dangtianpbrq = v_rq
                  AND CASE v_bc WHEN 1 THEN d.swxh ELSE d.xwxh END < 0) THEN
        prm_databuffer := '该日期' || CASE v_bc WHEN 1 THEN '上午' ELSE '下午' END || '已停诊';
        RETURN;
    END IF;

    -- slot
    v_liebiao := CASE v_bc WHEN 1 THEN v_pb.swxh ELSE v_pb.xwxh END;
    IF coalesce(v_liebiao, '0') IN ('', '0') THEN
        prm_databuffer := '该排班' || CASE v_bc WHEN 1 THEN '上午' ELSE '下午' END || '不出诊';
        RETURN;
    END IF;
    v_xh := nullif(trim(f[24]), '');
    IF v_xh IS NULL THEN
        SELECT u.x INTO v_xh
          FROM unnest(string_to_array(v_liebiao, '^')) WITH ORDINALITY AS u(x, n)
         WHERE u.x <> ''
           AND NOT EXISTS (SELECT 1 FROM v_haoyuanzy z
                            WHERE z.paibanid = v_pbid AND z.rq = v_rq AND z.bc = v_bc AND z.xh = u.x)
         ORDER BY u.n
         LIMIT 1;
        IF v_xh IS NULL THEN
            prm_databuffer := '该排班' || to_char(v_rq, 'yyyy-mm-dd') || '号源已满';
            RETURN;
        END IF;
    ELSIF NOT v_xh = ANY (string_to_array(v_liebiao, '^')) THEN
        prm_databuffer := '挂号序号[' || v_xh || ']不在该排班号源内';
        RETURN;
    ELSIF EXISTS (SELECT 1 FROM v_haoyuanzy z
                   WHERE z.paibanid = v_pbid AND z.rq = v_rq AND z.bc = v_bc AND z.xh = v_xh) THEN
        prm_databuffer := '挂号序号[' || v_xh || ']已被预约';
        RETURN;
    END IF;

    -- patient
    IF nullif(trim(f[1]), '') IS NOT NULL THEN
        SELECT * INTO v_br FROM gy_bingrenxx WHERE bingrenid = trim(f[1]);
        IF NOT FOUND THEN
            prm_databuffer := '病人[' || trim(f[1]) || ']不存在';
            RETURN;
        END IF;
    ELSE
        IF v_xingming IS NULL THEN
            prm_databuffer := '新建病人必须有姓名';
            RETURN;
        END IF;
        IF v_sfzh IS NOT NULL THEN
            SELECT * INTO v_br FROM gy_bingrenxx
             WHERE shenfenzh = v_sfzh AND xingming = v_xingming AND zuofeibz = 0
             ORDER BY bingrenid LIMIT 1;
        END IF;
        IF v_br.bingrenid IS NULL THEN
            IF v_sfzh ~ '^[0-9]{6}(19|20)[0-9]{6}' THEN
                BEGIN
                    v_csrq := to_timestamp(substr(v_sfzh, 7, 8), 'YYYYMMDD')::timestamp;
                EXCEPTION WHEN others THEN
                    v_csrq := NULL;
                END;
            END IF;
            INSERT INTO gy_bingrenxx (bingrenid, jiuzhenkh, xingming, shenfenzh, xingbiedm, xingbie,
                                      chushenrq, lianxidh)
            VALUES (fun_gy_getorder('', 'GY_BINGRENXX', 0), fun_gy_getorder('', 'GY_JIUZHENKH', 0),
                    v_xingming, v_sfzh,
                    CASE WHEN v_sfzh ~ '^[0-9]{17}[0-9Xx]$'
                         THEN CASE WHEN substr(v_sfzh, 17, 1)::integer % 2 = 1 THEN '1' ELSE '2' END END,
                    CASE WHEN v_sfzh ~ '^[0-9]{17}[0-9Xx]$'
                         THEN CASE WHEN substr(v_sfzh, 17, 1)::integer % 2 = 1 THEN '男' ELSE '女' END END,
                    v_csrq, v_dianhua)
            RETURNING * INTO v_br;
        END IF;
    END IF;

    v_yuyuexh := fun_gy_getorder('', 'MZ_YUYUE', 0);
    v_yuyuehao := fun_gy_getorder('', 'MZ_YUYUEHAO', 0);
    INSERT INTO mz_yuyue (yuyuexh, yuyuehao, bingrenid, xingming, zhengjianhm, lianxidh, yizhoupbid,
                          yuyuerq, guahaobc, guahaoxh, haoyuanlx, guahaolx, laiyuan, caozuoyuan)
    VALUES (v_yuyuexh, v_yuyuehao, v_br.bingrenid, coalesce(v_xingming, v_br.xingming),
            coalesce(v_sfzh, v_br.shenfenzh), coalesce(v_dianhua, v_br.lianxidh), v_pbid,
            v_rq, v_bc, v_xh, nullif(trim(f[20]), ''), nullif(trim(f[22]), ''),
            nullif(trim(f[23]), ''), nullif(trim(f[27]), ''));

    prm_appcode := 1;
    prm_databuffer := 'OK|' || v_yuyuehao || '|' || v_yuyuexh || '|' || v_xh || '|' || coalesce(v_br.jiuzhenkh, '');
END $$;

-- Cancel a booking by its booking number; the slot is free again.
CREATE PROCEDURE pkg_mz_yuyue.prc_gy_quxiaoyy(
        prm_yuyuehao text, INOUT prm_appcode integer, INOUT prm_databuffer text)
    LANGUAGE plpgsql AS $$
DECLARE
    v_yy mz_yuyue%ROWTYPE;
BEGIN
    prm_appcode := -1;
    SELECT * INTO v_yy FROM mz_yuyue WHERE yuyuehao = prm_yuyuehao FOR UPDATE;
    IF NOT FOUND THEN
        prm_databuffer := '预约[' || coalesce(prm_yuyuehao, '') || ']不存在';
        RETURN;
    ELSIF v_yy.zhuangtai = '1' THEN
        prm_databuffer := '预约[' || prm_yuyuehao || ']已取号,不能取消';
        RETURN;
    ELSIF v_yy.zhuangtai = '-1' THEN
        prm_databuffer := '预约[' || prm_yuyuehao || ']已取消';
        RETURN;
    END IF;
    UPDATE mz_yuyue SET zhuangtai = '-1', quxiaosj = LOCALTIMESTAMP(0) WHERE yuyuexh = v_yy.yuyuexh;
    prm_appcode := 1;
    prm_databuffer := 'OK|' || prm_yuyuehao;
END $$;

------------------------------------------------------------------------------------------
-- PKG_GY_WEBJK
------------------------------------------------------------------------------------------
-- Paid registration (same-day with a DANGTIANPBID, or booking pick-up with the booking's
-- YIZHOUPBID and PRM_YUYUEID = YUYUEXH). PRM_SHANGXIAWBZ 0 morning, 1 afternoon.
-- Answer: 'GUAHAOXH|HOUZHENDD|HOUZHENSJ|JIUZHENRQ|SHOUFEIID|YIJIID|ZONGJE|KESHIMC|GUAHAOID'.
CREATE PROCEDURE pkg_gy_webjk.prc_mz_webgh(
        prm_yuanquid text, prm_yingyongid text, prm_bingrenid text, prm_feiyonglb text,
        prm_feiyongxz text, prm_shoufeiren text, prm_zhifufsid text, prm_jine numeric,
        prm_gongzuozid text, prm_paibanid text, prm_shangxiawbz integer, prm_yuyueid text,
        prm_yuyuelx text, prm_guahaoxh text, prm_jiaoyiliushuihao text,
        INOUT prm_appcode integer, INOUT prm_databuffer text)
    LANGUAGE plpgsql AS $$
DECLARE
    r           record;
    v_shoufeiid text;
BEGIN
    prm_appcode := -1;
    SELECT * INTO r
      FROM mz_guahao_xinjian(prm_bingrenid, prm_paibanid,
                             CASE prm_shangxiawbz WHEN 0 THEN 1 WHEN 1 THEN 2 END,
                             prm_guahaoxh, prm_yuyueid, prm_shoufeiren, prm_feiyonglb, prm_feiyongxz);
    IF r.o_errmsg IS NOT NULL THEN
        prm_databuffer := r.o_errmsg;
        RETURN;
    END IF;

    v_shoufeiid := fun_gy_getorder('', 'MZ_SHOUFEI1', 0);
    UPDATE mz_guahao1 SET shoufeiid = v_shoufeiid, zhifufs = prm_zhifufsid WHERE guahaoid = r.o_guahaoid;
    INSERT INTO gy_zhanghujymx (zhanghujymxid, yuanquid, yingyongid, jiaoyije, caozuosj, caozuoyuan,
                                zifu6, zhifufs, guahaobz, yewulx, tuifeibz, zuofeibz, shoufeiid,
                                menzhenid, jiaoyilsh)
    VALUES (fun_gy_getorder('', 'GY_ZHANGHUJYMX', 10), prm_yuanquid, prm_yingyongid,
            coalesce(prm_jine, r.o_zongje), LOCALTIMESTAMP(0), prm_shoufeiren, prm_jiaoyiliushuihao,
            prm_zhifufsid, 1, '挂号', 0, 0, v_shoufeiid, r.o_guahaoid::text, prm_jiaoyiliushuihao);

    prm_appcode := 1;
    prm_databuffer := r.o_guahaoxh || '|' || coalesce(r.o_houzhendd, '') || '|' || r.o_houzhensj || '|'
                      || to_char(r.o_rq, 'yyyy-mm-dd') || '|' || v_shoufeiid || '|'
                      || coalesce(r.o_yijiid, '') || '|' || r.o_zongje || '|'
                      || coalesce(r.o_keshimc, '') || '|' || r.o_guahaoid;
END $$;

-- Next serial for a table name (e.g. 'MZ_JIAOYILSH').
CREATE PROCEDURE pkg_gy_webjk.prc_gy_getorder(
        parm_yuanquid text, parm_biaoming text, INOUT prm_appcode integer, INOUT prm_databuffer text)
    LANGUAGE plpgsql AS $$
BEGIN
    IF nullif(trim(parm_biaoming), '') IS NULL THEN
        prm_appcode := -1;
        prm_databuffer := '表名不能为空';
        RETURN;
    END IF;
    prm_appcode := 1;
    prm_databuffer := fun_gy_getorder(parm_yuanquid, trim(parm_biaoming), 0);
END $$;

-- Settle every unpaid prescription and exam order carrying PRM_JIAOYILSH: one SHOUFEIID for
-- them all and a charge row in gy_zhanghujymx. Answer 'OK|<SHOUFEIID>|<rows>|<amount>'.
CREATE PROCEDURE pkg_gy_webjk.prc_mz_webjs(
        prm_yuanquid text, prm_yingyongid text, prm_bingrenid text, prm_feiyonglb text,
        prm_feiyongxz text, prm_shoufeiren text, prm_jiaoyilsh text, prm_zhifufsid text,
        prm_jine numeric, prm_gongzuozid text, prm_rowcount integer,
        INOUT prm_appcode integer, INOUT prm_databuffer text)
    LANGUAGE plpgsql AS $$
DECLARE
    v_cf        integer;
    v_yj        integer;
    v_zongje    numeric;
    v_shoufeiid text;
BEGIN
    prm_appcode := -1;
    IF coalesce(prm_rowcount, 0) <= 0 THEN
        prm_databuffer := '没有需要结算的费用明细';
        RETURN;
    END IF;
    IF prm_jiaoyilsh IS NULL THEN
        prm_databuffer := '交易流水号不能为空';
        RETURN;
    END IF;

    PERFORM 1 FROM mz_chufang1
      WHERE jiaoyilsh = prm_jiaoyilsh AND shoufeiid IS NULL AND zuofeibz = 0
        AND (prm_bingrenid IS NULL OR bingrenid = prm_bingrenid)
      FOR UPDATE;
    GET DIAGNOSTICS v_cf = ROW_COUNT;
    PERFORM 1 FROM mz_yiji1
      WHERE jiaoyilsh = prm_jiaoyilsh AND shoufeiid IS NULL AND zuofeibz = 0
        AND (prm_bingrenid IS NULL OR bingrenid = prm_bingrenid)
      FOR UPDATE;
    GET DIAGNOSTICS v_yj = ROW_COUNT;
    IF v_cf + v_yj = 0 THEN
        prm_databuffer := '交易流水号[' || prm_jiaoyilsh || ']没有未收费的处方或医技';
        RETURN;
    END IF;

    SELECT coalesce((SELECT sum(l.jine) FROM mz_chufang2 l JOIN mz_chufang1 h ON h.chufangid = l.chufangid
                      WHERE h.jiaoyilsh = prm_jiaoyilsh AND h.shoufeiid IS NULL AND h.zuofeibz = 0
                        AND (prm_bingrenid IS NULL OR h.bingrenid = prm_bingrenid)), 0)
         + coalesce((SELECT sum(l.jine) FROM mz_yiji2 l JOIN mz_yiji1 h ON h.yijiid = l.yijiid
                      WHERE h.jiaoyilsh = prm_jiaoyilsh AND h.shoufeiid IS NULL AND h.zuofeibz = 0
                        AND (prm_bingrenid IS NULL OR h.bingrenid = prm_bingrenid)), 0)
      INTO v_zongje;

    v_shoufeiid := fun_gy_getorder('', 'MZ_SHOUFEI1', 0);
    UPDATE mz_chufang1 SET shoufeiid = v_shoufeiid
     WHERE jiaoyilsh = prm_jiaoyilsh AND shoufeiid IS NULL AND zuofeibz = 0
       AND (prm_bingrenid IS NULL OR bingrenid = prm_bingrenid);
    UPDATE mz_yiji1 SET shoufeiid = v_shoufeiid
     WHERE jiaoyilsh = prm_jiaoyilsh AND shoufeiid IS NULL AND zuofeibz = 0
       AND (prm_bingrenid IS NULL OR bingrenid = prm_bingrenid);
    INSERT INTO gy_zhanghujymx (zhanghujymxid, yuanquid, yingyongid, jiaoyije, caozuosj, caozuoyuan,
                                zhifufs, guahaobz, yewulx, tuifeibz, zuofeibz, shoufeiid, jiaoyilsh)
    VALUES (fun_gy_getorder('', 'GY_ZHANGHUJYMX', 10), prm_yuanquid, prm_yingyongid, prm_jine,
            LOCALTIMESTAMP(0), prm_shoufeiren, prm_zhifufsid, 0, '消费', 0, 0, v_shoufeiid, prm_jiaoyilsh);

    prm_appcode := 1;
    prm_databuffer := 'OK|' || v_shoufeiid || '|' || (v_cf + v_yj) || '|' || v_zongje;
END $$;

------------------------------------------------------------------------------------------
-- PKG_GY_YPTJS
------------------------------------------------------------------------------------------
-- Cancel a registration: 'GUAHAOID|...|operator|...'. Voids its collected exam orders,
-- frees the slot and writes a refund row for its charge.
CREATE PROCEDURE pkg_gy_yptjs.prc_dsf_guahaoth(
        prm_msg text, INOUT prm_appcode integer, INOUT prm_outbuffer text)
    LANGUAGE plpgsql AS $$
DECLARE
    v_id   text := trim(split_part(coalesce(prm_msg, ''), '|', 1));
    v_czy  text := nullif(trim(split_part(coalesce(prm_msg, ''), '|', 3)), '');
    v_gh   mz_guahao1%ROWTYPE;
    v_jymx gy_zhanghujymx%ROWTYPE;
BEGIN
    prm_appcode := -1;
    IF v_id !~ '^[0-9]{1,18}$' THEN
        prm_outbuffer := '挂号ID[' || v_id || ']有误';
        RETURN;
    END IF;
    SELECT * INTO v_gh FROM mz_guahao1 WHERE guahaoid = v_id::bigint FOR UPDATE;
    IF NOT FOUND THEN
        prm_outbuffer := '挂号记录[' || v_id || ']不存在';
        RETURN;
    ELSIF v_gh.guahaothbz = 1 OR v_gh.guahaozfpb = 1 THEN
        prm_outbuffer := '挂号记录[' || v_id || ']已退号';
        RETURN;
    ELSIF v_gh.jiuzhenbz = 1 THEN
        prm_outbuffer := '挂号记录[' || v_id || ']已就诊,不允许退号';
        RETURN;
    END IF;
    IF EXISTS (SELECT 1 FROM mz_yiji1 WHERE guahaoid = v_gh.guahaoid AND zuofeibz = 0 AND shoufeiid IS NOT NULL) THEN
        prm_outbuffer := '挂号记录[' || v_id || ']的代收费用已收费,请先退费';
        RETURN;
    END IF;
    IF EXISTS (SELECT 1 FROM mz_yiji2 l JOIN mz_yiji1 h ON h.yijiid = l.yijiid
                WHERE h.guahaoid = v_gh.guahaoid AND h.zuofeibz = 0 AND l.requestmode = '1') THEN
        prm_outbuffer := '挂号记录[' || v_id || ']的检查/检验已做,不允许退号';
        RETURN;
    END IF;

    UPDATE mz_guahao1 SET guahaothbz = 1, tuihaosj = LOCALTIMESTAMP(0) WHERE guahaoid = v_gh.guahaoid;
    UPDATE mz_yiji1 SET zuofeibz = 1 WHERE guahaoid = v_gh.guahaoid AND shoufeiid IS NULL;
    IF v_gh.shoufeiid IS NOT NULL THEN
        SELECT * INTO v_jymx FROM gy_zhanghujymx
         WHERE shoufeiid = v_gh.shoufeiid AND coalesce(tuifeibz, 0) = 0
         ORDER BY zhanghujymxid LIMIT 1;
        INSERT INTO gy_zhanghujymx (zhanghujymxid, yuanquid, yingyongid, jiaoyije, caozuosj, caozuoyuan,
                                    zifu1, zifu2, zhifufs, guahaobz, yewulx, tuifeibz, zuofeibz,
                                    shoufeiid, menzhenid)
        VALUES (fun_gy_getorder('', 'GY_ZHANGHUJYMX', 10), v_jymx.yuanquid, v_jymx.yingyongid,
                -coalesce(v_jymx.jiaoyije, v_gh.zongje), LOCALTIMESTAMP(0), coalesce(v_czy, v_jymx.caozuoyuan),
                v_jymx.zifu1, v_jymx.zifu2, v_jymx.zhifufs, 1, '退号', 1, 0, v_gh.shoufeiid,
                v_gh.guahaoid::text);
    END IF;
    prm_appcode := 1;
    prm_outbuffer := 'OK|' || v_gh.guahaoid;
END $$;

------------------------------------------------------------------------------------------
-- PKG_GY_YINYIJK
------------------------------------------------------------------------------------------
-- Registration whose fees are collected later, from
-- 'BINGRENID|DANGTIANPBID|operator|operator name|0 or 1 session|time|time|card|...'.
-- Answer as PRC_MZ_WEBGH's, without a SHOUFEIID; [5] is the collected exam order's YIJIID.
CREATE PROCEDURE pkg_gy_yinyijk.prc_guahaozfds(
        prm_msg text, INOUT prm_appcode integer, INOUT prm_outbuffer text)
    LANGUAGE plpgsql AS $$
DECLARE
    f text[] := string_to_array(coalesce(prm_msg, ''), '|');
    r record;
BEGIN
    prm_appcode := -1;
    IF cardinality(f) < 5 THEN
        prm_outbuffer := '挂号信息格式有误';
        RETURN;
    END IF;
    SELECT * INTO r
      FROM mz_guahao_xinjian(nullif(trim(f[1]), ''), nullif(trim(f[2]), ''),
                             CASE trim(f[5]) WHEN '0' THEN 1 WHEN '1' THEN 2 END,
                             NULL, NULL, nullif(trim(f[3]), ''), NULL, NULL);
    IF r.o_errmsg IS NOT NULL THEN
        prm_outbuffer := r.o_errmsg;
        RETURN;
    END IF;
    prm_appcode := 1;
    prm_outbuffer := r.o_guahaoxh || '|' || coalesce(r.o_houzhendd, '') || '|' || r.o_houzhensj || '|'
                     || to_char(r.o_rq, 'yyyy-mm-dd') || '||' || coalesce(r.o_yijiid, '') || '|'
                     || r.o_zongje || '|' || coalesce(r.o_keshimc, '') || '|' || r.o_guahaoid;
END $$;

------------------------------------------------------------------------------------------
-- Standalone procedure
------------------------------------------------------------------------------------------
-- Take a prescription's quantities from pharmacy stock (once per prescription).
-- Empty buffer on success, an error text when the prescription is unknown or stock is short.
CREATE PROCEDURE public.prc_ddjy_yaopinpckcxx(prm_chufangid text, INOUT prm_databuffer text)
    LANGUAGE plpgsql AS $$
DECLARE
    v_cf mz_chufang1%ROWTYPE;
    r    record;
BEGIN
    SELECT * INTO v_cf FROM mz_chufang1 WHERE chufangid = prm_chufangid FOR UPDATE;
    IF NOT FOUND THEN
        prm_databuffer := '处方[' || coalesce(prm_chufangid, '') || ']不存在';
        RETURN;
    END IF;
    IF v_cf.kucunbz = 1 THEN
        prm_databuffer := NULL;
        RETURN;
    END IF;
    PERFORM 1 FROM yf_yaopinpckc k
      WHERE k.yaopindm IN (SELECT l.yaopindm FROM mz_chufang2 l WHERE l.chufangid = prm_chufangid)
      FOR UPDATE;
    FOR r IN SELECT l.yaopindm, max(l.yaopinmc) AS yaopinmc, sum(l.shuliang) AS shuliang,
                    (SELECT k.shuliang FROM yf_yaopinpckc k WHERE k.yaopindm = l.yaopindm) AS kucun
               FROM mz_chufang2 l
              WHERE l.chufangid = prm_chufangid
              GROUP BY l.yaopindm
    LOOP
        IF r.kucun IS NULL OR r.kucun < r.shuliang THEN
            prm_databuffer := '药品[' || coalesce(r.yaopinmc, r.yaopindm, '') || ']库存不足,库存'
                              || coalesce(r.kucun, 0) || ',需要' || r.shuliang;
            RETURN;
        END IF;
    END LOOP;
    UPDATE yf_yaopinpckc k SET shuliang = k.shuliang - s.shuliang
      FROM (SELECT yaopindm, sum(shuliang) AS shuliang FROM mz_chufang2
             WHERE chufangid = prm_chufangid GROUP BY yaopindm) s
     WHERE k.yaopindm = s.yaopindm;
    UPDATE mz_chufang1 SET kucunbz = 1 WHERE chufangid = prm_chufangid;
    prm_databuffer := NULL;
END $$;
