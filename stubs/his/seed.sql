-- HIS stand-in: seed data
--
-- A small hospital for the stand-in of the hospital's HIS database (an Oracle database,
-- emulated on PostgreSQL 15): two departments, two doctors and a general clinic with week
-- schedules for every weekday, today's day schedules, three patients, seen visits with
-- unpaid prescriptions and exam items, one paid visit, bookings and one paid registration.
-- Dates are relative to the current date. The ids are listed at the end of this file.

SET client_min_messages = warning;
SET search_path = public, pg_catalog;

------------------------------------------------------------------------------------------
-- Parameters and dictionaries
------------------------------------------------------------------------------------------
INSERT INTO gy_canshu (yingyongid, canshuid, canshuzhi, beizhu) VALUES
    ('23', '门诊收费_门诊收费实收金额精度', '0', '1: 实收金额保留一位小数'),
    ('23', 'ZKCXQ1YLXH', '3001', '真空采血管1医疗序号'),
    ('23', 'JMCXYLXH',   '3002', '静脉采血医疗序号'),
    ('23', 'ZKCXQ2YLXH', '3003', '真空采血管2医疗序号'),
    ('23', 'SAT', '0', '周六是否按节假日'),
    ('23', 'SUN', '0', '周日是否按节假日');

INSERT INTO gy_ylsf (ylxh, ylmc, sfxm, dj, dw) VALUES
    (20,   '诊查费',           20,   NULL, NULL),
    (21,   '挂号费',           21,   NULL, NULL),
    (30,   '材料费',           30,   NULL, NULL),
    (31,   '治疗费',           31,   NULL, NULL),
    (2001, '门诊诊查费',       20,   10,   '次'),
    (2002, '专家挂号费',       21,   15,   '次'),
    (2003, '普通挂号费',       21,   1,    '次'),
    (2004, '节假日专家挂号费', 21,   20,   '次'),
    (2005, '普通门诊诊查费',   20,   5,    '次'),
    (3001, '真空采血管',       30,   0.80, '支'),
    (3002, '静脉采血',         31,   3.00, '次'),
    (3003, '真空采血管(二)',   30,   1.20, '支');

INSERT INTO gh_mzlbk (mzlbxh, mzlbmc, ghf_ylxh) VALUES
    ('1', '普通门诊', 2003),
    ('2', '专家门诊', 2004);

INSERT INTO gyzd_rsgl_jjr (rq, mingcheng) VALUES (current_date + 3, '节假日');

INSERT INTO v_yiyuanghyhlbxx_mcp (youhuilbdm, youhuilbmc, guahaolbdm, zhenliaofzfbl, guahaofeizfbl) VALUES
    (1, '老年人优惠', 1, 0.5, 0),
    (1, '老年人优惠', 2, 0.5, 0.5),
    (2, '职工优惠',   1, 0.8, 1),
    (2, '职工优惠',   2, 0.8, 1);

------------------------------------------------------------------------------------------
-- Schedules
------------------------------------------------------------------------------------------
-- Clinics: 51 内科 doctor 1001, 52 外科 doctor 1002, 53 内科 general clinic (no doctor).
-- Week schedule id = clinic || weekday (1 Monday .. 7 Sunday), e.g. '513' 内科 doctor on Wednesday.
INSERT INTO mz_yizhoupb (yizhoupbid, yizhouxq, yizhoupblbdm, keshidm, keshimc, guahaokswzmc,
                         yishengdm, yishengxm, swxh, xwxh, jiuzhensjd,
                         zhenliaofei, zhenliaofeidm, zhenliaofeimc, zhenliaofeigldm, zhenliaofeiglmc,
                         zhenliaojsf, zhenliaojsfdm, zhenliaojsfmc, zhenliaojsfgldm, zhenliaojsfglmc,
                         keishitspb)
SELECT c.id || xq, xq, c.lb, c.ks, c.ksmc, c.wz, c.ys, c.ysxm, c.sw, c.xw, NULL,
       c.zlf, c.zlfdm, c.zlfmc, '20', '诊查费',
       c.ghf, c.ghfdm, c.ghfmc, '21', '挂号费',
       '0'
  FROM (VALUES
        ('51', 2, '101', '内科', '门诊二楼内科1诊室', '1001', '王建华',
         '1^2^3^4^5^6^7^8^9^10', '11^12^13^14^15^16^17^18',
         10::numeric, '2001', '门诊诊查费', 15::numeric, '2002', '专家挂号费'),
        ('52', 2, '102', '外科', '门诊三楼外科2诊室', '1002', '李明',
         '1^2^3^4^5^6^7^8^9^10', '11^12^13^14^15^16^17^18',
         10::numeric, '2001', '门诊诊查费', 15::numeric, '2002', '专家挂号费'),
        ('53', 1, '101', '内科', '门诊二楼内科普通门诊', NULL, NULL,
         '1^2^3^4^5^6^7^8^9^10^11^12^13^14^15^16^17^18^19^20', '21^22^23^24^25^26^27^28^29^30',
         5::numeric, '2005', '普通门诊诊查费', 1::numeric, '2003', '普通挂号费')
       ) AS c(id, lb, ks, ksmc, wz, ys, ysxm, sw, xw, zlf, zlfdm, zlfmc, ghf, ghfdm, ghfmc)
 CROSS JOIN generate_series(1, 7) AS xq;

-- Today's day schedules (own id '9' || week schedule id) with the week schedule they hold;
-- the general clinic's afternoon is closed today.
INSERT INTO mz_dangtianpb (dangtianpbid, yizhoupbid, dangtianpbrq, swxh, xwxh)
SELECT '9' || c.id || extract(isodow FROM current_date)::integer, c.id || extract(isodow FROM current_date)::integer,
       current_date, c.sw, c.xw
  FROM (VALUES ('51', 10, 8), ('52', 10, 8), ('53', 20, -1)) AS c(id, sw, xw);

INSERT INTO v_houzhensj_mcp (keshiid, yishengid, shangxiawbz, qishighxh, jieshughxh, kaishisj, jieshusj) VALUES
    ('101', '1001', 1, 1,  5,  '08:00', '09:00'),
    ('101', '1001', 1, 6,  10, '09:00', '10:00'),
    ('101', '1001', 2, 11, 14, '14:00', '15:00'),
    ('101', '1001', 2, 15, 18, '15:00', '16:00'),
    ('102', '1002', 1, 1,  5,  '08:00', '09:00'),
    ('102', '1002', 1, 6,  10, '09:00', '10:00'),
    ('102', '1002', 2, 11, 14, '14:00', '15:00'),
    ('102', '1002', 2, 15, 18, '15:00', '16:00'),
    ('101', NULL,   1, 1,  10, '08:00', '09:30'),
    ('101', NULL,   1, 11, 20, '09:30', '11:00'),
    ('101', NULL,   2, 21, 30, '14:00', '16:00');

------------------------------------------------------------------------------------------
-- Patients
------------------------------------------------------------------------------------------
INSERT INTO gy_bingrenxx (bingrenid, jiuzhenkh, yibaokh, ejiankangkh, xingming, xingbiedm, xingbie,
                          shenfenzh, chushenrq, feiyonglb, feiyonglbmc, feiyongxz, feiyongxzmc,
                          bingrenyhlbdm, lianxidh, jiatingdz, jiandangrq) VALUES
    ('100001', '20000001', '31000000000000001', 'EHC0000000000000001', '张三', '1', '男',
     '110101199003150017', timestamp '1990-03-15 00:00:00', '01', '自费', 'XJ01', '现金',
     0, '13800000001', '示例市示例路1号', LOCALTIMESTAMP(0) - interval '400 days'),
    ('100002', '20000002', NULL, NULL, '李四', '2', '女',
     '110101194808200026', timestamp '1948-08-20 00:00:00', '01', '自费', 'XJ01', '现金',
     0, '13800000002', '示例市示例路2号', LOCALTIMESTAMP(0) - interval '300 days'),
    ('100003', '20000003', NULL, NULL, '王小明', '1', '男',
     NULL, (current_date - interval '8 years')::timestamp, '02', '医保', 'YB01', '医保',
     0, '13800000003', '示例市示例路3号', LOCALTIMESTAMP(0) - interval '200 days');

UPDATE gy_bingrenxx SET jianhurensfzh = '110101198501010011', lianxiren = '王大明' WHERE bingrenid = '100003';

-- An active automatic-deduction binding.
INSERT INTO gy_bangdinggx (jiuzhenkh, shenfenzh, bingrenxm, xieyihm, lianxidh, bingrensb, bangdingrq,
                           caozuorq, caozuogh, beizhuxx, bangdinglx, zuofeipb) VALUES
    ('20000001', '110101199003150017', '张三', 'XY0001', '13800000001', 'XY0001',
     LOCALTIMESTAMP(0) - interval '30 days', LOCALTIMESTAMP(0) - interval '30 days', 'WX', NULL, '1', 0);

-- Pharmacy stock (Y0004 is out of stock).
INSERT INTO yf_yaopinpckc (yaopindm, yaopinmc, shuliang) VALUES
    ('Y0001', '阿莫西林胶囊',     100),
    ('Y0002', '布洛芬缓释胶囊',   100),
    ('Y0003', '复方甘草片',       100),
    ('Y0004', '复方丹参片',       0),
    ('Y0005', '硝苯地平控释片',   50),
    ('Y0006', '维生素C片',        100);

------------------------------------------------------------------------------------------
-- Visits (registrations seen by the doctor) and a paid, unseen registration for today
------------------------------------------------------------------------------------------
INSERT INTO mz_guahao1 (guahaoid, shoufeiid, bingrenid, yizhoupbid, dangtianpbid, jiuzhenrq, guahaobc,
                        guahaoxh, keshidm, keshimc, yishengdm, yishengxm, feiyonglb, feiyongxz,
                        houzhendd, houzhensj, zongje, zhifufs, caozuoyuan, guahaosj, jiuzhenbz) VALUES
    (300001, NULL, '100001', NULL, NULL, current_date - 1, 1, '2', '101', '内科', '1001', '王建华',
     '01', 'XJ01', '门诊二楼内科1诊室', '08:00-09:00', 25, NULL, '9999', (current_date - 1) + time '07:50', 1),
    (300002, NULL, '100001', NULL, NULL, current_date - 2, 1, '3', '102', '外科', '1002', '李明',
     '01', 'XJ01', '门诊三楼外科2诊室', '08:00-09:00', 25, NULL, '9999', (current_date - 2) + time '07:55', 1),
    (300003, NULL, '100002', NULL, NULL, current_date - 1, 1, '4', '101', '内科', NULL, NULL,
     '01', 'XJ01', '门诊二楼内科普通门诊', '08:00-09:30', 6, NULL, '9999', (current_date - 1) + time '08:05', 1),
    (300004, NULL, '100001', NULL, NULL, current_date - 5, 1, '6', '101', '内科', '1001', '王建华',
     '01', 'XJ01', '门诊二楼内科1诊室', '09:00-10:00', 25, NULL, '9999', (current_date - 5) + time '08:30', 1),
    (300006, NULL, '100001', NULL, NULL, current_date - 1, 2, '12', '101', '内科', '1001', '王建华',
     '01', 'XJ01', '门诊二楼内科1诊室', '14:00-15:00', 25, NULL, '9999', (current_date - 1) + time '13:50', 1),
    (300007, NULL, '100001', NULL, NULL, current_date - 1, 2, '13', '101', '内科', '1001', '王建华',
     '01', 'XJ01', '门诊二楼内科1诊室', '14:00-15:00', 25, NULL, '9999', (current_date - 1) + time '13:55', 1),
    (300008, NULL, '100001', NULL, NULL, current_date - 1, 2, '14', '101', '内科', '1001', '王建华',
     '01', 'XJ01', '门诊二楼内科1诊室', '14:00-15:00', 25, NULL, '9999', (current_date - 1) + time '14:00', 1),
    (300005, '700002', '100002', '53' || extract(isodow FROM current_date)::integer,
     '953' || extract(isodow FROM current_date)::integer,
     current_date, 1, '1', '101', '内科', NULL, NULL,
     '01', 'XJ01', '门诊二楼内科普通门诊', '08:00-09:30', 6, '28', '9999', LOCALTIMESTAMP(0), 0);

INSERT INTO mz_guahao2 (guahaoid, xh, xiangmudm, xiangmumc, xiangmugldm, xiangmuglmc, xiangmudj, shuliang) VALUES
    (300001, 1, '2001', '门诊诊查费', '20', '诊查费', 10, 1),
    (300001, 2, '2002', '专家挂号费', '21', '挂号费', 15, 1),
    (300002, 1, '2001', '门诊诊查费', '20', '诊查费', 10, 1),
    (300002, 2, '2002', '专家挂号费', '21', '挂号费', 15, 1),
    (300003, 1, '2005', '普通门诊诊查费', '20', '诊查费', 5, 1),
    (300003, 2, '2003', '普通挂号费', '21', '挂号费', 1, 1),
    (300004, 1, '2001', '门诊诊查费', '20', '诊查费', 10, 1),
    (300004, 2, '2002', '专家挂号费', '21', '挂号费', 15, 1),
    (300006, 1, '2001', '门诊诊查费', '20', '诊查费', 10, 1),
    (300006, 2, '2002', '专家挂号费', '21', '挂号费', 15, 1),
    (300007, 1, '2001', '门诊诊查费', '20', '诊查费', 10, 1),
    (300007, 2, '2002', '专家挂号费', '21', '挂号费', 15, 1),
    (300008, 1, '2001', '门诊诊查费', '20', '诊查费', 10, 1),
    (300008, 2, '2002', '专家挂号费', '21', '挂号费', 15, 1),
    (300005, 1, '2005', '普通门诊诊查费', '20', '诊查费', 5, 1),
    (300005, 2, '2003', '普通挂号费', '21', '挂号费', 1, 1);

------------------------------------------------------------------------------------------
-- Prescriptions
------------------------------------------------------------------------------------------
INSERT INTO mz_chufang1 (chufangid, yuanchufangid, bingrenid, guahaoid, jiuzhenxh, shoufeiid, fenyuandm,
                         yaopincflx, tiaomah, kaidanksdm, kaidanksmc, kaidanysdm, kaidanysmc, kaidanrq,
                         guidingbzbz, yishenzt) VALUES
    ('400001', '400001', '100001', 300001, '300001', NULL, '0', '1', 'CF400001',
     '101', '内科', '1001', '王建华', (current_date - 1) + time '09:30', '0', '饭后服用'),
    ('400002', '400002', '100001', 300001, '300001', NULL, '0', '1', 'CF400002',
     '101', '内科', '1001', '王建华', (current_date - 1) + time '09:35', '0', NULL),
    ('400003', '400003', '100001', 300002, '300002', NULL, '0', '2', 'CF400003',
     '102', '外科', '1002', '李明', (current_date - 2) + time '10:00', '0', NULL),
    ('400004', '400004', '100002', 300003, '300003', NULL, '1', '1', 'CF400004',
     '101', '内科', NULL, NULL, (current_date - 1) + time '09:10', '0', NULL),
    ('400005', '400005', '100001', 300004, '300004', '700001', '0', '1', 'CF400005',
     '101', '内科', '1001', '王建华', (current_date - 5) + time '09:20', '0', NULL),
    ('400006', '400006', '100001', 300008, '300008', NULL, '0', '1', 'CF400006',
     '101', '内科', '1001', '王建华', (current_date - 1) + time '14:20', '0', NULL);

INSERT INTO mz_chufang2 (chufangmxid, chufangid, yaopindm, yaopinmc, yaopingg, yaopinjx, yaopingldm, yaopinglmc,
                         yaopincddm, yaopincdmc, yaopindw, baozhuangsl, baozhuangdw, zuixiaojldw, danciyl,
                         yongliangdw, meitiancs, yongyaots, geiyaofs, geiyaofsdm, pinlvdm, pinlvmc, pinlvxq,
                         danjia, shuliang, jine, jiesuanje, zilije) VALUES
    ('410001', '400001', 'Y0001', '阿莫西林胶囊', '0.25g*24粒', '胶囊剂', '1', '西药费', 'CD01', '示例制药一厂',
     '盒', 24, '盒', '粒', 0.5, 'g', 3, 4, '口服', '2', 'TID', '每日三次', '每日三次(8-12-16)',
     18.50, 1, 18.50, 18.50, 18.50),
    ('410002', '400001', 'Y0002', '布洛芬缓释胶囊', '0.3g*20粒', '胶囊剂', '1', '西药费', 'CD02', '示例制药二厂',
     '盒', 20, '盒', '粒', 0.3, 'g', 2, 5, '口服', '2', 'BID', '每日两次', '每日两次(8-16)',
     23.80, 1, 23.80, 23.80, 23.80),
    ('410003', '400002', 'Y0003', '复方甘草片', '100片', '片剂', '1', '西药费', 'CD01', '示例制药一厂',
     '瓶', 100, '瓶', '片', 3, '片', 3, 3, '口服', '2', 'TID', '每日三次', NULL,
     6.35, 1, 6.35, 6.35, 6.35),
    ('410004', '400003', 'Y0004', '复方丹参片', '0.32g*60片', '片剂', '2', '中成药费', 'CD03', '示例药业',
     '瓶', 60, '瓶', '片', 3, '片', 3, 7, '口服', '2', 'TID', '每日三次', NULL,
     45.60, 1, 45.60, 45.60, 45.60),
    ('410005', '400004', 'Y0005', '硝苯地平控释片', '30mg*7片', '片剂', '1', '西药费', 'CD02', '示例制药二厂',
     '盒', 7, '盒', '片', 30, 'mg', 1, 14, '口服', '2', 'QD', '每日一次', NULL,
     32.15, 2, 64.30, 64.30, 64.30),
    ('410006', '400005', 'Y0006', '维生素C片', '0.1g*100片', '片剂', '1', '西药费', 'CD01', '示例制药一厂',
     '瓶', 100, '瓶', '片', 0.1, 'g', 3, 10, '口服', '2', 'TID', '每日三次', NULL,
     3.20, 1, 3.20, 3.20, 3.20),
    ('410007', '400006', 'Y0006', '维生素C片', '0.1g*100片', '片剂', '1', '西药费', 'CD01', '示例制药一厂',
     '瓶', 100, '瓶', '片', 0.1, 'g', 3, 10, '口服', '2', 'TID', '每日三次', NULL,
     3.20, 2, 6.40, 6.40, 6.40);

------------------------------------------------------------------------------------------
-- Exam orders (none of the lab class '11')
------------------------------------------------------------------------------------------
INSERT INTO mz_yiji1 (yijiid, yuanyijid, bingrenid, guahaoid, jiuzhenxh, shoufeiid, daishoubz, fenyuandm,
                      kaidanksdm, kaidanksmc, kaidanysdm, kaidanysmc, kaidanrq, zhixingksdm, zhixingksmc,
                      danjulxdm, danjulxmc, linchuangzd, yingxiangsqdid) VALUES
    ('600001', '600001', '100001', 300001, '300001', NULL, 0, '0', '101', '内科', '1001', '王建华',
     (current_date - 1) + time '09:40', '201', '超声科', '2', '检查单', '腹痛待查', 'SQ600001'),
    ('600002', '600002', '100001', 300002, '300002', NULL, 0, '0', '102', '外科', '1002', '李明',
     (current_date - 2) + time '10:05', '202', '放射科', '2', '检查单', '胸痛待查', 'SQ600002'),
    ('600003', '600003', '100002', 300003, '300003', NULL, 0, '1', '101', '内科', NULL, NULL,
     (current_date - 1) + time '09:15', '203', '心电图室', '2', '检查单', '高血压', 'SQ600003'),
    ('600004', '600004', '100001', 300004, '300004', '700001', 0, '0', '101', '内科', '1001', '王建华',
     (current_date - 5) + time '09:25', '201', '超声科', '2', '检查单', '体检', 'SQ600004'),
    ('600006', '600006', '100001', 300006, '300006', NULL, 0, '0', '101', '内科', '1001', '王建华',
     (current_date - 1) + time '14:10', '203', '心电图室', '2', '检查单', '心悸', 'SQ600006'),
    ('600007', '600007', '100001', 300007, '300007', NULL, 0, '0', '101', '内科', '1001', '王建华',
     (current_date - 1) + time '14:15', '204', '检验科', '2', '检查单', '乏力', 'SQ600007'),
    ('600005', '600005', '100002', 300005, '300005', NULL, 1, '0', '101', '内科', NULL, NULL,
     LOCALTIMESTAMP(0), '101', '内科', '1', '挂号代收', NULL, NULL);

INSERT INTO mz_yiji2 (yijimxid, yijiid, zhenliaodm, zhenliaomc, zhenliaogldm, zhenliaoglmc, zhenliaodw,
                      danjia, shuliang, jine, zilije, requestmode) VALUES
    ('610001', '600001', '5001', '腹部彩超',     '12', '检查费',     '次', 120.00, 1, 120.00, 120.00, '0'),
    ('610002', '600002', '5002', '胸部正位DR',   '13', '放射费',     '次', 85.00,  1, 85.00,  85.00,  '0'),
    ('610003', '600002', '5003', '医用胶片',     '13', '放射费',     '张', 15.00,  1, 15.00,  15.00,  '0'),
    ('610004', '600003', '5004', '常规心电图',   '15', '心电图费',   '次', 25.50,  1, 25.50,  25.50,  '0'),
    ('610005', '600004', '5005', '肝胆彩超',     '12', '检查费',     '次', 80.00,  1, 80.00,  80.00,  '0'),
    ('610008', '600006', '5004', '常规心电图',   '15', '心电图费',   '次', 30.25,  1, 30.25,  30.25,  '0'),
    ('610009', '600007', '5006', '血常规',       '16', '化验费',     '次', 12.35,  1, 12.35,  12.35,  '0'),
    ('610006', '600005', '2005', '普通门诊诊查费', '20', '诊查费',   '次', 5,      1, 5,      0,      '0'),
    ('610007', '600005', '2003', '普通挂号费',   '21', '挂号费',     '次', 1,      1, 1,      0,      '0');

------------------------------------------------------------------------------------------
-- Account transactions: the paid visit's charge and today's paid registration
------------------------------------------------------------------------------------------
INSERT INTO gy_zhanghujymx (zhanghujymxid, yuanquid, yingyongid, jiaoyije, caozuosj, caozuoyuan, zifu1, zifu2,
                            zhifufs, guahaobz, yewulx, tuifeibz, zuofeibz, shoufeiid, menzhenid, jiaoyilsh) VALUES
    ('0000000001', '1', '0101', 83.20, (current_date - 5) + time '10:00', '9999', 'DD0000000001', 'SH0000000001',
     '28', 0, '消费', 0, 0, '700001', NULL, '800000'),
    ('0000000002', '1', '2301', 6.00, LOCALTIMESTAMP(0), '9999', 'DD0000000002', 'SH0000000002',
     '28', 1, '挂号', 0, 0, '700002', '300005', NULL);

UPDATE mz_chufang1 SET jiaoyilsh = '800000' WHERE chufangid = '400005';
UPDATE mz_yiji1 SET jiaoyilsh = '800000' WHERE yijiid = '600004';

------------------------------------------------------------------------------------------
-- Bookings
------------------------------------------------------------------------------------------
INSERT INTO mz_yuyue (yuyuexh, yuyuehao, bingrenid, xingming, zhengjianhm, lianxidh, yizhoupbid, yuyuerq,
                      guahaobc, guahaoxh, haoyuanlx, guahaolx, laiyuan, caozuoyuan, zhuangtai, yuyuesj, quxiaosj) VALUES
    -- today, 内科 doctor, morning slot 5: can be picked up
    ('500001', '880001', '100001', '张三', '110101199003150017', '13800000001',
     '51' || extract(isodow FROM current_date)::integer, current_date, 1, '5',
     '2', '1', '1', '9999', '0', LOCALTIMESTAMP(0) - interval '2 days', NULL),
    -- tomorrow, 外科 doctor, afternoon slot 12: can be cancelled
    ('500002', '880002', '100001', '张三', '110101199003150017', '13800000001',
     '52' || extract(isodow FROM current_date + 1)::integer, current_date + 1, 2, '12',
     '2', '1', '2', '9999', '0', LOCALTIMESTAMP(0) - interval '1 day', NULL),
    -- three days ago, general clinic, cancelled
    ('500003', '880003', '100002', '李四', '110101194808200026', '13800000002',
     '53' || extract(isodow FROM current_date - 3)::integer, current_date - 3, 1, '3',
     '2', '1', '1', '9999', '-1', LOCALTIMESTAMP(0) - interval '5 days', LOCALTIMESTAMP(0) - interval '4 days');

------------------------------------------------------------------------------------------
-- Serial counters (next values follow the seeded ids)
------------------------------------------------------------------------------------------
INSERT INTO gy_xuhao (biaoming, dangqianzhi) VALUES
    ('GY_BINGRENXX',   100003),
    ('GY_JIUZHENKH',   20000003),
    ('MZ_GUAHAO1',     300008),
    ('MZ_SHOUFEI1',    700002),
    ('MZ_YIJI1',       600007),
    ('MZ_YIJI2',       610009),
    ('MZ_YUYUE',       500003),
    ('MZ_YUYUEHAO',    880003),
    ('MZ_JIAOYILSH',   800000),
    ('GY_ZHANGHUJYMX', 2);

-- Seeded ids
--
-- W(d) below is the ISO weekday of date d (1 Monday .. 7 Sunday), so W(today) on a Monday is 1.
--
-- Departments and doctors
--   101 内科: doctor 1001 王建华, and a general clinic without doctor
--   102 外科: doctor 1002 李明
-- Week schedules, one per clinic and weekday: YIZHOUPBID = clinic code || weekday
--   '51'||W  内科 王建华, YIZHOUPBLBDM 2; morning slots 1^..^10, afternoon 11^..^18;
--            ZHENLIAOFEI 10 (item 2001 门诊诊查费, category 20 诊查费)
--            + ZHENLIAOJSF 15 (item 2002 专家挂号费, category 21 挂号费)
--   '52'||W  外科 李明, same category, slots and fees
--   '53'||W  内科 general clinic (no doctor), YIZHOUPBLBDM 1; morning 1^..^20, afternoon 21^..^30;
--            ZHENLIAOFEI 5 (2005 普通门诊诊查费, category 20) + ZHENLIAOJSF 1 (2003 普通挂号费, category 21)
--   e.g. on a Monday: 511, 521, 531 are today's; 512, 522, 532 tomorrow's.
-- Day schedules, today only; DANGTIANPBID = '9' || the YIZHOUPBID it holds
--   '951'||W(today)  10 morning / 8 afternoon
--   '952'||W(today)  10 / 8
--   '953'||W(today)  20 / closed afternoon (-1); morning slot 1 taken by registration 300005
-- Patients: BINGRENID / card JIUZHENKH / name / ID number / FEIYONGLB
--   100001 / 20000001 / 张三   / 110101199003150017 / 01 自费 (XJ01); insurance card YIBAOKH
--            31000000000000001; born 1990-03-15; electronic health card EHC0000000000000001;
--            active deduction binding (GY_BANGDINGGX, agreement XY0001)
--   100002 / 20000002 / 李四   / 110101194808200026 / 01 自费; born 1948-08-20 (elderly)
--   100003 / 20000003 / 王小明 / no ID number        / 02 医保 (YB01); 8 years old;
--            guardian ID 110101198501010011
-- Seen visits with unpaid items (JIUZHENXH = the registration's GUAHAOID; FENYUANDM '0', but
--   branch '1' for 300003, which MenZhenMYXX reads)
--   300001 张三 内科 王建华, yesterday
--          prescription 400001: lines 410001 阿莫西林胶囊 18.50, 410002 布洛芬缓释胶囊 23.80
--          prescription 400002: line 410003 复方甘草片 6.35
--          exam 600001: line 610001 腹部彩超 120.00 (category 12)            visit total 168.65
--   300002 张三 外科 李明, 2 days ago
--          prescription 400003: line 410004 复方丹参片 45.60 (drug Y0004 out of stock)
--          exam 600002: lines 610002 胸部正位DR 85.00, 610003 医用胶片 15.00   visit total 145.60
--   300003 李四 内科 general clinic, yesterday
--          prescription 400004: line 410005 硝苯地平控释片 2 x 32.15 = 64.30
--          exam 600003: line 610004 常规心电图 25.50                        visit total 89.80
--   300006 张三 内科 王建华, yesterday: exam 600006, line 610008 常规心电图 30.25
--   300007 张三 内科 王建华, yesterday: exam 600007, line 610009 血常规 12.35
--   300008 张三 内科 王建华, yesterday: prescription 400006, line 410007 维生素C片 2 x 3.20 = 6.40
-- Paid visit
--   300004 张三 内科, 5 days ago: prescription 400005 (line 410006, 3.20) and exam 600004
--          (line 610005, 80.00), both SHOUFEIID 700001 (gy_zhanghujymx 0000000001, 83.20)
-- Paid registration, not seen (refundable with GuaHaoTH)
--   300005 李四 today, '53'||W(today) morning slot 1, SHOUFEIID 700002 (gy_zhanghujymx 0000000002,
--          6.00, MENZHENID 300005), collected exam order 600005 (lines 610006, 610007)
-- Bookings: YUYUEHAO (QuHaoMM) / YUYUEXH
--   880001 / 500001 张三 today, '51'||W(today) morning slot 5, booked: for pick-up (YuYueQH)
--   880002 / 500002 张三 tomorrow, '52'||W(today + 1) afternoon slot 12, booked: for cancelling (YuYueTH)
--   880003 / 500003 李四 3 days ago, '53'||W(today - 3) morning slot 3, cancelled
-- Holiday: today + 3.   Stock: Y0001..Y0006, Y0004 at 0.
-- Next serials: GUAHAOID 300009, SHOUFEIID 700003, YIJIID 600008, YIJIMXID 610010, YUYUEXH 500004,
--   YUYUEHAO 880004, BINGRENID 100004, JIUZHENKH 20000004, MZ_JIAOYILSH 800001,
--   ZHANGHUJYMXID 0000000003
