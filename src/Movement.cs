using System;

namespace Garderio.PrinterSDK
{
    /// <summary>
    /// Represents the functions that control the movement of a card within the printer.
    /// </summary>
    public class Movement : PrinterBase
    {
        /// <summary>
        /// Unlike the card classes, this object has no Initialize step. Each call passes the
        /// printer name instead.
        /// </summary>
        private FARGOPRINTERSDKLib.FSDKMovement objMovement = null;

        /// <summary>
        /// Initialize the Movement COM object.
        /// </summary>
        public Movement(string printerName) : base(printerName)
        {
            // Construction never contacts the printer, so a wrong printer name only shows up on
            // the first movement call.
            objMovement = new FARGOPRINTERSDKLib.FSDKMovementClass();
        }

        /// <summary>
        /// Change the input hopper. You must call the HopperSelect function to change the input hopper when Hopper 1 and Hopper 2 share a gate.
        /// </summary>
        /// <param name="inputHopper">The input hopper it will select.</param>
        /// <remarks>On a  printer version that does not support input hoppers, no error is raised calling this function.
        /// </remarks>
        public void HopperSelect(InputHopper inputHopper)
        {
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;

            // The hopper is sent as its raw integer, for example Toggle as 2 and Current as 3.
            objMovement.HopperSelect(m_printerName, (int)inputHopper, out ret);
            ConvertFSDK_ERROR(ret);
        }

        /// <summary>
        /// Move the card to a destination. The MoveTo function moves the card in or out of a station in one function call.
        /// </summary>
        /// <param name="destination">The destination to move the card to.</param>
        public void MoveTo(Station destination)
        {
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;

            // Station values are sent as raw integers, for example Eject as 0 and Magnetic as 6.
            objMovement.MoveTo(m_printerName, (int)destination, out ret);
            ConvertFSDK_ERROR(ret);
        }

        /// <summary>
        /// Advances the card deeper inside the printer or moves the card to one of several locations for diagnostic purposes.
        /// The MoveToEx function can be used to perform diagnostic actions to verify proper operation.
        /// </summary>
        /// <param name="lowlevelMoveTo">The function option to perform.</param>
        public void MoveToEx(MoveToEx lowlevelMoveTo)
        {
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;

            // Diagnostic positions are sent as raw integers, from NoDiagnostic as 0 through
            // EjectCard as 7.
            objMovement.MoveToEx(m_printerName, (int)lowlevelMoveTo, out ret);
            ConvertFSDK_ERROR(ret);
        }

        /// <summary>
        /// Set the RF field on and off for ICLASS readers attached to the printer. 
        /// Set the RF field off to save power on battery-powered printers.
        /// </summary>
        /// <param name="readerDeviceName">Name of ICLASS reader device (e.g. "Device1" or "Device2").</param>
        /// <param name="RFState">Use 0 to turn RF off, 1 to turn RF on.</param>
        public void SetReaderRFTo(String readerDeviceName, int RFState)
        {
            // The caller's value is passed on unchanged. Nothing here limits RFState to 0 or 1.
            FARGOPRINTERSDKLib.FSDK_ERROR ret = FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK;

            // This call goes by reader device name and does not use m_printerName.
            objMovement.SetReaderRFTo(readerDeviceName, RFState, out ret);
            ConvertFSDK_ERROR(ret);
        }

    }
}
