using Elf2D.Maths;

namespace Elf2D.Network
{
	/// <summary>
	/// A received message, read in the order that SendMessage wrote it.
	/// </summary>
	public class ReceiveMessage
	{
		public float ReadFloat()
		{
			return Message.ReadFloat();
		}

		public int ReadInt()
		{
			return Message.ReadInt();
		}

		public short ReadShort()
		{
			return Message.ReadShort();
		}

		public byte ReadByte()
		{
			return Message.ReadByte();
		}

		public Vector ReadVector()
		{
			float x = Message.ReadFloat();
			float y = Message.ReadFloat();
			return new Vector(x, y);
		}

		/// <summary>
		/// Reads a byte array written by SendMessage.Write(byte[]): its length, then its bytes.
		/// </summary>
		public byte[] ReadBytes()
		{
			return ReadBytes(Message.ReadShort());
		}

		public byte[] ReadBytes(int length)
		{
			byte[] data = new byte[length];
			Message.ReadBytes(data, length);
			return data;
		}

		internal ReceiveMessage()
		{
		}
	}
}
