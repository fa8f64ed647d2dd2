using System;

namespace Garderio.PrinterSDK
{
	/// <summary>
	/// Encapsulates the functionality of the FSDKICLASSCard object from the Garderio printer driver.
	/// </summary>
	public class iCLASSCard : ECardBase
	{
		/// <summary>
		/// Card object handle.
		/// </summary>
		private FARGOPRINTERSDKLib.FSDKICLASSCard	objICLASSCard = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="printerName">Driver name of the printer.</param>
		/// <param name="portName">Name of the card reader port.</param>
		public iCLASSCard(string printerName, string portName) : base(printerName, portName)
		{
			objICLASSCard = new FARGOPRINTERSDKLib.FSDKICLASSCardClass();
			FARGOPRINTERSDKLib.FSDK_ERROR		fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();

			// Driver errors throw from the constructor, so no instance exists after a failed
			// Initialize.
			objICLASSCard.Initialize(m_printerName, m_portName, ref fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
		}

		/// <summary>
		/// Reads an iCLASS card.
		/// </summary>
		/// <param name="inputHopper">Input hopper to use for the operation.</param>
		/// <returns>Card CSN</returns>
		public string ReadCard(InputHopper inputHopper)
		{
			string							strCSN;
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus;

			objICLASSCard.ReadCard(inputHopper, out strCSN, out fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
			
			return strCSN;
		}

		/// <summary>
		/// Selects the application key when loading.  Does not load the key into the card.
		/// </summary>
		/// <param name="applicationKey">Key to select.</param>
		/// <param name="readerKey">Reader key to use.</param>
		/// <returns>Returns card CSN.</returns>
		public string SelectCard(int applicationKey, int readerKey)
		{
			string							strCSN;
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus;

			// Errors throw; strCSN is returned as the driver set it.
			objICLASSCard.SelectCard(applicationKey, readerKey, out strCSN, out fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
			
			return strCSN;
		}

		/// <summary>
		/// Selects the key number to use for operations that require authentication.
		/// </summary>
		/// <param name="keyNumber"></param>
		public void SelectCurrentKey(int keyNumber)
		{
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();

			// Later authenticated calls use the key chosen here.
			objICLASSCard.SelectCurrentKey(keyNumber, ref fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
		}

		/// <summary>
		/// Reads an iCLASS card block.
		/// </summary>
		/// <param name="blockNumber">Block number to read.</param>
		/// <returns>Block specified from the card.</returns>
		public byte[] ReadBlock(int blockNumber)
		{
			Array							returnData;
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus;
			
			objICLASSCard.ReadBlock(blockNumber, out returnData, out fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);

			// The cast assumes the driver returns a byte array; a null Array yields null.
			return (byte[])returnData;
		}
		
		/// <summary>
		/// Writes an iCLASS card block.
		/// </summary>
		/// <param name="blockNumber">Block number to write.</param>
		/// <param name="data">Data to write to the card.  Must be eight bytes.</param>
		public void WriteBlock(int blockNumber, byte[] data)
		{
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();
			
			// The length is not checked here; the driver expects eight bytes.
			objICLASSCard.WriteBlock(blockNumber, data, ref fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);

		}

		/// <summary>
		/// Obtains drivers Challenge to be used to calculate the authentication response of a KeyStandIn command.
		/// </summary>
		/// <returns>Driver RandomKey. StandardKeyStandin command must use this as input</returns>
		public byte[] AskRandom()
		{
			Array							returnData;
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus;

			// The returned challenge must be passed on to the later command that computes the
			// authentication response.
			objICLASSCard.AskRandom(out returnData, out fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);

			return (byte[])returnData;
		}

		/// <summary>
		/// Close the connection to the printer.  This method is defined in the GarderioPrinterSDK assembly.
		/// This routine is implemented at a Garderio printer driver.  The Card object must be released before
		/// the printer can be accessed.
		/// </summary>
		public override void Close()
		{
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();

			// Releases the card object so the printer can be accessed again.
			objICLASSCard.Close(ref fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
		}
	}
}
