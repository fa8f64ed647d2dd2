using System;

namespace Garderio.PrinterSDK
{
    /// <summary>
    /// Wraps the MIFARE encoder of the printer. The COM object is created and initialized in the
    /// constructor, so every other member assumes the constructor completed without throwing.
    /// </summary>
    public class MIFARECard : ECardBase
    {
        /// <summary>
        /// Created only in the constructor and never replaced, so each instance talks to a single
        /// printer and port pair.
        /// </summary>
        private FARGOPRINTERSDKLib.FSDKMIFARECard objMIFARECard = null;
        /// <summary>
        /// Initializes the MIFARE card reader interface.
        /// </summary>
        /// <param name="printerName">Printer name.</param>
        /// <param name="portName">Port name.</param>
        public MIFARECard(string printerName, String portName) : base(printerName, portName)
        {
            // The COM class has to exist before Initialize, because Initialize binds it to the
            // printer and port held by the base class.
            objMIFARECard = new FARGOPRINTERSDKLib.FSDKMIFARECardClass();
            // This value only initializes the local. The COM call overwrites it through the ref
            // argument before it is checked.
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;

            // The name and port are read from the base fields rather than the parameters, so the
            // base constructor must have stored them first.
            objMIFARECard.Initialize(m_printerName, m_portName, ref ret);
            // An initialization failure surfaces here, in the constructor, so a half-initialized
            // reader is never handed to the caller.
            ConvertFSDK_ERROR(ret);
        }

        /// <summary>
        /// Reads and returns the card's serial number.
        /// </summary>
        /// <param name="inputHopper">The input hopper the card to be read is located in.</param>
        /// <returns>The card serial number.</returns>
        public string ReadCard(InputHopper inputHopper)
        {
            // The initial empty string is overwritten by the out argument. What comes back on
            // failure depends on ConvertFSDK_ERROR.
            string serialNb = string.Empty;
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;

            // The hopper enum is passed as its integer value, so the enum numbers must match the
            // ones the SDK expects.
            objMIFARECard.ReadCard((int)inputHopper, out serialNb, out ret);
            ConvertFSDK_ERROR(ret);
            return serialNb;
        }

        /// <summary>
        /// Transmits a send buffer to the Mifare card and returns the response from the card.
        /// </summary>
        /// <param name="sendBuffer">The buffer to transmit to the Mifare card.</param>
        /// <returns>The response buffer from the Mifare card.</returns>
        public byte[] SendAPDU(byte[] sendBuffer)
        {
            // The COM layer returns the response as an untyped Array, which is cast to byte[]
            // below.
            Array returnBuffer = null;
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;

            // The buffer is handed to the card as it stands. Framing and length checks are left to
            // the COM layer and the card.
            objMIFARECard.SendAPDU(sendBuffer, out returnBuffer, out ret);
            ConvertFSDK_ERROR(ret);
            // The cast assumes the SDK returns a one-dimensional byte array. If it returns any
            // other element type, the cast throws InvalidCastException.
            return (byte[])returnBuffer;
        }
 
        /// <summary>
        /// Loads a key value into a particular sector in the reader's emulation.
        /// </summary>
        /// <param name="sector">The sector to load the key into.</param>
        /// <param name="asc">Specifies which key to use for future read and write operations. Valid values are the  MIFAREAuthenticateStateControl enumeration values UseKeyA and UseKeyB.
        /// </param>
        /// <param name="keyData">An array of 6 key bytes to be loaded into the specified location.</param>
        /// <param name="commandExecStatus">The MIFARE Command Exec Status for the command.</param>
        public void LoadReaderKey(int sector, MIFAREAuthenticateStateControl asc, 
                                 byte[] keyData, out short commandExecStatus)
        {
            // Two separate statuses exist here. The out commandExecStatus carries the card and
            // reader result, and ret carries the SDK call result. Only ret goes through
            // ConvertFSDK_ERROR.
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;

            // The key-selector enum is passed as its raw value, for example UseKeyA as 0x20 and
            // UseKeyB as 0x24.
            objMIFARECard.LoadReaderKey(sector, (int)asc, keyData, out commandExecStatus, out ret);
            ConvertFSDK_ERROR(ret);
        }

        /// <summary>
        /// Returns an array of values for a block location.
        /// </summary>
        /// <param name="cardType">Defines which type of MIFARE card the reader will read.  
        /// Valid values are the MIFARECardType enumeration values GemCombiMPCOSPro, GemEasy32000, and GemEasy8000.</param>
        /// <param name="asc">Specifies which key to use for future read and write operations. Valid values are the  MIFAREAuthenticateStateControl enumeration values UseKeyA and UseKeyB.
        /// </param>
        /// <param name="blockNumber">The block to read from.</param>
        /// <param name="commandExecStatus">The MIFARE Command Exec Status for the command.</param>
        /// <returns>A buffer containing the block's data.</returns>
        public byte[] ReadBlock(MIFARECardType cardType, MIFAREAuthenticateStateControl asc, int blockNumber, out short commandExecStatus)
        {
            // These locals are left unassigned because the COM signature uses out parameters,
            // which the compiler requires to be assigned by the callee.
            Array ret;
            FARGOPRINTERSDKLib.FSDK_ERROR sdkRet;

            // Both enums are cast to int, so GemEasy8000 is sent as 0 and UseKeyB as 0x24.
            objMIFARECard.ReadBlock((int)cardType, (int)asc, blockNumber, out ret, out commandExecStatus, out sdkRet);
            // commandExecStatus is returned to the caller unchecked. A non-zero card status does
            // not raise anything here.
            ConvertFSDK_ERROR(sdkRet);
            // The same byte[] cast assumption applies as in SendAPDU.
            return (byte[])ret;
        }

        /// <summary>
        /// Writes an array of data values for a block location.
        /// </summary>
        /// <param name="cardType">Defines which type of MIFARE card the reader will read.  Valid values are the  MIFARECardType enumeration values GemCombiMPCOSPro, GemEasy32000, and GemEasy8000.
        /// </param>
        /// <param name="asc">Specifies which key to use for future read and write operations. Valid values are the  MIFAREAuthenticateStateControl enumeration values UseKeyA and UseKeyB.
        /// </param>
        /// <param name="blockNumber">The block to write to.</param>
        /// <param name="sendBuffer">An array of bytes to be written to the card.</param>
        /// <param name="commandExecStatus">The MIFARE Command Exec Status for the command.</param>
        public void WriteBlock(MIFARECardType cardType, MIFAREAuthenticateStateControl asc, int blockNumber, byte[] sendBuffer, out short commandExecStatus)
        {
            // As with LoadReaderKey, only the SDK error is converted. The card's own status goes
            // back to the caller through commandExecStatus.
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;

            // sendBuffer is passed straight through. The block size is not checked here.
            objMIFARECard.WriteBlock((int)cardType, (int)asc, blockNumber, sendBuffer, out commandExecStatus, out ret);
            ConvertFSDK_ERROR(ret);
        }

        /// <summary>
        /// Selects the Mifare card in the hopper and returns the Unique Identifier for the card.
        /// </summary>
        /// <returns>The Unique Identifier for the card.</returns>
        public string SelectFirstCard()
        {
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;
            string strUID;

            // Out parameters let the UID and the error come back together. The UID is returned
            // only after the error has been converted.
            objMIFARECard.SelectFirstCard(out strUID, out ret);
            ConvertFSDK_ERROR(ret);
            return strUID;
        }

        /// <summary>
        /// Returns printer encoder version information.
        /// </summary>
        /// <returns>An ASCII string with version information such as "0001_0023_CL Version 1.1  Feb 21 2005".</returns>
        public string EncoderVersion()
        {
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;
            string strVersion;

            // Only the SDK error is inspected. The version string is returned exactly as received.
            objMIFARECard.EncoderVersion(out strVersion, out ret);
            ConvertFSDK_ERROR(ret);
            return strVersion;
        }

        /// <summary>
        /// Close the MIFARE connection. This function is normally used at the end of a card lifecycle to stop the reader
        /// updates being written to the LCD display.
        /// </summary>
        public override void Close()
        {
            // Unlike the other calls, Close overrides a base member, so code that holds an
            // ECardBase reference releases the MIFARE reader through this method.
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;
            objMIFARECard.Close(out ret);
            ConvertFSDK_ERROR(ret);
        }
    }
}
