// Stand-in for Microsoft SQL Server, which these machines can't have: a TDS listener on 127.0.0.1
// that hands the SQL it receives to SQLite (Mono.Data.Sqlite), so that IxmeVioDB's SQL Server path
// (DataOperateSql over System.Data.SqlClient) runs here. It speaks only what SqlClient sends for
// those jobs: pre-login without encryption, login, SQL batches, sp_executesql calls, result sets
// (with table and key information while NO_BROWSETABLE is on, for CommandBehavior.KeyInfo), row
// counts, and SQLite's errors as error tokens.
// Usage: mono SqlServer.exe PORT DBFILE [SCRIPT]   SCRIPT (SQL) is run when DBFILE is new.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    class Program
    {
        internal static string __db;

        static void Main(string[] args)
        {
            __db = Path.GetFullPath(args[1]);
            bool isNew = !File.Exists(__db);
            using (SqliteConnection cnn = Session.Open())
            {
                if (isNew && args.Length > 2)
                {
                    SqliteCommand cmd = cnn.CreateCommand();
                    cmd.CommandText = File.ReadAllText(args[2]);
                    cmd.ExecuteNonQuery();
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[0] + ", database " + __db);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(new Session(client).Run) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>One client connection: reads TDS messages, answers each one.</summary>
    class Session
    {
        // SQL_Latin1_General_CP1_CI_AS; strings go out as nvarchar, so it only has to be valid.
        static readonly byte[] __collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime __base = new DateTime(1900, 1, 1);

        TcpClient __client;
        Stream __net;
        SqliteConnection __cnn;
        MemoryStream __buf = new MemoryStream();
        BinaryWriter __w;
        bool __browse, __fmtOnly, __error;

        public Session(TcpClient client)
        {
            __client = client;
            __w = new BinaryWriter(__buf);
        }

        public static SqliteConnection Open()
        {
            SqliteConnection cnn = new SqliteConnection("Data Source=" + Program.__db);
            cnn.Open();
            return cnn;
        }

        public void Run()
        {
            try
            {
                __net = __client.GetStream();
                byte type;
                byte[] msg;
                while ((msg = Receive(out type)) != null)
                {
                    __buf.SetLength(0);
                    __error = false;
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(new Reader(msg)); break;
                        case 0x01: Batch(new Reader(msg)); break;
                        case 0x03: Rpc(new Reader(msg)); break;
                        case 0x06: Done(0xFD, 0x20, 0, 0); break;   // attention: acknowledged
                        default: Error("TDS message type " + type + " is not supported by the stand-in."); Done(0xFD, 0x02, 0, 0); break;
                    }
                    Send();
                }
            }
            catch (IOException) { }
            catch (Exception e) { Console.WriteLine(e); }
            finally
            {
                if (__cnn != null) __cnn.Dispose();
                __client.Close();
            }
        }

        #region packets
        byte[] Receive(out byte type)
        {
            MemoryStream msg = new MemoryStream();
            byte[] head = new byte[8];
            type = 0;
            while (true)
            {
                if (!Fill(head)) return null;
                type = head[0];
                byte[] body = new byte[(head[2] << 8 | head[3]) - 8];
                if (!Fill(body)) return null;
                msg.Write(body, 0, body.Length);
                if ((head[1] & 1) != 0) return msg.ToArray();
            }
        }

        bool Fill(byte[] b)
        {
            for (int n = 0, r; n < b.Length; n += r)
                if ((r = __net.Read(b, n, b.Length - n)) <= 0) return false;
            return true;
        }

        /// <summary>Sends what was written as a tabular result, in packets of at most 4096 bytes.</summary>
        void Send()
        {
            byte[] all = __buf.ToArray();
            int id = 1, off = 0;
            do
            {
                // Packets are never larger than 4096 bytes, whatever packet size the client asks
                // for at login, whereas SQL Server uses the size agreed at login.
                int n = Math.Min(4096 - 8, all.Length - off);
                bool last = off + n == all.Length;
                byte[] p = new byte[n + 8];
                p[0] = 4; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = (byte)id++;
                Array.Copy(all, off, p, 8, n);
                __net.Write(p, 0, p.Length);
                off += n;
            } while (off < all.Length);
        }
        #endregion

        #region tokens
        void Token(byte token, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            body(w);
            w.Flush();
            __w.Write(token);
            __w.Write((ushort)ms.Length);
            __w.Write(ms.ToArray());
        }

        static void BVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        static void UsVarChar(BinaryWriter w, string s)
        {
            w.Write((ushort)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        void Done(byte token, int status, int cmd, long count)
        {
            if (__error) status |= 0x02;
            __w.Write(token);
            __w.Write((ushort)status);
            __w.Write((ushort)cmd);
            __w.Write(count);
        }

        void Error(string message)
        {
            __error = true;
            Token(0xAA, w =>
            {
                w.Write(50000);         // number
                w.Write((byte)1);       // state
                w.Write((byte)16);      // class: an error the user can correct
                UsVarChar(w, message);
                BVarChar(w, "SqlServer");
                BVarChar(w, "");
                w.Write(1);             // line
            });
        }
        #endregion

        #region messages
        void PreLogin()
        {
            // VERSION (6 bytes), ENCRYPTION = not supported, INSTOPT = 0, MARS = off.
            __w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
                11, 0, 0, 0, 0, 0, 2, 0, 0 });
        }

        /// <summary>
        /// Only the TDS version and the database name are read from the login. User and password
        /// are not checked, and every login is served from the one SQLite file given at start,
        /// whatever database it names. SQL Server instead authenticates the login and opens the
        /// database it names.
        /// </summary>
        void Login(Reader r)
        {
            r.Pos = 4;
            uint tds = r.UInt();
            r.Pos = 68;
            int at = r.UShort(), len = r.UShort();
            r.Pos = at;
            string db = r.Str(len);
            __cnn = Open();
            // DataOperateSql lists tables and views from INFORMATION_SCHEMA: answered from SQLite's catalogue.
            using (SqliteCommand c = __cnn.CreateCommand())
            {
                // These views give table_schema as 'dbo' for every table and have no table_catalog
                // column, unlike SQL Server's INFORMATION_SCHEMA views.
                c.CommandText = "CREATE TEMP VIEW information_schema_tables AS SELECT 'dbo' AS table_schema, name AS table_name, "
                    + "CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS table_type FROM main.sqlite_master "
                    + "WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%';"
                    + "CREATE TEMP VIEW information_schema_views AS SELECT 'dbo' AS table_schema, name AS table_name "
                    + "FROM main.sqlite_master WHERE type = 'view';";
                c.ExecuteNonQuery();
            }
            Token(0xE3, w => { w.Write((byte)1); BVarChar(w, db); BVarChar(w, ""); });
            Token(0xE3, w => { w.Write((byte)7); w.Write((byte)5); w.Write(__collation); w.Write((byte)0); });
            Token(0xAD, w =>
            {
                w.Write((byte)1);
                w.Write(new byte[] { (byte)(tds >> 24), (byte)(tds >> 16), (byte)(tds >> 8), (byte)tds });
                BVarChar(w, "SqlServer stand-in");
                w.Write(new byte[] { 11, 0, 0, 0 });
            });
            Done(0xFD, 0, 0, 0);
        }

        void Batch(Reader r)
        {
            r.Pos = r.Int();    // ALL_HEADERS
            Run(r.Str((r.Length - r.Pos) / 2), new List<SqliteParameter>(), 0xFD);
            Done(0xFD, 0, 0, 0);
        }

        void Rpc(Reader r)
        {
            r.Pos = r.Int();    // ALL_HEADERS
            int nameLength = r.UShort();
            string proc = nameLength == 0xFFFF ? "#" + r.UShort() : r.Str(nameLength);
            r.UShort();         // option flags
            List<SqliteParameter> ps = new List<SqliteParameter>();
            try
            {
                while (r.Pos < r.Length)
                {
                    string name = r.Str(r.Byte());
                    r.Byte();   // status flags
                    ps.Add(new SqliteParameter(name, Value(r)));
                }
            }
            catch (NotSupportedException e)
            {
                Error(e.Message);
            }
            // Only sp_executesql is run, and any other procedure gets an error, whereas SQL Server
            // runs any procedure it has.
            if (proc != "#10" && proc.ToLower() != "sp_executesql")
                Error("Procedure " + proc + " is not supported by the stand-in.");
            else if (!__error)
                Run((string)ps[0].Value, ps.GetRange(2, ps.Count - 2), 0xFF);
            Done(0xFE, 0, 0, 0);
        }
        #endregion

        #region SQL
        /// <summary>
        /// Runs each statement of the text. SET FMTONLY / NO_BROWSETABLE switch this connection's
        /// modes (SqlClient sends them around KeyInfo and SchemaOnly commands); other SET
        /// statements are accepted and do nothing.
        /// </summary>
        void Run(string sql, List<SqliteParameter> ps, byte done)
        {
            string[] parts = Regex.Split(sql, @"\bSET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\b\s*;?", RegexOptions.IgnoreCase);
            for (int i = 0; i < parts.Length && !__error; i += 3)
            {
                foreach (string s in Statements(parts[i]))
                {
                    if (__error) break;
                    if (!Regex.IsMatch(s, @"^\s*SET\s", RegexOptions.IgnoreCase)) Exec(Translate(s), ps, done);
                }
                if (i + 2 < parts.Length)
                {
                    bool on = parts[i + 2].ToUpper() == "ON";
                    if (parts[i + 1].ToUpper() == "FMTONLY") __fmtOnly = on; else __browse = on;
                }
            }
        }

        /// <summary>Splits at semicolons outside quotes and brackets.</summary>
        static List<string> Statements(string sql)
        {
            List<string> list = new List<string>();
            char quote = '\0';
            int start = 0;
            for (int i = 0; i <= sql.Length; i++)
            {
                char c = i < sql.Length ? sql[i] : ';';
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '[') quote = ']';
                else if (c == ';')
                {
                    if (sql.Substring(start, i - start).Trim().Length > 0) list.Add(sql.Substring(start, i - start));
                    start = i + 1;
                }
            }
            return list;
        }

        /// <summary>The little T-SQL that SQLite doesn't read as it stands.</summary>
        static string Translate(string sql)
        {
            // All other text reaches SQLite unchanged, so T-SQL beyond these two rewrites runs by
            // SQLite's rules or fails with SQLite's message.
            sql = Regex.Replace(sql, @"@@IDENTITY|SCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\binformation_schema\.(tables|views)\b", "information_schema_$1", RegexOptions.IgnoreCase);
        }

        void Exec(string sql, List<SqliteParameter> ps, byte done)
        {
            string verb = Regex.Match(sql, @"^\s*(\w+)").Groups[1].Value.ToUpper();
            int cmd = verb == "SELECT" ? 0xC1 : verb == "INSERT" ? 0xC3 : verb == "DELETE" ? 0xC4 : verb == "UPDATE" ? 0xC5 : 0;
            if (__fmtOnly && cmd != 0xC1) return;
            try
            {
                using (SqliteCommand c = __cnn.CreateCommand())
                {
                    c.CommandText = sql;
                    foreach (SqliteParameter p in ps) c.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value));
                    using (SqliteDataReader r = c.ExecuteReader())
                    {
                        if (r.FieldCount > 0)
                            Done(done, 0x11, 0xC1, Results(r));
                        else if (cmd != 0)
                            Done(done, 0x11, cmd, r.RecordsAffected);
                    }
                }
            }
            catch (Exception e)
            {
                Error(e.Message);
            }
        }

        /// <summary>Writes COLMETADATA (+ TABNAME and COLINFO in browse mode) and the rows; returns the row count.</summary>
        int Results(SqliteDataReader r)
        {
            int n = r.FieldCount;
            DataTable schema = r.GetSchemaTable();
            List<object[]> rows = new List<object[]>();
            while (!__fmtOnly && r.Read())
            {
                object[] v = new object[n];
                r.GetValues(v);
                rows.Add(v);
            }
            byte[] types = new byte[n];
            bool[] nullable = new bool[n];
            List<string> tables = new List<string>();
            __w.Write((byte)0x81);
            __w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                DataRow col = schema.Rows[i];
                Type t = (Type)col["DataType"];
                if (col["DataTypeName"].ToString() == "")
                {
                    t = typeof(string);
                    foreach (object[] v in rows) if (!(v[i] is DBNull)) { t = v[i].GetType(); break; }
                }
                string table = col["BaseTableName"].ToString();
                if (table != "" && !tables.Contains(table)) tables.Add(table);
                __w.Write(0);   // user type
                nullable[i] = !false.Equals(col["AllowDBNull"]);
                __w.Write((ushort)(0x08 | (nullable[i] ? 0x01 : 0) | (true.Equals(col["IsAutoIncrement"]) ? 0x10 : 0)));
                types[i] = TypeInfo(t, col["ColumnSize"]);
                BVarChar(__w, r.GetName(i));
            }
            if (__browse)
            {
                Token(0xA4, w => { foreach (string t in tables) { w.Write((byte)1); UsVarChar(w, t); } });
                Token(0xA5, w =>
                {
                    for (int i = 0; i < n; i++)
                    {
                        DataRow col = schema.Rows[i];
                        string table = col["BaseTableName"].ToString(), column = col["BaseColumnName"].ToString();
                        bool different = table != "" && column != r.GetName(i);
                        w.Write((byte)(i + 1));
                        w.Write((byte)(tables.IndexOf(table) + 1));
                        w.Write((byte)((table == "" ? 0x04 : 0) | (true.Equals(col["IsKey"]) ? 0x08 : 0) | (different ? 0x20 : 0)));
                        if (different) BVarChar(w, column);
                    }
                });
            }
            foreach (object[] v in rows)
            {
                __w.Write((byte)0xD1);
                for (int i = 0; i < n; i++) Write(types[i], v[i], nullable[i]);
            }
            return rows.Count;
        }

        /// <summary>Writes the TYPE_INFO that carries values of type t (an nvarchar of size, up to 4000); returns the TDS type.</summary>
        byte TypeInfo(Type t, object size)
        {
            // Single, double and decimal columns all go out as an 8-byte float, and every value
            // that is not a number, bit, date or byte array goes out as nvarchar. SQL Server
            // instead describes each column by its own type, so decimal values here lose their
            // exact form.
            byte type = 0xE7, len = 0;
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: type = 0x68; len = 1; break;
                case TypeCode.Byte: type = 0x26; len = 1; break;
                case TypeCode.Int16: type = 0x26; len = 2; break;
                case TypeCode.Int32: type = 0x26; len = 4; break;
                case TypeCode.Int64: type = 0x26; len = 8; break;
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal: type = 0x6D; len = 8; break;
                case TypeCode.DateTime: type = 0x6F; len = 8; break;
                default: if (t == typeof(byte[])) type = 0xA5; break;
            }
            __w.Write(type);
            if (len > 0) __w.Write(len);
            else __w.Write((ushort)(type == 0xE7 && size is int && (int)size > 0 && (int)size < 4000 ? (int)size * 2 : 8000));
            if (type == 0xE7) __w.Write(__collation);
            return type;
        }

        /// <summary>Writes one value; fixed-size values of a column that allows no nulls go without their length.</summary>
        void Write(byte type, object v, bool nullable)
        {
            if (v is DBNull)
            {
                if (type == 0xE7 || type == 0xA5) __w.Write((ushort)0xFFFF); else __w.Write((byte)0);
                return;
            }
            byte[] b;
            switch (type)
            {
                case 0x68: b = new byte[] { (byte)(Convert.ToBoolean(v) ? 1 : 0) }; break;
                case 0x26:
                    if (v is byte) b = new byte[] { (byte)v };
                    else if (v is short) b = BitConverter.GetBytes((short)v);
                    else if (v is int) b = BitConverter.GetBytes((int)v);
                    else b = BitConverter.GetBytes(Convert.ToInt64(v));
                    break;
                case 0x6D: b = BitConverter.GetBytes(Convert.ToDouble(v)); break;
                case 0x6F:
                    DateTime d = Convert.ToDateTime(v);
                    b = new byte[8];
                    BitConverter.GetBytes((d.Date - __base).Days).CopyTo(b, 0);
                    BitConverter.GetBytes((int)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)).CopyTo(b, 4);
                    break;
                default:
                    b = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                    __w.Write((ushort)b.Length);
                    __w.Write(b);
                    return;
            }
            if (nullable) __w.Write((byte)b.Length);
            __w.Write(b);
        }

        /// <summary>Reads one RPC parameter value (TYPE_INFO and data) as a value SQLite can bind.</summary>
        static object Value(Reader r)
        {
            // Parameters become SQLite values: datetimes and GUIDs become text, and money and
            // decimal become double, whereas SQL Server keeps each parameter's declared type.
            byte type = r.Byte();
            byte[] b;
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:   // int, bit, float, datetime, money, guid
                    r.Byte();
                    int n = r.Byte();
                    if (n == 0) return DBNull.Value;
                    b = r.Bytes(n);
                    if (type == 0x26) return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b, 0) : n == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                    if (type == 0x68) return b[0] != 0;
                    if (type == 0x6D) return n == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                    if (type == 0x24) return new Guid(b).ToString();
                    if (type == 0x6E) return (double)(n == 4 ? BitConverter.ToInt32(b, 0) : (long)BitConverter.ToInt32(b, 0) << 32 | BitConverter.ToUInt32(b, 4)) / 10000;
                    DateTime d = n == 4 ? __base.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                        : __base.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                    return d.ToString("yyyy-MM-dd HH:mm:ss.FFF", CultureInfo.InvariantCulture);
                case 0x6A: case 0x6C:   // decimal, numeric
                    r.Byte(); r.Byte();
                    byte scale = r.Byte();
                    n = r.Byte();
                    if (n == 0) return DBNull.Value;
                    b = r.Bytes(n);
                    return (double)new decimal(BitConverter.ToInt32(b, 1), n > 5 ? BitConverter.ToInt32(b, 5) : 0, n > 9 ? BitConverter.ToInt32(b, 9) : 0, b[0] == 0, scale);
                case 0xE7: case 0xEF: case 0xA5: case 0xAD:     // nvarchar, nchar, varbinary, binary
                    int max = r.UShort();
                    if (type == 0xE7 || type == 0xEF) r.Bytes(5);
                    if (max == 0xFFFF)
                    {
                        if (r.Long() == -1) return DBNull.Value;
                        MemoryStream ms = new MemoryStream();
                        for (int c; (c = r.Int()) != 0; ) ms.Write(r.Bytes(c), 0, c);
                        b = ms.ToArray();
                    }
                    else
                    {
                        n = r.UShort();
                        if (n == 0xFFFF) return DBNull.Value;
                        b = r.Bytes(n);
                    }
                    return type == 0xE7 || type == 0xEF ? (object)Encoding.Unicode.GetString(b) : b;
                case 0x63:  // ntext (sp_executesql's statement when it is long)
                    r.Int(); r.Bytes(5);
                    n = r.Int();
                    return n == -1 ? (object)DBNull.Value : Encoding.Unicode.GetString(r.Bytes(n));
                default:
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
            }
        }
        #endregion
    }

    /// <summary>Little-endian reads over one message.</summary>
    class Reader
    {
        byte[] __data;
        public int Pos;
        public Reader(byte[] data) { __data = data; }
        public int Length { get { return __data.Length; } }
        public byte[] Bytes(int n) { byte[] b = new byte[n]; Array.Copy(__data, Pos, b, 0, n); Pos += n; return b; }
        public byte Byte() { return __data[Pos++]; }
        public int UShort() { Pos += 2; return BitConverter.ToUInt16(__data, Pos - 2); }
        public int Int() { Pos += 4; return BitConverter.ToInt32(__data, Pos - 4); }
        public uint UInt() { Pos += 4; return BitConverter.ToUInt32(__data, Pos - 4); }
        public long Long() { Pos += 8; return BitConverter.ToInt64(__data, Pos - 8); }
        public string Str(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }
    }
}
