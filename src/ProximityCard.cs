using System;

namespace Garderio.PrinterSDK
{
    /// <summary>
    /// Wraps the proximity reader. It is initialized in the constructor like MIFARECard.
    /// </summary>
    public class ProximityCard : ECardBase
    {
        /// <summary>
        /// Created only in a constructor and never replaced.
        /// </summary>
        private FARGOPRINTERSDKLib.FSDKProximityCard objProxCard = null;
        /// <summary>
        /// Initializes the Proximity card interface.
        /// </summary>
        /// <param name="printerName">Printer name.</param>
        /// <param name="portName">Port name.</param>
        public ProximityCard(string printerName, String portName) : base (printerName, portName)
        {
            objProxCard = new FARGOPRINTERSDKLib.FSDKProximityCardClass();
            // This local is left unassigned because Initialize fills it through out.
            FARGOPRINTERSDKLib.FSDK_ERROR ret;

            // The printer name and port come from the base fields set by the base constructor.
            objProxCard.Initialize(m_printerName, m_portName, out ret);
            ConvertFSDK_ERROR(ret);
        }

        /// <summary>
        /// Initializes the Proximity card interface with a given card reader type.
        /// </summary>
        /// <param name="printerName">The printer name.</param>
        /// <param name="portName">The COM port name.</param>
        /// <param name="bUseCypressProxReader">Indicates if a Cypress proximity reader is attached (required only for Cypress cards).</param>
        public ProximityCard(string printerName, string portName, bool bUseCypressProxReader) 
            : base (printerName, portName)
        {
            objProxCard = new FARGOPRINTERSDKLib.FSDKProximityCardClass();
            FARGOPRINTERSDKLib.FSDK_ERROR ret;
            
            // Only Cypress readers take the InitializeEx path. Both paths report through the same
            // ret.
            if( bUseCypressProxReader)
                objProxCard.InitializeEx(m_printerName, m_portName, out ret);
            else
                objProxCard.Initialize(m_printerName, m_portName, out ret);
            // Either initialization failure is surfaced in the constructor.
            ConvertFSDK_ERROR(ret);
        }

        /// <summary>
        /// Returns the last read card serial number.
        /// </summary>
        public string LastSNRead
        {

            get
            {
                FARGOPRINTERSDKLib.FSDK_ERROR ret;
                string strSN;


                // This returns the serial number from the most recent read and does not read a new
                // card.
                objProxCard.LastSNRead(out strSN, out ret);
                ConvertFSDK_ERROR(ret);
                return strSN;
            }
        }

        /// <summary>
        /// Reads the card in the input hopper.
        /// </summary>
        /// <param name="inputHopper">The input hopper the card to be read is located in.</param>
        /// <returns>The card serial number.</returns>
        public string ReadCard(InputHopper inputHopper)
        {
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;
            string serialNb = string.Empty;

            // The hopper enum is passed as its raw integer.
            objProxCard.ReadCard((int)inputHopper, out serialNb, out ret);
            ConvertFSDK_ERROR(ret);
            return serialNb;
        }

        /// <summary>
        /// Close the ProximityCard connection. This function is normally used at the end of a card lifecycle to stop the reader
        /// updates being written to the LCD display.
        /// </summary>
        public override void Close()
        {
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;
            // Releases the reader. It is reached through the ECardBase override.
            objProxCard.Close(out ret);
            ConvertFSDK_ERROR(ret);
        }
    }
}
