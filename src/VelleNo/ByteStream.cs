/*
 * Reads a given byte buffer, or writes to a growing stream when there is none. Create and Open fix
 * the mode. Multi-byte numbers use BitConverter's byte order reversed, so on a little-endian
 * machine they are big-endian. Strings and byte arrays carry a length prefix.
 */
using System;
using System.IO;
using System.Text;


namespace VelleNo
{
	public class ByteStream
	{
		[uLua.NoToLua]
		public object UserData;

		private byte[] m_dataBuffer;
		protected MemoryStream m_stream;
		protected BinaryWriter m_writer;
		protected BinaryReader m_reader;

		private bool m_isRead;

		public ByteStream()
		{
		}

		[uLua.NoToLua]
		public byte[] dataBuffer
		{
			get { return m_dataBuffer; }
		}

		public bool isRead
		{
			get { return m_isRead; }
		}

		[uLua.NoToLua]
		public void Create(byte[] dataBuffer, object userData = null)
		{
			// Disposes any previous streams first, so one instance can be reused for a new buffer.
			Close();

			UserData = userData;
			m_dataBuffer = dataBuffer;

			Open();
		}

		public void Open()
		{
			if (m_dataBuffer != null)
			{
				m_stream = new MemoryStream(m_dataBuffer);
				m_reader = new BinaryReader(m_stream, Encoding.UTF8);
				m_isRead = true;
			}
			else
			{
				m_stream = new MemoryStream();
				m_writer = new BinaryWriter(m_stream, Encoding.UTF8);
				m_isRead = false;
			}
		}

		public void Close()
		{
			if (m_writer != null)
			{
				m_writer.Close();
				m_writer = null;
			}

			if (m_reader != null)
			{
				m_reader.Close();
				m_reader = null;
			}

			if (m_stream != null)
			{
				m_stream.Close();
				m_stream = null;
			}
		}

		/// <summary>
		/// Copies length bytes from start in reverse order, so [a,b,c,d] with start 1 and length 2
		/// gives [c,b]; returns null if the range runs past the end.
		/// </summary>
		protected static byte[] GetBytes(ref byte[] byteBuffer, int start, int length)
		{
			if (start + length <= byteBuffer.Length)
			{
				byte[] dataBuffer = new byte[length];

				for (Int32 i = 0; i < length; i++)
				{
					dataBuffer[i] = byteBuffer[start + length - i - 1];
				}

				return dataBuffer;
			}

			return null;
		}

		/// <summary>
		/// Writes bytes last to first; on a little-endian machine WriteInt(1) gets 01 00 00 00 from
		/// BitConverter and writes 00 00 00 01. Does nothing in read mode.
		/// </summary>
		protected void WriteBuffer(byte[] dataBuffer)
		{
			if (m_writer != null)
			{
				int size = dataBuffer.Length;

				for (int i = size - 1; i >= 0; i--)
				{
					m_writer.Write(dataBuffer[i]);
				}
			}
		}

		public void WriteBoolean(Boolean v)
		{
			m_writer.Write(v);
		}

		public void WriteByte(Byte v)
		{
			m_writer.Write(v);
		}

		public void WriteSByte(SByte v)
		{
			m_writer.Write(v);
		}

		public void WriteShort(Int16 v)
		{
			WriteBuffer(BitConverter.GetBytes(v));
		}

		public void WriteUShort(UInt16 v)
		{
			WriteBuffer(BitConverter.GetBytes(v));
		}

		public void WriteInt(Int32 v)
		{
			WriteBuffer(BitConverter.GetBytes(v));
		}

		public void WriteUInt(UInt32 v)
		{
			WriteBuffer(BitConverter.GetBytes(v));
		}

		public void WriteLong(Int64 v)
		{
			WriteBuffer(BitConverter.GetBytes(v));
		}

		public void WriteULong(UInt64 v)
		{
			WriteBuffer(BitConverter.GetBytes(v));
		}

		public void WriteFloat(float v)
		{
			WriteBuffer(BitConverter.GetBytes(v));
		}

		public void WriteDouble(Double v)
		{
			WriteBuffer(BitConverter.GetBytes(v));
		}

		public void WriteString(String v)
		{
			// The prefix is the UTF-8 byte count; a count above 32767 wraps negative in the Int16
			// cast, and ReadString then throws InvalidDataException.
			byte[] dataBuffer = Encoding.UTF8.GetBytes(v);
			WriteShort((Int16)dataBuffer.Length);
			m_writer.Write(dataBuffer);
		}

		public void WriteBytes(byte[] v)
		{
			// The length prefix is a 4-byte Int32 in the same reversed order.
			WriteInt(v.Length);
			m_writer.Write(v);
		}

		protected byte[] ReadBuffer(int length)
		{
			if (m_reader != null)
			{
				// Reverses back to BitConverter order; if fewer than length bytes remain,
				// ReadBytes returns a shorter array and the indexing throws.
				byte[] byteBuffer = m_reader.ReadBytes(length);

				byte[] dataBuffer = new byte[length];

				for (Int32 i = 0; i < length; i++)
				{
					dataBuffer[i] = byteBuffer[length - i - 1];
				}

				return dataBuffer;
			}

			return null;
		}

		public Byte ReadByte()
		{
			return m_reader.ReadByte();
		}

		public SByte ReadSByte()
		{
			return m_reader.ReadSByte();
		}

		public Boolean ReadBoolean()
		{
			return m_reader.ReadBoolean();
		}

		public Int16 ReadShort()
		{
			return BitConverter.ToInt16(ReadBuffer(2), 0);
		}

		public UInt16 ReadUShort()
		{
			return BitConverter.ToUInt16(ReadBuffer(2), 0);
		}

		public Int32 ReadInt()
		{
			return BitConverter.ToInt32(ReadBuffer(4), 0);
		}

		public UInt32 ReadUInt()
		{
			return BitConverter.ToUInt32(ReadBuffer(4), 0);
		}

		public Int64 ReadLong()
		{
			return BitConverter.ToInt64(ReadBuffer(8), 0);
		}

		public UInt64 ReadULong()
		{
			return BitConverter.ToUInt64(ReadBuffer(8), 0);
		}

		public float ReadFloat()
		{
			return BitConverter.ToSingle(ReadBuffer(4), 0);
		}

		public Double ReadDouble()
		{
			return BitConverter.ToDouble(ReadBuffer(8), 0);
		}

		public String ReadString()
		{
			short length = ReadShort();
			byte[] dataBuffer = m_reader.ReadBytes(CheckLength(length));
			return Encoding.UTF8.GetString(dataBuffer);
		}

		public byte[] ReadBytes()
		{
			int length = ReadInt();
			return m_reader.ReadBytes(CheckLength(length));
		}

		private int CheckLength(int length)
		{
			// Rejects negative lengths and shortens others to what remains, so 10 requested with 4
			// left reads 4.
			if (length < 0)
			{
				throw new InvalidDataException();
			}

			long remaining = m_stream.Length - m_stream.Position;
			return (int)Math.Min((long)length, Math.Max(0L, remaining));
		}

		public byte[] ToBytes()
		{
			if (m_writer != null)
			{
				// Flushes so buffered writes are included; ToArray copies the whole stream
				// regardless of position.
				m_writer.Flush();
			}

			return m_stream.ToArray();
		}

		public void Seek(int offset, SeekOrigin origin)
		{
			// Seeks only in write mode.
			if (m_writer != null)
			{
				m_writer.Seek(offset, origin);
			}
		}
	}
}
