// Stands in for Unity's engine (UnityEngine.Networking.NetworkWriter, UNET): real: a little-endian byte stream.
// A message is framed by StartMessage/FinishMessage as a ushort body size and a short message type.
using System;
using System.Buffers.Binary;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		private byte[] buffer;
		private int position;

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
		public void Write(bool value) { Take(1)[0] = (byte)(value ? 1 : 0); }
		public void Write(short value) { BinaryPrimitives.WriteInt16LittleEndian(Take(2), value); }
		public void Write(ushort value) { BinaryPrimitives.WriteUInt16LittleEndian(Take(2), value); }
		public void Write(int value) { BinaryPrimitives.WriteInt32LittleEndian(Take(4), value); }
	}
}
