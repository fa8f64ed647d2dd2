namespace Garderio.PrinterSDK
{
	/// <summary>
	/// Encapsulates the functionality of the FSDKMagneticStripeCard object from the Garderio printer driver.
	/// </summary>
	public class MagneticStripeCard : PrinterBase
	{
		/// <summary>
		/// Card object handle.
		/// </summary>
		private FARGOPRINTERSDKLib.FSDKMagneticStripeCard		objMagCard = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public MagneticStripeCard(string printerName) : base(printerName)
		{
			objMagCard = new FARGOPRINTERSDKLib.FSDKMagneticStripeCardClass();
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();

			// Only the printer name is passed; no port is needed for the stripe reader.
			objMagCard.Initialize(m_printerName, ref fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
		}

		/// <summary>
		/// Reads the magnetic data from the card.
		/// </summary>
		/// <param name="inputHopper">Input hopper to use.</param>
		/// <param name="track1Data">Returned track 1 data.</param>
		/// <param name="track2Data">Returned track 2 data.</param>
		/// <param name="track3Data">Returned track 3 data.</param>
		public void ReadCard(InputHopper inputHopper, out string track1Data, out string track2Data, out string track3Data)
		{
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();

			// Out parameters start as null and are passed by ref, so a track the driver leaves
			// unset comes back null.
			track1Data = null;
			track2Data = null;
			track3Data = null;

			// Driver errors throw after the tracks are filled; a false return for
			// FSDK_ERROR_EXCEPTION is ignored.
			objMagCard.ReadCard(inputHopper, ref track1Data, ref track2Data, ref track3Data, ref fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
		}

		/// <summary>
		/// Obtains the magnetic data from an encoder.
		/// </summary>
		/// <param name="track1Data">Returned track 1 data.</param>
		/// <param name="track2Data">Returned track 2 data.</param>
		/// <param name="track3Data">Returned track 3 data.</param>
		public void GetMagneticData(out string track1Data, out string track2Data, out string track3Data)
		{
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();

			track1Data = null;
			track2Data = null;
			track3Data = null;

			// Reads from the encoder without feeding a card, so no hopper is given.
			objMagCard.GetMagneticData(ref track1Data, ref track2Data, ref track3Data, ref fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
		}
	}
}
