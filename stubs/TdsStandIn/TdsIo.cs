// Part of the SQL Server stand-in (see Program.cs): reading and writing TDS data.
using System.Text;

namespace TdsStandIn
{
    class TdsWriter
    {
        readonly MemoryStream _stream = new MemoryStream();

        public int LastDone;

        public int Length => (int)_stream.Length;

        public byte[] ToArray() => _stream.ToArray();

        public TdsWriter U8(byte value) { _stream.WriteByte(value); return this; }

        public TdsWriter Bytes(byte[] value) { _stream.Write(value, 0, value.Length); return this; }

        public TdsWriter U16(int value) => Bytes(BitConverter.GetBytes((ushort)value));

        public TdsWriter U16BigEndian(int value) => U8((byte)(value >> 8)).U8((byte)value);

        public TdsWriter I32(int value) => Bytes(BitConverter.GetBytes(value));

        public TdsWriter I64(long value) => Bytes(BitConverter.GetBytes(value));

        public TdsWriter BVarChar(string value) => U8((byte)value.Length).Bytes(Encoding.Unicode.GetBytes(value));

        public TdsWriter UsVarChar(string value) => U16(value.Length).Bytes(Encoding.Unicode.GetBytes(value));

        public void ClearMoreAt(int position)
        {
            byte[] buffer = _stream.GetBuffer();
            buffer[position] = (byte)(buffer[position] & ~0x01);
        }

        /// <summary>
        /// Writes a value of a nullable TDS type: type is the column's kind (0x30 tinyint, 0x34
        /// smallint, 0x38 int, 0x7F bigint, or the nullable type itself), size the INTN length.
        /// </summary>
        public void Value(byte type, int size, object value)
        {
            if (type == 0x26)
                type = size == 1 ? (byte)0x30 : size == 2 ? (byte)0x34 : size == 4 ? (byte)0x38 : (byte)0x7F;
            if (type == 0xE7)
            {
                if (value == null)
                {
                    U16(0xFFFF);
                    return;
                }
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                U16(text.Length).Bytes(text);
                return;
            }
            if (value == null)
            {
                U8(0);
                return;
            }
            switch (type)
            {
                case 0x30: U8(1).U8(Convert.ToByte(value)); break;
                case 0x34: U8(2).U16(Convert.ToInt16(value)); break;
                case 0x38: U8(4).I32(Convert.ToInt32(value)); break;
                case 0x7F: U8(8).I64(Convert.ToInt64(value)); break;
                case 0x68: U8(1).U8(Convert.ToBoolean(value) ? (byte)1 : (byte)0); break;
                case 0x24: U8(16).Bytes(((Guid)value).ToByteArray()); break;
                case 0x6F:
                    DateTime date = Convert.ToDateTime(value);
                    TimeSpan since = date - new DateTime(1900, 1, 1);
                    U8(8).I32(since.Days).I32((int)Math.Round((since - TimeSpan.FromDays(since.Days)).Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    break;
                default: throw new NotSupportedException("TDS type 0x" + type.ToString("X2") + " is not served");
            }
        }
    }

    class TdsReader
    {
        readonly byte[] _data;

        public int Position;

        public TdsReader(byte[] data, int position)
        {
            _data = data;
            Position = position;
        }

        public byte U8() => _data[Position++];

        public int U16() { int value = BitConverter.ToUInt16(_data, Position); Position += 2; return value; }

        public string Unicode(int chars)
        {
            string value = Encoding.Unicode.GetString(_data, Position, chars * 2);
            Position += chars * 2;
            return value;
        }

        byte[] Take(int count)
        {
            byte[] value = new byte[count];
            Buffer.BlockCopy(_data, Position, value, 0, count);
            Position += count;
            return value;
        }

        /// <summary>Skips the rest of a TYPE_INFO whose type byte was read.</summary>
        public void SkipTypeInfo(byte type)
        {
            switch (type)
            {
                case 0x26: case 0x68: case 0x6F: case 0x24: Position += 1; break;
                case 0xE7: Position += 7; break;
                // Only intn, bitn, datetimen, uniqueidentifier and nvarchar type infos are parsed.
                // A parameter of any other type, such as decimal or varbinary, fails the whole
                // call, while SQL Server accepts it.
                default: throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not served");
            }
        }

        /// <summary>Reads a parameter value of the given TYPE_INFO as a .NET value (null for NULL).</summary>
        public object Value(byte[] typeInfo)
        {
            byte type = typeInfo[0];
            if (type == 0xE7)
            {
                bool max = typeInfo[1] == 0xFF && typeInfo[2] == 0xFF;
                byte[] bytes = max ? Plp() : ShortBytes();
                return bytes == null ? null : Encoding.Unicode.GetString(bytes);
            }
            int length = U8();
            if (length == 0)
                return null;
            byte[] v = Take(length);
            switch (type)
            {
                case 0x26:
                    return length == 1 ? v[0] : length == 2 ? BitConverter.ToInt16(v, 0)
                         : length == 4 ? BitConverter.ToInt32(v, 0) : (object)BitConverter.ToInt64(v, 0);
                case 0x68: return v[0] != 0;
                case 0x24: return new Guid(v);
                case 0x6F:
                    if (length == 4)
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2));
                    return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0))
                        .AddTicks((long)Math.Round(BitConverter.ToUInt32(v, 4) * (double)TimeSpan.TicksPerSecond / 300));
                default: throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not served");
            }
        }

        byte[] ShortBytes()
        {
            int length = U16();
            return length == 0xFFFF ? null : Take(length);
        }

        byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(_data, Position);
            Position += 8;
            if (total == ulong.MaxValue)
                return null;
            var value = new MemoryStream();
            int chunk;
            while ((chunk = BitConverter.ToInt32(_data, Position)) != 0)
            {
                Position += 4;
                value.Write(Take(chunk), 0, chunk);
            }
            Position += 4;
            return value.ToArray();
        }
    }
}
