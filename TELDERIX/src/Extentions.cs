namespace NAG_WEB_LIB
{
    public static class Extentions
    {
        //*******************************************************************************
        //* 名称：ToDecimal()
        //* 機能：文字列を数値に変換
        //* 備考：数値でない場合は 0
        //*******************************************************************************
        public static decimal ToDecimal(this string value)
        {
            decimal result;
            // A null, empty, non-numeric or out-of-range string gives 0, so a stored 0 and a
            // failed parse look the same.
            return decimal.TryParse(value, out result) ? result : 0;
        }

        //*******************************************************************************
        //* 名称：TextSQL()
        //* 機能：SQL の '...' 内に置く文字列に変換
        //* 備考：' を二重にする。null は空文字
        //*******************************************************************************
        public static string TextSQL(this string value)
        {
            // Each quote is doubled so it stays inside the literal: O'Neil becomes O''Neil.
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
