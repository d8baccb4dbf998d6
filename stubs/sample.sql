-- Sample rows for the stand-ins (MariaDB's syntax): the WEB_KANRI row that points at stubs/NagWebService,
-- a WEB_RIREKI batch for each path, WEB_SEND_* rows for the send batches, and the stored procedure that
-- the DBManager example calls.
INSERT INTO WEB_KANRI (WebRenkeiUmu, RenkeiKaishiDate, SetsuzokuURL, PublicKey, NinshoToken, SejutsushaLicense, RequestTimeSpan, WebScheduleFlg)
VALUES (1, '2026-01-01', 'http://127.0.0.1:8080', 'nagweb-public-key', '', 0, 30, 0);

-- 1: regular send, 2: ShoriKbn 6 (IF-05 only), 3: ShoriKbn 7 (IF-06), 4: ShoriKbn 3 (IF-03), 5: ShoriKbn 5 (IF-04)
INSERT INTO WEB_RIREKI (ShoriSeq, ShoriKbn, JushinSejutsusha, JushinYMD_From, JushinYMD_To, JushinYM, JushinDateTime) VALUES
  (1, 1, NULL, NULL, NULL, NULL, NULL),
  (2, 6, NULL, NULL, NULL, NULL, NULL),
  (3, 7, 101, '20261101', '20261130', NULL, '2026-12-01 08:30:00'),
  (4, 3, 101, '20261101', '20261130', NULL, NULL),
  (5, 5, 101, NULL, NULL, '202611', NULL);

INSERT INTO WEB_SEND_KYOTEN (shori_seq, hoshu_kbn, jigyousho_cd, kyoten_cd, jigyousho_name, kyoten_name, kanritaishougai_flg, koushin_datetime)
VALUES (1, 1, 1, 1, '本社事業所', '東拠点', 0, '2026-12-01 09:00:00');
INSERT INTO WEB_SEND_RIYOSHA (shori_seq, hoshu_kbn, jigyousho_cd, kyoten_cd, riyousha_cd, riyousha_name, riyousha_kana, tel_no, koushin_datetime)
VALUES (1, 1, 1, 1, 1001, '佐藤 花子', 'サトウ ハナコ', '03-0000-0001', '2026-12-01 09:00:00'),
       (1, 1, 1, 1, 1002, '鈴木 一郎', 'スズキ イチロウ', '03-0000-0002', '2026-12-01 09:00:00');
INSERT INTO WEB_SEND_SEJUTSUSHA (shori_seq, hoshu_kbn, jigyousho_cd, kyoten_cd, sejutsusha_cd, sejutsusha_name, web_license_flg, koushin_datetime)
VALUES (1, 1, 1, 1, 101, '山田 太郎', 1, '2026-12-01 09:00:00');
INSERT INTO WEB_SEND_SCHEDULE (shori_seq, hoshu_kbn, jigyousho_cd, kyoten_cd, sejutsu_day, riyousha_cd, sejutsusha_cd, sejutsu_start, sejutsu_end, gokeikingaku, koushin_datetime)
VALUES (1, 1, 1, 1, '2026/12/15', 1001, 101, '09:00', '09:40', 1500, '2026-12-01 09:00:00');
INSERT INTO WEB_SEND_JIYU_MEISAI (shori_seq, hoshu_kbn, jigyousho_cd, kyoten_cd, sejutsu_day, riyousha_cd, shouhin_cd, shouhin_name, suuryou, price, kingaku, koushin_datetime)
VALUES (1, 1, 1, 1, '2026/12/15', 1001, 5, 'テーピング', 1, 1500, 1500, '2026-12-01 09:00:00');
INSERT INTO WEB_SEND_GEKKAN_JISSEKI (shori_seq, hoshu_kbn, jigyousho_cd, kyoten_cd, riyousha_cd, jisseki_year, jissek_month, sum_visit, sum_massage, koushin_datetime)
VALUES (1, 1, 1, 1, 1001, 2026, 11, 8, 8, '2026-12-01 09:00:00'),
       (3, 1, 1, 1, 1001, 2026, 11, 8, 8, '2026-12-01 09:00:00');

CREATE PROCEDURE UpdateSoushinStatus(IN ShoriSeq_ INT, IN SoushinStatus_ INT)
  UPDATE WEB_RIREKI SET SoushinStatus = SoushinStatus_ WHERE ShoriSeq = ShoriSeq_;
