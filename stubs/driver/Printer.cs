// Stand-in for the card printer driver's COM library and the printer behind it: an in-memory
// printer per printer name, with hoppers of cards that a caller fills through PutCard.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Garderio.PrinterSDK;

namespace FARGOPRINTERSDKLib
{
	/// <summary>
	/// Status codes of the driver calls.
	/// </summary>
	public enum FSDK_ERROR
	{
		FSDK_ERROR_OK = 0,
		FSDK_OK = 0,
		FSDK_ERROR_EXCEPTION = 1,
		FSDK_ERROR_ACCESS_DENIED = 2,
		FSDK_ERROR_PORT_ERROR = 3
	}

	/// <summary>
	/// A card as a person puts it into a hopper.
	/// </summary>
	public class Card
	{
		/// <summary>
		/// Serial number as hex text; also the UID and CSN.
		/// </summary>
		internal string SerialNumber { get; }

		/// <summary>
		/// The three magnetic tracks.
		/// </summary>
		internal string[] Tracks { get; }

		/// <summary>
		/// MIFARE chip memory: 64 blocks of 16 bytes; the last block of each sector holds key A,
		/// the access bits and key B.
		/// </summary>
		internal byte[][] MIFAREBlocks { get; } = new byte[64][];

		/// <summary>
		/// iCLASS chip memory: 32 blocks of 8 bytes.
		/// </summary>
		internal byte[][] ICLASSBlocks { get; } = new byte[32][];

		/// <summary>
		/// DESFire chip, made on first use.
		/// </summary>
		private DESFireChip m_desfire = null;

		/// <summary>
		/// DESFire chip: an empty card with the master application alone until a command changes it.
		/// </summary>
		internal DESFireChip DESFire
		{
			get
			{
				return m_desfire ??= new DESFireChip(SerialNumber);
			}
		}

		/// <summary>
		/// Constructor: the chip memory starts blank, every sector key FF FF FF FF FF FF.
		/// </summary>
		internal Card(string serialNumber, string track1, string track2, string track3)
		{
			SerialNumber = serialNumber;
			Tracks = new string[] { track1, track2, track3 };
			for (int block = 0; block < MIFAREBlocks.Length; block++)
			{
				MIFAREBlocks[block] = new byte[16];
			}
			for (int trailer = 3; trailer < MIFAREBlocks.Length; trailer += 4)
			{
				new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x07, 0x80, 0x69, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }.CopyTo(MIFAREBlocks[trailer], 0);
			}
			for (int block = 0; block < ICLASSBlocks.Length; block++)
			{
				ICLASSBlocks[block] = new byte[8];
			}
		}
	}

	/// <summary>
	/// One in-memory printer, shared by every driver object that names it.
	/// </summary>
	public class Printer
	{
		/// <summary>
		/// The printers made so far, by name.
		/// </summary>
		private static readonly ConcurrentDictionary<string, Printer> s_printers = new ConcurrentDictionary<string, Printer>();

		/// <summary>
		/// Version of the driver library.
		/// </summary>
		internal const string COMSDKVersion = "1.0.0.0";

		/// <summary>
		/// EEPROM settings the printer starts with.
		/// </summary>
		internal const string DefaultEEPROMSettings = "0A0B0C0D0E0F";

		/// <summary>
		/// Dealer ID of the OEM security scheme.
		/// </summary>
		internal const string DealerID = "DEALER-0042";

		/// <summary>
		/// Identity of the printer, the same for every printer of the stand-in.
		/// </summary>
		internal const string SerialNumber = "GP1000042";
		internal const string FirmwareVersion = "V2.1.4";
		internal const string RibbonPartNumber = "RB-45000";
		internal const string RibbonOEMPartNumber = "OEM-RB-45000";
		internal const string FilmPartNumber = "FM-84051";
		internal const string FilmOEMPartNumber = "OEM-FM-84051";
		internal const string LaminatePartNumber = "LM-82600";
		internal const string LaminateOEMPartNumber = "OEM-LM-82600";
		internal const int PercentRemaining = 80;
		internal const string SensorStatus = "0000000000000000";

		/// <summary>
		/// Size of the printer's own DEVMODE.
		/// </summary>
		private const int DevmodeSize = 220;

		/// <summary>
		/// Hopper 1 and hopper 2.
		/// </summary>
		private readonly Queue<Card>[] m_hoppers = { new Queue<Card>(), new Queue<Card>() };

		/// <summary>
		/// Printer name.
		/// </summary>
		internal string Name { get; }

		/// <summary>
		/// Index of the hopper that feeds: 0 for hopper 1, 1 for hopper 2.
		/// </summary>
		internal int SelectedHopper { get; set; }

		/// <summary>
		/// The card inside the printer, or null.
		/// </summary>
		internal Card Card { get; private set; }

		/// <summary>
		/// Station of the card inside.
		/// </summary>
		internal Station Station { get; set; }

		/// <summary>
		/// Cards that have left the printer.
		/// </summary>
		internal int CardsOut { get; private set; }

		/// <summary>
		/// Printer state that the driver objects read and set.
		/// </summary>
		internal PrinterError Error { get; private set; } = PrinterError.PrinterErrorSuccess;
		internal string EEPROMSettings { get; set; } = DefaultEEPROMSettings;
		internal string LCDText { get; set; } = string.Empty;
		internal bool KioskMode { get; set; }
		internal string Password { get; set; } = string.Empty;
		internal bool PasswordEnforced { get; set; }
		internal bool OEMSecurity { get; set; }

		/// <summary>
		/// The OEM security files, by property name.
		/// </summary>
		internal Dictionary<string, string> SecurityFiles { get; } = new Dictionary<string, string>();

		/// <summary>
		/// Constructor.
		/// </summary>
		private Printer(string name)
		{
			Name = name;
		}

		/// <summary>
		/// The printer of that name, made on first use; null for a null or empty name.
		/// </summary>
		internal static Printer Find(string printerName)
		{
			if (string.IsNullOrEmpty(printerName))
			{
				return null;
			}
			return s_printers.GetOrAdd(printerName, name => new Printer(name));
		}

		/// <summary>
		/// Status of a call to a printer: no printer is a port error.
		/// </summary>
		internal static FSDK_ERROR StatusOf(Printer printer)
		{
			return printer == null ? FSDK_ERROR.FSDK_ERROR_PORT_ERROR : FSDK_ERROR.FSDK_ERROR_OK;
		}

		/// <summary>
		/// The printer of that name, for calls that return no status: no printer fails the call.
		/// </summary>
		internal static Printer Require(string printerName)
		{
			return Find(printerName) ?? throw new COMException("No printer named '" + printerName + "'.");
		}

		/// <summary>
		/// Puts a card into hopper 1 or 2 of a printer, as a person fills a hopper.
		/// </summary>
		public static void PutCard(string printerName, InputHopper hopper, string serialNumber, string track1, string track2, string track3)
		{
			Require(printerName).m_hoppers[(int)hopper].Enqueue(new Card(serialNumber, track1, track2, track3));
		}

		/// <summary>
		/// Sends the card inside out of the printer.
		/// </summary>
		internal void SendOut()
		{
			if (Card != null)
			{
				Card = null;
				CardsOut++;
			}
		}

		/// <summary>
		/// Feeds the next card of a hopper, sending a card still inside out first.
		/// </summary>
		/// <returns>The card, or null when the hopper is empty.</returns>
		internal Card Feed(int hopper)
		{
			SendOut();
			if (m_hoppers[hopper].Count == 0)
			{
				Error = PrinterError.PrinterErrorHopperEmpty;
				return null;
			}
			Error = PrinterError.PrinterErrorSuccess;
			return Card = m_hoppers[hopper].Dequeue();
		}

		/// <summary>
		/// Moves the card to a station: Eject and Reject send it out; another station takes the card
		/// inside, or one fed from the selected hopper.
		/// </summary>
		internal FSDK_ERROR MoveTo(Station station)
		{
			if (station == Station.Eject || station == Station.Reject)
			{
				SendOut();
			}
			else if (Card == null && Feed(SelectedHopper) == null)
			{
				return FSDK_ERROR.FSDK_ERROR_EXCEPTION;
			}
			Station = station;
			return FSDK_ERROR.FSDK_ERROR_OK;
		}

		/// <summary>
		/// Brings a card to a reader's station, as the readers' ReadCard do: Hopper1 and Hopper2 feed
		/// from that hopper, Current takes the card inside, any other value (and Current with no card
		/// inside) feeds from the selected hopper.
		/// </summary>
		/// <returns>The card, or null when the hopper is empty.</returns>
		internal Card Bring(int inputHopper, Station station)
		{
			Card card;

			if (inputHopper == (int)InputHopper.Current && Card != null)
			{
				card = Card;
			}
			else if (inputHopper == (int)InputHopper.Hopper1 || inputHopper == (int)InputHopper.Hopper2)
			{
				card = Feed(inputHopper);
			}
			else
			{
				card = Feed(SelectedHopper);
			}
			if (card != null)
			{
				Station = station;
			}
			return card;
		}

		/// <summary>
		/// The stand-in's XML for a DEVMODE: one element with the printer name and the bytes in base64.
		/// </summary>
		internal static string DevmodeToXML(string printerName, byte[] devmode)
		{
			return new XElement("DEVMODE", new XAttribute("printer", printerName), Convert.ToBase64String(devmode)).ToString();
		}

		/// <summary>
		/// Copies the DEVMODE bytes of such an XML back into a buffer, up to its length.
		/// </summary>
		internal static void XMLToDevmode(string xml, byte[] devmode)
		{
			byte[] bytes = Convert.FromBase64String(XElement.Parse(xml).Value);
			Array.Copy(bytes, devmode, Math.Min(bytes.Length, devmode.Length));
		}

		/// <summary>
		/// The printer's own DEVMODE: dmDeviceName the printer name, dmSize 220.
		/// </summary>
		internal byte[] Devmode()
		{
			byte[] devmode = new byte[DevmodeSize];
			byte[] name = Encoding.Unicode.GetBytes(Name);

			// dmDeviceName holds 32 characters, the last a terminating zero; dmSize follows two shorts later.
			Array.Copy(name, devmode, Math.Min(name.Length, 62));
			BitConverter.GetBytes((short)DevmodeSize).CopyTo(devmode, 68);
			return devmode;
		}
	}
}
