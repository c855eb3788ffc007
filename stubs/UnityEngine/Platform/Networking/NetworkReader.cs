// Stands in for Unity's engine (UnityEngine.Networking.NetworkReader, UNET): real: reads what NetworkWriter wrote.
using System;
using System.Buffers.Binary;

namespace UnityEngine.Networking
{
	public class NetworkReader
	{
		private readonly byte[] buffer;
		private int position;

		public NetworkReader() : this(new byte[0])
		{
		}

		public NetworkReader(byte[] buffer)
		{
			this.buffer = buffer;
		}

		private ReadOnlySpan<byte> Take(int count)
		{
			if (count < 0 || position + count > buffer.Length)
				throw new IndexOutOfRangeException("NetworkReader: reading " + count + " bytes at " + position + " of " + buffer.Length);
			ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(buffer, position, count);
			position += count;
			return span;
		}

		public bool ReadBoolean() { return Take(1)[0] != 0; }
		public ushort ReadUInt16() { return BinaryPrimitives.ReadUInt16LittleEndian(Take(2)); }
		public int ReadInt32() { return BinaryPrimitives.ReadInt32LittleEndian(Take(4)); }

		public byte[] ReadBytes(int count) { return Take(count).ToArray(); }

		// Makes a TMsg and lets it read itself (when it is a MessageBase).
		public TMsg ReadMessage<TMsg>()
		{
			TMsg msg = Activator.CreateInstance<TMsg>();
			MessageBase m = msg as MessageBase;
			if (m != null)
				m.Deserialize(this);
			return msg;
		}
	}
}
