namespace Garderio.PrinterSDK
{
	/// <summary>
	/// Base class for Garderio printer commands. Keeps track of the printer being used.
	/// </summary>
	public abstract class PrinterBase
	{
		/// <summary>
		/// Printer driver name.
		/// </summary>
		protected string			m_printerName = null;

		/// <summary>
		/// Contructor.
		/// </summary>
		protected PrinterBase(string printerName)
		{
			// Stored as passed, including null; every driver call in the subclasses passes this name
			// through unchanged.
			m_printerName = printerName;
		}

		/// <summary>
		/// Printer name.
		/// </summary>
		public string PrinterName
		{
			get
			{
				return m_printerName;
			}
		}

		/// <summary>
		/// Checks the FSDK_ERROR for errors, and throws an exception based on the defined sequences.
		/// Any custom FSDK_ERRORs can be added in a new branch of the switch.
		/// </summary>
		/// <param name="status">Status of the last action.</param>
		/// <returns>True if the status is OK, false if the status is FSDK_ERROR_EXCEPTION.</returns>
		protected bool ConvertFSDK_ERROR(FARGOPRINTERSDKLib.FSDK_ERROR status)
		{
			// FSDK_ERROR_OK and FSDK_ERROR_EXCEPTION are the only statuses that return; every
			// other status throws, so a false return always means FSDK_ERROR_EXCEPTION.
			switch (status)
			{
				case FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_ERROR_OK:
					// No error
					return true;
				case FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_ERROR_EXCEPTION:
					return false;
				case FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_ERROR_ACCESS_DENIED:
					// An access denied error.
					throw new AccessDeniedException();
				case FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_ERROR_PORT_ERROR:
					// An port error.
					throw new PortErrorException();
				// Any status not matched above, including new codes from the driver, surfaces as
				// UnknownException rather than being ignored.
				default:
					// An unknown error.
					throw new UnknownException(); 
			}
		}
	}
}
