// Stand-in for the card printer driver's COM library and the printer behind it: the printer
// information, movement, password, security and diagnostics objects, each working on the
// in-memory printer of the name it is given.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Garderio.PrinterSDK;

namespace FARGOPRINTERSDKLib
{
	/// <summary>
	/// Printer information and direct control.
	/// </summary>
	public class FSDKPrinterInfo
	{
		/// <summary>
		/// Version of the driver library.
		/// </summary>
		public string SDKVersion
		{
			get
			{
				return Printer.COMSDKVersion;
			}
		}

		/// <summary>
		/// Cards that have left the printer, as text.
		/// </summary>
		public string get_CardCount(string printerName)
		{
			return Printer.Require(printerName).CardsOut.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Serial number.
		/// </summary>
		public string get_SerialNumber(string printerName)
		{
			Printer.Require(printerName);
			return Printer.SerialNumber;
		}

		/// <summary>
		/// Ribbon part number.
		/// </summary>
		public string get_RibbonPartNumber(string printerName)
		{
			Printer.Require(printerName);
			return Printer.RibbonPartNumber;
		}

		/// <summary>
		/// Ribbon remaining, in percent.
		/// </summary>
		public int get_RibbonPercentRemaining(string printerName)
		{
			Printer.Require(printerName);
			return Printer.PercentRemaining;
		}

		/// <summary>
		/// Ribbon OEM part number.
		/// </summary>
		public string get_RibbonOEMPartNumber(string printerName)
		{
			Printer.Require(printerName);
			return Printer.RibbonOEMPartNumber;
		}

		/// <summary>
		/// Film remaining, in percent.
		/// </summary>
		public int get_FilmPercentRemaining(string printerName)
		{
			Printer.Require(printerName);
			return Printer.PercentRemaining;
		}

		/// <summary>
		/// Film OEM part number.
		/// </summary>
		public string get_FilmOEMPartNumber(string printerName)
		{
			Printer.Require(printerName);
			return Printer.FilmOEMPartNumber;
		}

		/// <summary>
		/// Film part number.
		/// </summary>
		public string get_FilmPartNumber(string printerName)
		{
			Printer.Require(printerName);
			return Printer.FilmPartNumber;
		}

		/// <summary>
		/// Laminate part number of a module.
		/// </summary>
		public string get_LaminatePartNumber(string printerName, int module)
		{
			Printer.Require(printerName);
			return Printer.LaminatePartNumber;
		}

		/// <summary>
		/// Laminate OEM part number of a module.
		/// </summary>
		public string get_LaminateOEMPartNumber(string printerName, int module)
		{
			Printer.Require(printerName);
			return Printer.LaminateOEMPartNumber;
		}

		/// <summary>
		/// Laminate remaining of a module, in percent.
		/// </summary>
		public int get_LaminateRemaining(string printerName, int module)
		{
			Printer.Require(printerName);
			return Printer.PercentRemaining;
		}

		/// <summary>
		/// CardPresent at the station where the card inside is, CardNotPresent elsewhere.
		/// </summary>
		public StationStatus get_StationStatus(string printerName, int station)
		{
			Printer printer = Printer.Require(printerName);

			if (printer.Card != null && (int)printer.Station == station)
			{
				return StationStatus.CardPresent;
			}
			return StationStatus.CardNotPresent;
		}

		/// <summary>
		/// Detailed status: the stand-in has nothing to report.
		/// </summary>
		public PrinterStatus get_PrinterStatus(string printerName)
		{
			Printer.Require(printerName);
			return PrinterStatus.PrinterStatusUnknown;
		}

		/// <summary>
		/// The error of the last feed.
		/// </summary>
		public PrinterError get_PrinterError(string printerName)
		{
			return Printer.Require(printerName).Error;
		}

		/// <summary>
		/// Device error code: none.
		/// </summary>
		public int get_DeviceError(string printerName)
		{
			Printer.Require(printerName);
			return 0;
		}

		/// <summary>
		/// Idle with no card inside, ready with one.
		/// </summary>
		public CurrentActivity get_CurrentActivity(string printerName)
		{
			if (Printer.Require(printerName).Card == null)
			{
				return CurrentActivity.CurrentActivityIdle;
			}
			return CurrentActivity.CurrentActivityReady;
		}

		/// <summary>
		/// Copies the DEVMODE of an XML file into the buffer, up to its length.
		/// </summary>
		public void XMLToDevmode(string printerName, string fileName, byte[] devmode)
		{
			Printer.Require(printerName);
			Printer.XMLToDevmode(File.ReadAllText(fileName), devmode);
		}

		/// <summary>
		/// Copies the DEVMODE of an XML text into the buffer, up to its length.
		/// </summary>
		public void XMLToDevmodeEx(string printerName, string xml, byte[] devmode)
		{
			Printer.Require(printerName);
			Printer.XMLToDevmode(xml, devmode);
		}

		/// <summary>
		/// Writes the DEVMODE to an XML file.
		/// </summary>
		public void DevmodeToXML(string printerName, string fileName, byte[] devmode)
		{
			Printer.Require(printerName);
			File.WriteAllText(fileName, Printer.DevmodeToXML(printerName, devmode));
		}

		/// <summary>
		/// Writes the DEVMODE to an XML text.
		/// </summary>
		public void DevmodeToXMLEx(string printerName, ref string xml, byte[] devmode)
		{
			Printer.Require(printerName);
			xml = Printer.DevmodeToXML(printerName, devmode);
		}

		/// <summary>
		/// The device answers with the bytes it was sent.
		/// </summary>
		public void Passthrough(string printerName, byte[] sendBuffer, out Array recvBuffer)
		{
			Printer.Require(printerName);
			recvBuffer = (byte[])sendBuffer.Clone();
		}

		/// <summary>
		/// Cancel ejects the card; the other buttons have no action on the stand-in, and kiosk mode
		/// ignores them anyway.
		/// </summary>
		public void SimulateButtonPress(string printerName, int button)
		{
			Printer printer = Printer.Require(printerName);

			if (button == (int)Garderio.PrinterSDK.SimulateButtonPress.Cancel)
			{
				printer.SendOut();
			}
		}

		/// <summary>
		/// The text last set by SetLCDMessage.
		/// </summary>
		public string get_LCDInfo(string printerName)
		{
			return Printer.Require(printerName).LCDText;
		}

		/// <summary>
		/// The printer has a magnetic encoder.
		/// </summary>
		public bool get_HasMagneticEncoder(string printerName)
		{
			Printer.Require(printerName);
			return true;
		}

		/// <summary>
		/// The printer has a flipper.
		/// </summary>
		public bool get_HasFlipper(string printerName)
		{
			Printer.Require(printerName);
			return true;
		}

		/// <summary>
		/// The printer has a laminator.
		/// </summary>
		public bool get_HasLamination(string printerName)
		{
			Printer.Require(printerName);
			return true;
		}

		/// <summary>
		/// Ribbon sense: changes nothing.
		/// </summary>
		public void AutoRibbonSelect(string printerName)
		{
			Printer.Require(printerName);
		}

		/// <summary>
		/// State of the sensors as binary text.
		/// </summary>
		public string get_SensorStatus(string printerName)
		{
			Printer.Require(printerName);
			return Printer.SensorStatus;
		}

		/// <summary>
		/// Current EEPROM settings.
		/// </summary>
		public string get_CurrentEEPROMSettings(string printerName)
		{
			return Printer.Require(printerName).EEPROMSettings;
		}

		/// <summary>
		/// Replaces the current EEPROM settings.
		/// </summary>
		public void SetCurrentEEPROMSettings(string printerName, string settings)
		{
			Printer.Require(printerName).EEPROMSettings = settings;
		}

		/// <summary>
		/// Default EEPROM settings.
		/// </summary>
		public string get_DefaultEEPROMSettings(string printerName)
		{
			Printer.Require(printerName);
			return Printer.DefaultEEPROMSettings;
		}

		/// <summary>
		/// Firmware version.
		/// </summary>
		public string get_FirmwareVersion(string printerName)
		{
			Printer.Require(printerName);
			return Printer.FirmwareVersion;
		}

		/// <summary>
		/// Sets the LCD text.
		/// </summary>
		public void SetLCDMessage(string printerName, string text)
		{
			Printer.Require(printerName).LCDText = text;
		}

		/// <summary>
		/// Turns kiosk mode on (non-zero) or off.
		/// </summary>
		public void EnableKioskMode(string printerName, int enable)
		{
			Printer.Require(printerName).KioskMode = enable != 0;
		}

		/// <summary>
		/// The reader answers with the APDU it was sent: class, instruction, both arguments, length, data.
		/// </summary>
		public void SendAPDU(string printerName, int iClass, int iInstruction, int iArg1, int iArg2, int iLength, byte[] data, out Array recvBuffer)
		{
			byte[] header = { (byte)iClass, (byte)iInstruction, (byte)iArg1, (byte)iArg2, (byte)iLength };
			byte[] apdu = new byte[header.Length + (data == null ? 0 : data.Length)];

			Printer.Require(printerName);
			header.CopyTo(apdu, 0);
			data?.CopyTo(apdu, header.Length);
			recvBuffer = apdu;
		}
	}

	/// <summary>
	/// The class that the SDK creates.
	/// </summary>
	public class FSDKPrinterInfoClass : FSDKPrinterInfo
	{
	}

	/// <summary>
	/// Card movement.
	/// </summary>
	public class FSDKMovement
	{
		/// <summary>
		/// RF state of each reader device.
		/// </summary>
		private static readonly ConcurrentDictionary<string, int> s_readerRF = new ConcurrentDictionary<string, int>();

		/// <summary>
		/// Picks the hopper that feeds: Hopper1, Hopper2, or Toggle to swap them.
		/// </summary>
		public void HopperSelect(string printerName, int inputHopper, out FSDK_ERROR status)
		{
			Printer printer = Printer.Find(printerName);

			status = Printer.StatusOf(printer);
			if (printer == null)
			{
				return;
			}
			if (inputHopper == (int)InputHopper.Hopper1 || inputHopper == (int)InputHopper.Hopper2)
			{
				printer.SelectedHopper = inputHopper;
			}
			else if (inputHopper == (int)InputHopper.Toggle)
			{
				printer.SelectedHopper = 1 - printer.SelectedHopper;
			}
		}

		/// <summary>
		/// Moves the card to a station, feeding one when none is inside; Eject and Reject send it out.
		/// </summary>
		public void MoveTo(string printerName, int destination, out FSDK_ERROR status)
		{
			Printer printer = Printer.Find(printerName);

			status = printer == null ? FSDK_ERROR.FSDK_ERROR_PORT_ERROR : printer.MoveTo((Station)destination);
		}

		/// <summary>
		/// EjectCard sends the card out; the other positions keep it inside.
		/// </summary>
		public void MoveToEx(string printerName, int position, out FSDK_ERROR status)
		{
			Printer printer = Printer.Find(printerName);

			status = Printer.StatusOf(printer);
			if (printer != null && position == (int)Garderio.PrinterSDK.MoveToEx.EjectCard)
			{
				printer.SendOut();
			}
		}

		/// <summary>
		/// Holds the RF state of a reader device; no device name is no reader.
		/// </summary>
		public void SetReaderRFTo(string readerDeviceName, int rfState, out FSDK_ERROR status)
		{
			if (string.IsNullOrEmpty(readerDeviceName))
			{
				status = FSDK_ERROR.FSDK_ERROR_PORT_ERROR;
				return;
			}
			s_readerRF[readerDeviceName] = rfState;
			status = FSDK_ERROR.FSDK_ERROR_OK;
		}
	}

	/// <summary>
	/// The class that the SDK creates.
	/// </summary>
	public class FSDKMovementClass : FSDKMovement
	{
	}

	/// <summary>
	/// Print password. The password starts empty and unenforced.
	/// </summary>
	public class FSDKPassword
	{
		/// <summary>
		/// The printer's answer to a password: OK when right, EXCEPTION when wrong.
		/// </summary>
		private static FSDK_ERROR Check(Printer printer, string password)
		{
			if (printer == null)
			{
				return FSDK_ERROR.FSDK_ERROR_PORT_ERROR;
			}
			return printer.Password == password ? FSDK_ERROR.FSDK_ERROR_OK : FSDK_ERROR.FSDK_ERROR_EXCEPTION;
		}

		/// <summary>
		/// Allows printing with the right password.
		/// </summary>
		public FSDK_ERROR EnablePrint(string printerName, string password)
		{
			return Check(Printer.Find(printerName), password);
		}

		/// <summary>
		/// Verifies a password.
		/// </summary>
		public FSDK_ERROR VerifyPassword(string printerName, string password)
		{
			return Check(Printer.Find(printerName), password);
		}

		/// <summary>
		/// With the right current password, sets the new one and turns enforcement on.
		/// </summary>
		public FSDK_ERROR ChangePassword(string printerName, string currentPassword, string newPassword)
		{
			Printer printer = Printer.Find(printerName);
			FSDK_ERROR status = Check(printer, currentPassword);

			if (status == FSDK_ERROR.FSDK_ERROR_OK)
			{
				printer.Password = newPassword;
				printer.PasswordEnforced = true;
			}
			return status;
		}

		/// <summary>
		/// With the right password, turns enforcement on or off.
		/// </summary>
		public void set_EnablePassword(string printerName, string password, bool enable)
		{
			Printer printer = Printer.Require(printerName);

			if (Check(printer, password) == FSDK_ERROR.FSDK_ERROR_OK)
			{
				printer.PasswordEnforced = enable;
			}
		}

		/// <summary>
		/// OK while the password is enforced, EXCEPTION while not.
		/// </summary>
		public FSDK_ERROR get_PasswordEnabled(string printerName)
		{
			Printer printer = Printer.Find(printerName);

			if (printer == null)
			{
				return FSDK_ERROR.FSDK_ERROR_PORT_ERROR;
			}
			return printer.PasswordEnforced ? FSDK_ERROR.FSDK_ERROR_OK : FSDK_ERROR.FSDK_ERROR_EXCEPTION;
		}
	}

	/// <summary>
	/// The class that the SDK creates.
	/// </summary>
	public class FSDKPasswordClass : FSDKPassword
	{
	}

	/// <summary>
	/// OEM security.
	/// </summary>
	public class FSDKSecurity
	{
		/// <summary>
		/// Separates the parts of a security ID.
		/// </summary>
		private const char Separator = ';';

		/// <summary>
		/// Dealer ID.
		/// </summary>
		public string get_DealerID(string printerName)
		{
			Printer.Require(printerName);
			return Printer.DealerID;
		}

		/// <summary>
		/// Configuration file.
		/// </summary>
		public void set_ConfigurationFile(string printerName, string fileName)
		{
			Printer.Require(printerName).SecurityFiles["ConfigurationFile"] = fileName;
		}

		/// <summary>
		/// Configuration file.
		/// </summary>
		public string get_ConfigurationFile(string printerName)
		{
			return Printer.Require(printerName).SecurityFiles.GetValueOrDefault("ConfigurationFile");
		}

		/// <summary>
		/// Front image file.
		/// </summary>
		public void set_ImageFile(string printerName, string fileName)
		{
			Printer.Require(printerName).SecurityFiles["ImageFile"] = fileName;
		}

		/// <summary>
		/// Front image file.
		/// </summary>
		public string get_ImageFile(string printerName)
		{
			return Printer.Require(printerName).SecurityFiles.GetValueOrDefault("ImageFile");
		}

		/// <summary>
		/// Back image file.
		/// </summary>
		public void set_ImageFileBack(string printerName, string fileName)
		{
			Printer.Require(printerName).SecurityFiles["ImageFileBack"] = fileName;
		}

		/// <summary>
		/// Back image file.
		/// </summary>
		public string get_ImageFileBack(string printerName)
		{
			return Printer.Require(printerName).SecurityFiles.GetValueOrDefault("ImageFileBack");
		}

		/// <summary>
		/// Inhibited front image file.
		/// </summary>
		public void set_InhibitImageFileFront(string printerName, string fileName)
		{
			Printer.Require(printerName).SecurityFiles["InhibitImageFileFront"] = fileName;
		}

		/// <summary>
		/// Inhibited front image file.
		/// </summary>
		public string get_InhibitImageFileFront(string printerName)
		{
			return Printer.Require(printerName).SecurityFiles.GetValueOrDefault("InhibitImageFileFront");
		}

		/// <summary>
		/// Inhibited back image file.
		/// </summary>
		public void set_InhibitImageFileBack(string printerName, string fileName)
		{
			Printer.Require(printerName).SecurityFiles["InhibitImageFileBack"] = fileName;
		}

		/// <summary>
		/// Inhibited back image file.
		/// </summary>
		public string get_InhibitImageFileBack(string printerName)
		{
			return Printer.Require(printerName).SecurityFiles.GetValueOrDefault("InhibitImageFileBack");
		}

		/// <summary>
		/// Sets OEM security for good.
		/// </summary>
		public FSDK_ERROR EnableOEMSecurity(string printerName)
		{
			Printer printer = Printer.Find(printerName);

			if (printer == null)
			{
				return FSDK_ERROR.FSDK_ERROR_PORT_ERROR;
			}
			printer.OEMSecurity = true;
			return FSDK_ERROR.FSDK_OK;
		}

		/// <summary>
		/// FSDK_OK once OEM security is set, EXCEPTION before.
		/// </summary>
		public FSDK_ERROR get_OEMSecurityEnabled(string printerName)
		{
			Printer printer = Printer.Find(printerName);

			if (printer == null)
			{
				return FSDK_ERROR.FSDK_ERROR_PORT_ERROR;
			}
			return printer.OEMSecurity ? FSDK_ERROR.FSDK_OK : FSDK_ERROR.FSDK_ERROR_EXCEPTION;
		}

		/// <summary>
		/// A security ID that carries the serial number, the time as year.month.day.hour and the dealer ID.
		/// </summary>
		public void EncodeSecurityID(string printerName, out string securityID)
		{
			Printer.Require(printerName);
			securityID = string.Join(Separator, Printer.SerialNumber, DateTime.Now.ToString("yyyy.M.d.H", CultureInfo.InvariantCulture), Printer.DealerID);
		}

		/// <summary>
		/// Takes the three parts back out of a security ID; a text it cannot read gives empty strings.
		/// </summary>
		public void DecodeSecurityID(string printerName, string securityID, out string serialNumber, out string timeEncoded, out string dealerID)
		{
			string[] parts = (securityID ?? string.Empty).Split(Separator);

			Printer.Require(printerName);
			if (parts.Length != 3)
			{
				parts = new string[] { string.Empty, string.Empty, string.Empty };
			}
			serialNumber = parts[0];
			timeEncoded = parts[1];
			dealerID = parts[2];
		}
	}

	/// <summary>
	/// The class that the SDK creates.
	/// </summary>
	public class FSDKSecurityClass : FSDKSecurity
	{
	}

	/// <summary>
	/// Diagnostics.
	/// </summary>
	public class FSDKDiagnostics
	{
		/// <summary>
		/// Writes the printer's own DEVMODE to an XML file.
		/// </summary>
		public void PrinterDevmodeToXML(string printerName, string fileName, ref FSDK_ERROR status)
		{
			Printer printer = Printer.Find(printerName);

			status = Printer.StatusOf(printer);
			if (printer != null)
			{
				File.WriteAllText(fileName, Printer.DevmodeToXML(printerName, printer.Devmode()));
			}
		}

		/// <summary>
		/// Firmware update: nothing to load on the stand-in.
		/// </summary>
		public void UpdateFirmware(string printerName, out FSDK_ERROR status)
		{
			status = Printer.StatusOf(Printer.Find(printerName));
		}

		/// <summary>
		/// Wakes the printer: it is always awake.
		/// </summary>
		public void WakeUpPrinter(string printerName, ref FSDK_ERROR status)
		{
			status = Printer.StatusOf(Printer.Find(printerName));
		}
	}

	/// <summary>
	/// The class that the SDK creates.
	/// </summary>
	public class FSDKDiagnosticsClass : FSDKDiagnostics
	{
	}
}
