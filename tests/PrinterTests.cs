/*
 * Exercises the printer-side classes through xUnit facts that each work on their own printer name.
 * The facts load cards with Printer.PutCard, move them with Movement and check the result through
 * PrinterInfo. Objects built on the same name see the same cards, settings and errors. DEVMODE
 * facts work on unmanaged 220-byte buffers that NewDevmode fills, and each fact frees its buffers
 * and deletes its temp file at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FARGOPRINTERSDKLib;
using Garderio.PrinterSDK;
using Xunit;

namespace Garderio.PrinterSDK.Tests
{
	/// <summary>
	/// Jobs 1-8: the printer-side classes on the stand-in printer.
	/// </summary>
	public class PrinterTests
	{
		/// <summary>
		/// A DEVMODE handle of 220 bytes with dmSize set, and a marker in dmSpecVersion.
		/// </summary>
		private static IntPtr NewDevmode(short marker)
		{
			// The caller owns this unmanaged block and must free it with Marshal.FreeHGlobal.
			IntPtr handle = Marshal.AllocHGlobal(220);

			// AllocHGlobal does not zero memory, so the block is cleared first; a target buffer
			// then reads 0 at the marker until a copy writes it.
			Marshal.Copy(new byte[220], 0, handle, 220);
			// Offset 64 comes right after the 32-character UTF-16 device name, which is where
			// dmSpecVersion sits.
			Marshal.WriteInt16(handle, 64, marker);
			Marshal.WriteInt16(handle, 68, 220);
			return handle;
		}

		[Fact]
		public void InformationAndStatusFollowTheCard()
		{
			// The PrinterInfo and Movement objects share one printer by name, so cards moved by
			// one are seen by the other.
			PrinterInfo info = new PrinterInfo("info-printer");
			Movement movement = new Movement("info-printer");

			// With no card loaded, the printer reports idle.
			Assert.Equal(CurrentActivity.CurrentActivityIdle, info.CurrentActivity());
			Printer.PutCard("info-printer", InputHopper.Hopper1, "04A1B2C3D4E5F6", "T1", "T2", "T3");
			movement.MoveTo(Station.Magnetic);

			Assert.Equal(StationStatus.CardPresent, info.StationStatus(Station.Magnetic));
			Assert.Equal(StationStatus.CardNotPresent, info.StationStatus(Station.MIFARE));
			// A card held at a station turns the activity from idle to ready.
			Assert.Equal(CurrentActivity.CurrentActivityReady, info.CurrentActivity());
			Assert.Equal(PrinterError.PrinterErrorSuccess, info.PrinterErrorEx());
			Assert.StartsWith(info.COMSDKVersion + ", SDK.NET: ", info.SDKVersion);
			Assert.False(string.IsNullOrEmpty(info.SerialNumber));
			// The count stays 0 while the only fed card is still inside.
			Assert.Equal(0, info.CardCount);

			// A feed from the empty hopper fails and sets the printer error.
			movement.MoveTo(Station.Eject);
			// Hopper1 is empty after its one card was ejected, so this feed fails.
			movement.MoveTo(Station.Magnetic);
			// PrinterError reports the same hopper-empty state that PrinterErrorEx would.
			Assert.Equal(PrinterError.PrinterErrorHopperEmpty, info.PrinterError());
			Assert.Equal(StationStatus.CardNotPresent, info.StationStatus(Station.Magnetic));
		}

		[Fact]
		public void EEPROMSettingsAreReplacedAndReadBack()
		{
			PrinterInfo info = new PrinterInfo("eeprom-printer");

			// A fresh printer starts with its current settings equal to the defaults.
			Assert.Equal(info.DefaultEEPROMSettings, info.CurrentEEPROMSettings);
			info.CurrentEEPROMSettings = "11223344";
			// A new object on the same name reads the stored value, so the setter writes to the
			// printer and not just to this instance.
			Assert.Equal("11223344", new PrinterInfo("eeprom-printer").CurrentEEPROMSettings);
			Assert.NotEqual("11223344", info.DefaultEEPROMSettings);
		}

		[Fact]
		public void DevmodeRoundTripsThroughXMLFileAndText()
		{
			PrinterInfo info = new PrinterInfo("devmode-printer");
			string file = Path.GetTempFileName();
			string xml = null;
			// Both targets start with marker 0, so reading 0x1234 later shows that the value came
			// across.
			IntPtr source = NewDevmode(0x1234);
			IntPtr fromFile = NewDevmode(0);
			IntPtr fromText = NewDevmode(0);

			info.DevmodeToXML(file, source);
			info.XMLToDevmode(file, fromFile);
			// xml starts null and is filled through the ref parameter.
			info.DevmodeToXMLEx(ref xml, source);
			info.XMLToDevmodeEx(xml, fromText);

			Assert.Contains("devmode-printer", xml);
			Assert.Equal(0x1234, Marshal.ReadInt16(fromFile, 64));
			Assert.Equal(0x1234, Marshal.ReadInt16(fromText, 64));
			Marshal.FreeHGlobal(source);
			Marshal.FreeHGlobal(fromFile);
			Marshal.FreeHGlobal(fromText);
			File.Delete(file);
		}

		[Fact]
		public void DirectControlAnswersAndEjects()
		{
			PrinterInfo info = new PrinterInfo("control-printer");
			Movement movement = new Movement("control-printer");

			// Passthrough is expected to echo the bytes unchanged.
			Assert.Equal(new byte[] { 1, 2, 3 }, info.Passthrough(new byte[] { 1, 2, 3 }));
			// The reply repeats the APDU header, CLA INS P1 P2 and length 2, followed by the two
			// data bytes.
			Assert.Equal(new byte[] { 0x00, 0xA4, 0x04, 0x00, 0x02, 0x3F, 0x00 }, info.SendAPDU(0x00, 0xA4, 0x04, 0x00, 2, new byte[] { 0x3F, 0x00 }));
			info.SetLCDMessage("Insert card");
			Assert.Equal("Insert card", info.LCDInfo);

			Printer.PutCard("control-printer", InputHopper.Hopper1, "01", "", "", "");
			movement.MoveTo(Station.Proximity);
			info.EnableKioskMode(true);
			// In kiosk mode the middle button leaves the card at the station.
			info.SimulateButtonPress(SimulateButtonPress.Middle);
			Assert.Equal(StationStatus.CardPresent, info.StationStatus(Station.Proximity));
			// Cancel sends the card out, so the station empties and the count rises to 1.
			info.SimulateButtonPress(SimulateButtonPress.Cancel);
			Assert.Equal(StationStatus.CardNotPresent, info.StationStatus(Station.Proximity));
			Assert.Equal(1, info.CardCount);
		}

		[Fact]
		public void MovementCrossesStationsAndSendsCardsOut()
		{
			PrinterInfo info = new PrinterInfo("movement-printer");
			Movement movement = new Movement("movement-printer");

			Printer.PutCard("movement-printer", InputHopper.Hopper2, "02", "", "", "");
			Printer.PutCard("movement-printer", InputHopper.Hopper2, "03", "", "", "");
			// Both cards sit in Hopper2, which the toggle selection must reach for the feeds to
			// succeed.
			movement.HopperSelect(InputHopper.Toggle);
			movement.MoveTo(Station.SmartCard);
			// The card already inside travels from the smart card station to MIFARE; no new card
			// is fed.
			movement.MoveTo(Station.MIFARE);
			Assert.Equal(StationStatus.CardPresent, info.StationStatus(Station.MIFARE));
			Assert.Equal(StationStatus.CardNotPresent, info.StationStatus(Station.SmartCard));

			movement.MoveToEx(MoveToEx.DockedAtContactlessEncoder);
			Assert.Equal(StationStatus.CardPresent, info.StationStatus(Station.MIFARE));
			movement.MoveToEx(MoveToEx.EjectCard);
			// The first card was ejected, so this move feeds the second card, which Reject then
			// sends out, making the count 2.
			movement.MoveTo(Station.iCLASS);
			movement.MoveTo(Station.Reject);
			movement.SetReaderRFTo("Device1", 0);

			Assert.Equal(2, info.CardCount);
			Assert.Equal(CurrentActivity.CurrentActivityIdle, info.CurrentActivity());
		}

		[Fact]
		public void PasswordIsCheckedChangedAndEnforced()
		{
			Password password = new Password("password-printer");

			Assert.False(password.PasswordEnabled);
			Assert.False(password.ChangePassword("wrong", "secret"));
			// With no password set, an empty old password is accepted.
			Assert.True(password.ChangePassword("", "secret"));
			Assert.True(password.PasswordEnabled);
			Assert.False(password.VerifyPassword("wrong"));
			Assert.True(password.EnablePrint("secret"));

			// A wrong password leaves protection on.
			password.EnablePassword("wrong", false);
			Assert.True(password.PasswordEnabled);
			password.EnablePassword("secret", false);
			Assert.False(password.PasswordEnabled);
		}

		[Fact]
		public void SecurityIDCarriesSerialNumberDealerAndHour()
		{
			Security security = new Security("security-printer");
			DateTime before = DateTime.Now;
			string id = security.EncodeSecurityID();
			DateTime after = DateTime.Now;

			security.DecodeSecurityID(id, out string serialNumber, out DateTime timeEncoded, out string dealerID);

			Assert.Equal(new PrinterInfo("security-printer").SerialNumber, serialNumber);
			Assert.Equal(security.DealerID, dealerID);
			// The decoded time is cut to the hour; both readings are tried because the hour can
			// roll over during the call, e.g. 10:59:59 before and 11:00:00 after give 10:00 and
			// 11:00.
			Assert.Contains(timeEncoded, new[] { before, after }.Select(t => new DateTime(t.Year, t.Month, t.Day, t.Hour, 0, 0)));

			Assert.False(security.OEMSecurityEnabled);
			security.ImageFile = "front.bmp";
			security.InhibitImageFileBack = null;
			Assert.True(security.EnableOEMSecurity());
			Assert.True(security.OEMSecurityEnabled);
			Assert.Equal("front.bmp", security.ImageFile);
			// Enabling OEM security keeps the image settings as they were set.
			Assert.Null(security.InhibitImageFileBack);
		}

		[Fact]
		public void DiagnosticsWritesThePrintersDevmode()
		{
			DiagnosticsUtil diagnostics = new DiagnosticsUtil("diagnostics-printer");
			string file = Path.GetTempFileName();
			IntPtr devmode = NewDevmode(0);

			diagnostics.PrinterDevmodeToXML(file);
			new PrinterInfo("diagnostics-printer").XMLToDevmode(file, devmode);

			// The device-name field at offset 0 is read as UTF-16 and holds the printer's own
			// name.
			Assert.Equal("diagnostics-printer", Marshal.PtrToStringUni(devmode));
			Assert.True(diagnostics.UpgradeFirmware());
			diagnostics.WakeUpPrinter();
			Marshal.FreeHGlobal(devmode);
			File.Delete(file);
		}

		[Fact]
		public void NoPrinterNameIsAPortError()
		{
			// An empty printer name makes the constructor or the first move throw a port error.
			Assert.Throws<PortErrorException>(() => new Movement("").MoveTo(Station.Magnetic));
		}
	}
}
