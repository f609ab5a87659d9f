// Stand-in for Microsoft SQL Server, which cannot run here: a small TDS server on 127.0.0.1 that
// System.Data.SqlClient connects to. It serves what the project's code sends (PRELOGIN without
// encryption, LOGIN7, RPC calls of stored procedures, SQL batches, transaction requests) and hands
// every call on to PostgreSQL: the database named at login, a procedure as the PostgreSQL function
// of the same name. It is not SQL Server and knows no T-SQL of its own.
//
// Usage: TdsStandIn [port]   (default 14330; PostgreSQL from PGHOST, PGPORT, PGUSER, PGPASSWORD)
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace TdsStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("TDS stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => new Session(client).Run());
            }
        }

        public static string PostgresConnectionString(string database)
        {
            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = Environment.GetEnvironmentVariable("PGHOST") ?? "127.0.0.1",
                Port = int.Parse(Environment.GetEnvironmentVariable("PGPORT") ?? "5432"),
                Username = Environment.GetEnvironmentVariable("PGUSER") ?? "postgres",
                Password = Environment.GetEnvironmentVariable("PGPASSWORD") ?? "postgres",
                Database = database,
                Pooling = false
            };
            return builder.ConnectionString;
        }
    }

    /// <summary>A parameter of an RPC call: its name, TYPE_INFO bytes, value and direction.</summary>
    class RpcParameter
    {
        public string Name;
        public bool IsOutput;
        public bool IsDefault;
        public byte[] TypeInfo;
        public object Value;
    }

    /// <summary>One client connection and the PostgreSQL session behind it.</summary>
    class Session
    {
        const byte TabularResult = 0x04;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly string[] NoOutputs = new string[0];

        readonly TcpClient _client;
        readonly NetworkStream _stream;
        NpgsqlConnection _pg;
        NpgsqlTransaction _transaction;
        long _transactionId;
        int _packetSize = 4096;
        byte _packetId;

        public Session(TcpClient client)
        {
            _client = client;
            _stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type, status;
                    byte[] message = ReadMessage(out type, out status);
                    if (message == null)
                        break;
                    // The reset-connection flag of a pooled connection drops an open transaction.
                    if ((status & 0x08) != 0 && _transaction != null)
                        EndTransaction(false);
                    switch (type)
                    {
                        case 0x12: Send(PreLoginResponse()); break;
                        case 0x10: if (!Login(message)) return; break;
                        case 0x01: Send(Guarded(w => SqlBatch(message, w), false)); break;
                        case 0x03: Send(Guarded(w => Rpc(message, w), true)); break;
                        case 0x0E: Send(Guarded(w => TransactionRequest(message, w), false)); break;
                        // An attention is only acknowledged with DONE_ATTN. Requests here run to
                        // the end before the next message is read, so nothing is cancelled,
                        // whereas SQL Server stops the running request.
                        case 0x06: Send(Done(new TdsWriter(), 0xFD, 0x20, 0).ToArray()); break;
                        default: return;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
            finally
            {
                _pg?.Dispose();
                _client.Dispose();
            }
        }

        byte[] ReadMessage(out byte type, out byte status)
        {
            var message = new MemoryStream();
            type = 0;
            status = 0;
            var header = new byte[8];
            do
            {
                if (!ReadExactly(header))
                    return null;
                type = header[0];
                status = header[1];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(body))
                    return null;
                message.Write(body, 0, body.Length);
            } while ((status & 0x01) == 0);
            return message.ToArray();
        }

        bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = _stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }

        void Send(byte[] data)
        {
            int chunk = _packetSize - 8;
            int offset = 0;
            do
            {
                int size = Math.Min(chunk, data.Length - offset);
                bool last = offset + size >= data.Length;
                var packet = new byte[size + 8];
                packet[0] = TabularResult;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                packet[6] = ++_packetId;
                Buffer.BlockCopy(data, offset, packet, 8, size);
                _stream.Write(packet, 0, packet.Length);
                offset += size;
            } while (offset < data.Length);
        }

        static byte[] PreLoginResponse()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then the terminator.
            var options = new List<(byte Token, byte[] Data)>
            {
                (0, new byte[] { 0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00 }),
                (1, new byte[] { 0x02 }),
                (2, new byte[] { 0x00 }),
                (3, new byte[0]),
                (4, new byte[] { 0x00 })
            };
            var w = new TdsWriter();
            int offset = options.Count * 5 + 1;
            foreach (var option in options)
            {
                w.U8(option.Token);
                w.U16BigEndian(offset);
                w.U16BigEndian(option.Data.Length);
                offset += option.Data.Length;
            }
            w.U8(0xFF);
            foreach (var option in options)
                w.Bytes(option.Data);
            return w.ToArray();
        }

        /// <summary>
        /// Only the packet size and the database name are read from LOGIN7. The user name and
        /// password are never checked, so any credentials get in when PostgreSQL opens the
        /// database, unlike SQL Server, which authenticates the login.
        /// </summary>
        bool Login(byte[] login)
        {
            int requestedPacketSize = BitConverter.ToInt32(login, 8);
            string database = LoginString(login, 68);
            var w = new TdsWriter();
            try
            {
                _pg = new NpgsqlConnection(Program.PostgresConnectionString(database));
                _pg.Open();
            }
            catch (PostgresException ex)
            {
                Console.Error.WriteLine("Login to \"" + database + "\" refused: " + ex.MessageText);
                Error(w, 4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.", "");
                Done(w, 0xFD, DoneError, 0);
                Send(w.ToArray());
                return false;
            }

            if (requestedPacketSize >= 512 && requestedPacketSize <= 32767)
                _packetSize = requestedPacketSize;
            EnvChange(w, 1, database, "master");
            w.U8(0xE3);
            w.U16(3 + Collation.Length);
            w.U8(7);
            w.U8((byte)Collation.Length);
            w.Bytes(Collation);
            w.U8(0);
            EnvChange(w, 4, _packetSize.ToString(CultureInfo.InvariantCulture), "4096");
            var ack = new TdsWriter();
            ack.U8(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.BVarChar("TDS stand-in");
            ack.Bytes(new byte[] { 15, 0, 7, 208 });
            w.U8(0xAD);
            w.U16(ack.Length);
            w.Bytes(ack.ToArray());
            Done(w, 0xFD, 0, 0);
            Send(w.ToArray());
            return true;
        }

        static string LoginString(byte[] login, int position)
        {
            int offset = BitConverter.ToUInt16(login, position);
            int length = BitConverter.ToUInt16(login, position + 2);
            return Encoding.Unicode.GetString(login, offset, length * 2);
        }

        /// <summary>
        /// Runs one request; a PostgreSQL error becomes a SQL Server error carrying the same text.
        /// </summary>
        byte[] Guarded(Action<TdsWriter> request, bool isProcedure)
        {
            var w = new TdsWriter();
            try
            {
                request(w);
            }
            catch (Exception ex) when (!(ex is IOException))
            {
                w = new TdsWriter();
                // Every failure reaches the client as error 50000 with severity 16 and the
                // PostgreSQL text, while SQL Server reports each error under its own number and
                // line.
                Error(w, 50000, 16, ex is PostgresException pg ? pg.MessageText : ex.Message, "");
                if (isProcedure)
                    w.U8(0x79).I32(-6);
                Done(w, isProcedure ? (byte)0xFE : (byte)0xFD, DoneError, 0);
            }
            return w.ToArray();
        }

        void SqlBatch(byte[] message, TdsWriter w)
        {
            int headers = BitConverter.ToInt32(message, 0);
            string text = Encoding.Unicode.GetString(message, headers, message.Length - headers);
            using (var cmd = new NpgsqlCommand(text, _pg, _transaction))
            using (var reader = cmd.ExecuteReader())
            {
                do
                {
                    WriteResult(reader, w, 0xFD, NoOutputs, null);
                } while (reader.NextResult());
            }
            // The last DONE of a batch carries no DONE_MORE.
            w.ClearMoreAt(w.LastDone + 1);
        }

        void Rpc(byte[] message, TdsWriter w)
        {
            var r = new TdsReader(message, BitConverter.ToInt32(message, 0));
            int nameLength = r.U16();
            // SQL Server also accepts a well-known procedure number in place of the name, which
            // SqlClient uses for sp_executesql, so parameterized text commands fail here.
            if (nameLength == 0xFFFF)
                throw new NotSupportedException("Procedures by id are not served");
            string procedure = r.Unicode(nameLength).Trim();
            r.U16();
            var parameters = new List<RpcParameter>();
            while (r.Position < message.Length)
            {
                var p = new RpcParameter { Name = r.Unicode(r.U8()).TrimStart('@') };
                byte flags = r.U8();
                p.IsOutput = (flags & 0x01) != 0;
                p.IsDefault = (flags & 0x02) != 0;
                int typeStart = r.Position;
                byte type = r.U8();
                r.SkipTypeInfo(type);
                p.TypeInfo = message.Skip(typeStart).Take(r.Position - typeStart).ToArray();
                p.Value = r.Value(p.TypeInfo);
                parameters.Add(p);
            }

            var inputs = parameters.Where(p => !p.IsOutput && !p.IsDefault).ToList();
            string sql = "SELECT * FROM " + procedure + "(" +
                         string.Join(", ", inputs.Select((p, i) => p.Name + " => $" + (i + 1))) + ")";
            bool ownTransaction = _transaction == null;
            NpgsqlTransaction transaction = _transaction ?? _pg.BeginTransaction();
            try
            {
                var outputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                using (var cmd = new NpgsqlCommand(sql, _pg, transaction))
                {
                    foreach (var p in inputs)
                        cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = AsText(p.Value) });
                    var cursors = new List<string>();
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.FieldCount == 1 && reader.GetDataTypeName(0) == "refcursor")
                        {
                            while (reader.Read())
                                cursors.Add(reader.GetString(0));
                        }
                        else if (!(reader.FieldCount == 1 && reader.GetDataTypeName(0) == "void"))
                        {
                            var outputNames = parameters.Where(p => p.IsOutput).Select(p => p.Name).ToList();
                            WriteResult(reader, w, 0xFF, outputNames, outputs);
                        }
                    }
                    // A procedure returning several result sets returns a cursor for each.
                    foreach (string cursor in cursors)
                    {
                        using (var fetch = new NpgsqlCommand("FETCH ALL FROM \"" + cursor.Replace("\"", "\"\"") + "\"", _pg, transaction))
                        using (var reader = fetch.ExecuteReader())
                            WriteResult(reader, w, 0xFF, NoOutputs, null);
                    }
                }
                if (ownTransaction)
                    transaction.Commit();

                // The return status sent is always 0, not the value the procedure returns, as it
                // would be on SQL Server.
                w.U8(0x79).I32(0);
                int ordinal = 0;
                foreach (var p in parameters)
                {
                    if (p.IsOutput)
                    {
                        object value;
                        outputs.TryGetValue(p.Name, out value);
                        w.U8(0xAC).U16(ordinal).BVarChar("@" + p.Name).U8(1).I32(0).U16(0);
                        w.Bytes(p.TypeInfo);
                        w.Value(p.TypeInfo[0], p.TypeInfo.Length > 1 ? p.TypeInfo[1] : 0, value);
                    }
                    ordinal++;
                }
                Done(w, 0xFE, 0, 0);
            }
            catch
            {
                if (ownTransaction)
                    transaction.Dispose();
                throw;
            }
        }

        static object AsText(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case bool b: return b ? "true" : "false";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        /// <summary>
        /// Writes a result set and its DONE token. Columns named as output parameters fill those
        /// instead, and a row of output parameters alone makes no result set.
        /// </summary>
        static void WriteResult(NpgsqlDataReader reader, TdsWriter w, byte doneToken, ICollection<string> outputNames,
                                Dictionary<string, object> outputs)
        {
            if (reader.FieldCount == 0)
            {
                Done(w, doneToken, DoneMore | DoneCount, Math.Max(reader.RecordsAffected, 0));
                return;
            }
            var columns = Enumerable.Range(0, reader.FieldCount)
                .Where(i => !outputNames.Contains(reader.GetName(i), StringComparer.OrdinalIgnoreCase)).ToList();
            byte[] types = columns.Count > 0 ? WriteColumns(reader, w, columns) : null;
            long rows = 0;
            while (reader.Read())
            {
                if (types != null)
                {
                    w.U8(0xD1);
                    for (int c = 0; c < columns.Count; c++)
                        w.Value(types[c], 0, reader.IsDBNull(columns[c]) ? null : reader.GetValue(columns[c]));
                }
                for (int i = 0; i < reader.FieldCount; i++)
                    if (!columns.Contains(i))
                        outputs[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                rows++;
            }
            if (types != null)
                Done(w, doneToken, DoneMore | DoneCount, rows);
        }

        /// <summary>Writes COLMETADATA and gives each column's TDS type.</summary>
        static byte[] WriteColumns(NpgsqlDataReader reader, TdsWriter w, List<int> columns)
        {
            var types = new byte[columns.Count];
            w.U8(0x81).U16(columns.Count);
            for (int c = 0; c < columns.Count; c++)
            {
                Type type = reader.GetFieldType(columns[c]);
                w.I32(0).U16(0x0001);
                // Only these six .NET types keep a matching TDS type. Every other column, decimals
                // included, is sent as nvarchar text, and every column is marked nullable, whereas
                // SQL Server describes each column by its declared type.
                if (type == typeof(short)) { types[c] = 0x30; w.U8(0x26).U8(1); }
                else if (type == typeof(int)) { types[c] = 0x38; w.U8(0x26).U8(4); }
                else if (type == typeof(long)) { types[c] = 0x7F; w.U8(0x26).U8(8); }
                else if (type == typeof(bool)) { types[c] = 0x68; w.U8(0x68).U8(1); }
                else if (type == typeof(DateTime)) { types[c] = 0x6F; w.U8(0x6F).U8(8); }
                else if (type == typeof(Guid)) { types[c] = 0x24; w.U8(0x24).U8(16); }
                else { types[c] = 0xE7; w.U8(0xE7).U16(8000).Bytes(Collation); }
                w.BVarChar(reader.GetName(columns[c]));
            }
            return types;
        }

        void TransactionRequest(byte[] message, TdsWriter w)
        {
            var r = new TdsReader(message, BitConverter.ToInt32(message, 0));
            int request = r.U16();
            if (request == 5)
            {
                // The isolation level that follows the request type is not read, so the PostgreSQL
                // session's default applies, unlike SQL Server, which sets the requested level.
                _transaction = _pg.BeginTransaction();
                _transactionId++;
                w.U8(0xE3).U16(11).U8(8).U8(8).I64(_transactionId).U8(0);
            }
            else if (request == 7 || request == 8)
            {
                EndTransaction(request == 7);
                w.U8(0xE3).U16(11).U8(request == 7 ? (byte)9 : (byte)10).U8(0).U8(8).I64(_transactionId);
            }
            else
            {
                // Only begin, commit and rollback are served, so savepoints and the other requests
                // SQL Server accepts end in an error.
                throw new NotSupportedException("Transaction request " + request + " is not served");
            }
            Done(w, 0xFD, 0, 0);
        }

        void EndTransaction(bool commit)
        {
            if (_transaction == null)
                return;
            try
            {
                if (commit)
                    _transaction.Commit();
                else
                    _transaction.Rollback();
            }
            finally
            {
                _transaction.Dispose();
                _transaction = null;
            }
        }

        static void EnvChange(TdsWriter w, byte type, string newValue, string oldValue)
        {
            w.U8(0xE3).U16(3 + 2 * (newValue.Length + oldValue.Length)).U8(type).BVarChar(newValue).BVarChar(oldValue);
        }

        static void Error(TdsWriter w, int number, byte severity, string text, string procedure)
        {
            var e = new TdsWriter();
            e.I32(number).U8(1).U8(severity).UsVarChar(text).BVarChar("stand-in").BVarChar(procedure).I32(1);
            w.U8(0xAA).U16(e.Length).Bytes(e.ToArray());
        }

        static TdsWriter Done(TdsWriter w, byte token, ushort status, long rows)
        {
            w.LastDone = w.Length;
            return w.U8(token).U16(status).U16(0).I64(rows);
        }
    }
}
