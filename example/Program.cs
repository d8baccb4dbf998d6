using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TELDERIX;

namespace Example
{
    /// <summary>
    /// DBManager の使用例（App.config の接続文字列で stubs の SQL Server 代替サーバーに接続する）
    /// </summary>
    public class Rireki
    {
        public int ShoriSeq;
        public int ShoriKbn;
        public string SoushinStatus;

        public void DataSetReader(SqlDataReader reader)
        {
            // A NULL in ShoriSeq or ShoriKbn throws here, since Convert.ToInt32 cannot turn DBNull
            // into an int.
            ShoriSeq = Convert.ToInt32(reader["ShoriSeq"]);
            ShoriKbn = Convert.ToInt32(reader["ShoriKbn"]);
            SoushinStatus = reader["SoushinStatus"].ToString();
        }
    }

    static class Program
    {
        static void Main()
        {
            var db = new DBManager();

            // 1. クエリを DataTable へ
            DataTable dt = db.GetDataTableByQuery("SELECT ShoriSeq, ShoriKbn, SoushinStatus FROM WEB_RIREKI ORDER BY ShoriSeq", "WEB_RIREKI");
            Console.WriteLine("GetDataTableByQuery: " + dt.TableName + " " + dt.Rows.Count + " rows");
            foreach (DataRow row in dt.Rows)
            {
                Console.WriteLine("  " + string.Join(", ", row.ItemArray));
            }

            // 2. パラメータ付きの文をトランザクションで実行してコミット
            db.Open();
            // Open comes before BeginTran and Close after CommitTran, so both statements below run
            // between the begin and the commit.
            db.BeginTran();
            // Removing ShoriSeq 900 first lets the example be run again without piling up rows of
            // that number.
            db.ExecuteNonQuery("DELETE FROM WEB_RIREKI WHERE ShoriSeq = @seq", new Dictionary<string, object> { { "@seq", 900 } });
            db.ExecuteNonQuery("INSERT INTO WEB_RIREKI (ShoriSeq, ShoriKbn, ErrorMassage) VALUES (@seq, @kbn, @msg)",
                               new Dictionary<string, object> { { "@seq", 900 }, { "@kbn", 1 }, { "@msg", "example" } });
            db.CommitTran();
            db.Close();
            Console.WriteLine("committed: " + db.GetDataTableByQuery("SELECT COUNT(*) FROM WEB_RIREKI WHERE ShoriSeq = 900").Rows[0][0] + " row of ShoriSeq 900");

            // 3. ストアドプロシージャ（stubs/sample.sql の UpdateSoushinStatus）
            db.Open();
            db.ExecuteNonQueryForSP("UpdateSoushinStatus", new Dictionary<string, object> { { "@ShoriSeq_", 900 }, { "@SoushinStatus_", 1 } });
            db.Close();
            Console.WriteLine("ExecuteNonQueryForSP: SoushinStatus of ShoriSeq 900 is now " + db.GetDataTableByQuery("SELECT SoushinStatus FROM WEB_RIREKI WHERE ShoriSeq = 900").Rows[0][0]);

            // 4. 行を型付きのリストへ
            bool bErFlg = false;
            // The flag comes back by reference and is printed below as an SQL error beside the
            // count.
            List<Rireki> list = db.GetDataListBySql("SELECT ShoriSeq, ShoriKbn, SoushinStatus FROM WEB_RIREKI ORDER BY ShoriSeq", null, ref bErFlg, typeof(Rireki));
            Console.WriteLine("GetDataListBySql: " + list.Count + " objects" + (bErFlg ? " (SQL error)" : ""));
            foreach (var r in list)
            {
                Console.WriteLine("  Rireki { ShoriSeq = " + r.ShoriSeq + ", ShoriKbn = " + r.ShoriKbn + ", SoushinStatus = " + r.SoushinStatus + " }");
            }
        }
    }
}
