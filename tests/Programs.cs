/*
 * Shared helpers for the test classes. They hold fixed connection details for the database and the
 * local web server, paths derived from the build output folder, and small DBManager wrappers for
 * parameterized writes and DataTable reads. NewBatch and ResetKanri put the history row, the
 * single WEB_KANRI row and the received folder into a known state. A test then launches a program
 * with Run and inspects the tables and the files the server kept. Test parallelization is turned
 * off because every test shares these tables and that folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using TELDERIX;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NAG_WEB.Tests
{
    /// <summary>
    /// テスト共通：stubs/start.sh で起動した代替サーバーに対し、実際のプログラムを起動して結果を DB から読む
    /// </summary>
    public static class Programs
    {
        public const string ConnectString = "Data Source=127.0.0.1,1433;Initial Catalog=NAGWEB;User ID=nagweb;Password=nagweb;MultipleActiveResultSets=True";
        public const string PublicKey = "nagweb-public-key";
        public const string Url = "http://127.0.0.1:8080";

        /// <summary>
        /// Points four directory levels above the test binaries' folder, where Run expects each
        /// program's project folder and DataFile expects the stubs folder.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        public static readonly string DataFile = Path.Combine(Root, "stubs", "NagWebService", "data.json");
        /// <summary>
        /// NAGWEB_RECEIVED can override the folder in which the server's received requests are
        /// read; otherwise a fixed temporary path is used.
        /// </summary>
        public static readonly string Received = Environment.GetEnvironmentVariable("NAGWEB_RECEIVED") ?? "/tmp/nagweb-stubs/received";

        /// <summary>パラメータ付きの更新をトランザクションで実行</summary>
        public static void Execute(string sql, params object[] values)
        {
            // Values are bound by position, so the first is @p0 and the second @p1, and the SQL
            // must use those names; null is replaced with DBNull.Value, which ADO.NET sends as SQL
            // NULL.
            var param = new Dictionary<string, object>();
            for (int i = 0; i < values.Length; i++)
            {
                param.Add("@p" + i, values[i] ?? DBNull.Value);
            }
            // Every call commits at once, so the change is visible to the launched programs and to
            // later Select calls.
            var db = new DBManager(ConnectString);
            db.Open();
            db.BeginTran();
            db.ExecuteNonQuery(sql, param);
            db.CommitTran();
            db.Close();
        }

        public static DataTable Select(string sql)
        {
            return new DBManager(ConnectString).GetDataTableByQuery(sql);
        }

        /// <summary>このテストの処理SEQの行を消し、WEB_RIREKI と WEB_KANRI を既定の状態にする</summary>
        public static void NewBatch(int shoriSeq, int shoriKbn, object sejutsusha = null, string from = null, string to = null, string ym = null)
        {
            // Leftover rows for this batch number are removed from every send and receive table,
            // so Count sees only what the current run writes.
            foreach (var table in new[] { "WEB_SEND_KYOTEN", "WEB_SEND_RIYOSHA", "WEB_SEND_SCHEDULE", "WEB_SEND_JIYU_MEISAI", "WEB_SEND_GEKKAN_JISSEKI",
                                          "WEB_GET_NIPPO", "WEB_GET_JIHIMEISAI", "WEB_GET_HOKENSHO", "WEB_GET_DOISHO", "WEB_GET_KEIKAHOKOKU" })
            {
                Execute("DELETE FROM " + table + " WHERE shori_seq = @p0", shoriSeq);
            }
            Execute("DELETE FROM WEB_RIREKI WHERE ShoriSeq = @p0", shoriSeq);
            // Null arguments become NULL columns, and only processing kind 7 gets a
            // JushinDateTime, which SendTests reads back from the IF-06 request.
            Execute("INSERT INTO WEB_RIREKI (ShoriSeq, ShoriKbn, JushinSejutsusha, JushinYMD_From, JushinYMD_To, JushinYM, JushinDateTime) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                    shoriSeq, shoriKbn, sejutsusha, from, to, ym, shoriKbn == 7 ? (object)new DateTime(2026, 12, 1, 8, 30, 5) : null);
            ResetKanri();
            // Files kept from an earlier test are deleted, so Kept returns null for any API the
            // program under test did not call.
            foreach (var file in Directory.GetFiles(Received))
            {
                File.Delete(file);
            }
        }

        /// <summary>WEB_KANRI を Web 代替サーバーを指す1行に戻す</summary>
        public static void ResetKanri()
        {
            // Deleting and then inserting leaves exactly one row, with license 0 and
            // WebScheduleFlg 9; SendTests checks that the program replaces these values with the
            // server's, and the tests also call this in finally blocks to undo changes.
            Execute("DELETE FROM WEB_KANRI");
            Execute("INSERT INTO WEB_KANRI (WebRenkeiUmu, SetsuzokuURL, PublicKey, NinshoToken, SejutsushaLicense, RequestTimeSpan, WebScheduleFlg) VALUES (1, @p0, @p1, '', 0, 30, 9)",
                    Url, PublicKey);
        }

        /// <summary>プログラムを処理SEQ付きで起動し、終了を待つ</summary>
        public static void Run(string program, int shoriSeq)
        {
            string exe = Path.Combine(Root, program, "bin", "Release", "net48", program + ".exe");
            // Starts the built exe under mono with the batch number as its only argument, and the
            // path is quoted in case it contains spaces.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + shoriSeq) { UseShellExecute = false };
            using (var process = Process.Start(start))
            {
                // Waits at most 120000 ms; after that the process is killed and a TimeoutException
                // fails the test instead of letting it hang.
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException(program + " did not end");
                }
            }
        }

        public static DataRow Rireki(int shoriSeq)
        {
            // Rows[0] throws if the batch has no history row.
            return Select("SELECT SoushinStatus, ErrorMassage, JushinDateTime FROM WEB_RIREKI WHERE ShoriSeq = " + shoriSeq).Rows[0];
        }

        public static DataRow Kanri()
        {
            return Select("SELECT WebScheduleFlg, SejutsushaLicense FROM WEB_KANRI").Rows[0];
        }

        public static int Count(string table, int shoriSeq)
        {
            return Convert.ToInt32(Select("SELECT COUNT(*) FROM " + table + " WHERE shori_seq = " + shoriSeq).Rows[0][0]);
        }

        /// <summary>Web 代替サーバーが受け取った内容（なければ null）</summary>
        public static JObject Kept(string api)
        {
            string file = Path.Combine(Received, api + ".json");
            // The API name chooses the file, so "if-01" reads if-01.json.
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : null;
        }

        /// <summary>Web 代替サーバーの設定（data.json の WEB_SYSTEM）</summary>
        public static JObject WebSystem()
        {
            // data.json is re-read on every call, so a test that rewrote the file sees what it
            // holds at that moment.
            return (JObject)JObject.Parse(File.ReadAllText(DataFile))["WEB_SYSTEM"];
        }
    }
}
