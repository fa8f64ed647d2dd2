using System;
using System.Runtime.InteropServices;

namespace Garderio.PrinterSDK
{ 
    /// <summary>
    /// Represents the functions that query the printer for it's status and configuration.
    /// </summary>
    public class PrinterInfo : PrinterBase
    {
        /// <summary>
        /// This is a managed mirror of the Win32 DEVMODE header, read only to get dmSize and
        /// dmDriverExtra. Field order and sizes must not change, or those two fields will be read
        /// from the wrong offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMODE
        { 
          /// <summary>
          /// Fixed 32-character inline buffers match the native layout. Changing SizeConst shifts
          /// every later field.
          /// </summary>
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
          public string dmDeviceName; 
          public short dmSpecVersion; 
          public short dmDriverVersion; 
          public short dmSize; 
          public short dmDriverExtra; 
          public int dmFields; 
          public short dmOrientation; 
          public short dmPaperSize; 
          public short dmPaperLength; 
          public short dmPaperWidth; 
          public short dmScale; 
          public short dmCopies; 
          public short dmDefaultSource; 
          public short dmPrintQuality; 
          public short dmColor; 
          public short dmDuplex; 
          public short dmYResolution; 
          public short dmTTOption; 
          public short dmCollate; 
          [MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
          public string dmFormName; 
          /// <summary>
          /// This field keeps dmBitsPerPel and the fields after it at their native offsets. It must
          /// not be removed.
          /// </summary>
          public short dmUnusedPadding; 
          public short dmBitsPerPel; 
          public int dmPelsWidth; 
          public int dmPelsHeight; 
          public int dmDisplayFlags; 
          public int dmDisplayFrequency; 
        } 

        /// <summary>
        /// GlobalLock returns a double-word that contains the address of the block of global memory. 
        /// </summary>
        /// <param name="hMem">Value that identifies the global memory object passed to GlobalLock.</param>
        /// <returns>Sequential list of zero-based addresses.</returns>
        /// <remarks>http://msdn.microsoft.com/library/default.asp?url=/library/en-us/memory/base/using_memory_management_functions.asp#managing_global_memory</remarks>
        [DllImport("kernel32", SetLastError=true)]
        private static extern IntPtr GlobalLock(IntPtr hMem);
        
        /// <summary>
        /// GlobalUnlock pairs with GlobalLock on the same handle.
        /// </summary>
        [DllImport("kernel32", SetLastError=true)]
        private static extern IntPtr GlobalUnlock(IntPtr hMem);
        
        /// <summary>
        /// GlobalFree is declared here, but the handle passed in belongs to the caller and is never
        /// freed by these methods.
        /// </summary>
        [DllImport("kernel32", SetLastError=true)]
        private static extern int GlobalFree(IntPtr hMem);
        
        /// <summary>
        /// Bound to a printer only through m_printerName on each call.
        /// </summary>
        private FARGOPRINTERSDKLib.FSDKPrinterInfo objPrinterInfo = null;

        /// <summary>Specifies the printer name. This value is used to determine which printer generates the 
        /// print job. The printer name must be unique.</summary>
        /// <param name="printerName">Printer name</param>
        public PrinterInfo(string printerName) : base(printerName)
        {
            // The COM object is created eagerly. Queries reach the printer only when a member is
            // used.
            objPrinterInfo = new FARGOPRINTERSDKLib.FSDKPrinterInfoClass();
        }

        /// <summary>
        /// Shared instance state. Concurrent calls to the Ex methods on one object can overwrite
        /// each other's XML.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)] 
        private string bstrXML;


        /// <summary>
        /// Returns and displays the assembly version information as well as the underlying COM assembly version information.
        /// Specifies the version of the FSDK as a string, for example, "3.0" or "5.1.0.1". The format is: Major.minor.release.buildnumber. Note that the Release and BuildNumber values are undefined but may be zero.  
        /// </summary>
        public string SDKVersion
        {
            // The result combines two versions: the COM SDK version first, then this assembly's
            // version.
            get
            {
                System.Version objVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format("{0}, SDK.NET: {1}",objPrinterInfo.SDKVersion,objVersion.ToString());
            }
        }

        /// <summary>
        /// Specifies the number of cards that have been printed or encoded by the printer since first use or since the last time the counter reset. Added, v2.0.
        /// </summary>
        public int CardCount
        {
            get
            {
                // The COM layer returns the count as text. A non-numeric value throws
                // FormatException, and a value above int.MaxValue throws OverflowException.
                return int.Parse(objPrinterInfo.get_CardCount(m_printerName));
            }
        }

        /// <summary>
        /// specifies the serial number of the printer.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return objPrinterInfo.get_SerialNumber(m_printerName);
            }
        }

        /// <summary>
        /// specifies the part number of the ribbon in the printer.
        /// </summary>
        public string RibbonPartNumber
        {
            get
            {
                return objPrinterInfo.get_RibbonPartNumber(m_printerName);
            }
        }

        /// <summary>
        /// specifies the percentage of ribbons prints previously printed with this ribbon type and the current ribbon.
        /// </summary>
        public int RibbonPercentRemaining
        {
            get
            {
                return objPrinterInfo.get_RibbonPercentRemaining(m_printerName);
            }
        }

        /// <summary>
        /// specifies the OEM part number of the ribbon in the printer.
        /// </summary>
        public string RibbonOEMPartNumber
        {
            get
            {
                return objPrinterInfo.get_RibbonOEMPartNumber(m_printerName);
            }
        }

        /// <summary>
        /// specifies the percentage of film remaining on the film roll in the printer.
        /// </summary>
        public int FilmPercentRemaining
        {
            get
            {
                return objPrinterInfo.get_FilmPercentRemaining(m_printerName);
            }
        }

        /// <summary>
        /// specifies the OEM part number of the film in the printer. Call this function to compare with the part number in the tag. 
        /// </summary>
        public string FilmOEMPartNumber
        {
            get
            {
                return objPrinterInfo.get_FilmOEMPartNumber(m_printerName);
            }
        }

        /// <summary>
        /// specifies the part number of the film in the printer.
        /// </summary>
        public string FilmPartNumber
        {
            get
            {
                return objPrinterInfo.get_FilmPartNumber(m_printerName);
            }
        }

        /// <summary>
        /// specifies the part number of the laminate in the printer.
        /// </summary>
        public string LaminatePartNumber(int module)
        {
            // module selects the laminator. It is passed through unchecked.
            return objPrinterInfo.get_LaminatePartNumber(m_printerName, module);
        }

        /// <summary>
        /// Returns the OEM part number of the laminate module in the printer. Call this function to compare the part number in the tag. The OEM can customize the tag, giving specific values in order to identify the supplier.
        /// </summary>
        public string LaminateOEMPartNumber(int module)
        {
            return objPrinterInfo.get_LaminateOEMPartNumber(m_printerName, module);
        }

        /// <summary>
        /// specifies the percentage of laminate remaining on the HDP laminate roll in the printer. This functionality replaces LaminatePercentRemaining
        /// </summary>
        /// <param name="module">The module to query LaminatePercentRemaining on. Not applicable on multiple modules.</param>
        public int LaminateRemaining(int module)
        {
            return objPrinterInfo.get_LaminateRemaining(m_printerName, module);
        }

        /// <summary>
        /// Specifies whether the printer station indicated contains a card. Values include indeterminate, card not present, card present. Added, v2.0.
        /// </summary>
        /// <param name="station">The station to check.</param>
        public StationStatus StationStatus(Station station)
        {
            // The COM result is returned directly as StationStatus, so the enum values must match
            // the SDK's numbering.
            return objPrinterInfo.get_StationStatus(m_printerName, (int) station);
        }

        /// <summary>
        /// PrinterStatus lets you know about the detailed status of the printer. Check this function for possible maintenance to be performed.
        /// </summary>
        public PrinterStatus PrinterStatus()
        {
            return objPrinterInfo.get_PrinterStatus(m_printerName);
        }

        /// <summary>
        /// Specifies the current printer error status. OK indicates no error detected. Added, v2.0.
        /// </summary>
        public PrinterError PrinterError()
        {
            return objPrinterInfo.get_PrinterError(m_printerName);
        }

        /// <summary>
        /// Specifies the current printer error status. OK indicates no error detected. Added, v2.0.
        /// </summary>
        public PrinterError PrinterErrorEx()
        {
            // This member makes the same call as PrinterError and returns the same value.
            return objPrinterInfo.get_PrinterError(m_printerName);
        }

        /// <summary>
        /// Gets the printer device error status code. 
        /// If you experience any abnormal behavior of the printer, call this function 
        /// so that you can identify simple device problems such as no power, no ribbon, cards getting stuck, and so on.
        /// </summary>
        public int DeviceError()
        {
            return objPrinterInfo.get_DeviceError(m_printerName);
        }

        /// <summary>
        /// Specifies the current printer activity for waiting scenarios. Added, v2.0.
        /// </summary>
        public CurrentActivity CurrentActivity()
        {
            return objPrinterInfo.get_CurrentActivity(m_printerName);
        }

        /// <summary>
        /// Sets printer properties set in an XML file to a device context handle. As COM can't unpack a variant
        /// of type VT_ARRAY OR VT_UI1 we need to use a work around.
        /// Here we pass the hDevmode as a VB_VARIANT and there is a new function in the C++ object.
        /// </summary>
        /// <param name="strFileName">Location of the XML file</param>
        /// <param name="hDevmode">A DevMode data structure in which the function will write the printer configuration information</param>
        public void XMLToDevmode(string strFileName, IntPtr hDevmode)
        { 
            // The handle must be a movable global memory handle holding a DEVMODE. The lock gives
            // the pointer that is used for both the read and the write-back.
            IntPtr pDevMode = GlobalLock(hDevmode);
            try
            {
                // Only the header is unmarshalled, to learn how many bytes the full block spans.
                DEVMODE d = (DEVMODE)Marshal.PtrToStructure(pDevMode, typeof(DEVMODE));

                // The public DEVMODE part and the driver-private tail are copied together. For
                // example, dmSize 220 plus dmDriverExtra 1000 gives 1220 bytes.
                byte[] bytesDevmode = new byte[d.dmSize + d.dmDriverExtra];
                Marshal.Copy(pDevMode, bytesDevmode, 0, bytesDevmode.Length);
                
                // The SDK edits the managed copy, and the changes do not reach native memory until the
                // next copy.
                objPrinterInfo.XMLToDevmode(m_printerName, strFileName, bytesDevmode);

                // The edited bytes are written back with the same length. Skipping this step leaves
                // the caller's DEVMODE unchanged.
                Marshal.Copy(bytesDevmode, 0, pDevMode, bytesDevmode.Length);
            }
            finally
            {
                // The handle is unlocked even when the COM call throws.
                GlobalUnlock(hDevmode);
            }
           
        }

        /// <summary>
        /// Sets printer properties given as an XML string to a device mode handle.
        /// </summary>
        /// <param name="strXML">A BSTR containing the XML of the DEVMODE.</param>
        /// <param name="hDevmode">A handle to a device context.</param>
        public void XMLToDevmodeEx(string strXML, IntPtr hDevmode)
        {
            // Stored in the BSTR-marshalled field before the call, so the string is passed as a
            // BSTR.
            bstrXML = strXML;
            
            IntPtr pDevMode = GlobalLock(hDevmode);
            try
            {
                DEVMODE d = (DEVMODE)Marshal.PtrToStructure(pDevMode, typeof(DEVMODE));
                
                // The size is computed the same way as in XMLToDevmode: dmSize plus dmDriverExtra.
                byte[] bytesDevmode = new byte[d.dmSize + d.dmDriverExtra];
                Marshal.Copy(pDevMode, bytesDevmode, 0, bytesDevmode.Length);

                objPrinterInfo.XMLToDevmodeEx(m_printerName, bstrXML, bytesDevmode);
                
                // The write-back is required for the changes to reach the caller's handle.
                Marshal.Copy(bytesDevmode, 0, pDevMode, bytesDevmode.Length);
            }
            finally
            {
                GlobalUnlock(hDevmode);
            }
        }

        /// <summary>
        /// Gets a printer configuration.
        /// </summary>
        /// <param name="strFileName">Specifies a string that is assigned to the XML file.</param>
        /// <param name="hDevmode">A DevMode data structure in which the function will write the printer configuration information</param>
        public void DevmodeToXML(string strFileName, IntPtr hDevmode)
        {
            // This is read-only with respect to the DEVMODE, so nothing is copied back.
            IntPtr pDevMode = GlobalLock(hDevmode);
            try
            {
                DEVMODE d = (DEVMODE)Marshal.PtrToStructure(pDevMode, typeof(DEVMODE));
                byte[] bytesDevmode = new byte[d.dmSize + d.dmDriverExtra];
                Marshal.Copy(pDevMode, bytesDevmode, 0, bytesDevmode.Length);

                // The SDK writes the XML file from the copied bytes.
                objPrinterInfo.DevmodeToXML(m_printerName, strFileName, bytesDevmode);
            }
            finally
            {
                GlobalUnlock(hDevmode);
            }
        }

        /// <summary>
        /// Gets a printer configuration.
        /// </summary>
        /// <param name="strXML">A BSTR containing the XML of the DEVMODE.</param>
        /// <param name="hDevmode">A handle to a device context.</param>
        public void DevmodeToXMLEx(ref string strXML, IntPtr hDevmode)
        {
            // The incoming string is placed in the field so the COM call can fill it by reference.
            bstrXML = strXML;

            IntPtr pDevMode = GlobalLock(hDevmode);
            try
            {
                DEVMODE d = (DEVMODE)Marshal.PtrToStructure(pDevMode, typeof(DEVMODE));
                byte[] bytesDevmode = new byte[d.dmSize + d.dmDriverExtra];
                Marshal.Copy(pDevMode, bytesDevmode, 0, bytesDevmode.Length);
                
                // The XML is returned through bstrXML by ref and copied out to the caller afterwards.
                objPrinterInfo.DevmodeToXMLEx(m_printerName, ref bstrXML, bytesDevmode);
            }
            finally
            {
                GlobalUnlock(hDevmode);
            }
            strXML = bstrXML;
        }

        /// <summary>
        /// Allows passing arbitrary command data directly to the printer.
        /// </summary>
        /// <param name="sendBuffer">The data to be passed directly to the printer (raw bytes).</param>
        /// <returns>The data returned from the printer (raw bytes).</returns>
        public byte[] Passthrough(byte[] sendBuffer)
        {
            Array recvBuffer = null;

            // Raw bytes go to the printer unchecked, and no SDK error is checked on this call.
            objPrinterInfo.Passthrough(m_printerName, sendBuffer, out recvBuffer);
            // The same byte[] cast assumption applies as in the other array-returning calls.
            return (byte[])recvBuffer;
        }

        /// <summary>
        /// Simulates left, middle (encode), right (program), up, down, and cancel (eject) button presses. 
        /// The actions are the same as physically pressing the buttons on the printer.
        /// The information for the button input is read by the device from the mask file. 
        /// The mask value defaults to the middle button and can be changed with the Mask entry.
        /// </summary>
        /// <param name="button">The action the printer is to take.</param>
        public void SimulateButtonPress(SimulateButtonPress button)
        {
            // The button is sent as its raw integer, for example Cancel as 5.
            objPrinterInfo.SimulateButtonPress(m_printerName, (int) button);
        }

        /// <summary>
        /// Whether or not this printer model has LCD display area?
        /// </summary>
        public string LCDInfo
        {
            get
            {
                return objPrinterInfo.get_LCDInfo(m_printerName);
            }
        }

        /// <summary>
        /// Whether or not this printer model has magnetic encoding?
        /// </summary>
        public bool HasMagneticEncoding
        {
            get
            {
                return objPrinterInfo.get_HasMagneticEncoder(m_printerName);
            }
        }

        /// <summary>
        /// Whether or not this printer model has an integrated flipper?
        /// </summary>
        public bool HasFlipper
        {
            get
            {
                return objPrinterInfo.get_HasFlipper(m_printerName);
            }
        }

        /// <summary>
        /// Whether or not this printer model has an integrated laminator?
        /// </summary>
        public bool HasLamination
        {
            get
            {
                return objPrinterInfo.get_HasLamination(m_printerName);
            }
        }

        /// <summary>
        /// Gets the underlying ActiveX COM assembly version.
        /// </summary>
        public string COMSDKVersion
        {
            get
            {
                return objPrinterInfo.SDKVersion;
            }
        }

        /// <summary>
        /// Forces a ribbon sense.
        /// </summary>
        public void AutoRibbonSelect()
        {
            objPrinterInfo.AutoRibbonSelect(m_printerName);
        }

        /// <summary>
        /// Returns the binary representation of the state of all sensors in the printer.
        /// </summary>
        public string SensorStatus
        {
            get
            {
                return objPrinterInfo.get_SensorStatus(m_printerName);
            }
        }

        /// <summary>
        /// The value of the current EEPROM settings.
        /// </summary>
        public string CurrentEEPROMSettings
        {
            get
            {
                return objPrinterInfo.get_CurrentEEPROMSettings(m_printerName);
            }
            set
            {
                // The setter writes the whole settings string to the printer through a separate
                // COM method.
                objPrinterInfo.SetCurrentEEPROMSettings(m_printerName, value);
            }
        }

        /// <summary>
        /// Retrieves the default EEPROM settings.
        /// </summary>
        public string DefaultEEPROMSettings
        {
            get
            {
                return objPrinterInfo.get_DefaultEEPROMSettings(m_printerName);
            }
        }

        /// <summary>
        /// Gets the printer´s firmware version number.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return objPrinterInfo.get_FirmwareVersion(m_printerName);
            }
        }

        /// <summary>
        /// Changes text displayed by the printer´s LCD. 
        /// This function does only work with printer models that actually have an LCD and do not enable it within the printer´s driver by default. 
        /// </summary>
        /// <param name="strLCDText">Text to be displayed on printer LCD display.</param>
        public void SetLCDMessage(string strLCDText)
        {
            objPrinterInfo.SetLCDMessage(m_printerName, strLCDText);
        }

        /// <summary>
        /// Turn printer kiosk mode on and off. In Kiosk Mode, all button presses are disabled other than the cancel button.
        /// </summary>
        /// <param name="bEnable">true enables kiosk mode, false disables it again.</param>
        public void EnableKioskMode(bool bEnable)
        {
            // The bool becomes 1 or 0 for the COM call.
            objPrinterInfo.EnableKioskMode(m_printerName, Convert.ToInt32(bEnable));
        }

        /// <summary>
        /// Send an ISO7816-4 APDU (Application Protocol Data Unit) command to a ProxRW and receive APDU data back. 
        /// The send data may be null.
        /// </summary>
        /// <param name="iClass">The class of instruction for command.</param>
        /// <param name="iInstruction">The actual instruction for command.</param>
        /// <param name="iArg1">First instruction parameter. Indicates first byte of instruction data buffer.</param>
        /// <param name="iArg2">Second instruction parameter. Indicates second byte of instruction data buffer.</param>
        /// <param name="iLength">The length of data buffer to send.</param>
        /// <param name="bData">Raw bytes to pass directly to printer Proximity reader.</param>
        /// <returns>The response from the printer Proximity reader.</returns>
        public byte[] SendAPDU(int iClass, int iInstruction, int iArg1, int iArg2, 
                            int iLength, byte[] bData)
        {
            // No status is checked, so a failed exchange shows up only as a null or unexpected
            // buffer.
            Array recvBuffer = null;
            // iLength is passed separately from bData, and nothing here checks that it matches
            // bData.Length.
            objPrinterInfo.SendAPDU(m_printerName, iClass, iInstruction, iArg1,
                                iArg2, iLength, bData, out recvBuffer);
            return (byte[]) recvBuffer;
        }
    }
}
