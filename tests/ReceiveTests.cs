/*
 * Runs the receiving program for a prepared history row and checks what it saved from the records
 * in data.json. Each test calls NewBatch with a batch number, a processing kind, a practitioner
 * and a day range or month. It then launches the program and reads WEB_RIREKI, WEB_KANRI and the
 * WEB_GET tables for that batch. The tests expect SoushinStatus 1 with received rows stored after
 * success. After a failure they expect status 2, no receive time and empty WEB_GET tables.
 */
using System;
using Xunit;
using static NAG_WEB.Tests.Programs;

namespace NAG_WEB.Tests
{
    /// <summary>
    /// NAG_WEB_RECEIVE：IF-03、IF-04 の受信とエラー（Web 代替サーバーの data.json の記録を受信する）
    /// </summary>
    public class ReceiveTests
    {
        const string Receive = "NAG_WEB_RECEIVE";

        [Fact]
        public void IF03StoresThePractitionersRecordsOfTheRange()
        {
            // Kind 3 for practitioner 101, with the range given as from and to day strings.
            NewBatch(201, 3, 101, "20261101", "20261130");

            Run(Receive, 201);

            var rireki = Rireki(201);
            Assert.Equal(1, Convert.ToInt32(rireki["SoushinStatus"]));
            Assert.IsType<DateTime>(rireki["JushinDateTime"]);
            // ResetKanri left the license at 0, so equality with WEB_SYSTEM shows that the program
            // stored the server's value.
            Assert.Equal((int)WebSystem()["SejutsushaLicense"], Convert.ToInt32(Kanri()["SejutsushaLicense"]));
            // 施術者 101 の 11 月分のみ（10 月分と施術者 102 の分は受け取らない）
            var nippo = Select("SELECT riyousha_cd, keika_text, taion, check_in_datetime FROM WEB_GET_NIPPO WHERE shori_seq = 201");
            Assert.Equal(1, nippo.Rows.Count);
            Assert.Equal(1001, Convert.ToInt32(nippo.Rows[0]["riyousha_cd"]));
            // 引用符を含む文字列も送られたとおりに保存される
            Assert.Equal("O'Neil 式 体操を継続", nippo.Rows[0]["keika_text"]);
            // The decimal literal matters here, because the column comes back boxed as decimal and
            // an int or double would not compare equal.
            Assert.Equal(36.5m, nippo.Rows[0]["taion"]);
            Assert.Equal(new DateTime(2026, 11, 5, 8, 58, 10), nippo.Rows[0]["check_in_datetime"]);
            Assert.Equal(1, Count("WEB_GET_JIHIMEISAI", 201));
            Assert.Equal(1, Count("WEB_GET_HOKENSHO", 201));
            Assert.Equal(1, Count("WEB_GET_DOISHO", 201));
        }

        [Fact]
        public void DailyReportWithoutCheckInIsStoredAsNull()
        {
            // Kind 4 for practitioner 102, whose daily report in data.json has no check-in time.
            NewBatch(202, 4, 102, "20261101", "20261130");

            Run(Receive, 202);

            Assert.Equal(1, Convert.ToInt32(Rireki(202)["SoushinStatus"]));
            var nippo = Select("SELECT riyousha_cd, check_in_datetime FROM WEB_GET_NIPPO WHERE shori_seq = 202");
            Assert.Equal(1003, Convert.ToInt32(nippo.Rows[0]["riyousha_cd"]));
            Assert.Equal(DBNull.Value, nippo.Rows[0]["check_in_datetime"]);
        }

        [Fact]
        public void IF04StoresProgressReportsOfTheMonth()
        {
            // Kind 5 takes a year-month instead of a day range, and the named argument leaves from
            // and to as NULL.
            NewBatch(203, 5, 101, ym: "202611");

            Run(Receive, 203);

            Assert.Equal(1, Convert.ToInt32(Rireki(203)["SoushinStatus"]));
            var keika = Select("SELECT riyousha_cd, houkoku_tsuki, shojo FROM WEB_GET_KEIKAHOKOKU WHERE shori_seq = 203");
            Assert.Equal(1, keika.Rows.Count);
            Assert.Equal("腰痛", keika.Rows[0]["shojo"]);
            Assert.Equal(1, Count("WEB_GET_HOKENSHO", 203));
            Assert.Equal(2, Count("WEB_GET_DOISHO", 203));
            Assert.Equal(0, Count("WEB_GET_NIPPO", 203));
        }

        [Theory]
        [InlineData("PublicKey")]
        [InlineData("WEB_KANRI")]
        [InlineData("insert")]
        public void ErrorsAreRecordedAsStatus2AndLeaveNothing(string broken)
        {
            NewBatch(204, 3, 0, "20261101", "20261130");
            // The finally block restores the table name and WEB_KANRI even when Run throws, so
            // later tests start from the normal setup.
            try
            {
                if (broken == "PublicKey")
                {
                    Execute("UPDATE WEB_KANRI SET PublicKey = 'wrong-key'");
                }
                else if (broken == "WEB_KANRI")
                {
                    Execute("DELETE FROM WEB_KANRI");
                }
                else
                {
                    // 最後の INSERT（WEB_GET_DOISHO）だけが失敗する
                    Execute("RENAME TABLE WEB_GET_DOISHO TO WEB_GET_DOISHO_KEEP");
                }

                Run(Receive, 204);
            }
            finally
            {
                // The rename is reversed before ResetKanri, so the receive tables are complete
                // again for the next test.
                if (broken == "insert")
                {
                    Execute("RENAME TABLE WEB_GET_DOISHO_KEEP TO WEB_GET_DOISHO");
                }
                ResetKanri();
            }

            // JushinDateTime stays NULL, and the tables filled before the failing WEB_GET_DOISHO
            // insert are empty, so nothing received for this batch is kept.
            var rireki = Rireki(204);
            Assert.Equal(2, Convert.ToInt32(rireki["SoushinStatus"]));
            if (broken == "insert")
            {
                Assert.Contains("WEB_GET_DOISHO", rireki["ErrorMassage"].ToString());
            }
            Assert.Equal(DBNull.Value, rireki["JushinDateTime"]);
            Assert.Equal(0, Count("WEB_GET_NIPPO", 204));
            Assert.Equal(0, Count("WEB_GET_JIHIMEISAI", 204));
            Assert.Equal(0, Count("WEB_GET_HOKENSHO", 204));
        }
    }
}
