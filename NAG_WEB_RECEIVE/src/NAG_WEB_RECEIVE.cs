/*
 * Pulls results for one processing run from a web service and stores them in the local database,
 * running by itself as a minimized form with no user input. Loading the form calls the receive
 * handler directly. The handler reads connection settings from WEB_KANRI, then uses the WEB_RIREKI
 * row for the run's sequence number to choose a path: ShoriKbn "3" or "4" posts to if-03, and "5"
 * posts to if-04. Send leaves the response text in _result, which the handler parses into the
 * nested result classes before UpdateProcIF03 or UpdateProcIF04 writes everything in one
 * transaction. WEB_RIREKI.SoushinStatus is then set to 1 on success or 2 with an error message,
 * and the form closes on every path.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

using TELDERIX;

namespace NAG_WEB_RECEIVE
{
    /// <summary>
    /// A single-use form. Its fields carry one run's state between the handler, Send and the SQL
    /// builders, and every path through the handler ends in Close.
    /// </summary>
    public class NAG_WEB_RECEIVE : Form
    {
        /// <summary>
        /// Holds the one WEB_RIREKI table for the current interface; the handler reads ShoriKbn
        /// from it and serializes the same DataSet as the request body.
        /// </summary>
        private DataSet _dataSet;
        /// <summary>
        /// Sequence number of this run, taken from the first command-line argument. Every
        /// WEB_RIREKI WHERE clause uses it, and every inserted row gets it as its first column.
        /// </summary>
        private decimal _shori_seq = 0;
        /// <summary>
        /// Base service address from WEB_KANRI.SetsuzokuURL; "/api/if-03" or "/api/if-04" is
        /// appended to it.
        /// </summary>
        private string _url = string.Empty;
        private string _token = string.Empty;
        /// <summary>
        /// Value from WEB_KANRI.PublicKey, sent as the P query parameter on both endpoints.
        /// </summary>
        private string _publicKey = string.Empty;
        /// <summary>
        /// Replaced with a new instance before each request and disposed after it, so the timeout
        /// can be set on a client that has not sent anything yet.
        /// </summary>
        private static  HttpClient _client = new HttpClient();
        /// <summary>
        /// Full if-03 address, built in the handler just before the send; _urlIF04 below is the
        /// if-04 counterpart.
        /// </summary>
        private static string _urlIF03 = string.Empty;
        private static string _urlIF04 = string.Empty;
        /// <summary>
        /// Response text written by Send and read back by the handler right after the await, so the
        /// two depend on that order of calls.
        /// </summary>
        private string _result = string.Empty;
        /// <summary>
        /// Request timeout in seconds, used by Send; InitialProc turns a stored 0 into 3600.
        /// </summary>
        private int _requestTimeSpan = 0;
        private IContainer components = null;
        private Button btn_RECEIVE;

        /// <summary>
        /// Creating the form requires the run's sequence number as the first command-line argument.
        /// Element 0 of GetCommandLineArgs is the program itself, so without that argument args[1]
        /// throws before the form exists.
        /// </summary>
        public NAG_WEB_RECEIVE()
        {
            InitializeComponent();

            var args = Environment.GetCommandLineArgs();

            // The text is converted with the library's ToDecimal; all later SQL embeds the
            // resulting number.
            _shori_seq = NAG_WEB_LIB.Extentions.ToDecimal(args[1]);
        }

        /// <summary>
        /// Runs the whole receive once, whether called from Load or from the button. Because it is
        /// async void, Load returns at the first await, and the form stays open until the finally
        /// block closes it. Any exception in the try, such as a missing WEB_RIREKI row, a failed
        /// HTTP call or bad JSON, ends in the catch, which records status 2 with the exception
        /// message.
        /// </summary>
        private async void btn_RECEIVE_Click(object sender, EventArgs e)
        {
            try
            {
                // InitialProc has already recorded status 2 when it returns false, so this only
                // leaves; the finally still closes the form.
                if (!InitialProc())
                    return;

                var jsonData = string.Empty;
                string shoriKbn = "";

                // Queries WEB_RIREKI with the if-03 column set. If no row exists for _shori_seq,
                // Rows[0] below throws and the catch records the failure. Its status update then
                // matches no row, because it filters on the same ShoriSeq.
                _dataSet = CreateDataSetForSendIF03();

                shoriKbn = _dataSet.Tables["WEB_RIREKI"].Rows[0]["ShoriKbn"].ToString();
                // The shown code never writes ShoriKbn, so for one sequence at most one of the two
                // branches sends. For example, "3" sends to if-03 and skips if-04, while "1" sends
                // nothing and still reaches status 1.
                if (shoriKbn == "3" || shoriKbn == "4")
                {
                    // Newtonsoft writes a DataSet as an object with one property per table name,
                    // holding an array of row objects:
                    // {"WEB_RIREKI":[{"ShoriKbn":…,"JushinSejutsusha":…,…}]}.
                    jsonData = JsonConvert.SerializeObject(_dataSet);

                    // HttpClient.Timeout can only be changed before a client's first request, and
                    // Send sets it every time, so each send gets a fresh client.
                    _client = new HttpClient();

                    _urlIF03 = _url + "/api/if-03?P=" + _publicKey;

                    // Send either fills _result or throws. A thrown exception skips the Dispose
                    // below and is handled by the catch, which disposes the client there.
                    await Send(_urlIF03, jsonData);

                    _client.Dispose();

                    // _result holds indented JSON re-serialized by Send. Property names on
                    // JsonValueIF03 and its nested classes must match the response keys for the
                    // lists to be filled.
                    var jsonValue = JsonConvert.DeserializeObject<JsonValueIF03>(_result);

                    // A false return means an SqlException has already been rolled back and
                    // recorded as status 2, so the handler only closes. Other exceptions from the
                    // update, such as a missing list, pass straight to the catch instead.
                    if (!UpdateProcIF03(jsonValue))
                    {
                        Close();
                        return;
                    }
                }

                // Re-reads the same WEB_RIREKI row with the if-04 columns; this runs even after a
                // successful if-03 pass.
                _dataSet = CreateDataSetForSendIF04();

                shoriKbn = _dataSet.Tables["WEB_RIREKI"].Rows[0]["ShoriKbn"].ToString();
                // Only ShoriKbn "5" uses if-04. Its request body carries JushinYM instead of the
                // from/to dates used by if-03.
                if (shoriKbn == "5")
                {
                    // Same serialized shape as the if-03 body: one WEB_RIREKI property holding the
                    // row array.
                    jsonData = JsonConvert.SerializeObject(_dataSet);

                    _client = new HttpClient();

                    _urlIF04 = _url + "/api/if-04?P=" + _publicKey;

                    // Same timeout and status rules as the if-03 send; the response again lands in
                    // _result.
                    await Send(_urlIF04, jsonData);

                    _client.Dispose();

                    // Parses into the if-04 classes, which contain KEIKAHOKOKU, HOKENSHO and
                    // DOISHO lists but no WEB_RECEIVE_INFO.
                    var jsonValue = JsonConvert.DeserializeObject<JsonValueIF04>(_result);

                    // A false return means UpdateProcIF04 has already rolled back and written
                    // status 2.
                    if (!UpdateProcIF04(jsonValue))
                    {
                        Close();
                        return;
                    }
                }

                // Marks the run successful with an empty error message. This is reached after
                // either branch or after none, so an unmatched ShoriKbn still ends as status 1.
                UpdateWEB_RIREKI(1);
            }
            catch (Exception ex)
            {
                // Disposes whichever client _client currently holds. This may be the one created
                // for the failed send, or the initial static one if the failure came before any
                // send.
                _client.Dispose();
                // Records status 2 with the exception text. If that update itself throws an
                // SqlException, UpdateWEB_RIREKI swallows it and returns false, and the form still
                // closes.
                UpdateWEB_RIREKI(2, ex.Message);
            }
            finally
            {
                // Runs on every path, including the early returns; the extra Close calls in the
                // failure branches repeat this.
                Close();
            }
        }

        /// <summary>
        /// 初期処理
        /// </summary>
        /// <returns>bool</returns>
        private bool InitialProc()
        {
            DataTable dt = new DataTable();
            var db = new DBManager();

            // WEB_KANRI is read without a filter, and only its first row is used.
            dt = db.GetDataTableByQuery(CreateSQLSelectWEB_KANRI());

            // An empty settings table stops the run before any HTTP call, after writing status 2
            // with a fixed message.
            if (dt.Rows.Count == 0)
            {
                UpdateWEB_RIREKI(2, @"WEB連携管理テーブルが取得できませんでした。");

                return false;
            }

            // Only SetsuzokuURL, PublicKey and RequestTimeSpan are taken from the row into fields.
            _url = dt.Rows[0]["SetsuzokuURL"].ToString();
            _publicKey = dt.Rows[0]["PublicKey"].ToString();
            // A stored 0 gives 3600 seconds and 120 gives 120. Text that int.Parse cannot read,
            // including the empty string that a DBNull converts to, throws FormatException, which
            // the handler's catch records as status 2.
            _requestTimeSpan = int.Parse(dt.Rows[0]["RequestTimeSpan"].ToString()) == 0 ? 3600 : int.Parse(dt.Rows[0]["RequestTimeSpan"].ToString());

            return true;
        }

        /// <summary>
        /// データセット取得（IF03）
        /// </summary>
        /// <returns>DataSet</returns>
        private DataSet CreateDataSetForSendIF03()
        {
            DataSet dataSet = new DataSet();
            DataTable dt = new DataTable();
            var db = new DBManager();

            // The table name "WEB_RIREKI" matters twice: the handler finds the table by it, and
            // the serializer uses it as the JSON property name.
            dt = db.GetDataTableByQuery(CreateSQLSelectWEB_RIREKI_IF03(), "WEB_RIREKI");

            dataSet.Tables.Add(dt);

            return dataSet;
        }

        /// <summary>
        /// データセット取得（IF04）
        /// </summary>
        /// <returns>DataSet</returns>
        private DataSet CreateDataSetForSendIF04()
        {
            DataSet dataSet = new DataSet();
            DataTable dt = new DataTable();
            var db = new DBManager();

            // Same construction as the if-03 set, but the query selects JushinYM rather than a
            // date range.
            dt = db.GetDataTableByQuery(CreateSQLSelectWEB_RIREKI_IF04(), "WEB_RIREKI");

            dataSet.Tables.Add(dt);

            return dataSet;
        }

        /// <summary>
        /// 送信処理
        /// </summary>
        private async Task Send(string url, string data)
        {
            // Posts the serialized DataSet and leaves the response, re-serialized, in _result for
            // the caller to parse.
            var request = new HttpRequestMessage(HttpMethod.Post, url);

            request.Headers.Add("Accept", "application/json");
            request.Headers.Add("Accept-Language", "ja-JP, ja");
            request.Headers.Add("Accept-Charset", "UTF-8");
            // StringContent created from only a string sends it as UTF-8 with content type
            // text/plain.
            request.Content = new StringContent(data);

            try
            {
                // Must be set before SendAsync, which is why the caller creates a new client for
                // each call. At the default of 3600 seconds, a stalled request waits up to one
                // hour before failing.
                _client.Timeout = TimeSpan.FromSeconds(_requestTimeSpan);

                // If the timeout is reached, SendAsync throws, and the handler records the
                // exception's message as status 2.
                var response = await _client.SendAsync(request);

                // Only 200 counts as success. Any other code, including other 2xx codes such as
                // 204, is turned into an exception.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // The message holds a fixed label, the enum name of the status (for example
                    // InternalServerError) and the raw response body, so the body ends up in
                    // WEB_RIREKI.ErrorMassage.
                    throw new HttpRequestException("ステータスコード=" + response.StatusCode.ToString() + " " + await response.Content.ReadAsStringAsync());
                }

                var result = await response.Content.ReadAsStringAsync();
                // Parses the body into a JSON token and writes it back out as indented JSON, which
                // the caller parses again into typed classes. A body of JSON null makes
                // DeserializeObject return null, and ToString then throws.
                _result = JsonConvert.DeserializeObject(result).ToString();
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace, so the handler's catch
                // records the failure.
                throw;
            }
        }

        /// <summary>
        /// 更新処理(IF3)
        /// </summary>
        private bool UpdateProcIF03(JsonValueIF03 jv)
        {
            // Writes a whole if-03 result in one transaction: the license count, then the NIPPO,
            // JIHIMEISAI and RECEIVE_INFO entries, then the HOKENSHO and DOISHO entries. Only an
            // SqlException is caught here.
            var dbManager = new DBManager();

            try
            {
                dbManager.Open();

                dbManager.BeginTran();

                // WEB_LICENSE is an int, so a response without that key writes 0.
                dbManager.ExecuteQuery(CreateSQLUpdateWEB_KANRI(jv.result.WEB_LICENSE));

                // An empty list runs no inserts. A missing list is null, and the foreach throws
                // NullReferenceException, which is not an SqlException and so goes to the
                // handler's catch.
                foreach (var data in jv.result.WEB_GET_NIPPO)
                {
                    dbManager.ExecuteQuery(CreateSQLInsertWEB_GET_NIPPO(data));
                }

                foreach (var data in jv.result.WEB_GET_JIHIMEISAI)
                {
                    dbManager.ExecuteQuery(CreateSQLInsertWEB_GET_JIHIMEISAI(data));
                }

                // Each entry rewrites JushinDateTime on the same WEB_RIREKI row, so with two
                // entries the second value remains.
                foreach (var data in jv.result.WEB_RECEIVE_INFO)
                {
                    dbManager.ExecuteQuery(CreateSQLUpdateWEB_RIREKI_JushinDateTime(data.JushinDateTime));
                }

                foreach (var data in jv.result.WEB_GET_HOKENSHO)
                {
                    dbManager.ExecuteQuery(CreateSQLInsertWEB_GET_HOKENSHO(data));
                }

                foreach (var data in jv.result.WEB_GET_DOISHO)
                {
                    dbManager.ExecuteQuery(CreateSQLInsertWEB_GET_DOISHO(data));
                }

                // Committed only after every statement above has succeeded; one failed insert
                // stops the loop and skips the commit.
                dbManager.CommitTran();
            }
            catch (SqlException se)
            {
                // The status write happens after the rollback, so status 2 and the message are
                // written outside the discarded transaction.
                dbManager.RollBack();
                UpdateWEB_RIREKI(2, se.Message);
                return false;
            }
            finally
            {
                dbManager.Close();
            }

            return true;
        }

        /// <summary>
        /// 更新処理(IF4)
        /// </summary>
        private bool UpdateProcIF04(JsonValueIF04 jv)
        {
            // The if-04 counterpart of UpdateProcIF03: the license update, then the KEIKAHOKOKU,
            // HOKENSHO and DOISHO inserts, in one transaction.
            var dbManager = new DBManager();

            try
            {
                dbManager.Open();

                dbManager.BeginTran();

                // Uses the same WEB_KANRI update as if-03; a missing WEB_LICENSE again writes 0.
                dbManager.ExecuteQuery(CreateSQLUpdateWEB_KANRI(jv.result.WEB_LICENSE));

                // There is no WEB_RECEIVE_INFO step on this path, so JushinDateTime is not changed
                // by if-04.
                foreach (var data in jv.result.WEB_GET_KEIKAHOKOKU)
                {
                    dbManager.ExecuteQuery(CreateSQLInsertWEB_GET_KEIKAHOKOKU(data));
                }

                foreach (var data in jv.result.WEB_GET_HOKENSHO)
                {
                    dbManager.ExecuteQuery(CreateSQLInsertWEB_GET_HOKENSHO(data));
                }

                foreach (var data in jv.result.WEB_GET_DOISHO)
                {
                    dbManager.ExecuteQuery(CreateSQLInsertWEB_GET_DOISHO(data));
                }

                dbManager.CommitTran();
            }
            catch (SqlException se)
            {
                // Same handling as in UpdateProcIF03: roll back, record status 2 with the SQL
                // error text, and tell the handler to stop.
                dbManager.RollBack();
                UpdateWEB_RIREKI(2, se.Message);
                return false;
            }
            finally
            {
                dbManager.Close();
            }

            return true;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <returns>bool</returns>
        private bool UpdateWEB_RIREKI(int soushinStatus, string errorMassage = "")
        {
            // Writes the final status for this run's WEB_RIREKI row in its own transaction. The
            // default empty message means a success overwrites any earlier ErrorMassage with ''.
            var dbManager = new DBManager();

            try
            {
                dbManager.Open();

                dbManager.BeginTran();

                // The caller chooses the status value: 1 after a completed run, 2 after any
                // recorded failure.
                dbManager.ExecuteQuery(CreateSQLUpdateWEB_RIREKI(soushinStatus, errorMassage));

                dbManager.CommitTran();
            }
            catch (SqlException)
            {
                // Failure here returns false without any other record. Exceptions other than
                // SqlException pass to the caller.
                dbManager.RollBack();
                return false;
            }
            finally
            {
                dbManager.Close();
            }

            return true;
        }

        /// <summary>
        /// SELECT文作成(WEB_KANRI)
        /// </summary>
        /// <returns>SELECT文</returns>
        private string CreateSQLSelectWEB_KANRI()
        {
            // Selects every row of WEB_KANRI; InitialProc reads only the first row.
            StringBuilder sbQuery = new StringBuilder("");
            sbQuery.AppendLine(" SELECT WebRenkeiUmu ");
            sbQuery.AppendLine("      , RenkeiKaishiDate ");
            sbQuery.AppendLine("      , SetsuzokuURL ");
            sbQuery.AppendLine("      , PublicKey ");
            sbQuery.AppendLine("      , NinshoToken ");
            sbQuery.AppendLine("      , SejutsushaLicense ");
            sbQuery.AppendLine("      , RequestTimeSpan ");
            sbQuery.AppendLine(" FROM   WEB_KANRI ");

            return sbQuery.ToString();
        }

        /// <summary>
        /// SELECT文作成(WEB_RIREKI)　IF03
        /// </summary>
        /// <returns>SELECT文</returns>
        private string CreateSQLSelectWEB_RIREKI_IF03()
        {
            StringBuilder sbQuery = new StringBuilder("");
            sbQuery.AppendLine(" SELECT ShoriKbn ");
            sbQuery.AppendLine("      , JushinSejutsusha ");
            sbQuery.AppendLine("      , JushinYMD_From ");
            sbQuery.AppendLine("      , JushinYMD_To ");
            sbQuery.AppendLine(" FROM   WEB_RIREKI ");
            // With _shori_seq 12 this line becomes " WHERE ShoriSeq = 12 ", with the number
            // embedded directly in the text.
            sbQuery.AppendLine(string.Format(" WHERE ShoriSeq =  {0} ", _shori_seq.ToString()));

            return sbQuery.ToString();
        }

        /// <summary>
        /// SELECT文作成(WEB_RIREKI)　IF04
        /// </summary>
        /// <returns>SELECT文</returns>
        private string CreateSQLSelectWEB_RIREKI_IF04()
        {
            StringBuilder sbQuery = new StringBuilder("");
            sbQuery.AppendLine(" SELECT ShoriKbn ");
            sbQuery.AppendLine("      , JushinSejutsusha ");
            // JushinYM replaces the JushinYMD_From/JushinYMD_To pair of the if-03 query, and the
            // choice also changes the JSON body sent.
            sbQuery.AppendLine("      , JushinYM ");
            sbQuery.AppendLine(" FROM   WEB_RIREKI ");
            sbQuery.AppendLine(string.Format(" WHERE ShoriSeq =  {0} ", _shori_seq.ToString()));

            return sbQuery.ToString();
        }

        /// <summary>
        /// INSERT文作成（WEB_GET_NIPPO）
        /// </summary>
        /// <param name="data">データ行</param>
        private string CreateSQLInsertWEB_GET_NIPPO(WEB_GET_NIPPO data)
        {
            // Builds one INSERT … SELECT statement with literal values and no FROM clause,
            // inserting exactly one row. Values are matched to columns by position, so the column
            // list and the SELECT list must keep the same order and count.
            StringBuilder sbQuery = new StringBuilder("");
            sbQuery.AppendLine(" INSERT INTO WEB_GET_NIPPO ");
            sbQuery.AppendLine(" ( ");
            sbQuery.AppendLine("      shori_seq ");
            sbQuery.AppendLine("    , jigyousho_cd ");
            sbQuery.AppendLine("    , kyoten_cd ");
            sbQuery.AppendLine("    , sejutsu_day ");
            sbQuery.AppendLine("    , riyousha_cd ");
            sbQuery.AppendLine("    , sejutsusha_cd ");
            sbQuery.AppendLine("    , sejutsusha_name ");
            sbQuery.AppendLine("    , sejutsu_month ");
            sbQuery.AppendLine("    , sejutsu_start ");
            sbQuery.AppendLine("    , sejutsu_end ");
            sbQuery.AppendLine("    , status_kbn ");
            sbQuery.AppendLine("    , sejutsu_kbn ");
            sbQuery.AppendLine("    , joutai_kbn ");
            sbQuery.AppendLine("    , riyousha_name ");
            sbQuery.AppendLine("    , riyousha_kana ");
            sbQuery.AppendLine("    , sejutsubasho_kbn ");
            sbQuery.AppendLine("    , m_left_arm_umu ");
            sbQuery.AppendLine("    , m_right_arm_umu ");
            sbQuery.AppendLine("    , m_left_leg_umu ");
            sbQuery.AppendLine("    , m_right_leg_umu ");
            sbQuery.AppendLine("    , m_physical_umu ");
            sbQuery.AppendLine("    , onan_umu ");
            sbQuery.AppendLine("    , denki_umu ");
            sbQuery.AppendLine("    , h_left_arm_umu ");
            sbQuery.AppendLine("    , h_right_arm_umu ");
            sbQuery.AppendLine("    , h_left_leg_umu ");
            sbQuery.AppendLine("    , h_right_leg_umu ");
            sbQuery.AppendLine("    , hari_umu ");
            sbQuery.AppendLine("    , kyuu_umu ");
            sbQuery.AppendLine("    , denki_heiou_umu ");
            sbQuery.AppendLine("    , shouhin_umu ");
            sbQuery.AppendLine("    , joutai_text ");
            sbQuery.AppendLine("    , keika_text ");
            sbQuery.AppendLine("    , tokkijikou_text ");
            sbQuery.AppendLine("    , haishin_flg ");
            sbQuery.AppendLine("    , ketsuatsu_high ");
            sbQuery.AppendLine("    , ketsuatsu_low ");
            sbQuery.AppendLine("    , myakuhaku ");
            sbQuery.AppendLine("    , ketsuatsu_myakuhaku ");
            sbQuery.AppendLine("    , taion ");
            sbQuery.AppendLine("    , sanso_houwado ");
            sbQuery.AppendLine("    , lat ");
            sbQuery.AppendLine("    , lng ");
            sbQuery.AppendLine("    , lat_jp ");
            sbQuery.AppendLine("    , lng_jp ");
            sbQuery.AppendLine("    , gps_ng_riyu ");
            sbQuery.AppendLine("    , check_in_datetime ");
            sbQuery.AppendLine("    , delete_flg ");
            sbQuery.AppendLine(" ) ");
            sbQuery.AppendLine(" SELECT");
            // The run's _shori_seq is written here rather than a value taken from the response.
            sbQuery.AppendLine(string.Format("      {0}   ", _shori_seq));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.jigyousho_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.kyoten_cd));
            // Text values are passed through TextSQL and wrapped in single quotes. Numeric values,
            // as on the line before, are written bare.
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.sejutsu_day)));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.riyousha_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.sejutsusha_cd));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.sejutsusha_name)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.sejutsu_month)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.sejutsu_start)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.sejutsu_end)));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.status_kbn));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.sejutsu_kbn));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.joutai_kbn));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.riyousha_name)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.riyousha_kana)));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.sejutsubasho_kbn));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.m_left_arm_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.m_right_arm_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.m_left_leg_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.m_right_leg_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.m_physical_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.onan_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.denki_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.h_left_arm_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.h_right_arm_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.h_left_leg_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.h_right_leg_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.hari_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.kyuu_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.denki_heiou_umu));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.shouhin_umu));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.joutai_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.keika_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.tokkijikou_text)));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.haishin_flg));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.ketsuatsu_high));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.ketsuatsu_low));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.myakuhaku)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.ketsuatsu_myakuhaku)));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.taion));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.sanso_houwado));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.lat));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.lng));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.lat_jp));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.lng_jp));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.gps_ng_riyu)));
            // A null or empty check_in_datetime becomes SQL NULL rather than ''. It is the only
            // column in this insert with that handling.
            if (string.IsNullOrEmpty(data.check_in_datetime))
            {
                sbQuery.AppendLine("   ,  NULL   ");
            }
            else
            {
                sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.check_in_datetime)));
            }
            // No terminator is appended; ExecuteQuery receives the statement exactly as built.
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.delete_flg));

            return sbQuery.ToString();
        }

        /// <summary>
        /// INSERT文作成（WEB_GET_JIHIMEISAI）
        /// </summary>
        /// <param name="data">データ行</param>
        private string CreateSQLInsertWEB_GET_JIHIMEISAI(WEB_GET_JIHIMEISAI data)
        {
            // One-row insert for a self-pay detail entry. Unlike WEB_GET_NIPPO, sejutsu_day here
            // is an int and is written unquoted.
            StringBuilder sbQuery = new StringBuilder("");
            sbQuery.AppendLine(" INSERT INTO WEB_GET_JIHIMEISAI ");
            sbQuery.AppendLine(" ( ");
            sbQuery.AppendLine("      shori_seq ");
            sbQuery.AppendLine("    , jigyousho_cd ");
            sbQuery.AppendLine("    , kyoten_cd ");
            sbQuery.AppendLine("    , sejutsu_day ");
            sbQuery.AppendLine("    , riyousha_cd ");
            sbQuery.AppendLine("    , sejutsu_kbn ");
            sbQuery.AppendLine("    , shouhin_cd ");
            sbQuery.AppendLine("    , suuryou ");
            sbQuery.AppendLine("    , tanka ");
            sbQuery.AppendLine("    , kingaku ");
            sbQuery.AppendLine("    , sejutsusha_cd ");
            sbQuery.AppendLine("    , sejutsu_start ");
            sbQuery.AppendLine(" ) ");
            sbQuery.AppendLine(" SELECT");
            // The first column always comes from the form's _shori_seq. The DTO's own shori_seq is
            // not placed in the statement.
            sbQuery.AppendLine(string.Format("      {0}   ", _shori_seq));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.jigyousho_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.kyoten_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.sejutsu_day));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.riyousha_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.sejutsu_kbn));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.shouhin_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.suuryou));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.tanka));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.kingaku));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.sejutsusha_cd));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.sejutsu_start)));

            return sbQuery.ToString();
        }

        /// <summary>
        /// INSERT文作成（WEB_GET_KEIKAHOKOKU）
        /// </summary>
        /// <param name="data">データ行</param>
        private string CreateSQLInsertWEB_GET_KEIKAHOKOKU(WEB_GET_KEIKAHOKOKU data)
        {
            // One-row insert for a progress report. The INSERT column list puts shojo last, after
            // delete_flg, so the SELECT list also ends with shojo, even though the DTO declares it
            // in the middle.
            StringBuilder sbQuery = new StringBuilder("");
            sbQuery.AppendLine(" INSERT INTO WEB_GET_KEIKAHOKOKU ");
            sbQuery.AppendLine(" ( ");
            sbQuery.AppendLine("      shori_seq ");
            sbQuery.AppendLine("    , jigyousho_cd ");
            sbQuery.AppendLine("    , kyoten_cd ");
            sbQuery.AppendLine("    , riyousha_cd ");
            sbQuery.AppendLine("    , sejutsu_kbn ");
            sbQuery.AppendLine("    , sakusei_day ");
            sbQuery.AppendLine("    , sejutsusha_cd ");
            sbQuery.AppendLine("    , sejutsusha_name ");
            sbQuery.AppendLine("    , houkoku_tsuki ");
            sbQuery.AppendLine("    , riyousha_name ");
            sbQuery.AppendLine("    , riyousha_kana ");
            sbQuery.AppendLine("    , joukyou_kbn ");
            sbQuery.AppendLine("    , sejutsukikan_start ");
            sbQuery.AppendLine("    , sejutsukikan_end ");
            sbQuery.AppendLine("    , doctor_joukyou ");
            sbQuery.AppendLine("    , doctor_mokuhyou ");
            sbQuery.AppendLine("    , doctor_keikaku ");
            sbQuery.AppendLine("    , caremmana_joukyou ");
            sbQuery.AppendLine("    , caremana_mokuhyou ");
            sbQuery.AppendLine("    , caremana_keikaku ");
            sbQuery.AppendLine("    , family_joukyou ");
            sbQuery.AppendLine("    , family_mokuhyou ");
            sbQuery.AppendLine("    , family_keikaku ");
            sbQuery.AppendLine("    , tyouki_mokuhyou ");
            sbQuery.AppendLine("    , tanki_mokuhyou ");
            sbQuery.AppendLine("    , jissi_program ");
            sbQuery.AppendLine("    , tokkijikou ");
            sbQuery.AppendLine("    , jiritsu_shougai ");
            sbQuery.AppendLine("    , jiritsu_shougai_name ");
            sbQuery.AppendLine("    , jiritsu_ninchi ");
            sbQuery.AppendLine("    , jiritsu_ninchi_name ");
            sbQuery.AppendLine("    , kihon1_text ");
            sbQuery.AppendLine("    , kihon2_text ");
            sbQuery.AppendLine("    , kihon3_text ");
            sbQuery.AppendLine("    , kihon4_text ");
            sbQuery.AppendLine("    , kihon5_text ");
            sbQuery.AppendLine("    , kihon6_text ");
            sbQuery.AppendLine("    , kihon7_text ");
            sbQuery.AppendLine("    , seikatsu1_text ");
            sbQuery.AppendLine("    , seikatsu2_text ");
            sbQuery.AppendLine("    , seikatsu3_text ");
            sbQuery.AppendLine("    , seikatsu4_text ");
            sbQuery.AppendLine("    , delete_flg ");
            sbQuery.AppendLine("    , shojo ");
            sbQuery.AppendLine(" ) ");
            sbQuery.AppendLine(" SELECT");
            sbQuery.AppendLine(string.Format("      {0}   ", _shori_seq));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.jigyousho_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.kyoten_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.riyousha_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.sejutsu_kbn));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.sakusei_day)));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.sejutsusha_cd));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.sejutsusha_name)));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.houkoku_tsuki));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.riyousha_name)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.riyousha_kana)));
            // joukyou_kbn is a string in the DTO, so it is quoted, while houkoku_tsuki just above
            // is an int and written bare.
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.joukyou_kbn)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.sejutsukikan_start)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.sejutsukikan_end)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.doctor_joukyou)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.doctor_mokuhyou)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.doctor_keikaku)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.caremmana_joukyou)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.caremana_mokuhyou)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.caremana_keikaku)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.family_joukyou)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.family_mokuhyou)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.family_keikaku)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.tyouki_mokuhyou)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.tanki_mokuhyou)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.jissi_program)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.tokkijikou)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.jiritsu_shougai)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.jiritsu_shougai_name)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.jiritsu_ninchi)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.jiritsu_ninchi_name)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.kihon1_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.kihon2_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.kihon3_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.kihon4_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.kihon5_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.kihon6_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.kihon7_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.seikatsu1_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.seikatsu2_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.seikatsu3_text)));
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.seikatsu4_text)));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.delete_flg));
            // Matches the last column, shojo, in the INSERT list above. Moving either line breaks
            // the positional pairing.
            sbQuery.AppendLine(string.Format("   , '{0}'  ", NAG_WEB_LIB.Extentions.TextSQL(data.shojo)));

            return sbQuery.ToString();
        }

        /// <summary>
        /// INSERT文作成（WEB_GET_HOKENSHO）
        /// </summary>
        /// <param name="data">データ行</param>
        private string CreateSQLInsertWEB_GET_HOKENSHO(WEB_GET_HOKENSHO data)
        {
            // One-row insert for an insurance-card check. Only the code fields, kakunin_day and
            // hokensho_kbn are written, all as bare integers, plus _shori_seq.
            StringBuilder sbQuery = new StringBuilder("");
            sbQuery.AppendLine(" INSERT INTO WEB_GET_HOKENSHO ");
            sbQuery.AppendLine(" ( ");
            sbQuery.AppendLine("      shori_seq ");
            sbQuery.AppendLine("    , jigyousho_cd ");
            sbQuery.AppendLine("    , kyoten_cd ");
            sbQuery.AppendLine("    , riyousha_cd ");
            sbQuery.AppendLine("    , kakunin_day ");
            sbQuery.AppendLine("    , hokensho_kbn ");
            sbQuery.AppendLine(" ) ");
            sbQuery.AppendLine(" SELECT");
            sbQuery.AppendLine(string.Format("      {0}   ", _shori_seq));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.jigyousho_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.kyoten_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.riyousha_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.kakunin_day));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.hokensho_kbn));

            return sbQuery.ToString();
        }

        /// <summary>
        /// INSERT文作成（WEB_GET_DOISHO）
        /// </summary>
        /// <param name="data">データ行</param>
        private string CreateSQLInsertWEB_GET_DOISHO(WEB_GET_DOISHO data)
        {
            // One-row insert for a doctor's-instruction entry, written the same way as the
            // HOKENSHO insert. The three saidoi values are bare integers.
            StringBuilder sbQuery = new StringBuilder("");
            sbQuery.AppendLine(" INSERT INTO WEB_GET_DOISHO ");
            sbQuery.AppendLine(" ( ");
            sbQuery.AppendLine("      shori_seq ");
            sbQuery.AppendLine("    , jigyousho_cd ");
            sbQuery.AppendLine("    , kyoten_cd ");
            sbQuery.AppendLine("    , riyousha_cd ");
            sbQuery.AppendLine("    , saidoi_day ");
            sbQuery.AppendLine("    , saidoi_kbn ");
            sbQuery.AppendLine("    , saidoi_month ");
            sbQuery.AppendLine(" ) ");
            sbQuery.AppendLine(" SELECT");
            sbQuery.AppendLine(string.Format("      {0}   ", _shori_seq));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.jigyousho_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.kyoten_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.riyousha_cd));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.saidoi_day));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.saidoi_kbn));
            sbQuery.AppendLine(string.Format("   ,  {0}   ", data.saidoi_month));

            return sbQuery.ToString();
        }

        /// <summary>
        /// UPDATE文作成（WEB_KANRI）
        /// </summary>
        /// <returns>SQL</returns>
        private string CreateSQLUpdateWEB_KANRI(int sejutsushaLicense)
        {
            // The statement has no WHERE clause, so the license value is written to every row of
            // WEB_KANRI.
            StringBuilder sbQuery = new StringBuilder();

            sbQuery.AppendLine(" UPDATE WEB_KANRI SET ");
            // A license of 5 produces "UPDATE WEB_KANRI SET sejutsushaLicense = 5".
            sbQuery.AppendLine(string.Format("  sejutsushaLicense =  {0}  ", sejutsushaLicense));

            return sbQuery.ToString();
        }

        /// <summary>
        /// UPDATE文作成（WEB_RIREKI）
        /// </summary>
        /// <returns>SQL</returns>
        private string CreateSQLUpdateWEB_RIREKI(int soushinStatus, string errorMassage)
        {
            // Status and message update for this run's row. For (2, "x") with sequence 12, the
            // statement sets SoushinStatus = 2 and ErrorMassage to 'x' as returned by TextSQL,
            // WHERE ShoriSeq = 12.
            StringBuilder sbQuery = new StringBuilder("");

            sbQuery.AppendLine(" UPDATE WEB_RIREKI ");
            // The status is an int and is written bare.
            sbQuery.AppendLine(string.Format(" SET  SoushinStatus =   {0}  ", soushinStatus));
            // The message may be an exception or HTTP text of any length and content; TextSQL is
            // applied before it is quoted.
            sbQuery.AppendLine(string.Format("    , ErrorMassage   = '{0}' ", NAG_WEB_LIB.Extentions.TextSQL(errorMassage)));
            sbQuery.AppendLine(string.Format(" WHERE ShoriSeq =  {0} ", _shori_seq.ToString()));

            return sbQuery.ToString();
        }

        /// <summary>
        /// UPDATE文作成（WEB_RIREKI）
        /// </summary>
        /// <returns>SQL</returns>
        private string CreateSQLUpdateWEB_RIREKI_JushinDateTime(string jushinDateTime)
        {
            // Sets the received timestamp on this run's WEB_RIREKI row. UpdateProcIF03 runs it
            // inside its transaction, so a rollback also undoes it.
            StringBuilder sbQuery = new StringBuilder("");

            sbQuery.AppendLine(" UPDATE WEB_RIREKI ");
            // The timestamp string from the response is written as quoted text, with no parsing or
            // format check in this code.
            sbQuery.AppendLine(string.Format(" SET JushinDateTime  = '{0}' ", NAG_WEB_LIB.Extentions.TextSQL(jushinDateTime)));
            sbQuery.AppendLine(string.Format(" WHERE ShoriSeq      =  {0}  ", _shori_seq.ToString()));

            return sbQuery.ToString();
        }

        /// <summary>
        /// ロード時に自動更新にて[btn_RECEIVE_Click]処理を行う
        /// </summary>
        private void NAG_WEB_RECEIVE_Load(object sender, EventArgs e)
        {
            //更新処理
            btn_RECEIVE_Click(sender, e);
        }

        /// <summary>
        /// Disposes the designer container when called from Dispose(), then lets Form release the
        /// window and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the single button, wired to the same receive handler, and sets the form to start
        /// minimized and hidden from the taskbar. It also hooks Load, whose handler calls the
        /// receive handler directly, so the run starts as soon as the form is shown and needs no
        /// click.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn_RECEIVE = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.btn_RECEIVE.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btn_RECEIVE.Location = new System.Drawing.Point(12, 12);
            this.btn_RECEIVE.Name = "btn_RECEIVE";
            this.btn_RECEIVE.Size = new System.Drawing.Size(209, 53);
            this.btn_RECEIVE.TabIndex = 6;
            this.btn_RECEIVE.Text = "受信(IF-03）";
            this.btn_RECEIVE.UseVisualStyleBackColor = true;
            this.btn_RECEIVE.Click += new System.EventHandler(this.btn_RECEIVE_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(248, 78);
            this.Controls.Add(this.btn_RECEIVE);
            this.Name = "NAG_WEB_RECEIVE";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.NAG_WEB_RECEIVE_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// IF-03
        /// </summary>
        public class JsonValueIF03
        {
            public int code { get; set; }
            public int success { get; set; }
            public string message { get; set; }
            /// <summary>
            /// If the response has no "result" key this stays null, and UpdateProcIF03 throws
            /// NullReferenceException at its first use, which the handler records as status 2.
            /// </summary>
            public ResultIF03 result { get; set; }
        }

        /// <summary>
        /// Contents of the if-03 result. Each list maps to one write step in UpdateProcIF03, and a
        /// key missing from the JSON leaves its list null.
        /// </summary>
        public class ResultIF03
        {
            /// <summary>
            /// Copied into WEB_KANRI.sejutsushaLicense for every row.
            /// </summary>
            public int WEB_LICENSE { get; set; }
            /// <summary>
            /// Each element supplies one JushinDateTime update for this run's WEB_RIREKI row.
            /// </summary>
            public List<WEB_RECEIVE_INFO> WEB_RECEIVE_INFO { get; set; }
            public List<WEB_GET_NIPPO> WEB_GET_NIPPO { get; set; }
            public List<WEB_GET_JIHIMEISAI> WEB_GET_JIHIMEISAI { get; set; }
            public List<WEB_GET_HOKENSHO> WEB_GET_HOKENSHO { get; set; }
            public List<WEB_GET_DOISHO> WEB_GET_DOISHO { get; set; }
        }

        /// <summary>
        /// IF-04
        /// </summary>
        public class JsonValueIF04
        {
            public int code { get; set; }
            public int success { get; set; }
            public string message { get; set; }
            public ResultIF04 result { get; set; }
        }

        /// <summary>
        /// Contents of the if-04 result; UpdateProcIF04 writes each list in the order declared
        /// here.
        /// </summary>
        public class ResultIF04
        {
            /// <summary>
            /// Has the same meaning and target as in the if-03 result; absent, it deserializes as
            /// 0.
            /// </summary>
            public int WEB_LICENSE { get; set; }
            public List<WEB_GET_KEIKAHOKOKU> WEB_GET_KEIKAHOKOKU { get; set; }
            public List<WEB_GET_HOKENSHO> WEB_GET_HOKENSHO { get; set; }
            public List<WEB_GET_DOISHO> WEB_GET_DOISHO { get; set; }
        }

        /// <summary>
        /// 受信
        /// </summary>
        public class WEB_RECEIVE_INFO
        {
            /// <summary>
            /// Written into WEB_RIREKI.JushinDateTime as quoted text.
            /// </summary>
            public string JushinDateTime { get; set; }
        }

        /// <summary>
        /// 介護日報
        /// </summary>
        public class WEB_GET_NIPPO
        {
            public int jigyousho_cd { get; set; }
            public int kyoten_cd { get; set; }
            public string sejutsu_day { get; set; }
            public int riyousha_cd { get; set; }
            /// <summary>
            /// Decimal here but int in WEB_GET_KEIKAHOKOKU; both are written bare into their
            /// inserts.
            /// </summary>
            public decimal sejutsusha_cd { get; set; }
            public string sejutsusha_name { get; set; }
            public string sejutsu_month { get; set; }
            public string sejutsu_start { get; set; }
            public string sejutsu_end { get; set; }
            public int status_kbn { get; set; }
            public int sejutsu_kbn { get; set; }
            public int joutai_kbn { get; set; }
            public string riyousha_name { get; set; }
            public string riyousha_kana { get; set; }
            public int sejutsubasho_kbn { get; set; }
            public int m_left_arm_umu { get; set; }
            public int m_right_arm_umu { get; set; }
            public int m_left_leg_umu { get; set; }
            public int m_right_leg_umu { get; set; }
            public int m_physical_umu { get; set; }
            public int onan_umu { get; set; }
            public int denki_umu { get; set; }
            public int h_left_arm_umu { get; set; }
            public int h_right_arm_umu { get; set; }
            public int h_left_leg_umu { get; set; }
            public int h_right_leg_umu { get; set; }
            public int hari_umu { get; set; }
            public int kyuu_umu { get; set; }
            public int denki_heiou_umu { get; set; }
            public int shouhin_umu { get; set; }
            public string joutai_text { get; set; }
            public string keika_text { get; set; }
            public string tokkijikou_text { get; set; }
            public int haishin_flg { get; set; }
            public int ketsuatsu_high { get; set; }
            public int ketsuatsu_low { get; set; }
            public string myakuhaku { get; set; }
            public string ketsuatsu_myakuhaku { get; set; }
            /// <summary>
            /// Decimals such as taion and the coordinates below are written with string.Format,
            /// bare and unquoted.
            /// </summary>
            public decimal taion { get; set; }
            public int sanso_houwado { get; set; }
            public decimal lat { get; set; }
            public decimal lng { get; set; }
            public decimal lat_jp { get; set; }
            public decimal lng_jp { get; set; }
            public string gps_ng_riyu { get; set; }
            /// <summary>
            /// Null or empty becomes SQL NULL; any other value is inserted as quoted text.
            /// </summary>
            public string check_in_datetime { get; set; }
            public int delete_flg { get; set; }
        }

        /// <summary>
        /// 自費明細
        /// </summary>
        public class WEB_GET_JIHIMEISAI
        {
            /// <summary>
            /// Filled if present in the JSON, but the insert writes the form's _shori_seq in its
            /// place.
            /// </summary>
            public decimal shori_seq { get; set; }
            public int jigyousho_cd { get; set; }
            public int kyoten_cd { get; set; }
            /// <summary>
            /// An int, unlike WEB_GET_NIPPO's string sejutsu_day, so the insert writes it unquoted.
            /// </summary>
            public int sejutsu_day { get; set; }
            public int riyousha_cd { get; set; }
            public int sejutsu_kbn { get; set; }
            public decimal shouhin_cd { get; set; }
            public decimal suuryou { get; set; }
            public decimal tanka { get; set; }
            public decimal kingaku { get; set; }
            public decimal sejutsusha_cd { get; set; }
            public string sejutsu_start { get; set; }
        }

        /// <summary>
        /// 経過報告
        /// </summary>
        public class WEB_GET_KEIKAHOKOKU
        {
            public decimal shori_seq { get; set; }
            public int jigyousho_cd { get; set; }
            public int kyoten_cd { get; set; }
            public int riyousha_cd { get; set; }
            public int sejutsu_kbn { get; set; }
            public string sakusei_day { get; set; }
            /// <summary>
            /// An int here, so a decimal value in this report's JSON would not fit the property
            /// type.
            /// </summary>
            public int sejutsusha_cd { get; set; }
            public string sejutsusha_name { get; set; }
            public int houkoku_tsuki { get; set; }
            public string riyousha_name { get; set; }
            public string riyousha_kana { get; set; }
            public string joukyou_kbn { get; set; }
            public string sejutsukikan_start { get; set; }
            public string sejutsukikan_end { get; set; }
            /// <summary>
            /// Declared here but inserted as the last column, after delete_flg.
            /// </summary>
            public string shojo { get; set; }
            public string doctor_joukyou { get; set; }
            public string doctor_mokuhyou { get; set; }
            public string doctor_keikaku { get; set; }
            public string caremmana_joukyou { get; set; }
            public string caremana_mokuhyou { get; set; }
            public string caremana_keikaku { get; set; }
            public string family_joukyou { get; set; }
            public string family_mokuhyou { get; set; }
            public string family_keikaku { get; set; }
            public string tyouki_mokuhyou { get; set; }
            public string tanki_mokuhyou { get; set; }
            public string jissi_program { get; set; }
            public string tokkijikou { get; set; }
            public string jiritsu_shougai { get; set; }
            public string jiritsu_shougai_name { get; set; }
            public string jiritsu_ninchi { get; set; }
            public string jiritsu_ninchi_name { get; set; }
            public string kihon1_text { get; set; }
            public string kihon2_text { get; set; }
            public string kihon3_text { get; set; }
            public string kihon4_text { get; set; }
            public string kihon5_text { get; set; }
            public string kihon6_text { get; set; }
            public string kihon7_text { get; set; }
            public string seikatsu1_text { get; set; }
            public string seikatsu2_text { get; set; }
            public string seikatsu3_text { get; set; }
            public string seikatsu4_text { get; set; }
            public int delete_flg { get; set; }
        }

        /// <summary>
        /// 保険証確認
        /// </summary>
        public class WEB_GET_HOKENSHO
        {
            public decimal shori_seq { get; set; }
            public int jigyousho_cd { get; set; }
            public int kyoten_cd { get; set; }
            /// <summary>
            /// Deserialized, but not among the columns of the WEB_GET_HOKENSHO insert.
            /// </summary>
            public int sejutsu_day { get; set; }
            public int riyousha_cd { get; set; }
            public int kakunin_day { get; set; }
            public int hokensho_kbn { get; set; }
        }

        /// <summary>
        /// 医師指示書
        /// </summary>
        public class WEB_GET_DOISHO
        {
            public decimal shori_seq { get; set; }
            public int jigyousho_cd { get; set; }
            public int kyoten_cd { get; set; }
            /// <summary>
            /// Deserialized, but not among the columns of the WEB_GET_DOISHO insert, which uses
            /// saidoi_day instead.
            /// </summary>
            public int sejutsu_day { get; set; }
            public int riyousha_cd { get; set; }
            public int saidoi_day { get; set; }
            public int saidoi_kbn { get; set; }
            public int saidoi_month { get; set; }
        }
    }
}
