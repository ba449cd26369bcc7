// SQL Server's stand-in: listens on the loopback, speaks the TDS of Mono's SqlClient and hands each statement on to SQLite.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
	/// <summary>
	/// Starts the stand-in: SqlServer port database-file schema-file.
	/// A new database file gets the tables of the schema file first.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The one SQLite connection that every TDS connection takes its turn on.
		/// </summary>
		public static SqliteConnection Database;

		public static void Main(string[] args)
		{
			bool created = !File.Exists(args[1]);
			Database = new SqliteConnection("Data Source=" + args[1]);
			Database.Open();
			if (created)
				foreach (string statement in TSql.Statements(File.ReadAllText(args[2])))
					new SqliteCommand(statement, Database).ExecuteNonQuery();

			TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => new TdsSession(client.GetStream()).Run()) { IsBackground = true }.Start();
			}
		}
	}

	/// <summary>
	/// One client connection: reads its TDS messages and answers each with a tabular result.
	/// </summary>
	public class TdsSession
	{
		const byte DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
		const ushort Select = 0xC1, Insert = 0xC3;
		static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

		readonly Stream stream;
		readonly MemoryStream output = new MemoryStream();
		readonly BinaryWriter w;

		public TdsSession(Stream stream)
		{
			this.stream = stream;
			w = new BinaryWriter(output, Encoding.Unicode);
		}

		public void Run()
		{
			using (stream)
				for (byte[] message; (message = Receive(out byte type)) != null; Send())
					switch (type)
					{
						case 0x12: PreLogin(); break;
						case 0x10: Login(); break;
						case 0x01: Batch(message); break;
						case 0x03: Rpc(message); break;
						default: Done(0x20, 0, 0); break;
					}
		}

		#region Packets

		byte[] Receive(out byte type)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			try
			{
				do
				{
					stream.ReadExactly(header);
					type = header[0];
					byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
					stream.ReadExactly(body);
					message.Write(body);
				} while ((header[1] & 1) == 0);
			}
			catch (IOException)
			{
				return null;
			}
			return message.ToArray();
		}

		void Send()
		{
			byte[] data = output.ToArray();
			output.SetLength(0);
			int offset = 0;
			byte id = 1;
			do
			{
				int size = Math.Min(4088, data.Length - offset);
				byte last = (byte)(offset + size == data.Length ? 1 : 0);
				stream.Write(new byte[] { 4, last, (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, id++, 0 });
				stream.Write(data, offset, size);
				offset += size;
			} while (offset < data.Length);
		}

		#endregion

		#region Login

		void PreLogin()
		{
			// VERSION at 11 (6 bytes), ENCRYPTION at 17 (1 byte): encryption not supported.
			w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2 });
		}

		/// <summary>
		/// This stub never reads the login message, so it accepts every user name and password. SQL
		/// Server refuses a login it does not know. The answer it sends is a fixed LOGINACK plus
		/// ENVCHANGE tokens for the database and the packet size.
		/// </summary>
		void Login()
		{
			byte[] program = Encoding.Unicode.GetBytes("SQLite");
			w.Write((byte)0xAD);
			w.Write((ushort)(10 + program.Length));
			w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(program.Length / 2) });
			w.Write(program);
			w.Write(new byte[] { 15, 0, 0, 0 });

			w.Write((byte)0xE3);
			w.Write((ushort)(3 + Collation.Length));
			w.Write(new byte[] { 7, (byte)Collation.Length });
			w.Write(Collation);
			w.Write((byte)0);

			w.Write((byte)0xE3);
			w.Write((ushort)19);
			w.Write((byte)4);
			BVarChar("4096");
			BVarChar("4096");
			Done(0, 0, 0);
		}

		#endregion

		#region Requests

		void Batch(byte[] message)
		{
			int start = BitConverter.ToInt32(message, 0);
			Execute(Encoding.Unicode.GetString(message, start, message.Length - start), new List<SqliteParameter>());
		}

		/// <summary>
		/// A remote procedure call: sp_executesql with the statement, its declarations and its parameters.
		/// </summary>
		void Rpc(byte[] message)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
			r.BaseStream.Position = r.ReadInt32();
			ushort nameLength = r.ReadUInt16();
			string procedure = nameLength == 0xFFFF ? "#" + r.ReadUInt16() : new string(r.ReadChars(nameLength));
			r.ReadUInt16();
			List<SqliteParameter> parameters = new List<SqliteParameter>();
			while (r.BaseStream.Position < r.BaseStream.Length)
			{
				string name = new string(r.ReadChars(r.ReadByte()));
				r.ReadByte();
				parameters.Add(new SqliteParameter(name, ReadValue(r) ?? DBNull.Value));
			}
			// This stub treats every procedure except sp_executesql, called by name or by id 10,
			// as missing. SQL Server runs any stored procedure that exists.
			if (procedure != "#10" && procedure.ToLowerInvariant() != "sp_executesql")
			{
				Error("Could not find stored procedure '" + procedure + "'.");
				return;
			}
			// The second parameter, the declarations, is skipped here, so parameters keep the
			// types they were read with. SQL Server types each parameter from these declarations.
			Execute((string)parameters[0].Value, parameters.Skip(2).ToList());
		}

		/// <summary>
		/// Reads a parameter's TYPE_INFO and then its value.
		/// </summary>
		static object ReadValue(BinaryReader r)
		{
			byte type = r.ReadByte();
			switch (type)
			{
				case 0x26: case 0x68: case 0x6F:
					r.ReadByte();
					byte length = r.ReadByte();
					if (length == 0)
						return null;
					if (type == 0x68)
						return r.ReadByte() != 0;
					if (type == 0x6F)
						return new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddTicks(r.ReadUInt32() * 100000L / 3);
					return length == 8 ? r.ReadInt64() : length == 4 ? r.ReadInt32() : length == 2 ? r.ReadInt16() : r.ReadByte();
				case 0xE7: case 0xEF: case 0xA7: case 0xAF:
					bool wide = type > 0xE0;
					ushort size = r.ReadUInt16();
					r.ReadBytes(5);
					byte[] bytes;
					if (size == 0xFFFF)
					{
						if (r.ReadUInt64() == ulong.MaxValue)
							return null;
						MemoryStream plp = new MemoryStream();
						for (int chunk; (chunk = r.ReadInt32()) != 0; )
							plp.Write(r.ReadBytes(chunk));
						bytes = plp.ToArray();
					}
					else
					{
						ushort count = r.ReadUInt16();
						if (count == 0xFFFF)
							return null;
						bytes = r.ReadBytes(count);
					}
					return wide ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
				case 0x23: case 0x63:
					r.ReadInt32();
					r.ReadBytes(5);
					int textLength = r.ReadInt32();
					if (textLength < 0)
						return null;
					byte[] text = r.ReadBytes(textLength);
					return type == 0x63 ? Encoding.Unicode.GetString(text) : Encoding.Latin1.GetString(text);
				default:
					throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
			}
		}

		/// <summary>
		/// Runs each statement of the batch in SQLite: a result set for each query, a count for each change.
		/// </summary>
		void Execute(string sql, List<SqliteParameter> parameters)
		{
			lock (Program.Database)
				try
				{
					foreach (string statement in TSql.Statements(sql))
					{
						SqliteCommand command = new SqliteCommand(statement, Program.Database);
						foreach (SqliteParameter parameter in parameters)
							command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value));
						using (SqliteDataReader reader = command.ExecuteReader())
							if (reader.FieldCount > 0)
								Done(DoneMore | DoneCount, Select, Rows(reader));
							else
								Done(DoneMore | (reader.RecordsAffected >= 0 ? DoneCount : 0), Insert, Math.Max(reader.RecordsAffected, 0));
					}
					Done(0, 0, 0);
				}
				catch (SqliteException ex)
				{
					Error(ex.Message);
				}
		}

		#endregion

		#region Results

		/// <summary>
		/// Writes COLMETADATA, typed from each column's declared type, and a ROW for each row.
		/// </summary>
		int Rows(SqliteDataReader reader)
		{
			// The stub reports only four column types, based on SQLite's declared type name: int
			// (4 bytes), bit, datetime or nvarchar(max). A bigint or decimal column therefore
			// reaches the client as a 4-byte int or as text. SQL Server reports each column's real
			// type.
			char[] types = new char[reader.FieldCount];
			w.Write((byte)0x81);
			w.Write((ushort)types.Length);
			for (int i = 0; i < types.Length; i++)
			{
				string declared = reader.GetDataTypeName(i).ToLowerInvariant();
				types[i] = declared.Contains("int") ? 'i' : declared == "bit" ? 'b' : declared.Contains("date") ? 'd' : 's';
				w.Write(0);
				w.Write((ushort)1);
				switch (types[i])
				{
					case 'i': w.Write(new byte[] { 0x26, 4 }); break;
					case 'b': w.Write(new byte[] { 0x68, 1 }); break;
					case 'd': w.Write(new byte[] { 0x6F, 8 }); break;
					default: w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); break;
				}
				BVarChar(reader.GetName(i));
			}

			int count = 0;
			for (; reader.Read(); count++)
			{
				w.Write((byte)0xD1);
				for (int i = 0; i < types.Length; i++)
				{
					bool isNull = reader.IsDBNull(i);
					switch (types[i])
					{
						case 'i':
							w.Write((byte)(isNull ? 0 : 4));
							if (!isNull)
								w.Write(reader.GetInt32(i));
							break;
						case 'b':
							w.Write((byte)(isNull ? 0 : 1));
							if (!isNull)
								w.Write(reader.GetBoolean(i));
							break;
						case 'd':
							w.Write((byte)(isNull ? 0 : 8));
							if (!isNull)
							{
								DateTime value = reader.GetDateTime(i);
								w.Write((value.Date - new DateTime(1900, 1, 1)).Days);
								w.Write((uint)((value.TimeOfDay.Ticks * 3 + 50000) / 100000));
							}
							break;
						default:
							if (isNull)
								w.Write(ulong.MaxValue);
							else
							{
								byte[] text = Encoding.Unicode.GetBytes(reader.GetString(i));
								w.Write((ulong)text.Length);
								if (text.Length > 0)
								{
									w.Write(text.Length);
									w.Write(text);
								}
								w.Write(0);
							}
							break;
					}
				}
			}
			return count;
		}

		void Done(int status, ushort command, long count)
		{
			w.Write((byte)0xFD);
			w.Write((ushort)status);
			w.Write(command);
			w.Write(count);
		}

		/// <summary>
		/// An ERROR token of class 16, which the client raises as a SqlException, and the DONE that ends it.
		/// </summary>
		void Error(string message)
		{
			byte[] text = Encoding.Unicode.GetBytes(message);
			w.Write((byte)0xAA);
			// Every error here is sent with number 50000, state 1 and class 16. SQL Server sends
			// each error's own number and severity.
			w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + 1 + 4));
			w.Write(50000);
			w.Write(new byte[] { 1, 16 });
			w.Write((ushort)message.Length);
			w.Write(text);
			w.Write((ushort)0);
			w.Write(1);
			Done(DoneError, 0, 0);
		}

		void BVarChar(string value)
		{
			w.Write((byte)value.Length);
			w.Write(Encoding.Unicode.GetBytes(value));
		}

		#endregion
	}
}
