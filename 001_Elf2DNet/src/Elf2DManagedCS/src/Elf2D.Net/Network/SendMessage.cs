/*
 * Tracks one outgoing message opened by a Client or Server begin call: each Write appends values
 * through Message and adds their size to a running byte count, and Send closes the message on the
 * side named by sender.
 */
using System;
using Elf2D.Maths;

namespace Elf2D.Network
{
	public class SendMessage
	{
		#region Inner Enumerators
		internal enum Sender
		{
			Server,
			Client
		}
		#endregion

		private Sender sender;
		private int bytes;
		/// <summary>
		/// Set by the first Send; a second Send throws instead of closing the native message again.
		/// </summary>
		private bool sent;

		public void Write(float value)
		{
			Message.WriteFloat(ref value);
			this.bytes += 4;
		}

		public void Write(int value)
		{
			Message.WriteInt(ref value);
			this.bytes += 4;
		}

		public void Write(short value)
		{
			Message.WriteShort(ref value);
			this.bytes += 2;
		}
		
		public void Write(byte value)
		{
			Message.WriteBytes(new byte[] { value }, 1);
			this.bytes += 1;
		}
		
		public void Write(Vector value)
		{
			Message.WriteFloat(ref value.x);
			Message.WriteFloat(ref value.y);
			this.bytes += 8;
		}
		
		public void Write(byte[] value)
		{
			if (value.Length > short.MaxValue)
			{
				throw new ArgumentOutOfRangeException("You can send only " + short.MaxValue + " bytes with this function");
			}

			short arrayLength = (short)value.Length;
			Message.WriteShort(ref arrayLength);
			Message.WriteBytes(value, value.Length);

			// Counts the two-byte length prefix plus the payload, e.g. a 10-byte array adds 12.
			this.bytes += 2 + value.Length;
		}
		
		public void Write(byte[] value, int length)
		{
			Message.WriteBytes(value, length);
			this.bytes += length;
		}
		
		public void Send()
		{
			if (this.sent)
			{
				throw new Exception("Message was already sent");
			}

			this.sent = true;
			switch (this.sender)
			{
				case Sender.Server:
					Server.EndSend();
					break;
					
				case Sender.Client:
					Client.EndSend();
					break;
			}
		}
		
		internal SendMessage(Sender sender)
		{
			this.sender = sender;
		}
	}
}
