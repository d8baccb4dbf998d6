using System.Configuration;

namespace GALDETIX
{
    public static class Common
    {
        //*******************************************************************************
        //* 名称：GetConnectString()
        //* 機能：実行中プログラムの App.config から接続文字列を取得
        //* 備考：
        //*******************************************************************************
        public static string GetConnectString()
        {
            // The indexer returns null when App.config has no entry named ConnectString, so this
            // line then throws NullReferenceException.
            return ConfigurationManager.ConnectionStrings["ConnectString"].ConnectionString;
        }
    }
}
