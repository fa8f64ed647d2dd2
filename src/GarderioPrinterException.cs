using System;

namespace Garderio.PrinterSDK
{
	/// <summary>
	/// Summary description for GarderioPrinterException.
	/// </summary>
	public class GarderioPrinterException : System.Exception
	{
		/// <summary>
		/// Common base so callers can catch every driver error mapped by ConvertFSDK_ERROR.
		/// </summary>
		public GarderioPrinterException()
		{
		}
	}
}
