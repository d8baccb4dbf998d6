/*
 * Exercises DBManager against the test database using WEB_RIREKI rows numbered 301 to 309, and
 * every test first empties that range through Clear. The tests cover queries returned as
 * DataTables, statements grouped into a transaction that is then committed or rolled back, a
 * stored procedure call, and rows mapped into RirekiRow objects by GetDataListBySql. Results are
 * checked with the Programs helpers Execute, Select and Rireki. Each of these creates a separate
 * DBManager, so a test sees only data that was committed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using TELDERIX;
using Xunit;
using static NAG_WEB.Tests.Programs;

namespace NAG_WEB.Tests
{
    /// <summary>
    /// GetDataListBySql が生成する型（DataSetReader を持つ）
    /// </summary>
    public class RirekiRow
    {
        public int ShoriSeq;
        public string ErrorMassage;

        /// <summary>
        /// Reads the current row of reader by column name, so any query used with this type must
        /// return both ShoriSeq and ErrorMassage; Convert.ToInt32 throws if ShoriSeq is NULL.
        /// </summary>
        public void DataSetReader(SqlDataReader reader)
        {
            ShoriSeq = Convert.ToInt32(reader["ShoriSeq"]);
            ErrorMassage = reader["ErrorMassage"].ToString();
        }
    }

    /// <summary>
    /// TELDERIX.DBManager：検索、トランザクション、ストアドプロシージャ、型付きリスト
    /// </summary>
    public class DBManagerTests
    {
        /// <summary>
        /// Deletes only the 301 to 309 range, so rows written by the other test classes under their
        /// own batch numbers are left alone.
        /// </summary>
        static void Clear()
        {
            Execute("DELETE FROM WEB_RIREKI WHERE ShoriSeq BETWEEN 301 AND 309");
        }

        [Fact]
        public void QueryIntoNamedAndUnnamedDataTable()
        {
            Clear();
            // The text is bound as @p0 instead of being written into the SQL, so the quote and the
            // backslash reach the column unchanged, which the check on Msg then confirms.
            Execute("INSERT INTO WEB_RIREKI (ShoriSeq, ShoriKbn, ErrorMassage) VALUES (301, 1, @p0)", "a'b\\c");

            var db = new DBManager(ConnectString);
            // The second argument becomes the DataTable's TableName, and the alias Msg becomes the
            // column name.
            var named = db.GetDataTableByQuery("SELECT ShoriSeq, ErrorMassage AS Msg FROM WEB_RIREKI WHERE ShoriSeq = 301", "WEB_RIREKI");
            // With no name argument the table name is empty, and the column keeps the lower-case
            // spelling written in the SELECT.
            var unnamed = db.GetDataTableByQuery("SELECT shorikbn FROM WEB_RIREKI WHERE ShoriSeq = 301");

            Assert.Equal("WEB_RIREKI", named.TableName);
            Assert.Equal(new[] { "ShoriSeq", "Msg" }, named.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("a'b\\c", named.Rows[0]["Msg"]);
            Assert.Equal("", unnamed.TableName);
            Assert.Equal("shorikbn", unnamed.Columns[0].ColumnName);
            Assert.Equal(1, unnamed.Rows[0][0]);
        }

        [Fact]
        public void StatementsInATransactionAreCommitted()
        {
            Clear();
            var db = new DBManager(ConnectString);
            db.CommandTimeout = 30;
            // Open and then BeginTran must come before the statements, so that all three inserts
            // belong to the one transaction that CommitTran ends.
            db.Open();
            db.BeginTran();
            db.ExecuteQuery("INSERT INTO WEB_RIREKI (ShoriSeq, ShoriKbn) SELECT 302, 1");
            db.ExecuteQuery("INSERT INTO WEB_RIREKI (ShoriSeq, ShoriKbn) VALUES (@seq, 2)", new Dictionary<string, object> { { "@seq", 303 } });
            db.ExecuteNonQuery("INSERT INTO WEB_RIREKI (ShoriSeq, ErrorMassage, JushinDateTime) VALUES (@seq, @msg, @at)",
                               new Dictionary<string, object> { { "@seq", 304 }, { "@msg", "日本語" }, { "@at", new DateTime(2026, 12, 13, 10, 20, 30) } });
            // The parameters travel on a command the caller builds, and the reader it returns is
            // closed before the next query and before the commit.
            var command = new SqlCommand();
            command.Parameters.AddWithValue("@seq", 302);
            var reader = db.ExecuteQuery("SELECT ShoriKbn FROM WEB_RIREKI WHERE ShoriSeq = @seq", command);
            Assert.True(reader.Read());
            Assert.Equal(1, reader.GetInt32(0));
            reader.Close();
            // 開いたトランザクションの中で、コミット前の行が読める
            Assert.Equal(3, db.GetDataTableByQuery("SELECT ShoriSeq FROM WEB_RIREKI WHERE ShoriSeq BETWEEN 302 AND 304").Rows.Count);
            db.CommitTran();
            db.Close();

            // Select runs after Close through a new DBManager, so finding three rows shows that
            // the commit took effect; ORDER BY puts row 304, which has the Japanese text and the
            // timestamp, at index 2.
            var rows = Select("SELECT ShoriSeq, ErrorMassage, JushinDateTime FROM WEB_RIREKI WHERE ShoriSeq BETWEEN 302 AND 304 ORDER BY ShoriSeq");
            Assert.Equal(3, rows.Rows.Count);
            Assert.Equal("日本語", rows.Rows[2]["ErrorMassage"]);
            Assert.Equal(new DateTime(2026, 12, 13, 10, 20, 30), rows.Rows[2]["JushinDateTime"]);
        }

        [Fact]
        public void RollBackKeepsNothing()
        {
            Clear();
            var db = new DBManager(ConnectString);
            db.Open();
            db.BeginTran();
            db.ExecuteQuery("INSERT INTO WEB_RIREKI (ShoriSeq, ShoriKbn) SELECT 305, 1");
            db.ExecuteNonQuery("INSERT INTO WEB_RIREKI (ShoriSeq, ShoriKbn) VALUES (@seq, 1)", new Dictionary<string, object> { { "@seq", 306 } });
            // ExecuteNonQuery passes the SqlException on to the caller, and the test then calls
            // RollBack on the same open transaction.
            var error = Assert.Throws<SqlException>(() => db.ExecuteNonQuery("INSERT INTO NO_SUCH_TABLE (a) VALUES (1)", new Dictionary<string, object>()));
            db.RollBack();
            db.Close();

            Assert.Contains("NO_SUCH_TABLE", error.Message);
            // COUNT(*) goes through Convert.ToInt64 so the check does not depend on the integer
            // type returned, and zero proves that both inserts made before the error were undone.
            Assert.Equal(0L, Convert.ToInt64(Select("SELECT COUNT(*) FROM WEB_RIREKI WHERE ShoriSeq IN (305, 306)").Rows[0][0]));
        }

        [Fact]
        public void StoredProcedureWithParameters()
        {
            Clear();
            Execute("INSERT INTO WEB_RIREKI (ShoriSeq, ShoriKbn) VALUES (307, 1)");
            var db = new DBManager(ConnectString);
            db.Open();
            // The dictionary keys are used as the procedure's parameter names, underscore
            // included; the call is expected to set SoushinStatus of row 307 to 2.
            db.ExecuteNonQueryForSP("UpdateSoushinStatus", new Dictionary<string, object> { { "@ShoriSeq_", 307 }, { "@SoushinStatus_", 2 } });
            db.Close();

            Assert.Equal(2, Convert.ToInt32(Rireki(307)["SoushinStatus"]));
        }

        [Fact]
        public void RowsIntoTypedObjects()
        {
            Clear();
            Execute("INSERT INTO WEB_RIREKI (ShoriSeq, ErrorMassage) VALUES (308, 'x'), (309, 'y')");

            // The flag starts as true, so Assert.False shows that GetDataListBySql cleared it on
            // success.
            bool error = true;
            // The type argument names the class to create for each row; RirekiRow fills itself
            // through its DataSetReader method.
            List<RirekiRow> rows = new DBManager(ConnectString).GetDataListBySql(
                "SELECT ShoriSeq, ErrorMassage FROM WEB_RIREKI WHERE ShoriSeq BETWEEN 308 AND 309 ORDER BY ShoriSeq", null, ref error, typeof(RirekiRow));

            Assert.False(error);
            Assert.Equal(new[] { 308, 309 }, rows.Select(r => r.ShoriSeq));
            Assert.Equal(new[] { "x", "y" }, rows.Select(r => r.ErrorMassage));
        }

        [Fact]
        public void SqlErrorSetsTheCallersFlag()
        {
            // エラー表示のメッセージボックスを閉じる
            var timer = new Timer { Interval = 500 };
            // Every 500 ms tick copies OpenForms into a list before closing each form, because
            // closing a form changes the collection that is being enumerated.
            timer.Tick += (s, e) => { foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Close(); };
            timer.Start();
            // The flag starts as false, so Assert.True shows that the failure set it.
            bool error = false;
            List<RirekiRow> rows = new DBManager(ConnectString).GetDataListBySql("SELECT ShoriSeq FROM NO_SUCH_TABLE", null, ref error, typeof(RirekiRow));
            timer.Dispose();

            Assert.True(error);
            // After a failure the method returns an empty list rather than null.
            Assert.Empty(rows);
        }
    }
}
