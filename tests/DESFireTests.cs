/*
 * Exercises DESFireCard applications, data and value files, keys, format and the application
 * directory, with each test working on its own printer name. The ReadCard helper builds the card
 * on COM6, puts a card with a fixed UID into Hopper1 and reads it. The first test shows that
 * GetFirstCard fails on a card object that has not read a card. Status codes are checked on
 * failing paths as well as successful ones: duplicates, missing IDs, missing keys and writes past
 * the end of a file.
 */
using System;
using System.Linq;
using FARGOPRINTERSDKLib;
using Garderio.PrinterSDK;
using Xunit;

namespace Garderio.PrinterSDK.Tests
{
	/// <summary>
	/// Jobs 13-14: DESFireCard on the stand-in's DESFire card.
	/// </summary>
	public class DESFireTests
	{
		/// <summary>
		/// A DESFire card read into the named printer.
		/// </summary>
		private static DESFireCard ReadCard(string printerName)
		{
			DESFireCard card = new DESFireCard(printerName, "COM6");

			Printer.PutCard(printerName, InputHopper.Hopper1, "04A1B2C3D4E5F6", "", "", "");
			card.ReadCard(InputHopper.Hopper1);
			return card;
		}

		[Fact]
		public void FirstCardAndVersionGiveTheUID()
		{
			DESFireCard empty = new DESFireCard("desfire-version-printer", "COM6");

			// With no card read yet, GetFirstCard returns false.
			Assert.False(empty.GetFirstCard(out _, out _, out _, out _, out _, out _));
			DESFireCard card = ReadCard("desfire-version-printer");

			Assert.True(card.GetFirstCard(out _, out byte[] uid, out _, out _, out _, out byte[] ats));
			DESFireStatusCode status = card.GetVersion(out DESFireVersionInformation hardware, out _, out byte[] versionUID, out _, out _, out _);

			Assert.Equal(DESFireStatusCode.OperationOK, status);
			// The UID must be the hex text given to PutCard, converted to bytes, and GetVersion
			// must report the same bytes.
			Assert.Equal(Convert.FromHexString("04A1B2C3D4E5F6"), uid);
			Assert.Equal(uid, versionUID);
			Assert.Equal(6, ats[0]);
			Assert.NotEqual(0, hardware.byStorageSize);
			card.Close();
		}

		[Fact]
		public void ApplicationsAreCreatedListedAndDeleted()
		{
			DESFireCard card = ReadCard("desfire-applications-printer");

			Assert.Equal(DESFireStatusCode.OperationOK, card.CreateApplication(0x010203, 0x0F, 2));
			Assert.Equal(DESFireStatusCode.DuplicateError, card.CreateApplication(0x010203, 0x0F, 2));
			Assert.Equal(DESFireStatusCode.OperationOK, card.SelectApplication(0x010203));
			Assert.Equal(DESFireStatusCode.ApplicationNotFound, card.SelectApplication(0x999999));
			// Adds 19 more IDs starting at 0x100, making twenty applications in all.
			for (int id = 0x100; id < 0x100 + 19; id++)
			{
				card.CreateApplication(id, 0x0F, 1);
			}

			// Twenty applications take two frames.
			Assert.Equal(DESFireStatusCode.OperationOK, card.GetApplicationIDs(out byte[] ids));
			// Each ID takes three bytes, so twenty applications give 60 bytes.
			Assert.Equal(20 * 3, ids.Length);
			// The first application created comes last in the list, after the 19 × 3 = 57 bytes of
			// the others, and its ID 0x010203 comes back least significant byte first, as 03 02
			// 01.
			Assert.Equal(new byte[] { 0x03, 0x02, 0x01 }, ids.Skip(19 * 3).ToArray());

			Assert.Equal(DESFireStatusCode.OperationOK, card.DeleteApplication(0x010203));
			Assert.Equal(DESFireStatusCode.ApplicationNotFound, card.SelectApplication(0x010203));
			card.GetApplicationIDs(out ids);
			// Deleting one application leaves 19 × 3 = 57 bytes.
			Assert.Equal(19 * 3, ids.Length);
		}

		[Fact]
		public void FilesHoldDataAndValues()
		{
			DESFireCard card = ReadCard("desfire-files-printer");
			// The 200 bytes, valued 0 to 199, fill the 200-byte file exactly.
			byte[] data = Enumerable.Range(0, 200).Select(i => (byte)i).ToArray();

			card.CreateApplication(0x000042, 0x0F, 1);
			card.SelectApplication(0x000042);
			Assert.Equal(DESFireStatusCode.OperationOK, card.CreateStdDataFile(1, DESFireCommunicationMode.PlainCommunication, 0xEEEE, 200));
			Assert.Equal(DESFireStatusCode.DuplicateError, card.CreateStdDataFile(1, DESFireCommunicationMode.PlainCommunication, 0xEEEE, 200));
			Assert.Equal(DESFireStatusCode.OperationOK, card.WriteData(1, 0, 200, data));
			Assert.Equal(DESFireStatusCode.OperationOK, card.ReadData(1, 0, 200, out byte[] read));
			Assert.Equal(data, read);
			// A length of 0 reads from the offset to the end of the file, so offset 190 gives the
			// last 10 bytes.
			Assert.Equal(DESFireStatusCode.OperationOK, card.ReadData(1, 190, 0, out read));
			Assert.Equal(data.Skip(190).ToArray(), read);
			// Both writes run past the 200-byte file, since 190 + 20 = 210 and 100 + 150 = 250, so
			// each must give BoundaryError.
			Assert.Equal(DESFireStatusCode.BoundaryError, card.WriteData(1, 190, 20, data));
			Assert.Equal(DESFireStatusCode.BoundaryError, card.WriteData(1, 100, 150, data));

			// GetValue must return 700, the value passed here after 0 and 1000.
			Assert.Equal(DESFireStatusCode.OperationOK, card.CreateValueFile(2, DESFireCommunicationMode.PlainCommunication, 0xEEEE, 0, 1000, 700, false));
			Assert.Equal(DESFireStatusCode.OperationOK, card.GetValue(2, out int value));
			Assert.Equal(700, value);

			// A missing file gives FileNotFound and an empty array, not null.
			Assert.Equal(DESFireStatusCode.FileNotFound, card.ReadData(9, 0, 0, out read));
			Assert.Empty(read);
			Assert.Equal(DESFireStatusCode.OperationOK, card.DeleteFile(1));
			// A second delete of the same file gives FileNotFound.
			Assert.Equal(DESFireStatusCode.FileNotFound, card.DeleteFile(1));
		}

		[Fact]
		public void KeysAuthenticateAndChange()
		{
			DESFireCard card = ReadCard("desfire-keys-printer");

			// The application is created with three keys, numbered 0 to 2, so Authenticate(3) must
			// give NoSuchKey. GetKeySettings must return the settings and key count passed here.
			card.CreateApplication(0x000077, 0x0B, 3);
			card.SelectApplication(0x000077);
			Assert.Equal(DESFireStatusCode.OperationOK, card.Authenticate(0));
			Assert.Equal(DESFireStatusCode.NoSuchKey, card.Authenticate(3));
			Assert.Equal(DESFireStatusCode.OperationOK, card.GetKeySettings(out int settings, out int keys));
			Assert.Equal(new[] { 0x0B, 3 }, new[] { settings, keys });

			// ChangeKey must raise key 2 to version 1 while key 1 stays at version 0.
			Assert.Equal(DESFireStatusCode.OperationOK, card.ChangeKey(2, new byte[24]));
			Assert.Equal(DESFireStatusCode.OperationOK, card.GetKeyVersion(2, out int version));
			Assert.Equal(1, version);
			card.GetKeyVersion(1, out version);
			Assert.Equal(0, version);

			// The single byte passed becomes the settings value that GetKeySettings reports
			// afterwards.
			Assert.Equal(DESFireStatusCode.OperationOK, card.ChangeKeySettings(new byte[] { 0x09 }));
			card.GetKeySettings(out settings, out _);
			Assert.Equal(0x09, settings);
		}

		[Fact]
		public void FormatLeavesNoApplications()
		{
			DESFireCard card = ReadCard("desfire-format-printer");

			card.CreateApplication(0x000001, 0x0F, 1);
			card.CreateApplication(0x000002, 0x0F, 1);
			// Formatting removes every application, and selecting application 0 must still succeed
			// afterwards.
			Assert.Equal(DESFireStatusCode.OperationOK, card.FormatPICC());
			Assert.Equal(DESFireStatusCode.OperationOK, card.GetApplicationIDs(out byte[] ids));
			Assert.Empty(ids);
			Assert.Equal(DESFireStatusCode.OperationOK, card.SelectApplication(0));
		}

		[Fact]
		public void MIFAREApplicationDirectoryIsCreatedAndRead()
		{
			DESFireCard card = ReadCard("desfire-mad-printer");

			// The holder and publisher text must come back unchanged, and the version reported
			// must be 3.
			card.CreateMIFAREApplicationDirectory("Jane Doe", "Garderio");
			DESFireStatusCode status = card.GetMIFAREApplicationDirectoryInformation(out int version, out string holder, out string publisher);

			Assert.Equal(DESFireStatusCode.OperationOK, status);
			Assert.Equal(3, version);
			Assert.Equal("Jane Doe", holder);
			Assert.Equal("Garderio", publisher);
		}
	}
}
