// SQL Server stand-in: the TDS 7.x side of one client connection. PRELOGIN (no encryption), LOGIN7
// against the stand-in's login list, SQL batches, RPC sp_executesql with typed parameters, results
// as COLMETADATA / ROW / DONE, errors as ERROR tokens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
	public class TdsConnection
	{
		private const byte SQLBATCH = 1, RPC = 3, TABULAR = 4, ATTENTION = 6, LOGIN7 = 0x10, PRELOGIN = 0x12;
		private static readonly Encoding Latin1 = Encoding.GetEncoding(1252);
		private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // Latin1_General_CI_AS
		private Stream stream;
		private Database db;
		private Dictionary<string, string> logins;
		private int packetSize = 4096;
		private string database = "WinSearch";

		public TdsConnection(Stream stream, Database db, Dictionary<string, string> logins)
		{
			this.stream = stream;
			this.db = db;
			this.logins = logins;
		}

		public void Run()
		{
			byte type;
			byte[] msg;
			while ((msg = ReadMessage(out type)) != null)
			{
				switch (type)
				{
					case PRELOGIN: Send(PreLoginResponse()); break;
					case LOGIN7:
						if (!Login(msg))
							return;
						break;
					case SQLBATCH: Batch(msg); break;
					case RPC: Rpc(msg); break;
					// Messages are read only between batches, so an attention never cancels
					// running work; it only gets the DONE with the attention bit.
					case ATTENTION: Send(Done(0xFD, 0x20, 0, 0)); break;
					default: Send(Error(50000, "Unsupported TDS message " + type)); break;
				}
			}
		}

		private byte[] ReadMessage(out byte type)
		{
			type = 0;
			MemoryStream ms = new MemoryStream();
			byte[] header = new byte[8];
			while (true)
			{
				if (!ReadFully(header, 8))
					return null;
				type = header[0];
				int len = (header[2] << 8) | header[3];
				byte[] body = new byte[len - 8];
				if (!ReadFully(body, body.Length))
					return null;
				ms.Write(body, 0, body.Length);
				if ((header[1] & 1) != 0)
					return ms.ToArray();
			}
		}

		private bool ReadFully(byte[] buf, int n)
		{
			int got = 0;
			while (got < n)
			{
				int r = stream.Read(buf, got, n - got);
				if (r <= 0)
					return false;
				got += r;
			}
			return true;
		}

		private void Send(byte[] data)
		{
			int max = packetSize - 8, off = 0, id = 1;
			do
			{
				int n = Math.Min(max, data.Length - off);
				bool last = off + n >= data.Length;
				byte[] pkt = new byte[n + 8];
				pkt[0] = TABULAR;
				pkt[1] = (byte)(last ? 1 : 0);
				pkt[2] = (byte)((n + 8) >> 8);
				pkt[3] = (byte)(n + 8);
				// Bytes 4 and 5, which carry the SPID in SQL Server's packets, stay zero.
				pkt[6] = (byte)id++;
				Buffer.BlockCopy(data, off, pkt, 8, n);
				stream.Write(pkt, 0, pkt.Length);
				off += n;
			} while (off < data.Length);
			stream.Flush();
		}

		private static byte[] PreLoginResponse()
		{
			// options: VERSION(6 bytes), ENCRYPTION(1) = NOT_SUP, INSTOPT(1) = 0, THREADID(0), MARS(1) = 0
			byte[][] values = { new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			int headerLen = values.Length * 5 + 1, off = headerLen;
			MemoryStream ms = new MemoryStream();
			MemoryStream data = new MemoryStream();
			for (int i = 0; i < values.Length; i++)
			{
				ms.WriteByte((byte)i);
				ms.WriteByte((byte)(off >> 8)); ms.WriteByte((byte)off);
				ms.WriteByte((byte)(values[i].Length >> 8)); ms.WriteByte((byte)values[i].Length);
				data.Write(values[i], 0, values[i].Length);
				off += values[i].Length;
			}
			ms.WriteByte(0xFF);
			data.WriteTo(ms);
			return ms.ToArray();
		}

		private static string LoginString(byte[] msg, int at)
		{
			int off = BitConverter.ToUInt16(msg, at), len = BitConverter.ToUInt16(msg, at + 2);
			return Encoding.Unicode.GetString(msg, off, len * 2);
		}

		/// <summary>Checks the user name and password against the login list; a refusal closes the connection.</summary>
		private bool Login(byte[] msg)
		{
			string user = LoginString(msg, 40);
			int poff = BitConverter.ToUInt16(msg, 44), plen = BitConverter.ToUInt16(msg, 46);
			byte[] pw = new byte[plen * 2];
			for (int i = 0; i < pw.Length; i++)
			{
				byte b = (byte)(msg[poff + i] ^ 0xA5);
				pw[i] = (byte)((b << 4) | (b >> 4));
			}
			string password = Encoding.Unicode.GetString(pw);
			string db = LoginString(msg, 68);
			// The requested database name is only echoed in the ENVCHANGE token. Every name
			// reaches the same Database, whereas SQL Server would refuse a database that does not
			// exist with error 4060.
			if (db.Length > 0)
				database = db;
			string want;
			if (!logins.TryGetValue(user, out want) || want != password)
			{
				Send(Cat(Error(18456, "Login failed for user '" + user + "'.", 14), Done(0xFD, 0x02, 0, 0)));
				return false;
			}
			int requested = BitConverter.ToInt32(msg, 8);
			packetSize = Math.Max(512, Math.Min(32767, requested > 0 ? requested : 4096));
			MemoryStream ms = new MemoryStream();
			W(ms, EnvChange(1, BVar(database), BVar("master")));
			W(ms, EnvChange(7, Cat(new byte[] { 5 }, Collation), new byte[] { 0 }));
			W(ms, EnvChange(4, BVar(packetSize.ToString()), BVar("4096")));
			byte[] prog = BVar("Microsoft SQL Server");
			// The TDS version in LOGINACK is fixed, whereas SQL Server answers with the version it
			// agrees on with the client.
			byte[] ack = Cat(new byte[] { 1, 0x74, 0, 0, 4 }, prog, new byte[] { 16, 0, 0x07, 0xD0 });
			W(ms, Cat(new byte[] { 0xAD }, U16(ack.Length), ack));
			W(ms, Done(0xFD, 0, 0, 0));
			Send(ms.ToArray());
			return true;
		}

		private static byte[] EnvChange(byte type, byte[] newValue, byte[] oldValue)
		{
			byte[] body = Cat(new byte[] { type }, newValue, oldValue);
			return Cat(new byte[] { 0xE3 }, U16(body.Length), body);
		}

		private static int SkipAllHeaders(byte[] msg)
		{
			// TDS 7.2+: ALL_HEADERS starts with its total length
			return msg.Length >= 4 ? BitConverter.ToInt32(msg, 0) : 0;
		}

		private void Batch(byte[] msg)
		{
			int off = SkipAllHeaders(msg);
			string sql = Encoding.Unicode.GetString(msg, off, msg.Length - off);
			Send(Execute(sql, null, false));
		}

		/// <summary>sp_executesql: the statement, the parameter declarations, then the parameters.</summary>
		private void Rpc(byte[] msg)
		{
			int off = SkipAllHeaders(msg);
			int nameLen = BitConverter.ToUInt16(msg, off); off += 2;
			string proc;
			if (nameLen == 0xFFFF)
			{
				// Only sp_executesql runs; sp_prepare, sp_execute, sp_prepexec and named
				// procedures all end in error 2812.
				proc = BitConverter.ToUInt16(msg, off) == 10 ? "sp_executesql" : "proc" + BitConverter.ToUInt16(msg, off);
				off += 2;
			}
			else
			{
				proc = Encoding.Unicode.GetString(msg, off, nameLen * 2);
				off += nameLen * 2;
			}
			off += 2;   // option flags
			List<KeyValuePair<string, object>> ps = new List<KeyValuePair<string, object>>();
			while (off < msg.Length)
			{
				int n = msg[off++];
				string name = Encoding.Unicode.GetString(msg, off, n * 2);
				off += n * 2;
				// Status flags are ignored, so output parameters never come back as RETURNVALUE
				// tokens, as they would from SQL Server.
				off++;  // status
				ps.Add(new KeyValuePair<string, object>(name, ReadParam(msg, ref off)));
			}
			if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || ps.Count == 0)
			{
				Send(Cat(Error(2812, "Could not find stored procedure '" + proc + "'."), ReturnStatus(), Done(0xFE, 0x02, 0, 0)));
				return;
			}
			Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			// The declaration string in the second parameter is skipped; each value keeps the type
			// its TDS encoding gave it.
			for (int i = 2; i < ps.Count; i++)
				parameters[ps[i].Key] = ps[i].Value;
			Send(Execute((string)ps[0].Value, parameters, true));
		}

		private static object ReadParam(byte[] m, ref int off)
		{
			byte type = m[off++];
			switch (type)
			{
				case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:   // INTN BITN FLTN DATETIMN MONEYN GUID
				{
					off++;
					int len = m[off++];
					if (len == 0) return null;
					byte[] v = Sub(m, off, len);
					off += len;
					switch (type)
					{
						case 0x26: return len == 1 ? v[0] : len == 2 ? BitConverter.ToInt16(v, 0) : len == 4 ? BitConverter.ToInt32(v, 0) : (object)BitConverter.ToInt64(v, 0);
						case 0x68: return v[0] != 0;
						case 0x6D: return len == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
						case 0x6F:
							if (len == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2));
							return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10 / 3.0));
						case 0x6E:
							long money = len == 4 ? BitConverter.ToInt32(v, 0) : ((long)BitConverter.ToInt32(v, 0) << 32) | BitConverter.ToUInt32(v, 4);
							return money / 10000m;
						default: return new Guid(v).ToString();
					}
				}
				case 0x6A: case 0x6C:   // DECIMALN NUMERICN
				{
					off++;
					off++;
					int scale = m[off++];
					int len = m[off++];
					if (len == 0) return null;
					bool positive = m[off] == 1;
					byte[] mag = new byte[16];
					Buffer.BlockCopy(m, off + 1, mag, 0, len - 1);
					off += len;
					decimal d = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), !positive, (byte)scale);
					return d;
				}
				case 0x2A: case 0x28: case 0x29: case 0x2B:   // DATETIME2 DATE TIME DATETIMEOFFSET
				{
					int scale = type == 0x28 ? 0 : m[off++];
					int len = m[off++];
					if (len == 0) return null;
					int timeLen = type == 0x28 ? 0 : scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
					long ticks = 0;
					for (int i = timeLen - 1; i >= 0; i--) ticks = (ticks << 8) | m[off + i];
					for (int i = scale; i < 7; i++) ticks *= 10;
					// For DATETIMEOFFSET the trailing offset bytes are skipped with len, so the
					// value is the stored UTC time as a DateTime without its offset.
					int days = type == 0x29 ? 0 : m[off + timeLen] | (m[off + timeLen + 1] << 8) | (m[off + timeLen + 2] << 16);
					off += len;
					return new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
				}
				case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:   // (N)VARCHAR (N)CHAR VARBINARY BINARY
				{
					int max = BitConverter.ToUInt16(m, off); off += 2;
					bool text = type != 0xA5 && type != 0xAD;
					if (text) off += 5;
					byte[] v;
					if (max == 0xFFFF)
						v = ReadPlp(m, ref off);
					else
					{
						int len = BitConverter.ToUInt16(m, off); off += 2;
						if (len == 0xFFFF) return null;
						v = Sub(m, off, len);
						off += len;
					}
					if (v == null) return null;
					if (!text) return v;
					return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(v) : Latin1.GetString(v);
				}
				case 0x63: case 0x23: case 0x22:   // NTEXT TEXT IMAGE
				{
					off += 4;
					if (type != 0x22) off += 5;
					int len = BitConverter.ToInt32(m, off); off += 4;
					if (len < 0) return null;
					byte[] v = Sub(m, off, len);
					off += len;
					return type == 0x63 ? Encoding.Unicode.GetString(v) : type == 0x23 ? (object)Latin1.GetString(v) : v;
				}
				default:
				{
					int[] fixedLen = { 0x30, 1, 0x32, 1, 0x34, 2, 0x38, 4, 0x7F, 8, 0x3E, 8, 0x3D, 8 };
					for (int i = 0; i < fixedLen.Length; i += 2)
						if (fixedLen[i] == type)
						{
							byte[] v = Sub(m, off, fixedLen[i + 1]);
							off += v.Length;
							switch (type)
							{
								case 0x30: return v[0];
								case 0x32: return v[0] != 0;
								case 0x34: return BitConverter.ToInt16(v, 0);
								case 0x38: return BitConverter.ToInt32(v, 0);
								case 0x7F: return BitConverter.ToInt64(v, 0);
								case 0x3E: return BitConverter.ToDouble(v, 0);
								default: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10 / 3.0));
							}
						}
					throw new NotSupportedException("TDS parameter type 0x" + type.ToString("X2"));
				}
			}
		}

		private static byte[] ReadPlp(byte[] m, ref int off)
		{
			ulong total = BitConverter.ToUInt64(m, off); off += 8;
			if (total == ulong.MaxValue) return null;
			MemoryStream ms = new MemoryStream();
			while (true)
			{
				int chunk = BitConverter.ToInt32(m, off); off += 4;
				if (chunk == 0) break;
				ms.Write(m, off, chunk);
				off += chunk;
			}
			return ms.ToArray();
		}

		/// <summary>Runs the statements; each gives its rows or row count, an error its ERROR token.</summary>
		private byte[] Execute(string sql, Dictionary<string, object> parameters, bool rpc)
		{
			MemoryStream ms = new MemoryStream();
			byte doneToken = rpc ? (byte)0xFF : (byte)0xFD;
			try
			{
				List<Result> results = db.Execute(sql, parameters);
				for (int i = 0; i < results.Count; i++)
				{
					Result r = results[i];
					bool more = rpc || i < results.Count - 1;
					if (r.Columns != null)
					{
						W(ms, ColMetadata(r.Columns));
						foreach (object[] row in r.Rows)
							W(ms, Row(r.Columns, row));
						W(ms, Done(doneToken, (ushort)(0x10 | (more ? 1 : 0)), 0xC1, r.Rows.Count));
					}
					else
						W(ms, Done(doneToken, (ushort)((r.RecordsAffected >= 0 ? 0x10 : 0) | (more ? 1 : 0)), 0xC3, Math.Max(0, r.RecordsAffected)));
				}
				if (results.Count == 0 && !rpc)
					W(ms, Done(0xFD, 0, 0, 0));
			}
			catch (Exception e)
			{
				SqlError se = e as SqlError;
				// A failing statement makes db.Execute throw before any result is written. Earlier
				// statements of the same batch therefore send no rows or counts, though nothing
				// here rolls their changes back, and later statements never run. SQL Server would
				// send the earlier results and, after most statement errors, go on with the batch.
				W(ms, Error(se != null ? se.Number : 50000, e.Message));
				W(ms, Done(doneToken, (ushort)(0x02 | (rpc ? 1 : 0)), 0, 0));
			}
			if (rpc)
			{
				W(ms, ReturnStatus());
				W(ms, Done(0xFE, 0, 0, 0));
			}
			return ms.ToArray();
		}

		private static byte[] ReturnStatus() { return new byte[] { 0x79, 0, 0, 0, 0 }; }

		private static byte[] Done(byte token, ushort status, ushort curcmd, long count)
		{
			return Cat(new byte[] { token }, U16(status), U16(curcmd), BitConverter.GetBytes(count));
		}

		private static byte[] Error(int number, string message, byte severity = 16)
		{
			byte[] msg = Encoding.Unicode.GetBytes(message);
			byte[] body = Cat(BitConverter.GetBytes(number), new byte[] { 1, severity }, U16(message.Length), msg,
				BVar("SQLSTANDIN"), BVar(""), BitConverter.GetBytes(1));
			return Cat(new byte[] { 0xAA }, U16(body.Length), body);
		}

		private static byte[] ColMetadata(List<Column> cols)
		{
			MemoryStream ms = new MemoryStream();
			ms.WriteByte(0x81);
			W(ms, U16(cols.Count));
			foreach (Column c in cols)
			{
				// Every column is marked nullable, whatever its declaration says.
				W(ms, new byte[] { 0, 0, 0, 0, 0x09, 0 });   // user type, flags: nullable, updatable unknown
				switch (c.Type)
				{
					case "int": W(ms, new byte[] { 0x26, 4 }); break;
					case "bigint": W(ms, new byte[] { 0x26, 8 }); break;
					case "bit": W(ms, new byte[] { 0x68, 1 }); break;
					case "float": W(ms, new byte[] { 0x6D, 8 }); break;
					case "datetime": W(ms, new byte[] { 0x6F, 8 }); break;
					case "decimal": W(ms, new byte[] { 0x6A, 17, (byte)c.Precision, (byte)c.Scale }); break;
					case "timestamp": W(ms, Cat(new byte[] { 0xAD }, U16(8))); break;
					case "varbinary": W(ms, Cat(new byte[] { 0xA5 }, U16(0xFFFF))); break;
					case "text": W(ms, Cat(new byte[] { 0x23 }, BitConverter.GetBytes(int.MaxValue), Collation, new byte[] { 1 }, U16(1), Encoding.Unicode.GetBytes("T"))); break;
					// nvarchar and nchar columns also go out as VARCHAR in code page 1252, so
					// characters outside that page cannot arrive unchanged.
					default: W(ms, Cat(new byte[] { 0xA7 }, U16(c.Length > 8000 ? 0xFFFF : c.Length), Collation)); break;
				}
				W(ms, BVar(c.Name));
			}
			return ms.ToArray();
		}

		private static byte[] Row(List<Column> cols, object[] row)
		{
			MemoryStream ms = new MemoryStream();
			ms.WriteByte(0xD1);
			for (int i = 0; i < cols.Count; i++)
			{
				object v = row[i];
				Column c = cols[i];
				switch (c.Type)
				{
					case "int":
						if (v == null) ms.WriteByte(0); else { ms.WriteByte(4); W(ms, BitConverter.GetBytes(System.Convert.ToInt32(v))); }
						break;
					case "bigint":
						if (v == null) ms.WriteByte(0); else { ms.WriteByte(8); W(ms, BitConverter.GetBytes(System.Convert.ToInt64(v))); }
						break;
					case "bit":
						if (v == null) ms.WriteByte(0); else { ms.WriteByte(1); ms.WriteByte((byte)(System.Convert.ToBoolean(v) ? 1 : 0)); }
						break;
					case "float":
						if (v == null) ms.WriteByte(0); else { ms.WriteByte(8); W(ms, BitConverter.GetBytes(System.Convert.ToDouble(v))); }
						break;
					case "datetime":
						DateTime d;
						if (v is DateTime)
							d = (DateTime)v;
						else if (v == null || !DateTime.TryParse(v.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d))
						{
							ms.WriteByte(0);
							break;
						}
						ms.WriteByte(8);
						W(ms, BitConverter.GetBytes((int)(d.Date - new DateTime(1900, 1, 1)).TotalDays));
						W(ms, BitConverter.GetBytes((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)));
						break;
					case "decimal":
						if (v == null) { ms.WriteByte(0); break; }
						decimal dv = Math.Round(System.Convert.ToDecimal(v), c.Scale);
						decimal scaled = decimal.Truncate(Math.Abs(dv) * (decimal)Math.Pow(10, c.Scale));
						int[] bits = decimal.GetBits(scaled);
						ms.WriteByte(17);
						ms.WriteByte((byte)(dv < 0 ? 0 : 1));
						W(ms, BitConverter.GetBytes(bits[0])); W(ms, BitConverter.GetBytes(bits[1])); W(ms, BitConverter.GetBytes(bits[2])); W(ms, new byte[4]);
						break;
					case "timestamp":
						if (v == null) { W(ms, U16(0xFFFF)); break; }
						byte[] ts = BitConverter.GetBytes(System.Convert.ToInt64(v));
						Array.Reverse(ts);
						W(ms, U16(8)); W(ms, ts);
						break;
					case "varbinary":
						WritePlp(ms, v == null ? null : v as byte[] ?? Encoding.UTF8.GetBytes(v.ToString()));
						break;
					case "text":
						if (v == null) { ms.WriteByte(0); break; }
						byte[] t = Latin1.GetBytes(Text(v));
						// The text pointer and its timestamp are all zeros rather than a real
						// pointer.
						ms.WriteByte(16); W(ms, new byte[16]); W(ms, new byte[8]);
						W(ms, BitConverter.GetBytes(t.Length)); W(ms, t);
						break;
					default:
						if (c.Length > 8000) { WritePlp(ms, v == null ? null : Latin1.GetBytes(Text(v))); break; }
						if (v == null) { W(ms, U16(0xFFFF)); break; }
						byte[] s = Latin1.GetBytes(Text(v));
						W(ms, U16(s.Length)); W(ms, s);
						break;
				}
			}
			return ms.ToArray();
		}

		private static string Text(object v)
		{
			return v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss") : System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
		}

		private static void WritePlp(MemoryStream ms, byte[] v)
		{
			if (v == null) { W(ms, BitConverter.GetBytes(ulong.MaxValue)); return; }
			W(ms, BitConverter.GetBytes((ulong)v.Length));
			if (v.Length > 0) { W(ms, BitConverter.GetBytes(v.Length)); W(ms, v); }
			W(ms, BitConverter.GetBytes(0));
		}

		private static byte[] BVar(string s)
		{
			return Cat(new byte[] { (byte)s.Length }, Encoding.Unicode.GetBytes(s));
		}

		private static byte[] U16(int v) { return new byte[] { (byte)v, (byte)(v >> 8) }; }
		private static void W(MemoryStream ms, byte[] b) { ms.Write(b, 0, b.Length); }
		private static byte[] Sub(byte[] m, int off, int len) { byte[] v = new byte[len]; Buffer.BlockCopy(m, off, v, 0, len); return v; }

		private static byte[] Cat(params byte[][] parts)
		{
			MemoryStream ms = new MemoryStream();
			foreach (byte[] p in parts)
				ms.Write(p, 0, p.Length);
			return ms.ToArray();
		}
	}
}
