using System;
using System.Collections.Generic;
using System.Text;

namespace Zentevo.Tools.PDA
{
	/// <summary>
	/// Sends text messages through the native SMS API.
	/// </summary>
	public class Sms
	{
		/// <summary>
		/// text message protocol 
		/// </summary>
		private static readonly string SMS_MSGTYPE_TEXT = "Microsoft Text SMS Protocol";
		private enum TextProviderMessageOptions
		{
			None = 0,
			Replypath = 1,
			Statusreport = 2,
			Discard = 4
		}

		private enum ProviderSpecificMessageClass
		{
			Class0,
			Class1,
			Class2,
			Class3,
			ClassUnspecified
		}

		private enum ProviderSpecificReplaceOption
		{
			None = 0,
			ReplaceType1 = 1,
			ReplaceType2 = 2,
			ReplaceType3 = 3,
			ReplaceType4 = 4,
			ReplaceType5 = 5,
			ReplaceType6 = 6,
			ReplaceType7 = 7,
			ReturnCall = 8,
			Depersonalization = 9
		}

		/// <summary>
		/// tel 
		/// </summary>
		public enum AddressType : int
		{
            Unknown = 0,
            International = 1,
            National = 2,
            Networkspecific = 3,
            Subscriber = 4,
            Alphanumeric = 5,
            Abbreviated = 6
		}

		private class Address
		{
			const int SmsMaxLength = 256;
			/// <summary>
			/// Four bytes of address type followed by up to 256 bytes of UTF-16 address.
			/// </summary>
			public const int Length = 260;    // = mls_max + sizeof(space)

			private byte[] _data;

			public Address(string address, AddressType type)
			{
				_data = new byte[Length];
				AddressPart = address;
				TypePart = type;
			}

			public byte[] ToByteArray()
			{
				return _data;
			}

			public static implicit operator Byte[](Address sa)
			{
				return sa.ToByteArray();
			}

			public AddressType TypePart
			{
				// The type is stored as a 4-byte integer at offset 0.
				set { BitConverter.GetBytes((int)value).CopyTo(_data, 0); }
			}

			public string AddressPart
			{
				// The address follows the type as UTF-16; more than 128 characters overflows the
				// buffer and throws.
				set { Encoding.Unicode.GetBytes(value).CopyTo(_data, sizeof(int)); }
			}
		}

		private class TextProviderSpecificData
		{
			private byte[] _data;

			public TextProviderSpecificData()
			{
				// Fixed 164-byte block; options, message class and replace option are 4-byte
				// integers at offsets 0, 4 and 8.
				_data = new byte[164];
			}

			public int Size
			{
				get { return _data.Length; }
			}

			public byte[] ToByteArray()
			{
				return _data;
			}

			public static implicit operator Byte[](TextProviderSpecificData tpsd)
			{
				return tpsd.ToByteArray();
			}

			public TextProviderMessageOptions MessageOptions
			{
				set { BitConverter.GetBytes((int)value).CopyTo(_data, 0); }
			}

			public ProviderSpecificMessageClass MessageClass
			{
				set { BitConverter.GetBytes((int)value).CopyTo(_data, sizeof(int)); }
			}

			public ProviderSpecificReplaceOption ReplaceOption
			{
				set { BitConverter.GetBytes((int)value).CopyTo(_data, 2 * sizeof(int)); }
			}
		}

		/// <summary>
		/// Simple sending of an text message (SMS) to a given phone number.
		/// </summary>
		/// <param name="phoneNumber">The telephone number in national or international format</param>
		/// <param name="messageText">The message text.</param>
		/// <returns>Successful if zero returned; otherwise, unsuccessful.</returns>
		public static int SimpleSend(string phoneNumber, string messageText)
		{
			// Assumes the number is in international format.
			return SimpleSend(AddressType.International, phoneNumber, messageText);
		}

		/// <summary>
		/// Simple sending process of an text message (SMS) to a given phone number.
		/// </summary>
		/// <param name="addressType">Typ of the telephone number</param>
		/// <param name="phoneNumber">The telephone number</param>
		/// <param name="messageText">The text of the message. UNICODE supported (little endian)</param>
		/// <returns>Successful if zero returned; otherwise, unsuccessful.</returns>
		public static int SimpleSend(AddressType addressType, string phoneNumber, string messageText)
		{
			// Connect to provider
			int smsHandle = 0;	// after call contains phone handle
			// A failed open returns -1 without sending; otherwise the handle is always closed
			// after sending.
			int retVal = NativeMethods.SmsOpen(SMS_MSGTYPE_TEXT, NativeMethods.SmsMode.Send, ref smsHandle, IntPtr.Zero);
			if (retVal != 0) // not successful
				return -1;
			
			// build phone number
			Address pAddress = new Address(phoneNumber, addressType);
			// other options
			TextProviderSpecificData tpsd = new TextProviderSpecificData();
			tpsd.MessageOptions = TextProviderMessageOptions.None;
			tpsd.MessageClass = ProviderSpecificMessageClass.Class1;
			tpsd.ReplaceOption = ProviderSpecificReplaceOption.None;
			// send message
			int messageId;
			// The message is passed as UTF-16 bytes, so the length given is twice the character
			// count.
			byte[] bMsg = Encoding.Unicode.GetBytes(messageText);
			retVal = NativeMethods.SmsSendMessage(
				smsHandle,
				null, // default options
				pAddress.ToByteArray(), // phone number
				null, // dont care
				bMsg, // message
				bMsg.Length, // length of message
				tpsd.ToByteArray(), // implementation specific data
				tpsd.Size, // size of iSpecificData
				NativeMethods.SmsDataEncoding.Optimal,
				0,
				out messageId);

			// disconnect to provider
			NativeMethods.SmsClose(smsHandle);

			// Result of the send call; zero means success.
			return retVal;
		}
	}
}
