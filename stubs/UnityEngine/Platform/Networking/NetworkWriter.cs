// Stands in for Unity's engine (UnityEngine.Networking.NetworkWriter, UNET): real: a little-endian byte stream.
// A message is framed by StartMessage/FinishMessage as a ushort body size and a short message type.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		private byte[] buffer;
		private int position;

		public NetworkWriter() : this(new byte[64])
		{
		}

		public NetworkWriter(byte[] buffer)
		{
			this.buffer = buffer;
		}

		public short Position { get { return (short)position; } }

		// Makes room for count more bytes and returns where they go.
		private Span<byte> Take(int count)
		{
			if (position + count > buffer.Length)
				Array.Resize(ref buffer, Math.Max(buffer.Length * 2, position + count));
			Span<byte> span = new Span<byte>(buffer, position, count);
			position += count;
			return span;
		}

		public void SeekZero() { position = 0; }

		// A copy of the bytes written.
		public byte[] ToArray() { return buffer.AsSpan(0, position).ToArray(); }

		public void StartMessage(short msgType)
		{
			SeekZero();
			Write((ushort)0);
			Write(msgType);
		}

		public void FinishMessage()
		{
			BinaryPrimitives.WriteUInt16LittleEndian(buffer, (ushort)(position - 4));
		}

		public void Write(byte value) { Take(1)[0] = value; }
		public void Write(sbyte value) { Take(1)[0] = (byte)value; }
		public void Write(bool value) { Take(1)[0] = (byte)(value ? 1 : 0); }
		public void Write(char value) { Write((ushort)value); }
		public void Write(short value) { BinaryPrimitives.WriteInt16LittleEndian(Take(2), value); }
		public void Write(ushort value) { BinaryPrimitives.WriteUInt16LittleEndian(Take(2), value); }
		public void Write(int value) { BinaryPrimitives.WriteInt32LittleEndian(Take(4), value); }
		public void Write(uint value) { BinaryPrimitives.WriteUInt32LittleEndian(Take(4), value); }
		public void Write(long value) { BinaryPrimitives.WriteInt64LittleEndian(Take(8), value); }
		public void Write(ulong value) { BinaryPrimitives.WriteUInt64LittleEndian(Take(8), value); }
		public void Write(float value) { BinaryPrimitives.WriteSingleLittleEndian(Take(4), value); }
		public void Write(double value) { BinaryPrimitives.WriteDoubleLittleEndian(Take(8), value); }

		// A ushort byte count (0xFFFF for null) and the UTF-8 bytes.
		public void Write(string value)
		{
			if (value == null)
			{
				Write((ushort)0xFFFF);
				return;
			}
			byte[] b = Encoding.UTF8.GetBytes(value);
			Write((ushort)b.Length);
			Write(b, 0, b.Length);
		}

		public void Write(byte[] buffer, int count) { Write(buffer, 0, count); }
		public void Write(byte[] buffer, int offset, int count) { buffer.AsSpan(offset, count).CopyTo(Take(count)); }

		public void Write(MessageBase msg) { msg.Serialize(this); }
	}
}
