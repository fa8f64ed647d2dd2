namespace Garderio.PrinterSDK
{
    /// <summary>
    /// Specifies the current activity of the printer. Added, v2.0.
    /// </summary>
    public enum CurrentActivity
    {
        /// <summary>
        /// Activity unknown. 
        /// Most likely the printer has not been initialized yet.
        /// </summary>
        CurrentActivityUnknown = -1,

        /// <summary>
        /// No printer activity.
        /// </summary> 
        CurrentActivityIdle = 0,

        /// <summary>
        /// Error code not mapped.
        /// </summary>
        CurrentActivityUnmapped = -2,

        /// <summary>
        /// Printer is ready and waiting to print or print job is complete.
        /// </summary>
        CurrentActivityReady = 1,

        /// <summary>
        /// Printer is printing.
        /// </summary>
        CurrentActivityPrinting = 2,

        /// <summary>
        /// Printer is paused.
        /// </summary>
        CurrentActivityPaused = 3,

        /// <summary>
        /// Printer is waiting to eject a card.
        /// </summary>
        CurrentActivityWaitingForEject = 4,

        /// <summary>
        /// Printer job is being canceled.
        /// </summary>
        CurrentActivityCancel = 5,

        /// <summary>
        /// Printer is handling an exception, such as paper jam.
        /// </summary>
        CurrentActivityException = 6,

        /// <summary>
        /// Printer is handling a card in the hopper.
        /// </summary>
        CurrentActivityCardHopper = 20,

        /// <summary>
        /// Printer is feeding a card.
        /// </summary>
        CurrentActivityCardFeeding = 21,

        /// <summary>
        /// Printer is flipping a card.
        /// </summary>
        CurrentActivityCardFlipping = 22,

        /// <summary>
        /// Printer is ejecting a card.
        /// </summary>
        CurrentActivityCardEjecting = 23,

        /// <summary>
        /// Printer is moving the card to another subsystem.
        /// </summary>
        CurrentActivityCardHandoff = 24,

        /// <summary>
        /// Printer is waiting for an Encode command.
        /// </summary>
        CurrentActivityEncodeWait = 30,

        /// <summary>
        /// Printer is encoding the card’s magnetic stripe.
        /// </summary>
        CurrentActivityEncodeMagStrip = 31,

        /// <summary>
        /// Printer is encoding the card’s smart chip.
        /// </summary>
        CurrentActivityEncodeContact = 32,

        /// <summary>
        /// Printer is encoding the card’s contactless chip.
        /// </summary>
        CurrentActivityEncodeContactless = 33,
        
        /// <summary>
        /// Printer is encoding the card’s proximity chip.
        /// </summary>
        CurrentActivityEncodeProx = 34,

        /// <summary>
        /// Printer is waiting for the ribbon to heat up. 
        /// </summary>
        CurrentActivityTransferHeating = 70,

        /// <summary>
        /// Printer is waiting for the ribbon to cool down.
        /// </summary>
        CurrentActivityTransferCooling = 71,

        /// <summary>
        /// Printer is printing.
        /// </summary>
        CurrentActivityTransferBusy = 72,

        /// <summary>
        /// Printer is waiting for a laminate event.
        /// </summary>
        CurrentActivityLamWaiting = 90
    } 

    /// <summary>
    /// Specifies the communication mode used with a DESFire card.
    /// </summary>
    public enum DESFireCommunicationMode
    {
        /// <summary>
        /// A plain communication mode. The card does not enable encryption, so transaction can be eavesdropped. Functionality is the same as the standard mode.
        /// </summary>
        PlainCommunication = 0,

        /// <summary>
        /// A plain communication with MAC security level. The card does not enable encryption, but enables signature. In this case, when the card sends back data, the data is plain but with the MAC string of the data and card status. If the data is modified during the (mal)transaction, the Read Block function fails. 
        /// </summary>
        PlainWithMAC = 1,

        /// <summary>
        /// A fully enciphered security level. Full security is enabled, but the data and MAC are encrypted. In this mode, the key must be known by the reader independent of the secure mode, just as it was for an ISO reader.
        /// </summary>
        FullyEnciphered = 3
    }

    /// <summary>
    /// Specifies the status codes returned by a DESFire card.
    /// </summary>
    public enum DESFireStatusCode
    {
        /// <summary>
        /// The operation is OK. 
        /// </summary>
        OperationOK = 0x00,

        /// <summary>
        /// No changes.
        /// </summary>
        NoChanges = 0x0c,

        /// <summary>
        /// No resource or memory error.
        /// </summary>
        OutOfEEPROMError = 0x0e,

        /// <summary>
        /// Illegal command code.
        /// </summary>
        IllegalCommandCode = 0x1c,

        /// <summary>
        /// An error ocurred verifying file integrity.
        /// </summary>
        IntegrityError = 0x1e,

        /// <summary>
        /// No such key.
        /// </summary>
        NoSuchKey = 0x40,

        /// <summary>
        /// Length error.
        /// </summary>
        LengthError = 0x7e,

        /// <summary>
        /// Permission denied.
        /// </summary>
        PermissionDenied = 0x9d,

        /// <summary>
        /// Parameter error.
        /// </summary>
        ParameterError = 0x9e,

        /// <summary>
        /// Unable to find specified aplpication.
        /// </summary>
        ApplicationNotFound = 0xa0,

        /// <summary>
        /// An error occurred verifying card application integrity.
        /// </summary>
        ApplIntegrityError = 0xa1,

        /// <summary>
        /// An error ocurred while performing mutual authentication.
        /// </summary>
        AuthenticationError = 0xae,

        /// <summary>
        /// Additional frame coming.
        /// </summary>
        AdditionalFrame = 0xaf,

        /// <summary>
        /// Boundary error.
        /// </summary>
        BoundaryError = 0xbe,

        /// <summary>
        /// An error ocurred while verifyng the PICC’s integrity.
        /// </summary>
        PICCIntegrityError = 0xc1,
        
        /// <summary>
        /// Command aborted.
        /// </summary>
        CommandAborted = 0xca,
        
        /// <summary>
        /// PICC disabled error.
        /// </summary>
        PICCDisabledError = 0xcd,

        /// <summary>
        /// A count error occurred.
        /// </summary>
        CountError = 0xce,

        /// <summary>
        /// Dulpicate application error.
        /// </summary>
        DuplicateError = 0xde,

        /// <summary>
        /// An EEPROM error occurred.
        /// </summary>
        EEPROMError = 0xee,

        /// <summary>
        /// File not found.
        /// </summary>
        FileNotFound = 0xf0,

        /// <summary>
        /// An error occurred verifying file’s integrity.
        /// </summary>
        FileIntegrityError = 0xf1,

        /// <summary>
        /// The reader's command had the wrong or is missing the CID.
        /// </summary>
        ReaderWrongCID = 0xe000
    }

    /// <summary>
    /// Represents the DESFire version information
    /// </summary>
    public struct DESFireVersionInformation
    {
        /// <summary>
        /// Gets and sets the DESFire vendor ID.
        /// </summary>
        public byte byVendorID;

        /// <summary>
        /// Gets and sets the DESFire type.
        /// </summary>
        public byte byType;

        /// <summary>
        /// Gets and sets the DESFire sub-type.
        /// </summary>
        public byte bySubType;

        /// <summary>
        /// Gets and sets DESFire major version information.
        /// </summary>
        public byte byMajorVersion;

        /// <summary>
        /// Gets and sets DESFire minor version information.
        /// </summary>
        public byte byMinorVersion;
        
        /// <summary>
        /// Gets and sets the storage size of the PICC.
        /// </summary>
        public byte byStorageSize;

        /// <summary>
        /// Gets and sets the DESFire type of the ISO standard.
        /// </summary>
        public byte byProtocolType;
    }

    /// <summary>
    /// Specifies which printer input hopper the function applies to. On a printer with a single hopper, Hopper 1 can be set as zero for backwards compatibility. Toggle moves the input gate and changes the printer´s perceived real-world loaders 1 and 2 physical positions so that loader 2 becomes printable and loader 1 unprintable.
    /// </summary>
    public enum InputHopper
    { 
        /// <summary>
        /// Hopper 1 can be set as zero for backwards compatibility. 
        /// </summary>
        Hopper1 = 0, 

        /// <summary>
        /// Sent as 1 to the SDK.
        /// </summary>
        Hopper2 = 1,

        /// <summary>
        /// Toggle moves the input gate and changes the printer´s perceived real-world loaders 1 and 2 physical positions so that loader 2 becomes printable and loader 1 unprintable.
        /// </summary>
        Toggle = 2,

        /// <summary>
        /// If a card is between loaders in the print process, it can be ejected or retried only using the "current" value.
        /// </summary>
        Current = 3,

        /// <summary>
        /// The numbers are out of order: Kiosik is 5 and Execption is 4. Casts send these exact
        /// values.
        /// </summary>
        Kiosik = 5,

        /// <summary>
        /// Declared last but its value is 4, below Kiosik.
        /// </summary>
        Execption = 4
    }

    /// <summary>
    /// Specifies which type of Authentication State Control is used: 0x80 means Perform the verification, 0x24 means Use Key B, and 0x20 means Use Key A.
    /// </summary>
    public enum MIFAREAuthenticateStateControl 
    {
        /// <summary>
        /// Perform the verification.
        /// </summary>
        PerformVerification = 0x80,
        
        /// <summary>
        /// Use Key A.
        /// </summary>
        UseKeyA = 0x20,
        
        /// <summary>
        /// Use Key B.
        /// </summary>
        UseKeyB = 0x24
    }

    /// <summary>
    /// Specifies Mifare card type. You can read and write MIFARE cards.
    /// </summary>
    public enum MIFARECardType
    { 
        /// <summary>
        /// A GemCombi MPCOS Pro card type.
        /// </summary>
        GemCombiMPCOSPro = 0x02, 
       
        /// <summary>
        /// A GemEasy32000 card type.
        /// </summary>
        GemEasy32000 = 0x03, 

        /// <summary>
        /// A GemEasy8000 card type.
        /// </summary>
        GemEasy8000 = 0x00
    }

    /// <summary>
    /// Specifies which diagnostic output you need to receive to check for card jams and to determine the cause of the jams. The diagnostic code reports detailed information about the status of the sensors it controls, together with the feeder and platen rollers. Use these functions in a test jig to determine if these components are working correctly.
    /// </summary>
    public enum MoveToEx
    { 
        /// <summary>
        /// No diagnostic
        /// </summary>
        NoDiagnostic = 0,

        /// <summary>
        /// Flipper Table is in position ready to receive a card for flipping over.
        /// This procedure is valid only on printers with a flipping function.
        /// When the printer is out of cards or when paused, the lifter plate is lowered from the printer.
        /// On a single-chute printer, these data calls are ignored if the lifter plate is not lowered from the printer.
        /// </summary>
        FlipperTableReadyToFlip = 1, 

        /// <summary>
        /// Move card to position ready to print.
        /// Platen Sensor is ON. Mag Sensor is OFF.
        /// </summary>
        EOFJustAfterPrintPlattenSensor = 2, 

        /// <summary>
        /// The card is a position ready to print but not printed. Either the printer is out of cards,
        /// the printer is set to not print magnetic-only cards, the printer has just booted up, or the printer is paused.
        /// Mag Sensor is ON. Platen Sensor is OFF.
        /// </summary>
        EOFJustBeforeMagSensor = 3, 

        /// <summary>
        /// Move card to position ready to print second side of a  flipping card.
        /// Platen Sensor is ON. Mag Sensor is OFF.
        /// This is only meaningful if the printer´s normal operating mode is set to flip.
        /// If the printer is NOT set to flip, this value is ignored and the printer continues to perform a normal print cycle.
        /// In order to complete the work of flipping the card, the command must be sent a second time to allow the printing of back mag data.
        /// </summary>
        FlippedEOFJustAfterPlatenSensor = 4, 

        /// <summary>
        /// The card is in position in the optional HDP smart card encoder.
        /// </summary>
        DockedInSmartCardEncoder = 5, 

        /// <summary>
        /// The card is in position in the optional contactless smart card encoder.
        /// </summary>
        DockedAtContactlessEncoder = 6, 

        /// <summary>
        /// Eject this card.
        /// </summary>
        EjectCard = 7 
    }

    /// <summary>
    /// Printer errors are no longer referred to numerically - a descriptive value is used instead.
    /// The new item is a more reliable method for you to determine when a situation has occurred.
    /// Events that mean the same thing to the underlying printer device are now given the same name. 
    /// Specifies the current printer error status. Use this 
    /// function to determine if there is a printer error. Possible errors are most printer status 
    /// error ranges. The sensor error status is not the only source for some class errors; 
    /// some class errors are duplicated and exist because they are useful separately. 
    /// If you program 
    /// or script errors, you are more likely to select on descriptive text instead of their numeric 
    /// representation. In the descriptive test, it is easier to handle groups such as "Card Jam" to 
    /// determine if the event belongs to that group, instead of specifying every possible numeric code.
    /// Added, v2.0
    /// </summary>
    /// <remarks>
    /// Some errors on the original printers are repeated in the Printer group. These errors 
    /// are not all reported by later interface printers.
    /// </remarks>
    public enum PrinterError
    {
        /// <summary>
        /// The printer reported a failure.
        /// </summary>
        PrinterErrorFail = 0,
        /// <summary>
        /// No error detected. 
        /// </summary>
        PrinterErrorSuccess = 1,
        /// <summary>
        /// General error.
        /// </summary>
        PrinterErrorGeneral = 2,
        /// <summary>
        /// Printer port error.
        /// </summary>
        PrinterErrorPortError = 3,
        /// <summary>
        /// The data has been compromised so it cannot be trusted.
        /// </summary>
        PrinterErrorDataError = 4,
        /// <summary>
        /// Capability violation, function not permitted with this printer.
        /// </summary>
        PrinterErrorDeniedAccess = 5,
        /// <summary>
        /// The printer cover is open.
        /// </summary>
        PrinterErrorCoverOpen = 6,
        /// <summary>
        /// The input hopper is empty.
        /// </summary>
        PrinterErrorHopperEmpty = 10,
        /// <summary>
        /// Too many cards in the hopper.
        /// </summary>
        PrinterErrorHopperFull = 11,
        /// <summary>
        /// Card has not fed into the printer when expected.
        /// </summary>
        PrinterErrorCardFeed = 20,
        /// <summary>
        /// Card jam or stuck card issue.
        /// </summary>
        PrinterErrorCardJam = 21,
        /// <summary>
        /// Card jammed in the encoder.
        /// </summary>
        PrinterErrorCardJamEncoder = 22,
        /// <summary>
        /// There is a problem with the optional flipper module.
        /// </summary>
        PrinterErrorCardJamFlipper = 23,
        /// <summary>
        /// There is a problem with the optional laminator module.
        /// </summary>
        PrinterErrorCardJamLaminator = 24,
        /// <summary>
        /// Card exit timeout
        /// </summary>
        PrinterErrorCardJamEject = 25,
        /// <summary>
        /// No card was found.
        /// </summary>
        PrinterErrorCardNotFound = 26, 
        /// <summary>
        /// There is a problem with the optional flipper mechanism.
        /// </summary>
        PrinterErrorFlipperJam = 30,
        /// <summary>
        /// Card not moved by flipper.
        /// </summary>
        PrinterErrorFlipperNone = 31,
        /// <summary>
        /// Card not encoded correctly, wrong mag card type or RF not read.
        /// </summary>
        PrinterErrorMagNone = 60,
        /// <summary>
        /// Card not mag encoded correctly.
        /// </summary>
        PrinterErrorMagVerifier = 61,
        /// <summary>
        /// No magnetic data.
        /// </summary>
        PrinterErrorMagNoData = 62,
        /// <summary>
        /// Card not moved to smart chip encoder in time.
        /// </summary>
        PrinterErrorSmartNone = 70,
        /// <summary>
        /// Generic laminator error.
        /// </summary>
        PrinterErrorLam = 110,
        /// <summary>
        /// Unable to command laminator ON.
        /// </summary>
        PrinterErrorLamPower = 111,
        /// <summary>
        /// Unable to command laminator heater ON.
        /// </summary>
        PrinterErrorLamHeaterOff = 112,
        /// <summary>
        /// Failed to reach laminator warm
        /// up temperature in time.
        /// </summary>
        PrinterErrorLamHeaterTimeout = 113,
        /// <summary>
        /// No laminate detected.
        /// </summary>
        PrinterErrorLaminateNone = 114,
        /// <summary>
        /// The laminate type is not valid for the printer.
        /// </summary>
        PrinterErrorLaminateType = 115,
        /// <summary>
        /// Laminator failed to remove the laminate from the card.
        /// </summary>
        PrinterErrorLaminateRemove = 116,
        /// <summary>
        /// The laminate roll is broken or empty.
        /// </summary>
        PrinterErrorLaminateBreak = 117,
        /// <summary>
        /// The laminator module had an unknown sensor failure.
        /// </summary>
        PrinterErrorLaminateSensor = 118,
        /// <summary>
        /// The laminate roll is out of laminate.
        /// </summary>
        PrinterErrorLaminateOut = 119,
        /// <summary>
        /// Incorrect password.
        /// </summary>
        PrinterErrorPassword = 100,
        /// <summary>
        /// The printer doesn´t have a contactless encoder installed.
        ///  </summary>
        PrinterErrorProxNone = 80,
        /// <summary>
        /// Ribbon has snapped or is not inserted in the printer.
        /// </summary>
        PrinterErrorRibbonBreak = 44,
        /// <summary>
        /// Ribbon type incompatible with printer (for example attempting
        /// to print iCLASS ribbon on a version of HyperColor version not supporting it).
        /// </summary>
        PrinterErrorRibbonGrade = 46,
        /// <summary>
        /// Ribbon has run out of color panels.
        /// </summary>
        PrinterErrorRibbonOut = 43,
        /// <summary>
        /// This error indicates that the printer's ribbon sense is not properly initialized.
        /// </summary>
        PrinterErrorRibbonInvalid1 = 48,
        /// <summary>
        /// This error indicates that the printer's ribbon sense is not  properly initialized.
        /// </summary>
        PrinterErrorRibbonInvalid2 = 49,
        /// <summary>
        /// This error indicates that the printer's ribbon sense is not  properly initialized.
        /// </summary>
        PrinterErrorRibbonInvalid3 = 50,
        /// <summary>
        /// No ribbon is installed.
        /// </summary>
        PrinterErrorRibbonNone = 42,
        /// <summary>
        /// Error transferring ribbon RF data.
        /// </summary>
        PrinterErrorRibbonRFID = 40,
        /// <summary>
        /// This ribbon type is not authorized for use in this printer.
        /// </summary>
        PrinterErrorRibbonSecure = 47,
        /// <summary>
        /// A ribbon sensor has failed.
        /// </summary>
        PrinterErrorRibbonSensor = 45,
        /// <summary>
        /// The printer has automatic ribbon detection enabled but
        /// couldn't read the type of ribbon installed.
        /// </summary>
        PrinterErrorRibbonType = 41,
        /// <summary>
        /// Generic ribbon error.
        /// </summary>
        PrinterErrorRibbon = 51,
        /// <summary>
        /// Generic film error.
        /// </summary>
        PrinterErrorFilm = 135,
        /// <summary>
        /// Film has snapped or is not inserted in the printer.
        /// </summary>
        PrinterErrorFilmNone = 132,
        /// <summary>
        /// The film roll is empty.
        /// </summary>
        PrinterErrorFilmOut = 130,
        /// <summary>
        /// A film sensor has failed.
        /// </summary>
        PrinterErrorFilmSensor = 131,
        /// <summary>
        /// This film type is not authorized for use in this printer.
        /// </summary>
        PrinterErrorFilmSecure = 134,
        /// <summary>
        /// The printer has automatic film detection enabled but could not read the type of film installed.
        /// </summary>
        PrinterErrorFilmType = 133,
        /// <summary>
        /// Unknown error.
        /// </summary>
        PrinterErrorUnknown = -1, 
        /// <summary>
        /// Invalid program flow.
        /// </summary>
        PrinterErrorInvalidProgramFlow = 200,
        /// <summary>
        /// Printer cannot perform the requested operation because of a problem with the printer head mechanism.
        /// The head cannot move into position or get to the home sensor with the stepper motor.
        /// </summary>
        PrinterErrorHeadLift = 90
    }

    /// <summary>
    /// Specifies the current printer status. 
    /// PrinterStatus lets you know about the different states of the printer. Use this function to get the 
    /// detailed status of the printer. The "Low" status warnings provide useful situational information; 
    /// use these as a way to automatically trigger low-supply alerts to maintenance staff. If you want to report 
    /// messages to the card issuance station, use PrinterError. Added, v2.0
    /// </summary>
    public enum PrinterStatus
    {
        /// <summary>
        /// Printer status unknown.
        /// </summary>
        PrinterStatusUnknown = -1,
        /// <summary>
        /// The printer cover is open. 
        /// </summary>
        PrinterStatusCoverOpen = 0,
        /// <summary>
        /// The printer needs to be cleaned before issuing more cards.
        /// </summary>
        PrinterStatusCleanPrinter = 1,
        /// <summary>
        /// The ribbon is near empty.
        /// </summary>
        PrinterStatusRibbonLow = 2,
        /// <summary>
        /// The film roll is almost empty.
        /// </summary>
        PrinterStatusFilmLow = 3,
        /// <summary>
        /// The laminate roll is near empty.
        /// </summary>
        PrinterStatusLaminateLow = 4
    }


    /// <summary>
    /// Indicates which button on the printer is to be pressed.
    /// </summary>
    public enum SimulateButtonPress
    {
        /// <summary>
        /// The left button.
        /// </summary>
        Left = 0,
        /// <summary>
        /// The middle button.
        /// </summary>
        Middle = 1,
        /// <summary>
        /// The right button.
        /// </summary>
        Right = 2,
        /// <summary>
        /// The up arrow key.
        /// </summary>
        Up = 3,
        /// <summary>
        /// The down arrow key.
        /// </summary>
        Down = 4,
        /// <summary>
        /// The cancel button.
        /// </summary>
        Cancel = 5
    }

    /// <summary>
    /// Specifies the printer device station. For some devices, if the station is not supported, the function 
    /// returns NotSupported. Use this function to identify the station to query. 
    /// </summary>
    public enum Station
    {
        /// <summary>
        /// The Exit Station.
        /// </summary>
        Eject = 0,
        /// <summary>
        /// The Reject Station.
        /// </summary>
        Reject = 1,
        /// <summary>
        /// The Smart Card Station.
        /// </summary>
        SmartCard = 2,
        /// <summary>
        /// The Proximity Card Station.
        /// </summary>
        Proximity = 3,
        /// <summary>
        /// The iClass Card Station.
        /// </summary>
        iCLASS = 4,
        /// <summary>
        /// The MIFARE Card Station.
        /// </summary>
        MIFARE = 5,
        /// <summary>
        /// The Magnetic Stripe Station.
        /// </summary>
        Magnetic = 6
    }

    /// <summary>
    /// Specifies whether the printer station indicated contains a card. Values include indeterminate, card not present, card present. Added, v2.0.
    /// </summary>
    public enum StationStatus
    {
        /// <summary>
        /// Failure to determine station status or unsupported station request.
        /// </summary>
        StationNotSupported = -1,
        /// <summary>
        /// No card is at this station.
        /// </summary>
        CardNotPresent = 0,
        /// <summary>
        /// There is a card at this station.
        /// </summary>
        CardPresent = 1,
        /// <summary>
        /// A card is loading.
        /// </summary>
        CardLoading = 2,
        /// <summary>
        /// A read command is pending.
        /// </summary>
        CardReading = 3,
        /// <summary>
        /// A write command is pending.
        /// </summary>
        CardWriting = 4,
        /// <summary>
        /// Card is transferring to Eject.
        /// </summary>
        CardEjecting = 5,
        /// <summary>
        /// Station is in error or an error occurred during some not-otherwise-defined process.
        /// </summary>
        Error = 6,
        /// <summary>
        /// Last read operation failed.
        /// </summary>
        ErrorRead = 7,
        /// <summary>
        /// Last write operation failed.
        /// </summary>
        ErrorWrite = 8,
        /// <summary>
        /// Last load operation failed.
        /// </summary>
        ErrorLoad = 9,
        /// <summary>
        /// Last card eject operation failed.
        /// </summary>
        ErrorEject = 10
    }

}
