/*
 * Wraps one SQL Server connection and an optional transaction around ADO.NET commands for the rest
 * of the program. Open must run before BeginTran or any Execute method, because every command is
 * bound to the stored connection and transaction fields. CommitTran or RollBack ends the
 * transaction, and Close releases the connection. The two reading helpers first check whether a
 * connection is already open: if it is, they run inside it and leave it open; otherwise they open
 * and close their own. Those helpers catch SqlException and show it in a message box rather than
 * throwing it, so the caller receives an empty or partly filled result.
 */
using GALDETIX;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace TELDERIX
{
    public class DBManager
    {
        /// <summary>
        /// Shared by every command method and null until Open runs; Close disposes it but keeps the
        /// field, so the state checks in the reading helpers see it as closed afterwards.
        /// </summary>
        private SqlConnection sqlConnection;
        /// <summary>
        /// Attached to every command built here; it is null until BeginTran, and CommitTran and
        /// RollBack leave the finished object in the field.
        /// </summary>
        private SqlTransaction sqlTransaction;
        protected string connectString;

        /// <summary>
        /// Applied to each command in seconds, so the default of 3600 allows one hour per
        /// statement.
        /// </summary>
        private int _commandTimeout = 3600;

        public int CommandTimeout
        {
            get { return _commandTimeout; }
            set { _commandTimeout = value; }
        }

        #region MEMBER FUNCTION

        //*******************************************************************************
        //* 名称：DBManager()
        //* 機能：コンストラクタ
        //* 備考：
        //*******************************************************************************
        public DBManager()
        {
            // Takes the connection string from the Common helper; nothing connects until Open is
            // called.
            connectString = Common.GetConnectString();
        }


        //*******************************************************************************
        //* 名称：DBManager()
        //* 機能：コンストラクタ 接続文字列あり
        //* 備考：
        //*******************************************************************************
        public DBManager(string sDbConnect)
        {
            connectString = sDbConnect;
        }

        //*******************************************************************************
        //* 名称：Open()
        //* 機能：SQL Server に対して開くコネクション
        //* 備考：
        //*******************************************************************************
        public void Open()
        {
            // Each call builds a new connection object that replaces the stored one.
            sqlConnection = new SqlConnection(connectString);
            sqlConnection.Open();
            return;
        }


        //*******************************************************************************
        //* 名称：Close()
        //* 機能：SQL Server に対して閉じるコネクション
        //* 備考：
        //*******************************************************************************
        public void Close()
        {
            // Requires an earlier Open, since it uses the stored field directly.
            sqlConnection.Close();
            sqlConnection.Dispose();
            return;
        }


        //*******************************************************************************
        //* 名称：beginTran()
        //* 機能：トランザクション開始
        //* 備考：
        //*******************************************************************************
        public void BeginTran()
        {
            // Must follow Open; the transaction is kept in the field so that every later command
            // joins it.
            sqlTransaction = sqlConnection.BeginTransaction();
            return;
        }


        //*******************************************************************************
        //* 名称：commitTran()
        //* 機能：トランザクションコミット
        //* 備考：
        //*******************************************************************************
        public void CommitTran()
        {
            // ADO.NET sets Connection to null once a transaction is committed or rolled back, so a
            // second CommitTran or RollBack on the same transaction does nothing.
            if (sqlTransaction.Connection != null)
            {
                sqlTransaction.Commit();
                sqlTransaction.Dispose();
            }
            return;
        }


        //*******************************************************************************
        //* 名称：rollBack()
        //* 機能：ロールバック
        //* 備考：
        //*******************************************************************************
        public void RollBack()
        {
            if (sqlTransaction.Connection != null)
            {
                sqlTransaction.Rollback();
                sqlTransaction.Dispose();
            }
            return;
        }
        #endregion

        #region SELECT TABLE
        /// <summary>
        /// SELECTのみの場合 テーブル名なし
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataTableByQuery(string sql)
        {
            return GetDataTableByQuery(sql, "");
        }

        /// <summary>
        /// SELECTのみの場合　テーブル名指定
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataTableByQuery(string sql, string tableName)
        {
            // The name only labels the returned table; the one-argument overload passes an empty
            // string.
            DataTable rtnTable = new DataTable(tableName);
            // A connection the caller already opened (and its transaction) is used as it is and
            // left open; otherwise this method opens its own and closes it.
            bool bOpen = sqlConnection == null || sqlConnection.State != ConnectionState.Open;

            try
            {
                if (bOpen)
                {
                    Open();
                }
                SqlDataReader reader = ExecuteQuery(sql);
                // Load reads the rows into the table and takes its column names from the result
                // set.
                rtnTable.Load(reader);
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught, and after the message the table built so far is
                // returned. Any other exception propagates, but the finally block still closes a
                // connection opened here.
                MessageBox.Show("SQLでエラーが発生しました。\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (bOpen)
                {
                    Close();
                }
            }
            return rtnTable;
        }

        /// <summary>
        /// SQLを渡して検索を行う(引数あり)
        /// </summary>
        /// <param name="query">SQL文</param>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader ExecuteQuery(string query, Dictionary<string, object> paramDict)
        {
            SqlCommand Command = new SqlCommand();

            Command.Connection = sqlConnection;
            Command.Transaction = sqlTransaction;
            Command.CommandTimeout = _commandTimeout;
            Command.CommandText = query;

            // Each key is used as the parameter name and must match its placeholder in the query
            // text, for example "@id" mapped to 5.
            foreach (KeyValuePair<string, object> param in paramDict)
            {
                Command.Parameters.Add(new SqlParameter(param.Key, param.Value));
            }

            // The reader is returned still open, and the caller must close it; GetDataListBySql
            // does this after its loop.
            return Command.ExecuteReader();
        }

        /// <summary>
        /// SQLを渡して検索を行う(コマンド指定)
        /// </summary>
        /// <param name="query">SQL文</param>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader ExecuteQuery(string query, SqlCommand sqlCom)
        {
            // Overwrites the connection, transaction, timeout and text on the caller's command but
            // keeps any parameters the caller has already added.
            sqlCom.Connection = sqlConnection;
            sqlCom.Transaction = sqlTransaction;
            sqlCom.CommandTimeout = _commandTimeout;
            sqlCom.CommandText = query;

            return sqlCom.ExecuteReader();
        }



        /// <summary>
        /// SQLを渡して検索を行う(引数なし)
        /// </summary>
        /// <param name="query">SQL文</param>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader ExecuteQuery(string query)
        {
            // An empty dictionary means the parameter loop adds nothing.
            return ExecuteQuery(query, new Dictionary<string, object>());
        }

        /// <summary>
        /// SQLを渡して更新を行う(引数あり)
        /// </summary>
        /// <param name="query">SQL文</param>
        public void ExecuteNonQuery(string query, Dictionary<string, object> paramDict)
        {

            SqlCommand Command = new SqlCommand();

            Command.Connection = sqlConnection;
            Command.Transaction = sqlTransaction;
            Command.CommandTimeout = _commandTimeout;
            Command.CommandText = query;

            foreach (KeyValuePair<string, object> param in paramDict)
            {
                Command.Parameters.Add(new SqlParameter(param.Key, param.Value));
            }

            Command.ExecuteNonQuery();
        }

        public void ExecuteNonQueryForSP(string query, Dictionary<string, object> paramDict)
        {
            SqlCommand Command = new SqlCommand();

            Command.Connection = sqlConnection;
            Command.Transaction = sqlTransaction;
            // With this command type, query holds the stored procedure name rather than SQL text.
            Command.CommandType = CommandType.StoredProcedure;
            Command.CommandTimeout = _commandTimeout;
            Command.CommandText = query;

            foreach (KeyValuePair<string, object> param in paramDict)
            {
                // AddWithValue infers each parameter's SQL type from the .NET value.
                Command.Parameters.AddWithValue(param.Key, param.Value);
            }

            Command.ExecuteNonQuery();
        }

        #endregion
        #region SELECT CLASS
        /// <summary>
        /// Builds a List of the row type through reflection. Each row type needs a parameterless
        /// constructor and a DataSetReader method that takes the reader, because that call is
        /// dynamic and any mismatch fails only at run time. A non-null tClassName overrides
        /// sClassName.
        /// </summary>
        public dynamic GetDataListBySql(string sSql, string sClassName, ref bool bErFlg , Type tClassName = null)
        {

            //エラーフラグ
            bErFlg = false;

            //エラーメッセージ一時格納用
            string sErMsg = "";
            string command = sSql;

            //リフレクション要注意！使いすぎるとパフォーマンスに影響！（使わないと書けなかったので・・・）
            if(tClassName == null)
            {
                // Type.GetType finds a name that is assembly-qualified or that lives in the
                // calling assembly or the core library.
                tClassName = Type.GetType(sClassName);
            }

            dynamic instance;

            //新規リスト作成（返却用）
            dynamic lstRtn = Activator.CreateInstance(typeof(List<>).MakeGenericType(tClassName));
            // Uses the same already-open check as GetDataTableByQuery, so this query joins a
            // caller's connection and transaction when one is open.
            bool bOpen = sqlConnection == null || sqlConnection.State != ConnectionState.Open;

            try
            {
                if (bOpen)
                {
                    Open();
                }

                // 引数にSELECT結果を格納し
                // 戻り値でクラスを編集

                SqlDataReader sqlDataReader = ExecuteQuery(command);

                while (sqlDataReader.Read())
                {

                    //新規インスタンス作成
                    instance = Activator.CreateInstance(tClassName);
                    //ListにAdd
                    instance.DataSetReader(sqlDataReader);
                    // The list is typed to the row class, so Add accepts only instances of that
                    // class.
                    lstRtn.Add(instance);

                }
                // The reader is closed here, before the finally block may close the connection.
                sqlDataReader.Close();
            }
            catch (SqlException ex)
            {
                //新規インスタンス作
                lstRtn = Activator.CreateInstance(typeof(List<>).MakeGenericType(tClassName));
                //エラーメッセージ一時格納用へ格納
                sErMsg = ex.Message;
                //エラーフラグ
                bErFlg = true;

            }
            finally
            {
                // Runs before the message box below, so a connection opened here is already closed
                // while the error is shown.
                if (bOpen)
                {
                    Close();
                }
            }
            //エラーだったら表示する
            if (bErFlg == true)
            {
                //メッセージボックスへ表示
                MessageBox.Show("SQLでエラーが発生しました。\r\n" + sErMsg, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // After an SqlException this returns a new empty list with bErFlg set to true, so the
            // caller can tell a failed query from one that returned no rows.
            return lstRtn;
        }
        #endregion
    }
}
