using System;

namespace Garderio.PrinterSDK
{
	/// <summary>
	/// Encapsulates the functionality of the FSDKDiagnostics object from the Garderio printer driver.
	/// </summary>
	public class DiagnosticsUtil : PrinterBase
	{
		/// <summary>
		/// Delegate to the Garderio printer driver diagnostics object.
		/// </summary>
		private FARGOPRINTERSDKLib.FSDKDiagnostics		objDiag = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="printerName">Printer driver name.</param>
		public DiagnosticsUtil(string printerName) : base(printerName)
		{
			// Creating this object does not contact the printer; each call passes the printer
			// name.
			objDiag = new FARGOPRINTERSDKLib.FSDKDiagnosticsClass();
		}

		/// <summary>
		/// Dumps the DEVMODE to an XML file.
		/// </summary>
		/// <param name="filename">Output filename.</param>
		public void PrinterDevmodeToXML(string filename)
		{
			FARGOPRINTERSDKLib.FSDK_ERROR		fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();

			objDiag.PrinterDevmodeToXML(m_printerName, filename, ref fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
		}

		/// <summary>
		/// Upgrades the printer firmware.  The Garderio printer driver performs all required routines, including
		/// closing the printer, validating the firmware, and loading the firmware in the printer.
		/// </summary>
		/// <returns>True on success.  False on failure.</returns>
		public bool UpgradeFirmware()
		{
			FARGOPRINTERSDKLib.FSDK_ERROR		fsdkStatus;

			objDiag.UpdateFirmware(m_printerName, out fsdkStatus);
			
			// Unlike the other methods, the false result for FSDK_ERROR_EXCEPTION is passed to the
			// caller.
			return ConvertFSDK_ERROR(fsdkStatus);
		}

		/// <summary>
		/// Forces the printer to wake up.  If the printer is turned off, this call will force the printer to wake up. OR,
		/// if the printer is selected to go into sleep mode, and the printer has been idle for a long length of time, 
		/// this command will force the printer to wake up.
		/// </summary>
		public void WakeUpPrinter()
		{
			FARGOPRINTERSDKLib.FSDK_ERROR		fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();

			// The status is never checked, so a failed wake-up raises no exception.
			objDiag.WakeUpPrinter(m_printerName, ref fsdkStatus);
		}
	}
}
