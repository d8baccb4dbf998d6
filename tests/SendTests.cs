/*
 * Runs the sending program for a batch whose WEB_SEND rows are written by SendRows. It then checks
 * which requests the server kept and what the program wrote back to WEB_RIREKI and WEB_KANRI. Kind
 * 1 is expected to post IF-01, IF-02 and IF-08, with IF-02 left out when the server reports
 * web_schedule_flg 1. Kind 7 posts IF-06 and IF-08 but no IF-01, and kind 6 leaves nothing kept.
 * Errors must leave status 2, a message and no IF-01.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static NAG_WEB.Tests.Programs;

namespace NAG_WEB.Tests
{
    /// <summary>
    /// NAG_WEB_SEND：処理区分ごとの送信とエラー
    /// </summary>
    public class SendTests
    {
        const string Send = "NAG_WEB_SEND";

        /// <summary>
        /// Writes one row to each send table, all for user 2001, so every kept section can be
        /// checked with Single.
        /// </summary>
        static void SendRows(int seq)
        {
            Execute("INSERT INTO WEB_SEND_KYOTEN (shori_seq, jigyousho_cd, kyoten_cd, kyoten_name) VALUES (@p0, 1, 7, @p1)", seq, "西拠点");
            Execute("INSERT INTO WEB_SEND_RIYOSHA (shori_seq, riyousha_cd, riyousha_name) VALUES (@p0, 2001, @p1)", seq, "伊藤 春子");
            Execute("INSERT INTO WEB_SEND_SCHEDULE (shori_seq, riyousha_cd, sejutsu_day) VALUES (@p0, 2001, '2026/12/20')", seq);
            Execute("INSERT INTO WEB_SEND_JIYU_MEISAI (shori_seq, riyousha_cd, shouhin_cd, price) VALUES (@p0, 2001, 5, 1500)", seq);
            Execute("INSERT INTO WEB_SEND_GEKKAN_JISSEKI (shori_seq, riyousha_cd, sum_visit) VALUES (@p0, 2001, 8)", seq);
        }

        /// <summary>
        /// ResetKanri set WebScheduleFlg to 9 and the license to 0, so matching the server's
        /// WEB_SYSTEM values shows that the program wrote back what it received.
        /// </summary>
        static void AssertKanriFromIF05()
        {
            var system = WebSystem();
            Assert.Equal((int)system["web_schedule_flg"], Convert.ToInt32(Kanri()["WebScheduleFlg"]));
            Assert.Equal((int)system["SejutsushaLicense"], Convert.ToInt32(Kanri()["SejutsushaLicense"]));
        }

        [Fact]
        public void RegularSendPostsIF01IF02AndIF08()
        {
            NewBatch(101, 1);
            SendRows(101);

            Run(Send, 101);

            Assert.Equal(1, Convert.ToInt32(Rireki(101)["SoushinStatus"]));
            AssertKanriFromIF05();
            var if01 = Kept("if-01");
            // Sequences are compared in order, so the kept IF-01 body must have exactly these
            // eight sections in this order.
            Assert.Equal(new[] { "WEB_RIREKI", "WEB_SEND_KYOTEN", "WEB_SEND_RIYOSHA", "WEB_SEND_RIYOSHA_JIHIMEISAI", "WEB_SEND_RIYOSHA_SCHEDULE",
                                 "WEB_SEND_SEJUTSUSHA", "WEB_SEND_JIHISHOHIN", "WEB_SEND_CORP" },
                         if01.Properties().Select(p => p.Name));
            Assert.Equal(1, (int)if01["WEB_RIREKI"][0]["ShoriKbn"]);
            // Single throws unless the section holds exactly one row.
            Assert.Equal("伊藤 春子", (string)if01["WEB_SEND_RIYOSHA"].Single()["riyousha_name"]);
            Assert.Equal("2026/12/20", (string)Kept("if-02")["WEB_SEND_SCHEDULE"].Single()["sejutsu_day"]);
            Assert.Equal(5, (int)Kept("if-02")["WEB_SEND_JIYU_MEISAI"].Single()["shouhin_cd"]);
            Assert.Equal(8, (int)Kept("if-08")["WEB_SEND_GEKKAN_JISSEKI"].Single()["sum_visit"]);
        }

        [Fact]
        public void IF02SkippedWhenWebScheduleFlgIs1()
        {
            // The original text is saved and written back in finally; Replace only matches the
            // exact spacing shown, so if data.json were formatted differently the flag would not
            // change.
            string data = File.ReadAllText(DataFile);
            NewBatch(102, 1);
            SendRows(102);
            try
            {
                File.WriteAllText(DataFile, data.Replace("\"web_schedule_flg\": 0", "\"web_schedule_flg\": 1"));
                Run(Send, 102);
            }
            finally
            {
                File.WriteAllText(DataFile, data);
            }

            Assert.Equal(1, Convert.ToInt32(Rireki(102)["SoushinStatus"]));
            // The flag written to WEB_KANRI follows the server's value of 1, and IF-02 is then not
            // posted.
            Assert.Equal(1, Convert.ToInt32(Kanri()["WebScheduleFlg"]));
            Assert.NotNull(Kept("if-01"));
            Assert.Null(Kept("if-02"));
            Assert.NotNull(Kept("if-08"));
        }

        [Fact]
        public void ShoriKbn7SendsRequestColumnsThroughIF06ThenIF08()
        {
            // Kind 7 is the one kind to which NewBatch gives a JushinDateTime, which must reach
            // IF-06.
            NewBatch(103, 7, 101, "20261101", "20261130");
            SendRows(103);

            Run(Send, 103);

            Assert.Equal(1, Convert.ToInt32(Rireki(103)["SoushinStatus"]));
            AssertKanriFromIF05();
            var rireki = Kept("if-06")["WEB_RIREKI"].Single();
            Assert.Equal(7, (int)rireki["ShoriKbn"]);
            Assert.Equal(101, (int)rireki["JushinSejutsusha"]);
            Assert.Equal("20261101", (string)rireki["JushinYMD_From"]);
            // The timestamp arrives as text with slashes and a 24-hour time, not as a JSON date.
            Assert.Equal("2026/12/01 08:30:05", (string)rireki["JushinDateTime"]);
            Assert.Equal(8, (int)Kept("if-08")["WEB_SEND_GEKKAN_JISSEKI"].Single()["sum_visit"]);
            Assert.Null(Kept("if-01"));
        }

        [Fact]
        public void ShoriKbn6AsksIF05Only()
        {
            NewBatch(104, 6);
            SendRows(104);

            Run(Send, 104);

            Assert.Equal(1, Convert.ToInt32(Rireki(104)["SoushinStatus"]));
            AssertKanriFromIF05();
            // An empty folder means that no request of any kind was kept.
            Assert.Empty(Directory.GetFiles(Received));
        }

        [Theory]
        [InlineData("PublicKey", "")]
        [InlineData("WEB_KANRI", "WEB連携管理テーブルが取得できませんでした。")]
        [InlineData("SetsuzokuURL", "")]
        public void ErrorsAreRecordedAsStatus2(string broken, string message)
        {
            NewBatch(105, 1);
            SendRows(105);
            try
            {
                if (broken == "WEB_KANRI")
                {
                    Execute("DELETE FROM WEB_KANRI");
                }
                else
                {
                    // 誤った公開鍵、または何も待ち受けていないポート
                    Execute("UPDATE WEB_KANRI SET " + broken + " = @p0", broken == "PublicKey" ? "wrong-key" : "http://127.0.0.1:9");
                }

                Run(Send, 105);

                // The checks run inside try, so ResetKanri still runs in finally if one of them
                // fails.
                Assert.Equal(2, Convert.ToInt32(Rireki(105)["SoushinStatus"]));
                string error = Rireki(105)["ErrorMassage"].ToString();
                if (message != "")
                {
                    Assert.Equal(message, error);
                }
                else
                {
                    // The text of the connection and key errors is not fixed, so only a non-empty
                    // message is required.
                    Assert.NotEqual("", error);
                }
                Assert.Null(Kept("if-01"));
                if (broken != "WEB_KANRI")
                {
                    // The flag is still the 9 that ResetKanri wrote, so the failure came before
                    // any settings were written back; the WEB_KANRI case is skipped because Kanri
                    // would find no row.
                    Assert.Equal(9, Convert.ToInt32(Kanri()["WebScheduleFlg"]));
                }
            }
            finally
            {
                ResetKanri();
            }
        }
    }
}
