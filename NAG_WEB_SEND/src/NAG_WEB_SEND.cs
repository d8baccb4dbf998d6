/*
 * Runs one unattended upload for the processing sequence given as the first command-line argument:
 * the minimized form starts the send from its Load event and closes itself when the send ends. The
 * send reads the base URL, public key and timeout from WEB_KANRI, then reads the ShoriKbn of the
 * matching WEB_RIREKI row. It asks if-05 for the schedule flag and license count, then posts
 * DataSets read from WEB_SEND_* tables to if-06, if-01, if-02 or if-08 depending on ShoriKbn. Send
 * writes each POST's outcome into that WEB_RIREKI row, and the if-05 values are finally written
 * back to WEB_KANRI.
 */
using System;
using System.Windows.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Data;
using NAG_WEB_LIB;
using TELDERIX;

namespace NAG_WEB_SEND
{
    public partial class NAG_WEB_SEND : Form
    {
        #region 変数
        /// <summary>
        /// Base address read from WEB_KANRI.SetsuzokuURL by InitialProc. Every endpoint URL is this
        /// text followed by /api/if-NN?P= and the public key, so InitialProc must succeed before
        /// any URL is built.
        /// </summary>
        string _url = string.Empty;
        string _token = string.Empty;
        /// <summary>
        /// Read from WEB_KANRI.PublicKey and sent as the P query value of each request, not as a
        /// header.
        /// </summary>
        string _publicKey = string.Empty;
        /// <summary>
        /// Response body of the most recent request, parsed and turned back into JSON text.
        /// btn_SEND_Click deserializes the if-05 reply from here right after that Send, so no other
        /// request may run in between or the flag values would come from the wrong reply.
        /// </summary>
        string _result = string.Empty;
        /// <summary>
        /// Rebuilt from the database just before each upload and serialized at once, so it only
        /// holds the tables of the request being prepared.
        /// </summary>
        DataSet _dataSet;
        /// <summary>
        /// Processing sequence from the command line. Every SELECT except the WEB_KANRI one, and
        /// the WEB_RIREKI UPDATE, filter on it, so one run reads and marks only the rows of that
        /// sequence.
        /// </summary>
        decimal _shori_seq;

        /// <summary>
        /// Client used by Send. Before each Send, btn_SEND_Click assigns a new HttpClient here and
        /// disposes it afterwards, so Send sets Timeout on a client that has not sent anything yet,
        /// which HttpClient requires.
        /// </summary>
        static HttpClient _client = new HttpClient();
        /// <summary>
        /// Each URL is rebuilt from _url and _publicKey just before its request, so these fields
        /// only hold the last value built.
        /// </summary>
        static string _urlIF01 = string.Empty;
        static string _urlIF02 = string.Empty;
        static string _urlIF05 = string.Empty;
        static string _urlIF06 = string.Empty;
        static string _urlIF08 = string.Empty;

        /// <summary>
        /// Request timeout in seconds, filled by InitialProc; a stored 0 becomes 3600.
        /// </summary>
        private int _requestTimeSpan = 0;

        /// <summary>
        /// Schedule flag from the if-05 reply. 0 lets the default branch post IF-02, and the value
        /// is written to WEB_KANRI.WebScheduleFlg at the end.
        /// </summary>
        private int _webScheduleFlg = 0; // WEB介護酢器線表作動フラグ管理
        /// <summary>
        /// License count from the if-05 reply, copied unchanged into WEB_KANRI.SejutsushaLicense.
        /// </summary>
        private int _sejutsushaLicense = 0; // 施術者ライセンス数

        /// <summary>
        /// Last deserialized if-05 reply; only result.WEB_SYSTEM is read from it.
        /// </summary>
        private JsonValueIF05 _jsonValueIF05;
        #endregion

        #region POSTされるJSONのクラス
        /// <summary>
        /// Shape of the if-05 reply for Json.NET. By default Json.NET matches JSON keys to these
        /// properties without regard to case and ignores keys with no matching property, so extra
        /// fields in the reply do not fail deserialization.
        /// </summary>
        public class JsonValueIF05
        {
            public int code { get; set; }
            public int success { get; set; }
            public string message { get; set; }

            /// <summary>
            /// Null when the reply has no result object. Reading result.WEB_SYSTEM then throws
            /// NullReferenceException, which btn_SEND_Click records as status 2 in WEB_RIREKI.
            /// </summary>
            public ResultIF05 result { get; set; }
        }

        public class ResultIF05
        {
            /// <summary>
            /// Property and type share the name WEB_SYSTEM, matching the key expected in the reply.
            /// </summary>
            public WEB_SYSTEM WEB_SYSTEM { get; set; }
        }

        public class WEB_SYSTEM
        {
            /// <summary>
            /// A missing key leaves the int default 0, which the default branch treats as the
            /// signal to send IF-02.
            /// </summary>
            public int web_schedule_flg { get; set; }
            public int SejutsushaLicense { get; set; }
        }
        #endregion

        /// <summary>
        /// フォームの初期化
        /// </summary>
        public NAG_WEB_SEND()
        {
            // Builds the button and form settings first. GetCommandLineArgs puts the program path
            // at index 0, so args[1] below is the first user argument. With no argument, the
            // indexer throws IndexOutOfRangeException from the constructor, before the form ever
            // loads.
            InitializeComponent();

            // コマンドライン起動引数を取得
            string[] args = Environment.GetCommandLineArgs();

            // 施術伝送SEQは常に1件目になるのでIndex=1の引数のみとする
            _shori_seq = args[1].ToDecimal();

        }

        private async void SendInitProc()
        {
            try
            {
                HttpClient client = new HttpClient();

                string urlIF05 = _url + @"/api/if-05?P=" + _publicKey;

                await InitSend(urlIF05, "", client);

                client.Dispose();
                // デシリアライズ
                _jsonValueIF05 = JsonConvert.DeserializeObject<JsonValueIF05>(_result);
            }
            catch (Exception ex)
            {
                // WEB連携履歴にエラーを登録
                UpdateWEB_RIREKI(2, ex.Message);
            }
            finally
            {
                _webScheduleFlg = _jsonValueIF05.result.WEB_SYSTEM.web_schedule_flg;
                _sejutsushaLicense = _jsonValueIF05.result.WEB_SYSTEM.SejutsushaLicense;
            }
        }


        /// <summary>
        /// 送信ボタン押し時の処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント</param>
        private async void btn_SEND_Click(object sender, EventArgs e)
        {
            // Order matters. InitialProc fills the URL, key and timeout that every request needs.
            // The if-05 values must be stored before the branch, because the default branch tests
            // _webScheduleFlg and UpdateWEB_KANRI writes both values. Any exception in this block,
            // including a non-200 reply thrown from Send, skips the remaining requests and the
            // WEB_KANRI update.
            try
            {
                // 初期処理
                if (!this.InitialProc())
                {
                    // InitialProc has already recorded status 2, so the form just closes through
                    // finally.
                    return;
                }

                // ＤＢ取得
                DataTable dt = this.CreateDataTableWEB_RIREKI();

                // 処理区分を取得
                string shori_kbn = dt.Rows[0]["ShoriKbn"].ToString();

                // dt.Rows[0] above throws IndexOutOfRangeException when no WEB_RIREKI row has this
                // sequence, and the catch below records it. From here on, each request gets a
                // client of its own.
                _client = new HttpClient();

                _urlIF05 = _url + @"/api/if-05?P=" + _publicKey;

                // if-05 is posted with an empty body. Send marks WEB_RIREKI with status 1 on a 200
                // reply, so for ShoriKbn 6 the success is already written here before the branch
                // writes it again.
                await Send(_urlIF05, "");

                // Disposed here only on success; when Send throws, the catch block disposes the
                // same client.
                _client.Dispose();
                // デシリアライズ
                _jsonValueIF05 = JsonConvert.DeserializeObject<JsonValueIF05>(_result);

                // if-05からの値格納
                _webScheduleFlg = _jsonValueIF05.result.WEB_SYSTEM.web_schedule_flg;
                _sejutsushaLicense = _jsonValueIF05.result.WEB_SYSTEM.SejutsushaLicense;

                // WEB実績読込の場合
                if (shori_kbn == "6")
                {
                    // WEB連携履歴に送信完了を登録
                    this.UpdateWEB_RIREKI(1);
                }
                // 感染症データの場合
                else if (shori_kbn == "7")
                {
                    // ShoriKbn 7 posts the WEB_RIREKI columns chosen by
                    // CreateSQLSelectWEB_RIREKI_IF06 to if-06, then the monthly table to if-08.
                    // if-01 and if-02 are not sent, and _webScheduleFlg is not consulted.
                    _dataSet = this.CreateDataSetForSendIF06();

                    // Json.NET writes a DataSet as one object with a key per table name, each
                    // holding an array of row objects, e.g. {"WEB_RIREKI":[{...one row...}]}.
                    var jsonIF06 = JsonConvert.SerializeObject(_dataSet);

                    _client = new HttpClient();

                    _urlIF06 = _url + @"/api/if-06?P=" + _publicKey;

                    // A non-200 reply throws here, so if-08 is not sent and the error text stays
                    // in WEB_RIREKI.
                    await Send(_urlIF06, jsonIF06);

                    _client.Dispose();

                    // WEB実績を作成
                    _dataSet = this.CreateDataSetForSendIF08();

                    var jsonIF08 = JsonConvert.SerializeObject(_dataSet);

                    _client = new HttpClient();

                    _urlIF08 = _url + @"/api/if-08?P=" + _publicKey;

                    // If this request fails, if-06 has already been accepted and WEB_RIREKI ends
                    // with status 2.
                    await Send(_urlIF08, jsonIF08);

                    _client.Dispose();
                }
                // それ以外
                else
                {
                    // All other ShoriKbn values send IF-01, then IF-02 when the schedule flag is
                    // 0, then IF-08. Each Send rewrites the same WEB_RIREKI row; a refused request
                    // throws, so the requests after it are not sent and its status 2 stays.
                    _dataSet = this.CreateDataSetForSendIF01();
                    // Eight tables in one JSON object, in the order CreateDataSetForSendIF01 adds
                    // them.
                    var jsonIF01 = JsonConvert.SerializeObject(_dataSet);

                    _client = new HttpClient();

                    _urlIF01 = _url + @"/api/if-01?P=" + _publicKey;

                    await Send(_urlIF01, jsonIF01);

                    _client.Dispose();

                    // 介助酢器スケジュールの送信フラグが0の場合(送信継続の場合)
                    if (_webScheduleFlg == 0)
                    {
                        // The same WEB_RIREKI table as IF-01, plus the schedule rows and their
                        // detail lines.
                        _dataSet = this.CreateDataSetForSendIF02();
                        var jsonIF02 = JsonConvert.SerializeObject(_dataSet);

                        _client = new HttpClient();

                        _urlIF02 = _url + @"/api/if-02?P=" + _publicKey;

                        await Send(_urlIF02, jsonIF02);

                        _client.Dispose();
                    }

                    // WEB実績を作成
                    _dataSet = this.CreateDataSetForSendIF08();

                    // IF-08 is sent whether or not IF-02 was, as long as nothing before it threw.
                    var jsonIF08 = JsonConvert.SerializeObject(_dataSet);

                    _client = new HttpClient();

                    _urlIF08 = _url + @"/api/if-08?P=" + _publicKey;

                    // Last request of the default branch. When it fails, IF-01 and any IF-02 have
                    // already been accepted and WEB_RIREKI shows status 2.
                    await Send(_urlIF08, jsonIF08);

                    _client.Dispose();
                }

                // WEB連携管理を更新
                this.UpdateWEB_KANRI();
            }
            catch (Exception ex)
            {
                // _client is whichever client was in use when the exception came. If the failure
                // came before any request, such as from int.Parse in InitialProc, it is the client
                // created by the field initializer. The message written next overwrites what Send
                // stored; for a non-200 reply the text is the same.
                _client.Dispose();
                // WEB連携履歴にエラーを登録
                this.UpdateWEB_RIREKI(2, ex.Message);
            }
            finally
            {
                // フォーム終了
                Close();
            }
        }

        /// <summary>
        /// 初期処理
        /// </summary>
        /// <returns>成否</returns>
        private bool InitialProc()
        {
            // DBアクセス作成
            DBManager dbm = new DBManager();

            // テーブルよりURLと公開鍵を取得
            DataTable dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_KANRI());

            // With no WEB_KANRI row there is no URL or key, so nothing is sent. When there are
            // several rows, only the first one is used.
            if (dt.Rows.Count == 0)
            {
                // WEB連携履歴にエラーを登録
                this.UpdateWEB_RIREKI(2, "WEB連携管理テーブルが取得できませんでした。");
                return false;
            }

            // 値をフィールドに格納
            this._url = dt.Rows[0]["SetsuzokuURL"].ToString();
            this._publicKey = dt.Rows[0]["PublicKey"].ToString();
            // RequestTimeSpan is parsed as whole seconds: "0" gives 3600 and "120" gives 120. A
            // null column becomes an empty string through ToString, int.Parse then throws
            // FormatException, and the caller's catch records it in WEB_RIREKI.
            this._requestTimeSpan = int.Parse(dt.Rows[0]["RequestTimeSpan"].ToString()) == 0 ?
                                                                             3600 : 
                                                                             int.Parse(dt.Rows[0]["RequestTimeSpan"].ToString()); // タイムスパンゼロ対応

            return true;
        }

        /// <summary>
        /// Builds the same request as Send but uses the client passed in. It stores the reply in
        /// _result without looking at the status code or writing to WEB_RIREKI.
        /// </summary>
        private async Task InitSend(string url, string data, HttpClient client)
        {
            var req = new HttpRequestMessage(HttpMethod.Post, url);
            req.Headers.Add("Accept", "application/json");
            req.Headers.Add("Accept-Language", "ja-JP, ja");
            req.Headers.Add("Accept-Charset", "UTF-8");

            req.Content = new StringContent(data);

            try
            {
                client.Timeout = TimeSpan.FromSeconds(_requestTimeSpan);
                var response = await client.SendAsync(req);

                string resultData = await response.Content.ReadAsStringAsync();
                _result = JsonConvert.DeserializeObject(resultData).ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// データをPOST送信し、結果をWEB連携履歴に登録
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="data">送信データ</param>
        private async Task Send(string url, string data)
        {
            // Every POST carries the same three Accept headers. StringContent sends the body text
            // as UTF-8 with media type text/plain; an empty string gives an empty body.
            var req = new HttpRequestMessage(HttpMethod.Post, url);
            req.Headers.Add("Accept", "application/json");
            req.Headers.Add("Accept-Language", "ja-JP, ja");
            req.Headers.Add("Accept-Charset", "UTF-8");

            req.Content = new StringContent(data);

            try
            {
                // Set before this client's first request, in seconds from WEB_KANRI; for example,
                // 3600 when the column held 0. A timeout surfaces as TaskCanceledException, which
                // btn_SEND_Click records as status 2.
                _client.Timeout = TimeSpan.FromSeconds(_requestTimeSpan);
                var response = await _client.SendAsync(req);

                string resultData = await response.Content.ReadAsStringAsync();
                // The body is parsed as JSON before the status is checked. A body that is not JSON
                // throws from here, so neither status branch runs and the caller's catch records
                // the parser's message.
                _result = JsonConvert.DeserializeObject(resultData).ToString();

                // 送信成功の場合
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // WEB連携履歴に成功を登録
                    this.UpdateWEB_RIREKI(1);
                }
                // 送信失敗の場合
                else
                {
                    // WEB連携履歴に失敗を登録
                    this.UpdateWEB_RIREKI(2, "ステータスコード=" + response.StatusCode.ToString() + " " + resultData);
                    // The throw is what stops the remaining requests. The caller's catch then
                    // writes status 2 again with ex.Message, which is this same text; a 500 reply,
                    // for instance, gives ステータスコード=InternalServerError followed by the body.
                    throw new HttpRequestException("ステータスコード=" + response.StatusCode.ToString() + " " + resultData);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 送信用のデータセットを作成(IF-1)
        /// </summary>
        /// <returns>データセット</returns>
        private DataSet CreateDataSetForSendIF01()
        {
            // Each table is read by its own SQL builder filtered on _shori_seq and added under the
            // name given here. Json.NET emits the tables in this order.
            DataSet ds = new DataSet();

            DataTable dt = new DataTable();

            // One DBManager serves all eight reads; no BeginTran is called here.
            DBManager dbm = new DBManager();

            /////// ここから テーブル送信順に記載

            // 1.WEB_RIREKI
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_RIREKI(), "WEB_RIREKI");
            // WEB_RIREKI comes first and carries only ShoriKbn for this sequence.
            ds.Tables.Add(dt);

            // 2.WEB_SEND_KYOTEN
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_SEND_KYOTEN(), "WEB_SEND_KYOTEN");
            ds.Tables.Add(dt);

            // 3.WEB_SEND_RIYOSHA
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_SEND_RIYOSHA(), "WEB_SEND_RIYOSHA");
            ds.Tables.Add(dt);

            // 4.WEB_SEND_RIYOSHA_JIHIMEISAI
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_SEND_RIYOSHA_JIHIMEISAI(), "WEB_SEND_RIYOSHA_JIHIMEISAI");
            ds.Tables.Add(dt);

            // 5.WEB_SEND_RIYOSHA_SCHEDULE
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_SEND_RIYOSHA_SCHEDULE(), "WEB_SEND_RIYOSHA_SCHEDULE");
            ds.Tables.Add(dt);

            // 6.WEB_SEND_SEJUTSUSHA
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_SEND_SEJUTSUSHA(), "WEB_SEND_SEJUTSUSHA");
            ds.Tables.Add(dt);

            // 7.WEB_SEND_JIHISHOHIN
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_SEND_JIHISHOHIN(), "WEB_SEND_JIHISHOHIN");
            ds.Tables.Add(dt);

            // 8.WEB_SEND_CORP
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_SEND_CORP(), "WEB_SEND_CORP");
            ds.Tables.Add(dt);

            return ds;
        }

        /// <summary>
        /// 送信用のデータセットを作成(IF-02)
        /// </summary>
        /// <returns>データセット</returns>
        private DataSet CreateDataSetForSendIF02()
        {
            // Reuses CreateSQLSelectWEB_RIREKI, so IF-02 carries the same one-column WEB_RIREKI
            // table as IF-01.
            DataSet ds = new DataSet();

            DataTable dt = new DataTable();

            DBManager dbm = new DBManager();

            /////// ここから テーブル送信順に記載

            // 1.WEB_RIREKI
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_RIREKI(), "WEB_RIREKI");
            ds.Tables.Add(dt);

            // 2.WEB_SEND_SCHEDULE
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_SEND_SCHEDULE(), "WEB_SEND_SCHEDULE");
            ds.Tables.Add(dt);

            // 3.WEB_SEND_JIYU_MEISAI
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_SEND_JIYU_MEISAI(), "WEB_SEND_JIYU_MEISAI");
            ds.Tables.Add(dt);

            return ds;
        }

        /// <summary>
        /// 送信用のデータセットを作成(IF-06)
        /// </summary>
        /// <returns>データセット</returns>
        private DataSet CreateDataSetForSendIF06()
        {
            // Uses the wider CreateSQLSelectWEB_RIREKI_IF06 query instead of the ShoriKbn-only
            // one, while keeping the table name WEB_RIREKI.
            DataSet ds = new DataSet();

            DataTable dt = new DataTable();

            DBManager dbm = new DBManager();

            /////// ここから テーブル送信順に記載

            // 1.WEB_RIREKI
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_RIREKI_IF06(), "WEB_RIREKI");
            ds.Tables.Add(dt);

            return ds;
        }

        /// <summary>
        /// 送信用のデータセットを作成(IF-08)
        /// </summary>
        /// <returns>データセット</returns>
        private DataSet CreateDataSetForSendIF08()
        {
            // Only the monthly results table; both the ShoriKbn 7 path and the default path send
            // it.
            DataSet ds = new DataSet();

            DataTable dt = new DataTable();

            DBManager dbm = new DBManager();

            /////// ここから テーブル送信順に記載

            // 1.WEB_SEND_GEKKAN_JISSEKI
            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_SEND_GEKKAN_JISSEKI(), "WEB_SEND_GEKKAN_JISSEKI");
            ds.Tables.Add(dt);

            return ds;
        }

        /// <summary>
        /// WEB連携履歴を更新
        /// </summary>
        private bool UpdateWEB_RIREKI(int soushinStatus, string errorMassage = "")
        {
            // Called with 1 after each 200 reply and for ShoriKbn 6, and with 2 plus a message on
            // any failure. Each call overwrites the previous status and message of the same row,
            // so the row keeps only the last outcome.
            DBManager dbm = new DBManager();

            // The history write runs in its own transaction. Only SqlException is rolled back and
            // turned into false. The callers do not check the result, so a failed write does
            // not stop the run. Other exceptions propagate after Close.
            try
            {
                dbm.Open();
                dbm.BeginTran();

                // WEB連携履歴を更新
                dbm.ExecuteQuery(this.CreateSQLUpdateWEB_RIREKI(soushinStatus, errorMassage));

                dbm.CommitTran();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                dbm.RollBack();

                return false;
            }
            finally
            {
                dbm.Close();
            }

            return true;
        }

        /// <summary>
        /// WEB連携管理を更新
        /// </summary>
        private bool UpdateWEB_KANRI()
        {
            // Follows the same open, transaction and commit pattern as UpdateWEB_RIREKI. It runs
            // only after every request of the branch succeeded. Its false result is not checked,
            // so a failed write leaves WEB_KANRI unchanged while WEB_RIREKI still shows success.
            DBManager dbm = new DBManager();

            try
            {
                dbm.Open();
                dbm.BeginTran();

                // WEB連携管理を更新
                dbm.ExecuteQuery(this.CreateSQLUpdateWEB_KANRI());

                dbm.CommitTran();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                dbm.RollBack();

                return false;
            }
            finally
            {
                dbm.Close();
            }

            return true;
        }

        /// <summary>
        /// DataTableの中にWEB_RIREKIのデータを格納
        /// </summary>
        /// <returns>処理区分が入ったdatable</returns>
        private DataTable CreateDataTableWEB_RIREKI()
        {
            // Returns the ShoriKbn-only rows for this sequence. The caller reads row 0 and
            // compares its text with "6" and "7".
            DataTable dt = new DataTable();

            DBManager dbm = new DBManager();

            dt = dbm.GetDataTableByQuery(this.CreateSQLSelectWEB_RIREKI());

            return dt;
        }

        /// <summary>
        /// SQLを作成（WEB_KANRI）
        /// </summary>
        /// <returns>SQL</returns>
        private string CreateSQLSelectWEB_KANRI()
        {

            // No WHERE clause: WEB_KANRI is read whole and InitialProc takes row 0. InitialProc
            // reads only SetsuzokuURL, PublicKey and RequestTimeSpan from the result.
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT WebRenkeiUmu ");
            sb.AppendLine("      , RenkeiKaishiDate ");
            sb.AppendLine("      , SetsuzokuURL ");
            sb.AppendLine("      , PublicKey ");
            sb.AppendLine("      , NinshoToken ");
            sb.AppendLine("      , SejutsushaLicense ");
            sb.AppendLine("      , RequestTimeSpan ");
            sb.AppendLine(" FROM   WEB_KANRI ");

            return sb.ToString();
        }

        /// <summary>
        /// SQLを作成（WEB_RIREKI）
        /// </summary>
        private string CreateSQLSelectWEB_RIREKI()
        {
            // Used both for the branch decision and as the first table of IF-01 and IF-02. The
            // decimal goes into the SQL text through ToString, so a sequence of 15 yields WHERE
            // ShoriSeq = 15.
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ShoriKbn ");
            sb.AppendLine(" FROM   WEB_RIREKI ");
            sb.AppendLine(string.Format(" WHERE ShoriSeq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }

        /// <summary>
        /// Selection for the IF-01 WEB_SEND_KYOTEN table. The column names become the JSON keys of
        /// each row object.
        /// </summary>
        private string CreateSQLSelectWEB_SEND_KYOTEN()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("        shori_seq ");
            sb.AppendLine("      , hoshu_kbn ");
            sb.AppendLine("      , jigyousho_cd ");
            sb.AppendLine("      , kyoten_cd ");
            sb.AppendLine("      , jigyousho_name ");
            sb.AppendLine("      , kyoten_name ");
            sb.AppendLine("      , kanritaishougai_flg ");
            sb.AppendLine("      , unuou_kaishibi ");
            sb.AppendLine("      , unyou_syuuryoubi ");
            sb.AppendLine("      , koushin_datetime ");
            sb.AppendLine(" FROM   WEB_SEND_KYOTEN ");
            sb.AppendLine(string.Format(" WHERE shori_seq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }
        /// <summary>
        /// This column list fixes both which WEB_SEND_RIYOSHA columns are sent and the order of
        /// keys in each IF-01 row object.
        /// </summary>
        private string CreateSQLSelectWEB_SEND_RIYOSHA()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("        shori_seq ");
            sb.AppendLine("      , hoshu_kbn ");
            sb.AppendLine("      , jigyousho_cd ");
            sb.AppendLine("      , kyoten_cd ");
            sb.AppendLine("      , riyousha_cd ");
            sb.AppendLine("      , riyousha_name ");
            sb.AppendLine("      , riyousha_kana ");
            sb.AppendLine("      , seibetsu ");
            sb.AppendLine("      , seinengappi ");
            sb.AppendLine("      , tel_no ");
            sb.AppendLine("      , fax_no ");
            sb.AppendLine("      , keitai_no ");
            sb.AppendLine("      , sejutsu_kbn ");                       
            sb.AppendLine("      , jiyuushinryou_kbn ");
            sb.AppendLine("      , sejutsu_shuryou_ymd ");
            sb.AppendLine("      , hoken_kbn ");
            sb.AppendLine("      , hokensha_banngou ");
            sb.AppendLine("      , hokenja_name ");
            sb.AppendLine("      , hokenja_juusho1 ");
            sb.AppendLine("      , hokenja_juusho2 ");
            sb.AppendLine("      , hihokensha_kigou ");
            sb.AppendLine("      , hi_hokensha_bangou ");
            sb.AppendLine("      , hoken_shubetsu ");
            sb.AppendLine("      , jikofutanritsu ");
            sb.AppendLine("      , setainushi_kbn ");
            sb.AppendLine("      , iryoujosei_kbn ");
            sb.AppendLine("      , iryoujosei_shubetsu ");
            sb.AppendLine("      , jhukyusha_bangou ");
            sb.AppendLine("      , iryoujosei_jhukyusha_bangou ");
            sb.AppendLine("      , iryoujosei_futansha_bangou ");
            sb.AppendLine("      , futansha_name ");
            sb.AppendLine("      , iryoujosei_jikofutanritsu ");
            sb.AppendLine("      , hokensho_tsuzukigara ");
            sb.AppendLine("      , hokensho_yuubinno ");
            sb.AppendLine("      , hokensho_juusho1 ");
            sb.AppendLine("      , hokensho_juusho2 ");
            sb.AppendLine("      , hokensho_shikaku_shutokubi ");
            sb.AppendLine("      , hi_hokensha_name ");
            sb.AppendLine("      , hi_hokensha_kana ");
            sb.AppendLine("      , hi_hokensha_seibetsu ");
            sb.AppendLine("      , hi_hokensha_seinengappi ");
            sb.AppendLine("      , hi_hokensha_yuubinno ");
            sb.AppendLine("      , hi_hokensha_juusho ");
            sb.AppendLine("      , hi_hokensha_juusho_kana ");
            sb.AppendLine("      , hi_hokensha_tel_no ");
            sb.AppendLine("      , hi_hokensha_kinmusaki ");
            sb.AppendLine("      , hi_hokensha_kinmusaki_juusho ");
            sb.AppendLine("      , sejutsubasho_kbn ");
            sb.AppendLine("      , sejutsubasho_yuubinno ");
            sb.AppendLine("      , sejutsubasho_juusho ");
            sb.AppendLine("      , sejutsubasho_shisetsu_name ");
            sb.AppendLine("      , sejutsubasho_heya_name ");
            sb.AppendLine("      , sejutsubasho_kasan1 ");
            sb.AppendLine("      , sejutsubasho_hokui1 ");
            sb.AppendLine("      , sejutsubasho_tokei1 ");
            sb.AppendLine("      , sejutsubasho_yuubinno2 ");
            sb.AppendLine("      , sejutsubasho_juusho2 ");
            sb.AppendLine("      , sejutsubasho_shisetsu_name2 ");
            sb.AppendLine("      , sejutsubasho_heya_name2 ");
            sb.AppendLine("      , sejutsubasho_kasan2 ");
            sb.AppendLine("      , sejutsubasho_hokui2 ");
            sb.AppendLine("      , sejutsubasho_tokei2 ");
            sb.AppendLine("      , sejutsubasho_yuubinno3 ");
            sb.AppendLine("      , sejutsubasho_juusho3 ");
            sb.AppendLine("      , sejutsubasho_shisetsu_name3 ");
            sb.AppendLine("      , sejutsubasho_heya_name3 ");
            sb.AppendLine("      , sejutsubasho_kasan3 ");
            sb.AppendLine("      , sejutsubasho_hokui3 ");
            sb.AppendLine("      , sejutsubasho_tokei3 ");
            sb.AppendLine("      , m_left_arm_umu ");
            sb.AppendLine("      , m_right_arm_umu ");
            sb.AppendLine("      , m_left_leg_umu ");
            sb.AppendLine("      , m_right_leg_umu ");
            sb.AppendLine("      , m_physical_umu ");
            sb.AppendLine("      , onan_umu ");
            sb.AppendLine("      , denki_umu ");
            sb.AppendLine("      , h_left_arm_umu ");
            sb.AppendLine("      , h_right_arm_umu ");
            sb.AppendLine("      , h_left_leg_umu ");
            sb.AppendLine("      , h_right_leg_umu ");
            sb.AppendLine("      , hari_umu ");
            sb.AppendLine("      , kyuu_umu ");
            sb.AppendLine("      , denki_heiou_umu ");
            sb.AppendLine("      , shobyomei ");
            sb.AppendLine("      , shobyomei_or_shojo ");
            sb.AppendLine("      , genin_keika ");
            sb.AppendLine("      , hatsubyo ");
            sb.AppendLine("      , shoryobi ");            
            sb.AppendLine("      , daisanshakoi_umu ");
            sb.AppendLine("      , caremana_shisetsu_cd ");
            sb.AppendLine("      , caremana_shisetsu_name ");
            sb.AppendLine("      , caremana_cd ");
            sb.AppendLine("      , caremana_name ");
            sb.AppendLine("      , caremana_tel_no ");            
            sb.AppendLine("      , old_doctor_cd ");
            sb.AppendLine("      , old_doctor_name ");
            sb.AppendLine("      , old_kikan_cd ");
            sb.AppendLine("      , old_kikan_name ");
            sb.AppendLine("      , old_kikan_adress ");
            sb.AppendLine("      , old_kikan_tel_no ");
            sb.AppendLine("      , old_shoubyoumei ");
            sb.AppendLine("      , old_shinsatsubi ");
            sb.AppendLine("      , old_douibi ");
            sb.AppendLine("      , old_karyou_start ");
            sb.AppendLine("      , old_karyou_end ");
            sb.AppendLine("      , new_doctor_cd ");
            sb.AppendLine("      , new_doctor_name ");
            sb.AppendLine("      , new_doctor_kana ");
            sb.AppendLine("      , new_kikan_cd ");
            sb.AppendLine("      , new_kikan_name ");
            sb.AppendLine("      , new_kikan_adress ");
            sb.AppendLine("      , new_kikan_tel_no ");
            sb.AppendLine("      , new_shoubyoumei ");
            sb.AppendLine("      , new_shinsatsubi ");
            sb.AppendLine("      , new_douibi ");
            sb.AppendLine("      , new_karyou_start ");
            sb.AppendLine("      , new_karyou_end ");
            sb.AppendLine("      , eigyou_shain_cd ");
            sb.AppendLine("      , eigyou_shain_name ");
            sb.AppendLine("      , shoukaisha_cd ");
            sb.AppendLine("      , shoukaisha_name ");
            sb.AppendLine("      , tantou1_sejutsusha_cd ");
            sb.AppendLine("      , tantou2_sejutsusha_cd ");
            sb.AppendLine("      , tantou3_sejutsusha_cd ");
            sb.AppendLine("      , tantou4_sejutsusha_cd ");
            sb.AppendLine("      , tantou5_sejutsusha_cd ");
            sb.AppendLine("      , sakusei1_sejutsusha_umu ");
            sb.AppendLine("      , sakusei2_sejutsusha_umu ");
            sb.AppendLine("      , sakusei3_sejutsusha_umu ");
            sb.AppendLine("      , sakusei4_sejutsusha_umu ");
            sb.AppendLine("      , sakusei5_sejutsusha_umu ");
            sb.AppendLine("      , kinkyu_renrakusaki_1 ");
            sb.AppendLine("      , kinkyu_renrakusaki_1_tsuzukigara ");
            sb.AppendLine("      , kinkyu_renrakusaki_1_tel_no ");
            sb.AppendLine("      , kinkyu_renrakusaki_2 ");
            sb.AppendLine("      , kinkyu_renrakusaki_2_tsuzukigara ");
            sb.AppendLine("      , kinkyu_renrakusaki_2_tel_no ");
            sb.AppendLine("      , kinkyu_renrakusaki_3 ");
            sb.AppendLine("      , kinkyu_renrakusaki_3_tsuzukigara ");
            sb.AppendLine("      , kinkyu_renrakusaki_3_tel_no ");
            sb.AppendLine("      , hokensho_yukokigen ");
            sb.AppendLine("      , koushin_datetime ");
            sb.AppendLine(" FROM   WEB_SEND_RIYOSHA ");
            sb.AppendLine(string.Format(" WHERE shori_seq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }
        /// <summary>
        /// Detail rows for IF-01, one JSON object per stored row for this sequence.
        /// </summary>
        private string CreateSQLSelectWEB_SEND_RIYOSHA_JIHIMEISAI()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("        shori_seq ");
            sb.AppendLine("      , hoshu_kbn ");
            sb.AppendLine("      , jigyousho_cd ");
            sb.AppendLine("      , kyoten_cd ");
            sb.AppendLine("      , riyousha_cd ");
            sb.AppendLine("      , shouhin_cd ");
            sb.AppendLine("      , suuryou ");
            // The alias renames the column, so each row object carries this value under the key
            // tanka, not price.
            sb.AppendLine("      , price as tanka");
            sb.AppendLine("      , kingaku ");
            sb.AppendLine("      , koushin_datetime ");
            sb.AppendLine(" FROM   WEB_SEND_RIYOSHA_JIHIMEISAI ");
            sb.AppendLine(string.Format(" WHERE shori_seq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }
        /// <summary>
        /// Seven numbered groups, d1 to d7, each with the same four columns, sent as flat keys of a
        /// single row object.
        /// </summary>
        private string CreateSQLSelectWEB_SEND_RIYOSHA_SCHEDULE()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("        shori_seq ");
            sb.AppendLine("      , hoshu_kbn ");
            sb.AppendLine("      , jigyousho_cd ");
            sb.AppendLine("      , kyoten_cd ");
            sb.AppendLine("      , riyousha_cd ");
            sb.AppendLine("      , sejutsu_kbn ");
            sb.AppendLine("      , d1_sejutsusha_cd ");
            sb.AppendLine("      , d1_sejutsutime ");
            sb.AppendLine("      , d1_sejutsutime_end ");
            sb.AppendLine("      , d1_juusho ");
            sb.AppendLine("      , d2_sejutsusha_cd ");
            sb.AppendLine("      , d2_sejutsutime ");
            sb.AppendLine("      , d2_sejutsutime_end ");
            sb.AppendLine("      , d2_juusho ");
            sb.AppendLine("      , d3_sejutsusha_cd ");
            sb.AppendLine("      , d3_sejutsutime ");
            sb.AppendLine("      , d3_sejutsutime_end ");
            sb.AppendLine("      , d3_juusho ");
            sb.AppendLine("      , d4_sejutsusha_cd ");
            sb.AppendLine("      , d4_sejutsutime ");
            sb.AppendLine("      , d4_sejutsutime_end ");
            sb.AppendLine("      , d4_juusho ");
            sb.AppendLine("      , d5_sejutsusha_cd ");
            sb.AppendLine("      , d5_sejutsutime ");
            sb.AppendLine("      , d5_sejutsutime_end ");
            sb.AppendLine("      , d5_juusho ");
            sb.AppendLine("      , d6_sejutsusha_cd ");
            sb.AppendLine("      , d6_sejutsutime ");
            sb.AppendLine("      , d6_sejutsutime_end ");
            sb.AppendLine("      , d6_juusho ");
            sb.AppendLine("      , d7_sejutsusha_cd ");
            sb.AppendLine("      , d7_sejutsutime ");
            sb.AppendLine("      , d7_sejutsutime_end ");
            sb.AppendLine("      , d7_juusho ");
            sb.AppendLine("      , koushin_datetime ");
            sb.AppendLine(" FROM   WEB_SEND_RIYOSHA_SCHEDULE ");
            sb.AppendLine(string.Format(" WHERE shori_seq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }
        /// <summary>
        /// Selection for WEB_SEND_SEJUTSUSHA in IF-01. Like the other WEB_SEND_ queries, it returns
        /// every row stored for this sequence.
        /// </summary>
        private string CreateSQLSelectWEB_SEND_SEJUTSUSHA()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("        shori_seq ");
            sb.AppendLine("      , hoshu_kbn ");
            sb.AppendLine("      , jigyousho_cd ");
            sb.AppendLine("      , kyoten_cd ");
            sb.AppendLine("      , sejutsusha_cd ");
            sb.AppendLine("      , sejutsusha_name ");
            sb.AppendLine("      , sejutsusha_kana ");
            sb.AppendLine("      , shain_cd ");
            sb.AppendLine("      , kanritaishougai_flg ");
            sb.AppendLine("      , web_license_flg ");
            sb.AppendLine("      , mail_address ");
            sb.AppendLine("      , tel_no ");
            sb.AppendLine("      , keitai_no ");
            sb.AppendLine("      , koushin_datetime ");
            sb.AppendLine(" FROM   WEB_SEND_SEJUTSUSHA ");
            sb.AppendLine(string.Format(" WHERE shori_seq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }
        /// <summary>
        /// Unlike WEB_SEND_RIYOSHA_JIHIMEISAI, price keeps its own name here.
        /// </summary>
        private string CreateSQLSelectWEB_SEND_JIHISHOHIN()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("        shori_seq ");
            sb.AppendLine("      , hoshu_kbn ");
            sb.AppendLine("      , jigyousho_cd ");
            sb.AppendLine("      , kyoten_cd ");
            sb.AppendLine("      , shouhin_cd ");
            sb.AppendLine("      , status ");
            sb.AppendLine("      , kazei_kbn ");
            sb.AppendLine("      , shouhin_name ");
            sb.AppendLine("      , explanation ");
            sb.AppendLine("      , price ");
            sb.AppendLine("      , yuukoukikan_start ");
            sb.AppendLine("      , yuukoukikan_end ");
            sb.AppendLine("      , koushin_datetime ");
            sb.AppendLine(" FROM   WEB_SEND_JIHISHOHIN ");
            sb.AppendLine(string.Format(" WHERE shori_seq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }
        /// <summary>
        /// Rows for the IF-02 WEB_SEND_SCHEDULE table, one object per stored row for this sequence.
        /// </summary>
        private string CreateSQLSelectWEB_SEND_SCHEDULE()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("        shori_seq ");
            sb.AppendLine("      , hoshu_kbn ");
            sb.AppendLine("      , jigyousho_cd ");
            sb.AppendLine("      , kyoten_cd ");
            sb.AppendLine("      , sejutsu_day ");
            sb.AppendLine("      , riyousha_cd ");
            sb.AppendLine("      , sejutsu_kbn ");
            sb.AppendLine("      , sejutsusha_cd ");
            sb.AppendLine("      , sejutsusha_name ");
            sb.AppendLine("      , sejutsu_month ");
            sb.AppendLine("      , sejutsu_start ");
            sb.AppendLine("      , sejutsu_end ");
            sb.AppendLine("      , status_kbn ");
            sb.AppendLine("      , riyousha_name ");
            sb.AppendLine("      , riyousha_kana ");
            sb.AppendLine("      , sejutsubasho_kbn ");
            sb.AppendLine("      , m_left_arm_umu ");
            sb.AppendLine("      , m_right_arm_umu ");
            sb.AppendLine("      , m_left_leg_umu ");
            sb.AppendLine("      , m_right_leg_umu ");
            sb.AppendLine("      , m_physical_umu ");
            sb.AppendLine("      , onan_umu ");            
            sb.AppendLine("      , denki_umu ");
            sb.AppendLine("      , h_left_arm_umu ");
            sb.AppendLine("      , h_right_arm_umu ");
            sb.AppendLine("      , h_left_leg_umu ");
            sb.AppendLine("      , h_right_leg_umu ");
            sb.AppendLine("      , hari_umu ");
            sb.AppendLine("      , kyuu_umu ");
            sb.AppendLine("      , denki_heiou_umu ");
            sb.AppendLine("      , shouhin_umu ");
            sb.AppendLine("      , gokeikingaku ");
            sb.AppendLine("      , koushin_datetime ");
            sb.AppendLine(" FROM   WEB_SEND_SCHEDULE ");
            sb.AppendLine(string.Format(" WHERE shori_seq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }
        /// <summary>
        /// Detail table of IF-02; price is not renamed here either.
        /// </summary>
        private string CreateSQLSelectWEB_SEND_JIYU_MEISAI()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("        shori_seq ");
            sb.AppendLine("      , hoshu_kbn ");
            sb.AppendLine("      , jigyousho_cd ");
            sb.AppendLine("      , kyoten_cd ");
            sb.AppendLine("      , sejutsu_day ");
            sb.AppendLine("      , riyousha_cd ");
            sb.AppendLine("      , sejutsu_kbn ");
            sb.AppendLine("      , shouhin_cd ");
            sb.AppendLine("      , shouhin_name ");
            sb.AppendLine("      , kazei_kbn ");
            sb.AppendLine("      , suuryou ");
            sb.AppendLine("      , price ");
            sb.AppendLine("      , kingaku ");
            sb.AppendLine("      , koushin_datetime ");
            sb.AppendLine(" FROM   WEB_SEND_JIYU_MEISAI ");
            sb.AppendLine(string.Format(" WHERE shori_seq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }
        /// <summary>
        /// SQLを作成（WEB_RIREKI）
        /// </summary>
        private string CreateSQLSelectWEB_RIREKI_IF06()
        {
            // Wider WEB_RIREKI selection, used only for IF-06.
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("       ShoriKbn ");
            sb.AppendLine("     , JushinSejutsusha ");
            sb.AppendLine("     , JushinYMD_From ");
            sb.AppendLine("     , JushinYMD_To ");
            // FORMAT turns JushinDateTime into text in the yyyy/MM/dd HH:mm:ss pattern under the
            // same column name, so the JSON carries that text rather than Json.NET's own date
            // format.
            sb.AppendLine("     , FORMAT(JushinDateTime, 'yyyy/MM/dd HH:mm:ss')  JushinDateTime ");                                  
            sb.AppendLine(" FROM   WEB_RIREKI ");
            sb.AppendLine(string.Format(" WHERE ShoriSeq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }
        /// <summary>
        /// Eighth and last table of IF-01.
        /// </summary>
        private string CreateSQLSelectWEB_SEND_CORP()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("        shori_seq ");
            sb.AppendLine("      , hoshu_kbn ");
            sb.AppendLine("      , jigyousho_cd ");
            sb.AppendLine("      , kyoten_cd ");
            sb.AppendLine("      , id_no ");
            sb.AppendLine("      , type_no ");
            sb.AppendLine("      , shamei1 ");
            sb.AppendLine("      , shamei_kana1 ");
            sb.AppendLine("      , shamei2 ");
            sb.AppendLine("      , shamei_kana2 ");
            sb.AppendLine("      , daihyo_name ");
            sb.AppendLine("      , daihyo_kana ");
            sb.AppendLine("      , yuubinno ");
            sb.AppendLine("      , juusho1 ");
            sb.AppendLine("      , juusho2 ");
            sb.AppendLine("      , juusho_kana ");
            sb.AppendLine("      , tel_no ");
            sb.AppendLine("      , fax_no ");
            sb.AppendLine("      , oryoukiten_hokui ");
            sb.AppendLine("      , oryoukiten_tokei ");
            sb.AppendLine("      , koushin_datetime ");
            sb.AppendLine(" FROM   WEB_SEND_CORP ");
            sb.AppendLine(string.Format(" WHERE shori_seq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }
        /// <summary>
        /// Sole table of IF-08; the column names are sent exactly as spelled here.
        /// </summary>
        private string CreateSQLSelectWEB_SEND_GEKKAN_JISSEKI()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" SELECT ");
            sb.AppendLine("        shori_seq ");
            sb.AppendLine("      , hoshu_kbn ");
            sb.AppendLine("      , jigyousho_cd ");
            sb.AppendLine("      , kyoten_cd ");
            sb.AppendLine("      , riyousha_cd ");
            sb.AppendLine("      , jisseki_year ");
            sb.AppendLine("      , jissek_month ");
            sb.AppendLine("      , servicy_start_day ");
            sb.AppendLine("      , servicy_end_day ");
            sb.AppendLine("      , sum_visit ");
            sb.AppendLine("      , sum_massage ");
            sb.AppendLine("      , sum_henkei ");
            sb.AppendLine("      , sum_onan ");
            sb.AppendLine("      , sum_denki ");
            sb.AppendLine("      , sum_hari ");
            sb.AppendLine("      , sum_hari_denki ");
            sb.AppendLine("      , sum_kyuu ");
            sb.AppendLine("      , sum_kyuu_denki ");
            sb.AppendLine("      , sum_hari_kyuu ");
            sb.AppendLine("      , sum_denki_hari_kyuu ");
            sb.AppendLine("      , sum_hk_denki ");
            sb.AppendLine("      , koushin_datetime ");
            sb.AppendLine(" FROM   WEB_SEND_GEKKAN_JISSEKI ");
            sb.AppendLine(string.Format(" WHERE shori_seq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }

        /// <summary>
        /// WEB連携管理を更新するSQLを作成
        /// </summary>
        /// <returns>sql</returns>
        private string CreateSQLUpdateWEB_KANRI()
        {
            // No WHERE clause, matching the unfiltered WEB_KANRI read in InitialProc, so every row
            // receives the two if-05 values. For example, flag 1 and license 5 give SET
            // WebScheduleFlg = 1, SejutsushaLicense = 5.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(" UPDATE WEB_KANRI SET ");
            sb.AppendLine(string.Format("  WebScheduleFlg       =  {0}  ", _webScheduleFlg));   // 介護酢器予定表の送信状況
            sb.AppendLine(string.Format(", SejutsushaLicense    =  {0}  ", _sejutsushaLicense));  // 施術者ライセンス数

            return sb.ToString();
        }

        /// <summary>
        /// WEB連携履歴を更新するSQLを作成
        /// </summary>
        /// <returns>sql</returns>
        private string CreateSQLUpdateWEB_RIREKI(int soushinStatus, string errorMassage)
        {
            // The status number and sequence are written bare. The message is wrapped in single
            // quotes after TextSQL, and a success call passes the default empty message.
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine(" UPDATE WEB_RIREKI ");
            sb.AppendLine(string.Format(" SET  SoushinStatus =   {0}  ", soushinStatus));
            sb.AppendLine(string.Format("    , ErrorMassage   = '{0}' ", errorMassage.TextSQL()));
            sb.AppendLine(string.Format(" WHERE ShoriSeq =  {0} ", _shori_seq.ToString()));

            return sb.ToString();
        }

        /// <summary>
        /// フォームロード後の処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント</param>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Starting the send from Load means the program runs without a click. btn_SEND_Click
            // is async void, so Load returns at its first await, and the form closes itself from
            // that method's finally block once the requests end.
            this.btn_SEND_Click(sender, e);
        }
    }
}
