// Stand-in for SQL Server, which cannot run here. It speaks enough TDS 7.4 for the site's
// SqlClient (pre-login without encryption, login, stored-procedure calls by name) and hands
// each procedure call on to MariaDB, where the procedures of the same names live (SelviLix.sql).
// The login's user, password and database are MariaDB's. Parameters go in their declared order,
// integers come back as int, everything else as nvarchar, MariaDB's errors as SQL errors.
// Usage: sqlserver [port to listen on, 1433] [MariaDB server, "Server=127.0.0.1;Port=3307"]
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 1433);
string server = args.Length > 1 ? args[1] : "Server=127.0.0.1;Port=3307";
listener.Start();
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new TdsSession(client.GetStream(), server).Run()).Start();
}

class TdsSession(NetworkStream net, string server)
{
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    MySqlConnection db;

    public void Run()
    {
        try
        {
            while (true)
            {
                var body = new MemoryStream();
                byte[] head = new byte[8];
                do
                {
                    net.ReadExactly(head);
                    byte[] part = new byte[(head[2] << 8 | head[3]) - 8];
                    net.ReadExactly(part);
                    body.Write(part);
                } while ((head[1] & 1) == 0);
                var reply = new MemoryStream();
                var w = new BinaryWriter(reply);
                try
                {
                    // Pre-login gets this one fixed reply, whatever options the client sent,
                    // whereas SQL Server answers from its own settings, encryption included.
                    if (head[0] == 0x12) w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 7, 0xD0, 0, 0, 2 });
                    else if (head[0] == 0x10) Login(body.ToArray(), w);
                    else if (head[0] == 0x03) Call(new BinaryReader(new MemoryStream(body.ToArray())), w);
                    else throw new NotSupportedException("only procedure calls are served");
                }
                catch (Exception e)
                {
                    w.Write((byte)0xAA);
                    w.Write((ushort)(14 + 2 * e.Message.Length));
                    // The error number is MariaDB's own, or 50000 for any other failure, not the
                    // number SQL Server gives the same condition.
                    w.Write(e is MySqlException m ? m.Number : 50000);
                    w.Write((byte)1);
                    w.Write((byte)(head[0] == 0x10 ? 14 : 16));
                    w.Write((ushort)e.Message.Length);
                    w.Write(Encoding.Unicode.GetBytes(e.Message));
                    w.Write(new byte[6]);
                    Done(w, 0xFD, 2, 0);
                }
                Send(reply.ToArray());
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
        finally
        {
            db?.Dispose();
            net.Dispose();
        }
    }

    void Send(byte[] data)
    {
        int at = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(PacketSize - 8, data.Length - at);
            net.Write(new byte[] { 4, (byte)(at + n == data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 });
            net.Write(data, at, n);
            at += n;
        } while (at < data.Length);
    }

    static string Field(byte[] login, int at, bool password = false)
    {
        byte[] b = login.AsSpan(BitConverter.ToUInt16(login, at), BitConverter.ToUInt16(login, at + 2) * 2).ToArray();
        if (password)
            for (int i = 0; i < b.Length; i++)
                b[i] = (byte)((b[i] ^ 0xA5) << 4 | (b[i] ^ 0xA5) >> 4);
        return Encoding.Unicode.GetString(b);
    }

    static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    static void EnvChange(BinaryWriter w, byte type, string value, byte[] bytes = null)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(3 + (bytes?.Length ?? 2 * value.Length)));
        w.Write(type);
        if (bytes == null) BVarChar(w, value);
        else { w.Write((byte)bytes.Length); w.Write(bytes); }
        w.Write((byte)0);
    }

    static void Done(BinaryWriter w, byte token, ushort status, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(rows);
    }

    void Login(byte[] login, BinaryWriter w)
    {
        string database = Field(login, 68);
        db = new MySqlConnection(new MySqlConnectionStringBuilder(server)
        {
            UserID = Field(login, 40), Password = Field(login, 44, true), Database = database
        }.ConnectionString);
        db.Open();
        EnvChange(w, 1, database);
        EnvChange(w, 7, null, Collation);
        EnvChange(w, 4, PacketSize.ToString());
        w.Write((byte)0xAD);
        w.Write((ushort)(10 + 2 * "sqlserver".Length));
        w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
        BVarChar(w, "sqlserver");
        w.Write(new byte[] { 15, 0, 0, 0 });
        Done(w, 0xFD, 0, 0);
    }

    static string Chars(BinaryReader r, int count) => Encoding.Unicode.GetString(r.ReadBytes(2 * count));

    static object Value(BinaryReader r)
    {
        byte type = r.ReadByte();
        if (type == 0x26)
        {
            r.ReadByte();
            return r.ReadByte() switch { 0 => null, 1 => r.ReadByte(), 2 => r.ReadInt16(), 4 => r.ReadInt32(), _ => r.ReadInt64() };
        }
        // Only integer (intn) and nvarchar parameters are read, whereas SQL Server accepts every
        // TDS data type.
        if (type != 0xE7) throw new NotSupportedException($"parameter type 0x{type:X2} is not served");
        int max = r.ReadUInt16();
        r.ReadBytes(5);
        if (max < 0xFFFF)
        {
            int length = r.ReadUInt16();
            return length == 0xFFFF ? null : Chars(r, length / 2);
        }
        if (r.ReadUInt64() == ulong.MaxValue) return null;
        var text = new MemoryStream();
        for (int n; (n = r.ReadInt32()) > 0;) text.Write(r.ReadBytes(n));
        return Encoding.Unicode.GetString(text.ToArray());
    }

    void Call(BinaryReader r, BinaryWriter w)
    {
        r.ReadBytes(r.ReadInt32() - 4);
        string name = Chars(r, r.ReadUInt16());
        r.ReadUInt16();
        var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string parameter = Chars(r, r.ReadByte()).TrimStart('@');
            // The parameter's status byte is skipped. Output parameters get no value back and no
            // return status is sent, though SQL Server sends both for a procedure call.
            r.ReadByte();
            values[parameter] = Value(r);
        }
        var declared = new List<string>();
        using (var query = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION", db))
        {
            query.Parameters.AddWithValue("@name", name);
            using var list = query.ExecuteReader();
            while (list.Read()) declared.Add(list.GetString(0));
        }
        string unknown = values.Keys.Except(declared, StringComparer.OrdinalIgnoreCase).FirstOrDefault();
        if (unknown != null) throw new InvalidOperationException($"@{unknown} is not a parameter for procedure {name}.");
        using var call = new MySqlCommand($"CALL `{name.Replace("`", "``")}`({string.Join(",", declared.Select((_, i) => "@p" + i))})", db);
        for (int i = 0; i < declared.Count; i++)
            call.Parameters.AddWithValue("@p" + i, values.GetValueOrDefault(declared[i]) ?? DBNull.Value);
        using var reader = call.ExecuteReader();
        do
        {
            if (reader.FieldCount > 0) Result(reader, w);
        } while (reader.NextResult());
        Done(w, 0xFE, 0, 0);
    }

    static void Result(MySqlDataReader reader, BinaryWriter w)
    {
        int count = reader.FieldCount;
        bool[] integer = Enumerable.Range(0, count).Select(i => Type.GetTypeCode(reader.GetFieldType(i)) is >= TypeCode.SByte and <= TypeCode.UInt64).ToArray();
        w.Write((byte)0x81);
        w.Write((ushort)count);
        for (int i = 0; i < count; i++)
        {
            w.Write(0);
            w.Write((ushort)1);
            if (integer[i]) w.Write(new byte[] { 0x26, 4 });
            else { w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); }
            BVarChar(w, reader.GetName(i));
        }
        long rows = 0;
        for (; reader.Read(); rows++)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < count; i++)
            {
                object value = reader.GetValue(i);
                if (integer[i] && value is DBNull) w.Write((byte)0);
                else if (integer[i]) { w.Write((byte)4); w.Write(Convert.ToInt32(value)); }
                else if (value is DBNull) w.Write((ushort)0xFFFF);
                else
                {
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    w.Write((ushort)text.Length);
                    w.Write(text);
                }
            }
        }
        Done(w, 0xFF, 0x11, rows);
    }
}
