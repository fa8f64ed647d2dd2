/*
 * Two parameterless printer exceptions whose ToString returns fixed text; ConvertFSDK_ERROR throws
 * them for access-denied and unrecognized driver statuses.
 */
namespace Garderio.PrinterSDK
{
	public class AccessDeniedException : GarderioPrinterException
	{
		public override string ToString()
		{
			return "Access denied.";
		}

		public AccessDeniedException()
		{
		}
	}

	public class UnknownException : GarderioPrinterException
	{
		public override string ToString()
		{
			return "Unknown error.";
		}

		public UnknownException()
		{
		}
	}
}
