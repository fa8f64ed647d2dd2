using System;
using FARGOPRINTERSDKLib;
using Garderio.PrinterSDK;

namespace Garderio.PrinterSDK.Example
{
	/// <summary>
	/// What a caller of the SDK does: fills a hopper, reads printer information, moves and reads a card.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Entry point.
		/// </summary>
		public static void Main()
		{
			const string printerName = "Example Card Printer";
			PrinterInfo info = new PrinterInfo(printerName);
			Movement movement = new Movement(printerName);

			// On the stand-in, a person filling the hopper is this call.
			Printer.PutCard(printerName, InputHopper.Hopper1, "04C0FFEE123456", "%B4111^DOE/JANE?", ";4111=2912?", ";0042?");

			Console.WriteLine("SDK version:      {0}", info.SDKVersion);
			Console.WriteLine("Serial number:    {0}", info.SerialNumber);
			Console.WriteLine("Firmware:         {0}", info.FirmwareVersion);
			Console.WriteLine("Ribbon:           {0}, {1}% left", info.RibbonPartNumber, info.RibbonPercentRemaining);

			movement.MoveTo(Station.Magnetic);
			Console.WriteLine("Magnetic station: {0}", info.StationStatus(Station.Magnetic));
			Console.WriteLine("Activity:         {0}", info.CurrentActivity());

			MagneticStripeCard magneticCard = new MagneticStripeCard(printerName);
			magneticCard.ReadCard(InputHopper.Current, out string track1, out string track2, out string track3);
			Console.WriteLine("Tracks read:      {0} {1} {2}", track1, track2, track3);

			movement.MoveTo(Station.Eject);
			Console.WriteLine("Activity:         {0}", info.CurrentActivity());
			Console.WriteLine("Cards out:        {0}", info.CardCount);
		}
	}
}
