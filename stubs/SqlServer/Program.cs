// SQL Server stand-in (stubs/SqlServer): not SQL Server. A small TDS 7.4 server, with MC-SMP for MARS,
// that answers SqlClient on 127.0.0.1 and hands every statement to MariaDB, which does the SQL work.
// Written for the NAG_WEB programs and their tests: it serves what TELDERIX.DBManager sends
// (SQL batches, sp_executesql, stored procedures by name, transaction manager requests).
// Settings (environment): TDS_PORT (1433), MARIADB_HOST (127.0.0.1), MARIADB_PORT (3306),
// MARIADB_USER (nagweb), MARIADB_PASSWORD (nagweb).
using System.Buffers.Binary;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

var listener = new TcpListener(IPAddress.Loopback, int.Parse(Setting("TDS_PORT", "1433")));
listener.Start();
Console.WriteLine("SQL Server stand-in listening on " + listener.LocalEndpoint);
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    var connection = new TdsConnection(client, string.Format(
        "Server={0};Port={1};User ID={2};Password={3};AllowUserVariables=True;Pooling=False;CharSet=utf8mb4",
        Setting("MARIADB_HOST", "127.0.0.1"), Setting("MARIADB_PORT", "3306"),
        Setting("MARIADB_USER", "nagweb"), Setting("MARIADB_PASSWORD", "nagweb")));
    _ = Task.Run(connection.Run);
}

/// <summary>One client TCP connection: its MariaDB connection, transaction and MARS sessions.</summary>
class TdsConnection
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);

    readonly TcpClient _client;
    readonly Stream _stream;
    readonly string _mariaDb;
    MySqlConnection _db;
    bool _inTransaction;
    long _transactionId;
    int _packetSize = 4096;
    bool _mars;
    readonly Dictionary<ushort, Session> _sessions = new();

    class Session
    {
        public uint SendSeq;
        public uint RecvSeq;
        public MemoryStream Message = new();
    }

    public TdsConnection(TcpClient client, string mariaDb)
    {
        _client = client;
        _stream = client.GetStream();
        _mariaDb = mariaDb;
    }

    public void Run()
    {
        try
        {
            // PRELOGIN and LOGIN7 come as plain TDS; with MARS, all that follows comes in SMP frames.
            var (type, _, body) = ReadMessage(_stream);
            if (type != 0x12) return;
            SendPackets(null, 0x04, PreLoginResponse(body));
            (type, _, body) = ReadMessage(_stream);
            if (type != 0x10) return;
            SendPackets(null, 0x04, Login(body));
            while (true)
            {
                if (_mars) ReadSmpFrame();
                else
                {
                    var (t, status, b) = ReadMessage(_stream);
                    SendPackets(null, 0x04, Handle(t, status, b));
                }
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally
        {
            _db?.Dispose();
            _client.Dispose();
        }
    }

    // ---- transport ------------------------------------------------------------------------------

    static void ReadExactly(Stream s, byte[] buffer, int offset, int count)
    {
        while (count > 0)
        {
            int n = s.Read(buffer, offset, count);
            if (n == 0) throw new EndOfStreamException();
            offset += n;
            count -= n;
        }
    }

    /// <summary>Reads TDS packets up to the end of a message: type, status of the first packet, body.</summary>
    static (byte, byte, byte[]) ReadMessage(Stream s)
    {
        var body = new MemoryStream();
        var header = new byte[8];
        byte type = 0, firstStatus = 0;
        bool first = true;
        while (true)
        {
            ReadExactly(s, header, 0, 8);
            int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            var data = new byte[length - 8];
            ReadExactly(s, data, 0, data.Length);
            body.Write(data);
            if (first) { type = header[0]; firstStatus = header[1]; first = false; }
            if ((header[1] & 0x01) != 0) return (type, firstStatus, body.ToArray());
        }
    }

    void ReadSmpFrame()
    {
        var header = new byte[16];
        ReadExactly(_stream, header, 0, 16);
        byte flags = header[1];
        ushort sid = BinaryPrimitives.ReadUInt16LittleEndian(header.AsSpan(2));
        int length = (int)BinaryPrimitives.ReadUInt32LittleEndian(header.AsSpan(4));
        uint seq = BinaryPrimitives.ReadUInt32LittleEndian(header.AsSpan(8));
        var data = new byte[length - 16];
        ReadExactly(_stream, data, 0, data.Length);
        switch (flags)
        {
            case 0x01: // SYN
                _sessions[sid] = new Session();
                break;
            case 0x04: // FIN
                _sessions.Remove(sid);
                WriteSmp(0x04, sid, 0, 0, null);
                break;
            case 0x08: // DATA: one TDS packet
                var session = _sessions[sid];
                session.RecvSeq = seq;
                session.Message.Write(data);
                if ((data[1] & 0x01) == 0)
                {
                    WriteSmp(0x02, sid, session.SendSeq, seq + 4, null);
                    break;
                }
                var message = session.Message.ToArray();
                session.Message = new MemoryStream();
                var (type, status) = (message[0], message[1]);
                var all = new MemoryStream();
                for (int pos = 0; pos < message.Length;)
                {
                    int len = BinaryPrimitives.ReadUInt16BigEndian(message.AsSpan(pos + 2));
                    all.Write(message, pos + 8, len - 8);
                    pos += len;
                }
                SendPackets(sid, 0x04, Handle(type, status, all.ToArray()));
                break;
        }
    }

    void WriteSmp(byte flags, ushort sid, uint seq, uint window, byte[] data)
    {
        var frame = new byte[16 + (data?.Length ?? 0)];
        frame[0] = 0x53;
        frame[1] = flags;
        BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(2), sid);
        BinaryPrimitives.WriteUInt32LittleEndian(frame.AsSpan(4), (uint)frame.Length);
        BinaryPrimitives.WriteUInt32LittleEndian(frame.AsSpan(8), seq);
        BinaryPrimitives.WriteUInt32LittleEndian(frame.AsSpan(12), window);
        data?.CopyTo(frame, 16);
        _stream.Write(frame);
    }

    /// <summary>Cuts a response into packets of the agreed size; under MARS, one packet a DATA frame.</summary>
    void SendPackets(ushort? sid, byte type, byte[] payload)
    {
        int max = _packetSize - 8;
        byte packetId = 1;
        int offset = 0;
        do
        {
            int n = Math.Min(max, payload.Length - offset);
            var packet = new byte[n + 8];
            packet[0] = type;
            packet[1] = (byte)(offset + n >= payload.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            // The SPID is always 51 here, while SQL Server puts the session's own id in each
            // packet.
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(4), 51);
            packet[6] = packetId++;
            Array.Copy(payload, offset, packet, 8, n);
            offset += n;
            if (sid is ushort id)
            {
                var session = _sessions[id];
                WriteSmp(0x08, id, ++session.SendSeq, session.RecvSeq + 4, packet);
            }
            else _stream.Write(packet);
        } while (offset < payload.Length);
        _stream.Flush();
    }

    // ---- login ----------------------------------------------------------------------------------

    byte[] PreLoginResponse(byte[] request)
    {
        // Options: type, offset, length, until 0xFF. Encryption is not supported; MARS is echoed.
        byte mars = 0;
        for (int i = 0; request[i] != 0xFF; i += 5)
        {
            if (request[i] == 0x04)
                mars = request[BinaryPrimitives.ReadUInt16BigEndian(request.AsSpan(i + 1))];
        }
        _mars = mars == 1;
        var options = new (byte, byte[])[]
        {
            (0x00, new byte[] { 11, 0, 0, 0, 0, 0 }),
            (0x01, new byte[] { 0x02 }),
            (0x02, new byte[] { 0x00 }),
            (0x03, new byte[] { 0, 0, 0, 0 }),
            (0x04, new byte[] { mars }),
        };
        var w = new MemoryStream();
        int offset = options.Length * 5 + 1;
        foreach (var (type, data) in options)
        {
            w.WriteByte(type);
            w.WriteByte((byte)(offset >> 8)); w.WriteByte((byte)offset);
            w.WriteByte(0); w.WriteByte((byte)data.Length);
            offset += data.Length;
        }
        w.WriteByte(0xFF);
        foreach (var (_, data) in options) w.Write(data);
        return w.ToArray();
    }

    /// <summary>
    /// The user name and password in LOGIN7 are never read; MariaDB is opened with the configured
    /// account, whereas SQL Server checks the login's credentials.
    /// </summary>
    byte[] Login(byte[] login)
    {
        int requested = (int)BinaryPrimitives.ReadUInt32LittleEndian(login.AsSpan(8));
        string database = Encoding.Unicode.GetString(login,
            BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(68)),
            BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(70)) * 2);
        var w = new TokenWriter();
        try
        {
            _db = new MySqlConnection(_mariaDb + ";Database=" + database);
            _db.Open();
            // T-SQL keeps backslashes in string literals.
            new MySqlCommand("SET SESSION sql_mode = CONCAT(@@sql_mode, ',NO_BACKSLASH_ESCAPES')", _db).ExecuteNonQuery();
        }
        catch (MySqlException e)
        {
            w.Error(18456, e.Message);
            w.Done(0xFD, 0x02, 0);
            return w.ToArray();
        }
        // A request of 512 or less keeps 4096, though SQL Server accepts 512 itself.
        if (requested > 512) _packetSize = requested;
        w.EnvChange(1, Encoding.Unicode.GetBytes(database), true, Encoding.Unicode.GetBytes("master"));
        w.EnvChange(7, Collation, false, new byte[0]);
        w.EnvChange(4, Encoding.Unicode.GetBytes(_packetSize.ToString()), true, Encoding.Unicode.GetBytes("4096"));
        // LOGINACK: interface, TDS 7.4, program name, version 11.0.
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        var name = Encoding.Unicode.GetBytes("Microsoft SQL Server");
        ack.WriteByte((byte)(name.Length / 2));
        ack.Write(name);
        ack.Write(new byte[] { 11, 0, 0, 0 });
        w.Token(0xAD, ack.ToArray());
        w.Done(0xFD, 0x00, 0);
        return w.ToArray();
    }

    // ---- requests -------------------------------------------------------------------------------

    byte[] Handle(byte type, byte status, byte[] body)
    {
        var w = new TokenWriter();
        // Only an open transaction is undone on reset; SQL Server's reset also clears session
        // state such as SET options and temporary tables.
        if ((status & 0x08) != 0 && _inTransaction)
        {
            // A pooled connection reused: a transaction left open is rolled back first.
            Run("ROLLBACK");
            _inTransaction = false;
        }
        var r = new Reader(body);
        if (type != 0x06 && r.Remaining >= 4)
            r.Skip((int)BinaryPrimitives.ReadUInt32LittleEndian(body)); // ALL_HEADERS
        switch (type)
        {
            case 0x01: // SQL batch
                Execute(w, Encoding.Unicode.GetString(body, r.Position, r.Remaining), new List<MySqlParameter>(), false);
                break;
            case 0x03: // RPC
                Rpc(w, r);
                break;
            case 0x0E: // transaction manager request
                Transaction(w, r.UInt16());
                break;
            case 0x06: // attention
                // Nothing is cancelled here, unlike SQL Server; only the acknowledging DONE with
                // the attention bit is sent.
                w.Done(0xFD, 0x20, 0);
                break;
        }
        return w.ToArray();
    }

    void Transaction(TokenWriter w, ushort request)
    {
        var descriptor = new byte[8];
        // Only begin, commit and rollback act; other requests such as save points get a bare DONE,
        // and the isolation level in a begin request is ignored.
        switch (request)
        {
            case 5: // begin
                Run("START TRANSACTION");
                _inTransaction = true;
                BinaryPrimitives.WriteInt64LittleEndian(descriptor, ++_transactionId);
                w.EnvChange(8, descriptor, false, new byte[0]);
                break;
            case 7: // commit
            case 8: // rollback
                Run(request == 7 ? "COMMIT" : "ROLLBACK");
                _inTransaction = false;
                BinaryPrimitives.WriteInt64LittleEndian(descriptor, _transactionId);
                w.EnvChange(request == 7 ? (byte)9 : (byte)10, new byte[0], false, descriptor);
                break;
        }
        w.Done(0xFD, 0x00, 0);
    }

    void Rpc(TokenWriter w, Reader r)
    {
        ushort nameLength = r.UInt16();
        // Procedure ids other than 10 (sp_executesql) become a CALL of sp_<id> in MariaDB, not the
        // system procedure SQL Server would run.
        string procedure = nameLength == 0xFFFF ? "sp_" + r.UInt16() : r.String(nameLength);
        r.UInt16(); // option flags
        var parameters = new List<MySqlParameter>();
        while (r.Remaining > 0)
        {
            string name = r.String(r.Byte());
            // Output parameters are never returned: the flags are skipped and no RETURNVALUE token
            // is written, unlike SQL Server.
            r.Byte(); // status flags
            parameters.Add(new MySqlParameter(name, r.TypedValue() ?? DBNull.Value));
        }
        string sql;
        if (procedure == "sp_10" || procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            // sp_executesql: the statement, its declarations, then the parameters.
            sql = (string)parameters[0].Value;
            parameters.RemoveRange(0, Math.Min(2, parameters.Count));
        }
        else
        {
            sql = "CALL " + procedure + "(" + string.Join(", ", parameters.Select(p => p.ParameterName)) + ")";
        }
        Execute(w, sql, parameters, true);
    }

    /// <summary>Only T-SQL that the programs use and MariaDB lacks: FORMAT of a date.</summary>
    static string Translate(string sql)
    {
        return Regex.Replace(sql, @"FORMAT\s*\(([^,()]+),\s*'([^']*)'\s*\)", m =>
        {
            string pattern = m.Groups[2].Value;
            foreach (var (from, to) in new[] { ("yyyy", "%Y"), ("MM", "%m"), ("dd", "%d"), ("HH", "%H"), ("mm", "%i"), ("ss", "%s") })
                pattern = pattern.Replace(from, to);
            return "DATE_FORMAT(" + m.Groups[1].Value + ", '" + pattern + "')";
        }, RegexOptions.IgnoreCase);
    }

    void Run(string sql)
    {
        using var cmd = new MySqlCommand(sql, _db);
        cmd.ExecuteNonQuery();
    }

    void Execute(TokenWriter w, string sql, List<MySqlParameter> parameters, bool rpc)
    {
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        bool pending = false;
        long pendingCount = 0;
        ushort pendingStatus = 0;
        bool failed = false;
        try
        {
            using var cmd = new MySqlCommand(Translate(sql), _db);
            cmd.Parameters.AddRange(parameters.ToArray());
            // Server-side prepared: values are bound as they are, not escaped for the client's sql_mode.
            if (parameters.Count > 0) cmd.Prepare();
            using var reader = cmd.ExecuteReader();
            do
            {
                if (pending) w.Done(done, (ushort)(pendingStatus | 0x01), pendingCount);
                if (reader.FieldCount > 0)
                {
                    var columns = reader.GetColumnSchema();
                    w.ColumnMetadata(columns);
                    long rows = 0;
                    while (reader.Read())
                    {
                        w.Row(reader, columns);
                        rows++;
                    }
                    (pendingStatus, pendingCount) = (0x10, rows);
                }
                else
                {
                    int affected = reader.RecordsAffected;
                    (pendingStatus, pendingCount) = affected >= 0 ? ((ushort)0x10, affected) : ((ushort)0, 0);
                }
                pending = true;
            } while (reader.NextResult());
        }
        catch (MySqlException e)
        {
            w.Error(e.Number, e.Message);
            (pendingStatus, pendingCount, pending, failed) = (0x02, 0, true, true);
        }
        if (!rpc)
        {
            w.Done(0xFD, pendingStatus, pendingCount);
            return;
        }
        if (pending) w.Done(0xFF, (ushort)(pendingStatus | 0x01), pendingCount);
        // The return status is 0, or -6 on error, not the procedure's own RETURN value as from SQL
        // Server.
        w.Token(0x79, BitConverter.GetBytes(failed ? -6 : 0), false);
        w.Done(0xFE, (ushort)(failed ? 0x02 : 0x00), 0);
    }

    /// <summary>Reads the request body: integers little-endian, text UCS-2, values by TYPE_INFO.</summary>
    class Reader
    {
        readonly byte[] _b;
        public int Position;
        public Reader(byte[] b) { _b = b; }
        public int Remaining => _b.Length - Position;
        public void Skip(int n) => Position += n;
        public byte Byte() => _b[Position++];
        public ushort UInt16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(_b.AsSpan(Position)); Position += 2; return v; }
        public uint UInt32() { var v = BinaryPrimitives.ReadUInt32LittleEndian(_b.AsSpan(Position)); Position += 4; return v; }
        public byte[] Bytes(int n) { var v = _b.AsSpan(Position, n).ToArray(); Position += n; return v; }
        public string String(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

        public object TypedValue()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x26: // INTN
                    {
                        Byte();
                        int len = Byte();
                        var b = Bytes(len);
                        return len switch { 0 => null, 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => (object)BitConverter.ToInt64(b) };
                    }
                case 0x68: // BITN
                    {
                        Byte();
                        int len = Byte();
                        return len == 0 ? null : Byte() != 0;
                    }
                case 0x6D: // FLTN
                    {
                        Byte();
                        int len = Byte();
                        var b = Bytes(len);
                        return len switch { 0 => null, 4 => (double)BitConverter.ToSingle(b), _ => (object)BitConverter.ToDouble(b) };
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    {
                        Byte();
                        Byte();
                        int scale = Byte();
                        int len = Byte();
                        if (len == 0) return null;
                        bool positive = Byte() == 1;
                        var magnitude = new BigInteger(Bytes(len - 1), isUnsigned: true);
                        var value = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                        return positive ? value : -value;
                    }
                case 0x6F: // DATETIMN
                    {
                        Byte();
                        int len = Byte();
                        if (len == 0) return null;
                        if (len == 4) return Epoch.AddDays(UInt16()).AddMinutes(UInt16());
                        int days = (int)UInt32();
                        return Epoch.AddDays(days).AddMilliseconds(Math.Round(UInt32() / 0.3));
                    }
                case 0xE7: // NVARCHAR
                    {
                        ushort max = UInt16();
                        Bytes(5);
                        if (max != 0xFFFF)
                        {
                            ushort len = UInt16();
                            return len == 0xFFFF ? null : Encoding.Unicode.GetString(Bytes(len));
                        }
                        // PLP: total length, then chunks up to a zero-length terminator.
                        ulong total = UInt32() | ((ulong)UInt32() << 32);
                        if (total == ulong.MaxValue) return null;
                        var text = new MemoryStream();
                        for (uint chunk = UInt32(); chunk != 0; chunk = UInt32()) text.Write(Bytes((int)chunk));
                        return Encoding.Unicode.GetString(text.ToArray());
                    }
                default:
                    // Parameter types outside these, such as varchar or varbinary, throw here,
                    // where SQL Server accepts them.
                    throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
            }
        }
    }

    /// <summary>Writes the token stream of a response.</summary>
    class TokenWriter
    {
        readonly MemoryStream _w = new();
        public byte[] ToArray() => _w.ToArray();

        void UInt16(int v) { _w.WriteByte((byte)v); _w.WriteByte((byte)(v >> 8)); }
        void Bytes(byte[] b) => _w.Write(b);
        void UsString(string s) { UInt16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        void BString(string s) { _w.WriteByte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public void Token(byte token, byte[] data, bool withLength = true)
        {
            _w.WriteByte(token);
            if (withLength) UInt16(data.Length);
            Bytes(data);
        }

        public void EnvChange(byte type, byte[] newValue, bool text, byte[] oldValue)
        {
            var d = new MemoryStream();
            d.WriteByte(type);
            d.WriteByte((byte)(text ? newValue.Length / 2 : newValue.Length));
            d.Write(newValue);
            d.WriteByte((byte)(text ? oldValue.Length / 2 : oldValue.Length));
            d.Write(oldValue);
            Token(0xE3, d.ToArray());
        }

        public void Done(byte token, ushort status, long count)
        {
            _w.WriteByte(token);
            UInt16(status);
            // The current command is always 0xC1 (SELECT), whatever the statement; SQL Server sets
            // it per statement.
            UInt16(0xC1);
            Bytes(BitConverter.GetBytes(count));
        }

        public void Error(int number, string message)
        {
            var inner = new TokenWriter();
            inner.Bytes(BitConverter.GetBytes(number));
            inner._w.WriteByte(1);  // state
            // Every error goes out with class 16 and state 1; SQL Server gives each error its own
            // severity and state.
            inner._w.WriteByte(16); // class
            inner.UsString(message);
            inner.BString("MariaDB");
            inner.BString("");
            inner.Bytes(BitConverter.GetBytes(1));
            Token(0xAA, inner.ToArray());
        }

        enum Kind { Int, Long, Decimal, Text, DateTime, Double, Bit }

        static Kind KindOf(Type t)
        {
            if (t == typeof(int) || t == typeof(short) || t == typeof(byte) || t == typeof(sbyte) || t == typeof(ushort)) return Kind.Int;
            if (t == typeof(long) || t == typeof(uint) || t == typeof(ulong)) return Kind.Long;
            if (t == typeof(decimal)) return Kind.Decimal;
            if (t == typeof(DateTime)) return Kind.DateTime;
            if (t == typeof(double) || t == typeof(float)) return Kind.Double;
            if (t == typeof(bool)) return Kind.Bit;
            return Kind.Text;
        }

        static (int, int) PrecisionScale(System.Data.Common.DbColumn c)
        {
            int scale = Math.Min(c.NumericScale ?? 0, 28);
            return (Math.Clamp(c.NumericPrecision ?? 38, Math.Max(scale, 1), 38), scale);
        }

        public void ColumnMetadata(IReadOnlyList<System.Data.Common.DbColumn> columns)
        {
            _w.WriteByte(0x81);
            UInt16(columns.Count);
            foreach (var c in columns)
            {
                Bytes(new byte[4]); // user type
                UInt16(0x0001);     // nullable
                switch (KindOf(c.DataType))
                {
                    case Kind.Int: Bytes(new byte[] { 0x26, 4 }); break;
                    case Kind.Long: Bytes(new byte[] { 0x26, 8 }); break;
                    case Kind.Decimal:
                        var (precision, scale) = PrecisionScale(c);
                        Bytes(new byte[] { 0x6A, 17, (byte)precision, (byte)scale });
                        break;
                    case Kind.DateTime: Bytes(new byte[] { 0x6F, 8 }); break;
                    case Kind.Double: Bytes(new byte[] { 0x6D, 8 }); break;
                    case Kind.Bit: Bytes(new byte[] { 0x68, 1 }); break;
                    // Every other column type, binary included, is sent as nvarchar(max); SQL
                    // Server sends the column's declared type.
                    default: _w.WriteByte(0xE7); UInt16(0xFFFF); Bytes(Collation); break;
                }
                BString(c.ColumnName);
            }
        }

        public void Row(MySqlDataReader reader, IReadOnlyList<System.Data.Common.DbColumn> columns)
        {
            _w.WriteByte(0xD1);
            for (int i = 0; i < columns.Count; i++)
            {
                var kind = KindOf(columns[i].DataType);
                object v = reader.IsDBNull(i) ? null : reader.GetValue(i);
                if (v == null)
                {
                    if (kind == Kind.Text) Bytes(BitConverter.GetBytes(ulong.MaxValue));
                    else _w.WriteByte(0);
                    continue;
                }
                switch (kind)
                {
                    case Kind.Int: _w.WriteByte(4); Bytes(BitConverter.GetBytes(Convert.ToInt32(v))); break;
                    case Kind.Long: _w.WriteByte(8); Bytes(BitConverter.GetBytes(Convert.ToInt64(v))); break;
                    case Kind.Decimal:
                        {
                            int scale = PrecisionScale(columns[i]).Item2;
                            var d = Math.Round((decimal)v, scale);
                            var digits = BigInteger.Parse(Math.Abs(d).ToString("F" + scale, CultureInfo.InvariantCulture).Replace(".", ""));
                            var magnitude = new byte[16];
                            digits.TryWriteBytes(magnitude, out _, isUnsigned: true);
                            _w.WriteByte(17);
                            _w.WriteByte((byte)(d < 0 ? 0 : 1));
                            Bytes(magnitude);
                            break;
                        }
                    case Kind.DateTime:
                        {
                            var dt = (DateTime)v;
                            _w.WriteByte(8);
                            Bytes(BitConverter.GetBytes((int)(dt.Date - Epoch).TotalDays));
                            Bytes(BitConverter.GetBytes((uint)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3)));
                            break;
                        }
                    case Kind.Double: _w.WriteByte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
                    case Kind.Bit: _w.WriteByte(1); _w.WriteByte((byte)((bool)v ? 1 : 0)); break;
                    default:
                        {
                            var text = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                            Bytes(BitConverter.GetBytes((ulong)text.Length));
                            if (text.Length > 0)
                            {
                                Bytes(BitConverter.GetBytes(text.Length));
                                Bytes(text);
                            }
                            Bytes(new byte[4]);
                            break;
                        }
                }
            }
        }
    }
}
