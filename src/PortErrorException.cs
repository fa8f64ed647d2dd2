namespace Garderio.PrinterSDK
{
	/// <summary>
	/// Summary description for PortErrorException.
	/// </summary>
	public class PortErrorException : GarderioPrinterException
	{
		/// <summary>
		/// Returns a fixed text instead of the default exception details.
		/// </summary>
		public override string ToString()
		{
			return "Port error";
		}

		public PortErrorException()
		{
		}
	}
}
