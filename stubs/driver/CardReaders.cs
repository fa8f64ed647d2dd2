// Stand-in for the card printer driver's COM library and the printer behind it: the card
// readers, each working on the card inside the in-memory printer it was initialized with.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Garderio.PrinterSDK;

namespace FARGOPRINTERSDKLib
{
	/// <summary>
	/// What the card readers share: the printer they were initialized with.
	/// </summary>
	public abstract class FSDKCardReader
	{
		/// <summary>
		/// The printer of the reader; null before a successful Initialize.
		/// </summary>
		protected Printer m_printer = null;

		/// <summary>
		/// Binds the reader to its printer; a null or empty port name is no reader.
		/// </summary>
		protected FSDK_ERROR Open(string printerName, string portName)
		{
			m_printer = string.IsNullOrEmpty(portName) ? null : Printer.Find(printerName);
			return Printer.StatusOf(m_printer);
		}

		/// <summary>
		/// Brings a card to the reader's station.
		/// </summary>
		/// <returns>FSDK_ERROR_EXCEPTION when the hopper is empty.</returns>
		protected FSDK_ERROR Bring(int inputHopper, Station station, out Card card)
		{
			m_printer.Bring(inputHopper, station);
			return Inside(out card);
		}

		/// <summary>
		/// The card inside the printer, with the status of a call that needs one.
		/// </summary>
		protected FSDK_ERROR Inside(out Card card)
		{
			card = m_printer.Card;
			return card == null ? FSDK_ERROR.FSDK_ERROR_EXCEPTION : FSDK_ERROR.FSDK_ERROR_OK;
		}
	}

	/// <summary>
	/// Magnetic stripe encoder.
	/// </summary>
	public class FSDKMagneticStripeCard : FSDKCardReader
	{
		/// <summary>
		/// The tracks last read.
		/// </summary>
		private string[] m_tracks = new string[3];

		/// <summary>
		/// Binds the encoder to its printer.
		/// </summary>
		public void Initialize(string printerName, ref FSDK_ERROR status)
		{
			m_printer = Printer.Find(printerName);
			status = Printer.StatusOf(m_printer);
		}

		/// <summary>
		/// Brings a card to the encoder and reads its three tracks.
		/// </summary>
		public void ReadCard(InputHopper inputHopper, ref string track1, ref string track2, ref string track3, ref FSDK_ERROR status)
		{
			status = Bring((int)inputHopper, Station.Magnetic, out Card card);
			if (card != null)
			{
				m_tracks = (string[])card.Tracks.Clone();
				GetMagneticData(ref track1, ref track2, ref track3, ref status);
			}
		}

		/// <summary>
		/// The tracks last read.
		/// </summary>
		public void GetMagneticData(ref string track1, ref string track2, ref string track3, ref FSDK_ERROR status)
		{
			track1 = m_tracks[0];
			track2 = m_tracks[1];
			track3 = m_tracks[2];
			status = FSDK_ERROR.FSDK_ERROR_OK;
		}
	}

	/// <summary>
	/// The class that the SDK creates.
	/// </summary>
	public class FSDKMagneticStripeCardClass : FSDKMagneticStripeCard
	{
	}

	/// <summary>
	/// Proximity reader.
	/// </summary>
	public class FSDKProximityCard : FSDKCardReader
	{
		/// <summary>
		/// Serial number of the last card this reader read.
		/// </summary>
		private string m_lastSerialNumber = null;

		/// <summary>
		/// Binds the reader to its printer.
		/// </summary>
		public void Initialize(string printerName, string portName, out FSDK_ERROR status)
		{
			status = Open(printerName, portName);
		}

		/// <summary>
		/// Binds a Cypress reader to its printer.
		/// </summary>
		public void InitializeEx(string printerName, string portName, out FSDK_ERROR status)
		{
			status = Open(printerName, portName);
		}

		/// <summary>
		/// Brings a card to the reader and reads its serial number.
		/// </summary>
		public void ReadCard(int inputHopper, out string serialNumber, out FSDK_ERROR status)
		{
			status = Bring(inputHopper, Station.Proximity, out Card card);
			if (card != null)
			{
				m_lastSerialNumber = card.SerialNumber;
			}
			serialNumber = card?.SerialNumber;
		}

		/// <summary>
		/// Serial number of the last card this reader read.
		/// </summary>
		public void LastSNRead(out string serialNumber, out FSDK_ERROR status)
		{
			serialNumber = m_lastSerialNumber;
			status = FSDK_ERROR.FSDK_ERROR_OK;
		}

		/// <summary>
		/// Releases the reader.
		/// </summary>
		public void Close(out FSDK_ERROR status)
		{
			status = FSDK_ERROR.FSDK_ERROR_OK;
		}
	}

	/// <summary>
	/// The class that the SDK creates.
	/// </summary>
	public class FSDKProximityCardClass : FSDKProximityCard
	{
	}

	/// <summary>
	/// MIFARE encoder. Its SendAPDU reaches the DESFire card behind the reader.
	/// </summary>
	public class FSDKMIFARECard : FSDKCardReader
	{
		/// <summary>
		/// Command exec status of a block the reader holds no right key for.
		/// </summary>
		private const short AuthenticationFailed = 1;

		/// <summary>
		/// Keys loaded into the reader, by sector and key type.
		/// </summary>
		private readonly Dictionary<(int, int), byte[]> m_keys = new Dictionary<(int, int), byte[]>();

		/// <summary>
		/// Binds the encoder to its printer.
		/// </summary>
		public void Initialize(string printerName, string portName, ref FSDK_ERROR status)
		{
			status = Open(printerName, portName);
		}

		/// <summary>
		/// Brings a card to the encoder and reads its serial number.
		/// </summary>
		public void ReadCard(int inputHopper, out string serialNumber, out FSDK_ERROR status)
		{
			status = Bring(inputHopper, Station.MIFARE, out Card card);
			serialNumber = card?.SerialNumber;
		}

		/// <summary>
		/// Sends a reader frame to the card inside and gives the reply.
		/// </summary>
		public void SendAPDU(byte[] sendBuffer, out Array returnBuffer, out FSDK_ERROR status)
		{
			returnBuffer = DESFireChip.Reply(m_printer.Card, sendBuffer);
			status = returnBuffer == null ? FSDK_ERROR.FSDK_ERROR_EXCEPTION : FSDK_ERROR.FSDK_ERROR_OK;
		}

		/// <summary>
		/// Holds a key for a sector and key type in the reader.
		/// </summary>
		public void LoadReaderKey(int sector, int keyType, byte[] keyData, out short commandExecStatus, out FSDK_ERROR status)
		{
			m_keys[(sector, keyType)] = (byte[])keyData.Clone();
			commandExecStatus = 0;
			status = FSDK_ERROR.FSDK_ERROR_OK;
		}

		/// <summary>
		/// Whether the reader holds the card's key of that type for the block's sector.
		/// </summary>
		private bool Authorized(Card card, int keyType, int block)
		{
			int keyOffset = keyType == (int)MIFAREAuthenticateStateControl.UseKeyA ? 0 : 10;

			if (card == null || block < 0 || block >= card.MIFAREBlocks.Length || !m_keys.TryGetValue((block / 4, keyType), out byte[] key))
			{
				return false;
			}
			if (keyType != (int)MIFAREAuthenticateStateControl.UseKeyA && keyType != (int)MIFAREAuthenticateStateControl.UseKeyB)
			{
				return false;
			}
			return key.AsSpan().SequenceEqual(card.MIFAREBlocks[block / 4 * 4 + 3].AsSpan(keyOffset, 6));
		}

		/// <summary>
		/// Reads a block of 16 bytes.
		/// </summary>
		public void ReadBlock(int cardType, int keyType, int blockNumber, out Array data, out short commandExecStatus, out FSDK_ERROR status)
		{
			Card card = m_printer.Card;

			data = null;
			commandExecStatus = AuthenticationFailed;
			status = FSDK_ERROR.FSDK_ERROR_OK;
			if (Authorized(card, keyType, blockNumber))
			{
				data = (byte[])card.MIFAREBlocks[blockNumber].Clone();
				commandExecStatus = 0;
			}
		}

		/// <summary>
		/// Stores a block of 16 bytes.
		/// </summary>
		public void WriteBlock(int cardType, int keyType, int blockNumber, byte[] data, out short commandExecStatus, out FSDK_ERROR status)
		{
			Card card = m_printer.Card;

			commandExecStatus = AuthenticationFailed;
			status = FSDK_ERROR.FSDK_ERROR_OK;
			if (data != null && data.Length == 16 && Authorized(card, keyType, blockNumber))
			{
				card.MIFAREBlocks[blockNumber] = (byte[])data.Clone();
				commandExecStatus = 0;
			}
		}

		/// <summary>
		/// UID of the card inside.
		/// </summary>
		public void SelectFirstCard(out string uid, out FSDK_ERROR status)
		{
			status = Inside(out Card card);
			uid = card?.SerialNumber;
		}

		/// <summary>
		/// Encoder version text.
		/// </summary>
		public void EncoderVersion(out string version, out FSDK_ERROR status)
		{
			version = "0001_0001_CL Version 1.0";
			status = FSDK_ERROR.FSDK_ERROR_OK;
		}

		/// <summary>
		/// Releases the encoder.
		/// </summary>
		public void Close(out FSDK_ERROR status)
		{
			status = FSDK_ERROR.FSDK_ERROR_OK;
		}
	}

	/// <summary>
	/// The class that the SDK creates.
	/// </summary>
	public class FSDKMIFARECardClass : FSDKMIFARECard
	{
	}

	/// <summary>
	/// iCLASS encoder.
	/// </summary>
	public class FSDKICLASSCard : FSDKCardReader
	{
		/// <summary>
		/// Key number for authenticated operations.
		/// </summary>
		internal int CurrentKey { get; private set; }

		/// <summary>
		/// Binds the encoder to its printer.
		/// </summary>
		public void Initialize(string printerName, string portName, ref FSDK_ERROR status)
		{
			status = Open(printerName, portName);
		}

		/// <summary>
		/// Brings a card to the encoder and reads its CSN.
		/// </summary>
		public void ReadCard(InputHopper inputHopper, out string csn, out FSDK_ERROR status)
		{
			status = Bring((int)inputHopper, Station.iCLASS, out Card card);
			csn = card?.SerialNumber;
		}

		/// <summary>
		/// CSN of the card inside.
		/// </summary>
		public void SelectCard(int applicationKey, int readerKey, out string csn, out FSDK_ERROR status)
		{
			status = Inside(out Card card);
			csn = card?.SerialNumber;
		}

		/// <summary>
		/// Holds the key number for authenticated operations.
		/// </summary>
		public void SelectCurrentKey(int keyNumber, ref FSDK_ERROR status)
		{
			CurrentKey = keyNumber;
			status = FSDK_ERROR.FSDK_ERROR_OK;
		}

		/// <summary>
		/// Reads a block of 8 bytes.
		/// </summary>
		public void ReadBlock(int blockNumber, out Array data, out FSDK_ERROR status)
		{
			status = Inside(out Card card);
			data = null;
			if (card != null && blockNumber >= 0 && blockNumber < card.ICLASSBlocks.Length)
			{
				data = (byte[])card.ICLASSBlocks[blockNumber].Clone();
			}
			else
			{
				status = FSDK_ERROR.FSDK_ERROR_EXCEPTION;
			}
		}

		/// <summary>
		/// Stores a block of 8 bytes.
		/// </summary>
		public void WriteBlock(int blockNumber, byte[] data, ref FSDK_ERROR status)
		{
			status = Inside(out Card card);
			if (card != null && blockNumber >= 0 && blockNumber < card.ICLASSBlocks.Length && data != null && data.Length == 8)
			{
				card.ICLASSBlocks[blockNumber] = (byte[])data.Clone();
			}
			else
			{
				status = FSDK_ERROR.FSDK_ERROR_EXCEPTION;
			}
		}

		/// <summary>
		/// Eight fresh random bytes.
		/// </summary>
		public void AskRandom(out Array data, out FSDK_ERROR status)
		{
			data = RandomNumberGenerator.GetBytes(8);
			status = FSDK_ERROR.FSDK_ERROR_OK;
		}

		/// <summary>
		/// Releases the encoder.
		/// </summary>
		public void Close(ref FSDK_ERROR status)
		{
			status = FSDK_ERROR.FSDK_ERROR_OK;
		}
	}

	/// <summary>
	/// The class that the SDK creates.
	/// </summary>
	public class FSDKICLASSCardClass : FSDKICLASSCard
	{
	}
}
