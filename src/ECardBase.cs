namespace Garderio.PrinterSDK
{
	/// <summary>
	/// Base class that keeps track of the printer name and port name, so that once
	/// the printer is open, there is no need to use identification on each command.
	/// </summary>
	public abstract class ECardBase : PrinterBase
	{
		/// <summary>
		/// Card reader port name.
		/// </summary>
		protected string			m_portName = null;

		/// <summary>
		/// Close the connection to the printer.  This method is defined in the GarderioPrinterSDK assembly.
		/// This routine is implemented at a Garderio printer driver.  The Card object must be released before
		/// the printer can be accessed.
		/// </summary>
		public abstract void Close();

		/// <summary>
		/// Contructor.
		/// </summary>
		/// <param name="printerName">Name of the printer driver.</param>
		/// <param name="portName">Name of the port.</param>
		protected ECardBase(string printerName, string portName) : base(printerName)
		{
			// Stored once at construction; subclasses pass it to the driver object's Initialize,
			// so changing it later has no effect on an open card object.
			m_portName = portName;
		}

		/// <summary>
		/// Port name.
		/// </summary>
		public string PortName
		{
			get
			{
				return m_portName;
			}
		}
	}
}
