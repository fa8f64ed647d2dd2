/*
 * Runs the magnetic stripe, proximity, MIFARE and iCLASS card classes against cards that each test
 * loads into a hopper with Printer.PutCard. Each test uses its own printer name, so cards, keys
 * and errors put on one printer stay with that name. The assertions check both the values that
 * reads return and the state kept after them, such as LastSNRead, the last magnetic data, the card
 * count and the printer error.
 */
using FARGOPRINTERSDKLib;
using Garderio.PrinterSDK;
using Xunit;

namespace Garderio.PrinterSDK.Tests
{
	/// <summary>
	/// Jobs 9-12: the card readers on the card inside the stand-in printer.
	/// </summary>
	public class CardReaderTests
	{
		[Fact]
		public void MagneticStripeReadsEachCardsTracks()
		{
			MagneticStripeCard card = new MagneticStripeCard("magnetic-printer");

			// The two cards go into different hoppers, and only the second has a third track,
			// which is checked again after both reads.
			Printer.PutCard("magnetic-printer", InputHopper.Hopper1, "0A", "%B1111^ONE?", ";1111=01?", "");
			Printer.PutCard("magnetic-printer", InputHopper.Hopper2, "0B", "%B2222^TWO?", ";2222=02?", ";3?");
			card.ReadCard(InputHopper.Hopper1, out string first1, out _, out _);
			card.ReadCard(InputHopper.Hopper2, out string second1, out string second2, out string second3);
			// GetMagneticData takes no hopper, and the asserts expect it to return the tracks of
			// the last card read, the Hopper2 card.
			card.GetMagneticData(out string last1, out _, out string last3);

			Assert.Equal("%B1111^ONE?", first1);
			Assert.Equal(new[] { "%B2222^TWO?", ";2222=02?", ";3?" }, new[] { second1, second2, second3 });
			Assert.Equal("%B2222^TWO?", last1);
			Assert.Equal(";3?", last3);
			// After two reads the count must be 1, so by this point only one of the two cards
			// counts as having left the printer.
			Assert.Equal(1, new PrinterInfo("magnetic-printer").CardCount);
		}

		[Fact]
		public void ProximityReadsSerialNumbers()
		{
			ProximityCard reader = new ProximityCard("proximity-printer", "COM3");
			// The third argument gives a second reader object on the same printer and port, and
			// both objects draw on the same cards.
			ProximityCard cypress = new ProximityCard("proximity-printer", "COM3", true);

			// Both cards go into Hopper1. The asserts expect Current to give the card already read
			// again, Toggle to give the second card, and LastSNRead to be kept separately for each
			// reader object.
			Printer.PutCard("proximity-printer", InputHopper.Hopper1, "1234ABCD", "", "", "");
			Printer.PutCard("proximity-printer", InputHopper.Hopper1, "5678EF01", "", "", "");
			Assert.Equal("1234ABCD", reader.ReadCard(InputHopper.Hopper1));
			Assert.Equal("1234ABCD", cypress.ReadCard(InputHopper.Current));
			Assert.Equal("5678EF01", cypress.ReadCard(InputHopper.Toggle));
			Assert.Equal("1234ABCD", reader.LastSNRead);
			Assert.Equal("5678EF01", cypress.LastSNRead);
			reader.Close();
		}

		[Fact]
		public void MIFAREBlocksNeedTheSectorKey()
		{
			MIFARECard card = new MIFARECard("mifare-printer", "COM4");
			byte[] key = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
			byte[] data = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };

			Printer.PutCard("mifare-printer", InputHopper.Hopper1, "04112233445566", "", "", "");
			Assert.Equal("04112233445566", card.ReadCard(InputHopper.Hopper1));
			Assert.Equal("04112233445566", card.SelectFirstCard());
			Assert.False(string.IsNullOrEmpty(card.EncoderVersion()));

			// Key A is loaded for sector 1. Block 5 is then written and read with that key, and
			// all three statuses must be 0.
			card.LoadReaderKey(1, MIFAREAuthenticateStateControl.UseKeyA, key, out short loadStatus);
			card.WriteBlock(MIFARECardType.GemEasy8000, MIFAREAuthenticateStateControl.UseKeyA, 5, data, out short writeStatus);
			byte[] read = card.ReadBlock(MIFARECardType.GemEasy8000, MIFAREAuthenticateStateControl.UseKeyA, 5, out short readStatus);
			Assert.Equal(new short[] { 0, 0, 0 }, new[] { loadStatus, writeStatus, readStatus });
			Assert.Equal(data, read);

			// Key B of sector 1 is not loaded, and key A of sector 2 is wrong.
			card.LoadReaderKey(2, MIFAREAuthenticateStateControl.UseKeyA, new byte[6], out _);
			// A failed read returns null with a non-zero status rather than throwing.
			Assert.Null(card.ReadBlock(MIFARECardType.GemEasy8000, MIFAREAuthenticateStateControl.UseKeyB, 5, out short keyBStatus));
			card.WriteBlock(MIFARECardType.GemEasy8000, MIFAREAuthenticateStateControl.UseKeyA, 8, data, out short wrongStatus);
			Assert.NotEqual(0, keyBStatus);
			Assert.NotEqual(0, wrongStatus);
			card.LoadReaderKey(2, MIFAREAuthenticateStateControl.UseKeyA, key, out _);
			// With the right key now loaded, block 8 must read as sixteen zero bytes, so the
			// earlier write with the wrong key must not have stored anything.
			Assert.Equal(new byte[16], card.ReadBlock(MIFARECardType.GemEasy8000, MIFAREAuthenticateStateControl.UseKeyA, 8, out _));
			card.Close();
		}

		[Fact]
		public void ICLASSBlocksAreWrittenAndRead()
		{
			iCLASSCard card = new iCLASSCard("iclass-printer", "COM5");
			byte[] data = { 8, 7, 6, 5, 4, 3, 2, 1 };

			Printer.PutCard("iclass-printer", InputHopper.Hopper1, "E012FFF8", "", "", "");
			Assert.Equal("E012FFF8", card.ReadCard(InputHopper.Hopper1));
			Assert.Equal("E012FFF8", card.SelectCard(0, 1));
			card.SelectCurrentKey(1);
			card.WriteBlock(6, data);
			Assert.Equal(data, card.ReadBlock(6));
			// AskRandom must give eight bytes, and two calls must give different values.
			Assert.Equal(8, card.AskRandom().Length);
			Assert.NotEqual(card.AskRandom(), card.AskRandom());
			card.Close();
		}

		[Fact]
		public void AnEmptyHopperReadsNothingAndSetsTheError()
		{
			ProximityCard reader = new ProximityCard("empty-hopper-printer", "COM3");

			// Reading from an empty hopper returns null and leaves PrinterErrorHopperEmpty as the
			// printer's error.
			Assert.Null(reader.ReadCard(InputHopper.Hopper2));
			Assert.Equal(PrinterError.PrinterErrorHopperEmpty, new PrinterInfo("empty-hopper-printer").PrinterError());
		}

		[Fact]
		public void NoPortNameIsAPortError()
		{
			// An empty port name makes the constructor itself throw PortErrorException.
			Assert.Throws<PortErrorException>(() => new MIFARECard("no-port-printer", ""));
		}
	}
}
