using System;
using System.Globalization;

namespace Garderio.PrinterSDK
{
    /// <summary>
    /// Represents the functions that manage OEM security in the printer.
    /// </summary>
    public class Security : PrinterBase
    {
        /// <summary>
        /// Each call passes m_printerName. The object holds no per-printer state.
        /// </summary>
        private FARGOPRINTERSDKLib.FSDKSecurity objSecurity = null;

        /// <summary>
        /// Initialize the Security COM object.
        /// </summary>
        /// <param name="printerName">Specifies the printer name. This value is used to determine which printer generates the print job. The printer name must be unique. For information on the printer name, see PrinterName Entry.</param>
        public Security(string printerName) : base (printerName)
        {
            objSecurity = new FARGOPRINTERSDKLib.FSDKSecurityClass();
        }

        /// <summary>
        /// Specifies a text line that contains the dealer ID value of the printer. 
        /// This property is a part of the OEM security scheme.
        /// </summary>
        public string DealerID
        {
            get
            {
                return objSecurity.get_DealerID(m_printerName);
            }
        }

        /// <summary>
        /// Specifies a file that is also encoded in the printer. Only printed materials and printer designs approved by the OEM are allowed. A disk file that contains the printer configuration could also be submitted for specification. 
        /// </summary>
        public string ConfigurationFile
        {
            set
            {
                // A null value goes straight to the COM layer. How null is handled is decided
                // there.
                objSecurity.set_ConfigurationFile(m_printerName, value);
            }
            get
            {
                return objSecurity.get_ConfigurationFile(m_printerName);
            }
        }

        /// <summary>
        /// Specifies a file that contains the bitmap image of the front part of a card to be approved for printing. 
        /// If you specify the value as null, any image is accepted. 
        /// </summary>
        public string ImageFile
        {
            set
            {
                objSecurity.set_ImageFile(m_printerName, value);
            }
            get
            {
                return objSecurity.get_ImageFile(m_printerName);
            }
        }

        /// <summary>
        /// Specifies a file that contains the bitmap image of the back part of a card to be approved for printing. 
        /// If you specify the value as null, any image is accepted. 
        /// </summary>
        public string ImageFileBack
        {
            set
            {
                objSecurity.set_ImageFileBack(m_printerName, value);
            }
            get
            {
                return objSecurity.get_ImageFileBack(m_printerName);
            }
        }

        /// <summary>
        /// Enables OEM security in the printer. Once this is set, it cannot be unset. 
        /// </summary>
        public bool EnableOEMSecurity()
        {
            // The description says this setting cannot be undone, so calling it is a one-way
            // change on the printer.
            return ConvertFSDK_ERROR(objSecurity.EnableOEMSecurity(m_printerName));
        }

        /// <summary>
        /// Specifies whether security is enabled in the printer. If this property is false, all settings will be applied even if their settings do not coincide with the printer security settings. If this property is true, only those settings coinciding with the printer security settings will be activated. 
        /// </summary>
        public bool OEMSecurityEnabled
        {
            get
            {
                // The COM getter returns a status. Only FSDK_OK counts as enabled, and every other
                // code reads as false.
                return FARGOPRINTERSDKLib.FSDK_ERROR.FSDK_OK == objSecurity.get_OEMSecurityEnabled(m_printerName);
            }
        }

        /// <summary>
        /// Encodes a value in the printer that you can receive with the printer COM using DecodeSecurityID. 
        /// </summary>
        /// <returns>The encoded security ID.</returns>
        public string EncodeSecurityID()
        {
            string sID;
            // No error status is available from this call, so the ID is returned as received.
            objSecurity.EncodeSecurityID(m_printerName, out sID);
            return sID;
        }

        /// <summary>
        /// Retrieves information encoded in the printer for timestamp verification. For your own convenience, call this function after a printer has been encoded.
        /// </summary>
        /// <param name="securityID">The security ID to decode.</param>
        /// <param name="serialNumber">A string containing the printer serial number.</param>
        /// <param name="timeEncoded">DateTime value containing the time the printer was encoded.</param>
        /// <param name="dealerID">The OEM Dealer ID</param>
        public void DecodeSecurityID(string securityID, out string serialNumber, out DateTime timeEncoded, out string dealerID)
        {
            string strTimeEncoded = string.Empty;

            // The encode time comes back as a dotted string that is parsed below.
            objSecurity.DecodeSecurityID(m_printerName, securityID, out serialNumber, out strTimeEncoded, out dealerID);

            // Four dot-separated fields are expected: year, month, day, hours. Fewer than four
            // throws IndexOutOfRangeException.
            string[] strTimeArray = strTimeEncoded.Split('.');

            // The date is rebuilt as month/day/year under the invariant culture, then the fourth
            // field is added as hours. For example "2010.3.7.14" gives 7 March 2010 at 14:00.
            timeEncoded = DateTime.Parse(String.Format("{0}/{1}/{2}", strTimeArray[1], strTimeArray[2], strTimeArray[0]), CultureInfo.InvariantCulture).AddHours(double.Parse(strTimeArray[3], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Specifies a file that contains the bitmap image of the front part of a card that is not allowed to be printed. 
        /// If you specify the value as null, no images are added. 
        /// </summary>
        public string InhibitImageFileFront
        {
            set
            {
                objSecurity.set_InhibitImageFileFront(m_printerName, value);
            }

            get
            {
                return objSecurity.get_InhibitImageFileFront(m_printerName);
            }
        }

        /// <summary>
        /// Specifies a file that contains the bitmap image of the back part of a card that is not allowed to be printed. 
        /// If the value is null, no images are added.
        /// </summary>
        public string InhibitImageFileBack
        {
            set
            {
                objSecurity.set_InhibitImageFileBack(m_printerName, value);
            }

            get
            {
                return objSecurity.get_InhibitImageFileBack(m_printerName);
            }
        }

    }
}
