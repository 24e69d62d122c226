using System;
using RALSARO.ComDrvS7V6_Net;

namespace RALSARO.ComDrvS7V6_Net
{
    public class ComDrvS7V6 : IDisposable
    {
        /// <summary>
        /// Error constants
        /// </summary>
        public enum COMDRVS7_ERROR_CODE
        {
            /// <summary>
            /// Handle invalid
            /// </summary>
            ERROR_HANDLE_INVALID = 733,
            /// <summary>
            /// Handle already valid
            /// </summary>
            ERROR_HANDLE_ALREADY_VALID = 734,
            /// <summary>
            /// Error while allocating memory
            /// </summary>
            ERROR_ALLOC_MEMORY = 735
        } ;

        // Private field
        private bool exceptionsBeiFehler;				// indicates, whether exceptions while error occurs shall be thrown
        /// <summary>
        /// This picks the German or English message text in checkHandle and checkThrowException.
        /// </summary>
        private bool meldungenEnglish;					// indicates, whether error messages shall be thrown in english
        /// <summary>
        /// This guards dispose so the native close runs at most once, whether Dispose or the
        /// finalizer comes first.
        /// </summary>
        private bool disposed = false;					// already disposed
        /// <summary>
        /// The value -1 means no connection is open. Every Open method requires it, and every other
        /// driver call requires it to be something else.
        /// </summary>
        private int handle = -1;						// handle for system resources

        #region CTor, Dtor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="CustomerName">customer name for activation (Customer.ini)</param>
        /// <param name="CustomerCity">city name for activation (Customer.ini)</param>
        /// <param name="ActivationKey">activation key (Customer.ini)</param>
        /// <param name="meldungenEnglish">
        /// true  = if an error occurred, the methods return the error messages in English<br/>
        /// false = if an error occurred, the methods return the error messages in German<br/>
        /// </param>
        /// <param name="exceptionsBeiFehler">
        /// true  = if an internal error occurs a C# exception is thrown (an error value is also set in Error) (is permitted only in .NET)<br/>
        /// false = if an internal error occurs no C# exception is thrown, only an error value is set in Error<br/>
        /// </param>
        public ComDrvS7V6(string CustomerName, string CustomerCity, string ActivationKey, bool meldungenEnglish,
            bool exceptionsBeiFehler)
        {
            // Both flags are stored before activation because the failure branch below already
            // depends on exceptionsBeiFehler.
            this.exceptionsBeiFehler = exceptionsBeiFehler;
            this.meldungenEnglish = meldungenEnglish;
            // Activation is attempted when at least one of the three values is non-empty. With all
            // three null or empty it is skipped silently and the object is still created.
            if ((String.IsNullOrEmpty(CustomerName) == false) ||
                (String.IsNullOrEmpty(CustomerCity) == false) ||
                (String.IsNullOrEmpty(ActivationKey) == false))
            {
                // With exceptions disabled, a failed activation leaves no trace here. The
                // constructor returns normally and no error value is kept.
                if (!ComDrvS7V6Wrapper._MPI6_ActivateComDrvS7(CustomerName, CustomerCity, ActivationKey))
                {
                    if (this.exceptionsBeiFehler)
                    {
                        //Freischalten fehlgeschlagen
                        throw new ComDrvS7Exception("Freischalten fehlgeschlagen", 0);
                    }
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serial">serial number for activation (Customer.ini)</param>
        /// <param name="messagesInEnglish">
        /// true  = if an error occurred, the methods return the error messages in English<br/>
        /// false = if an error occurred, the methods return the error messages in German<br/>
        /// </param>
        /// <param name="exceptionsWhenError">
        /// true  = if an internal error occurs a C# exception is thrown (an error value is also set in Error) (is permitted only in .NET)<br/>
        /// false = if an internal error occurs no C# exception is thrown, only an error value is set in Error<br/>
        /// </param>
        public ComDrvS7V6(string serial, bool messagesInEnglish, bool exceptionsWhenError)
        {
            this.exceptionsBeiFehler = exceptionsWhenError;
            this.meldungenEnglish = messagesInEnglish;
            // An empty or null serial skips activation, so the instance is created without a
            // licence call.
            if ((String.IsNullOrEmpty(serial) == false))
            {
                // As in the other constructor, a failure is silent unless exceptions are enabled.
                if (!ComDrvS7V6Wrapper._MPI6_ActivateComDrvS7SerialOnly(serial))
                {
                    if (this.exceptionsBeiFehler)
                    {
                        //Freischalten fehlgeschlagen
                        throw new ComDrvS7Exception("Activation was not successful.", 0);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true, if successfull
        /// </summary>
        /// <param name="CustomerName">customer name for activation (Customer.ini)</param>
        /// <param name="CustomerCity">city name for activation (Customer.ini)</param>
        /// <param name="ActivationKey">activation key (Customer.ini)</param>
        /// <returns>true  = if successful</returns>
        public bool MPI6_Activate(string CustomerName, string CustomerCity, string ActivationKey)
        {
            // All three values null or empty gives false without calling the driver. A caller
            // cannot tell this apart from a failed activation, and it never throws even with
            // exceptions enabled.
            if ((String.IsNullOrEmpty(CustomerName) == false) ||
                (String.IsNullOrEmpty(CustomerCity) == false) ||
                (String.IsNullOrEmpty(ActivationKey) == false))
            {
                // A driver failure throws when exceptions are enabled and otherwise returns false.
                if (!ComDrvS7V6Wrapper._MPI6_ActivateComDrvS7(CustomerName, CustomerCity, ActivationKey))
                {
                    if (this.exceptionsBeiFehler)
                    {
                        //Activation was not successful
                        throw new ComDrvS7Exception("Activation was not successful.", 0);
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true, if successfull
        /// </summary>
        /// <param name="serial">serial number for activation (Customer.ini)</param>
        /// <returns></returns>
        public bool MPI6_ActivateSerialOnly(string serial)
        {
            // A null or empty serial returns false without calling the driver and without
            // throwing.
            if ((String.IsNullOrEmpty(serial) == false))
            {
                // A driver failure throws when exceptions are enabled and otherwise returns false.
                if (!ComDrvS7V6Wrapper._MPI6_ActivateComDrvS7SerialOnly(serial))
                {
                    if (this.exceptionsBeiFehler)
                    {
                        //Activation was not successful
                        throw new ComDrvS7Exception("Activation was not successful.", 0);
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ComDrvS7V6()
        {
            // The finalizer only runs if Dispose was not called, because Dispose suppresses it. It
            // closes a connection the caller left open.
            dispose(false);
        }

        #endregion CTor, Dtor

        #region private methods

        /// <summary>
        /// Returns true, if the handle is valid
        /// </summary>
        /// <param name="gueltigErwartet"></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        private bool checkHandle(bool gueltigErwartet, out UInt16 Error)
        {
            // Error must be assigned before any return because it is an out parameter. It stays 0
            // on the success path.
            Error = 0;

            // The handle is open when it is not -1, so this is true exactly when the state differs
            // from what the caller expects. With gueltigErwartet = true and handle = -1 it is true
            // (not open yet); with gueltigErwartet = false and handle = 5 it is also true (already
            // open). The other two combinations skip to the success path.
            if ((handle == -1) == gueltigErwartet)
            {
                string errorstring;
                // The message language follows the flag given to the constructor. The numeric code
                // is the same for both languages, so callers that branch on Error need not care
                // about the language.
                if (meldungenEnglish == false)
                {
                    if (gueltigErwartet == true)
                    {
                        errorstring = "Kommunikation ist noch nicht eingeleitet";
                        Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_HANDLE_INVALID;
                    }
                    else
                    {
                        errorstring = "Kommunikation ist bereits eingeleitet";
                        Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_HANDLE_ALREADY_VALID;
                    }
                }
                else
                {
                    if (gueltigErwartet == true)
                    {
                        errorstring = "Communication needs to be established first";
                        Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_HANDLE_INVALID;
                    }
                    else
                    {
                        errorstring = "Communication is already established";
                        Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_HANDLE_ALREADY_VALID;
                    }
                }
                // This throws only when the instance was built with exceptions enabled. Otherwise
                // the caller gets false and reads Error, which is 733 or 734 as set above.
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception(errorstring, 0);
                }
                return false;
            }
            Error = 0;
            return true;
        }

        /// <summary>
        /// Throws an exception
        /// </summary>
        /// <param name="Error"></param>
        private void checkThrowException(UInt16 Error)
        {
            // Nothing happens unless exceptions are enabled. In return-code mode the caller relies
            // only on the bool result and Error.
            if (this.exceptionsBeiFehler)
            {
                String ErrorString;

                // The buffer has room for 255 characters of message text from the driver.
                System.Text.StringBuilder ErrorSB = new System.Text.StringBuilder(255);
                bool retval;
                if (meldungenEnglish == false)
                {
                    // The lookup uses the current handle, which can be -1 when no connection is
                    // open, such as after a failed Open or a close.
                    retval = ComDrvS7V6Wrapper._MPI_A_GetDLLError(handle, ErrorSB, Error);
                }
                else
                {
                    retval = ComDrvS7V6Wrapper._MPI_A_GetDLLErrorEng(handle, ErrorSB, Error);
                }
                // If the driver cannot translate the code, the message falls back to the bare
                // number, for example "Error Code 735".
                if (retval == true)
                {
                    ErrorString = ErrorSB.ToString();
                }
                else
                {
                    ErrorString = "Error Code " + Error;
                }
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception(ErrorString, Error);
                }
            }
        }

        /// <summary>
        /// Disposes the instance
        /// </summary>
        /// <param name="disposing"></param>
        private void dispose(bool disposing)
        {
            // if not disposed already
            if (!disposed)
            {
                if (handle != -1)
                {
                    UInt16 Error;
                    // The handle is copied and cleared before the native close. Any later call on
                    // this instance then fails checkHandle instead of reusing a handle that is
                    // being torn down, even if the close itself does not return normally.
                    int HandleBevorClose = handle;
                    handle = -1;
                    // The close result and its Error are ignored here. Dispose and the finalizer
                    // have no way to report them.
                    ComDrvS7V6Wrapper._MPI6_CloseCommunication(HandleBevorClose, out Error);
                    handle = -1;
                }
                // disposed is set whether or not a connection was open, so a second Dispose or the
                // later finalizer does nothing.
                disposed = true;
            }
        }
        #endregion private methods

        #region public methods

        #region 1 : MPI Connections

        /// <summary>
        /// Establishes the MPI_DP connection tablel, true, if successfull
        /// </summary>
        /// <param name="ComNr">
        /// If too few COM interfaces are available, a message is displayed and the method returns true without establishing an actual connection<br/>
        /// Value range: 1-128
        /// </param>
        /// <param name="BaudRate">
        /// Valid value for BaudRate: 2400, 9600, 19200, 187500 <br/>
        /// </param>
        /// <param name="PGAddress">
        /// The address that the programming device and current HMIs always take (address 6).<br/>
        /// Value range: [0, 125] <br/>
        /// </param>
        /// <param name="HighestAddress">
        /// Network is searched for other MPI nodes (PLC) up to the specified address.<br/>
        /// Value range: [1,126] Recommended value: 31 <br/>
        /// </param>
        /// <param name="ComWasAlreadyUsed">
        /// Was the serial COM interface already initialized with another transfer rate.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenRS232(int ComNr, int BaudRate, byte PGAddress, byte HighestAddress, out bool ComWasAlreadyUsed, out UInt16 Error)
        {
            bool retval = false;

            // Opening is only allowed while no handle is held. A second open on the same instance
            // fails with 734 until MPI6_CloseCommunication or Dispose clears it.
            if (!checkHandle(false, out Error))
            {
                // ComWasAlreadyUsed is an out parameter, so it has to be set on this early return
                // too.
                ComWasAlreadyUsed = false;
                return retval;
            }
            // The driver writes the new handle straight into the field. Every later call on this
            // instance uses it.
            retval = ComDrvS7V6Wrapper._MPI6_OpenRS232(out handle, ComNr, BaudRate, PGAddress, HighestAddress, out ComWasAlreadyUsed, out Error);

            // Error is only interpreted on failure. The exception, when enabled, carries the
            // driver's code and its translated text.
            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }

        /// <summary>
        /// Establishes the MPI_net connection table, true, if sucessful.
        /// </summary>
        /// <param name="IPAddress">IP Address "n.n.n.n" of the PLC<br/></param>
        /// <param name="PGAddress">The address that the programming device and current HMIs always take (address 6).<br/>
        /// Wertebereich: [0, 125] <br/></param>
        /// <param name="HighestAddress">Network is searched for other MPI nodes (PLC) up to the specified address.<br/>
        /// Value range: [1,126] Recommended value: 31 <br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>

        public bool MPI6_OpenNetLink(String IPAddress, byte PGAddress, byte HighestAddress, out UInt16 Error)
        {
            bool retval = false;

            // Like every Open method, this is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }

            // On success the field holds the driver handle and the instance counts as open.
            retval = ComDrvS7V6Wrapper._MPI6_OpenNetLink(out handle, IPAddress, PGAddress, HighestAddress, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }

        /// <summary>
        ///  Establishes a connection to an NetLink PRO via TCPIP.
        /// </summary>
        /// <param name="IPAddressStr">
        /// IP Address "n.n.n.n" of the NetLink PRO
        /// </param>
        /// <param name="PGAddress">
        /// Own address in the MPI<br/>
        /// Value range: [0, 125] <br/>
        /// </param>
        /// <param name="HighestAddress">
        /// Search range in network for other MPI nodes (PLC) up to specified address.<br/>
        /// Value range: [1,126] Recommended value: 31 <br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_Open_NetLinkPro_TCP_AutoBaud(String IPAddressStr, byte PGAddress, byte HighestAddress, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }
            // The driver writes the handle into the field directly.
            retval = ComDrvS7V6Wrapper._MPI6_Open_NetLinkPro_TCP_AutoBaud(out handle, IPAddressStr, PGAddress, HighestAddress, out Error);
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// This function is used to open a connection to an NetLinkPRO or an NetLink module via TCPIP.
        /// This establishes the TCPIP connection to the NetLinkPRO or NetlinkModule. When creating the connection, the baudrate 187.5kBaud is set first.<br/>
        /// There are 8 different "natural" baudrates that can be used in the MPI net (12kBaud, 45.45kBaud, 93.75kBaud, 187.5kBaud, 500kBaud, 1.5MBaud, 3MBaud or 6MBaud).<br/>
        /// These baudrates in the MPI net and the Profibus DP net are supported. Since Profibus DP baudrates can exceed MPI baudrate 12MBaud, consider the order option when<br/>
        /// selecting the baudrate. The baudrate supported by the PLC is used when using Profibus.<br/>
        /// If the connection cannot be established at this baudrate, the next faster baudrate is automatically set until 12MBaud or the, indicated as option, maximum Profibus baudrate are reached.<br/>
        /// </summary>
        /// <param name="IPAddressStr">
        /// IP-Address "n.n.n.n" of NetLinkPRO
        /// </param>
        /// <param name="PGAddress">
        /// Own address in the bus,
        /// Value range: [0, 125] <br/>
        /// </param>
        /// <param name="HighestAddress">
        /// Search range in network for other MPI nodes (PLC) up to specified address.<br/>
        /// Value range: [1,126] Recommended value: 31 <br/>
        /// </param>
        /// <param name="IsProfibusDP">
        /// true, if connection is established via Profibus DP.<br/>
        /// false, if connection is established via MPI.<br/>
        /// Setting this correctly is necessary if Profibus tranfer rates are operated and must be configured one time for 12MBaud, too.<br/>
        /// </param>
        /// <param name="BaudrateUsed">
        /// Indicates the desired baudrate. <br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_Open_NetLinkPro_TCP_SelectBaud(String IPAddressStr, byte PGAddress, byte HighestAddress, bool IsProfibusDP, ComDrvS7V6Wrapper.VorgabeBaudrate BaudrateUsed, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }
            // The baud choice is passed through unchanged. Its enum type belongs to
            // ComDrvS7V6Wrapper.
            retval = ComDrvS7V6Wrapper._MPI6_Open_NetLinkPro_TCP_SelectBaud(out handle, IPAddressStr, PGAddress, HighestAddress, IsProfibusDP, BaudrateUsed, out Error);
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Establishes the TCP/IP connection table for S7-200 PLC.
        /// </summary>
        /// <param name="IPAddress">IP Address "n.n.n.n" of the PLC </param>
        /// <param name="PlcSlotNr">Always 0.<br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIp(String IPAddress, int PlcSlotNr, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }

            // PlcSlotNr is passed to the driver as given, with no range check here.
            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIp(out handle, IPAddress, PlcSlotNr, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }

        /// <summary>
        /// Establishes the TCP/IP connection table for S7-1200 PLC.
        /// </summary>
        /// <param name="IPAddress">
        /// IP-Address "n.n.n.n" of the Plc
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIp_S71200(String IPAddress, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }

            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIp_S71200(out handle, IPAddress, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }

        /// <summary>
        /// Establishes TCP/IP connection table for S7-1500 PLC.
        /// </summary>
        /// <param name="IPAddress">
        /// IP-Address "n.n.n.n" of the PLC
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIp_S71500(String IPAddress, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }

            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIp_S71500(out handle, IPAddress, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }

        /// <summary>
        /// Establishes the TCP/IP connection table for S7-1500 PLCs.
        /// </summary>
        /// <param name="IPAddress">
        /// IP-Address "n.n.n.n" of the PLC
        /// </param>
        /// <param name="IPAddressNetworkAdapter">
        /// IP-Address "n.n.n.n" of the LAN-Netwerkadapter, of the Computer<br/>
        /// Special case: Address [0] causes an Autobind which enables the user to connect to the gateway port but not to the first port for communication with the controller<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIp_S71500Ext(String IPAddress, String IPAddressNetworkAdapter, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }

            // Both address strings are passed to the driver unparsed, so format errors show up
            // only as a driver Error.
            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIp_S71500Ext(out handle, IPAddress, IPAddressNetworkAdapter, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }
        /// <summary>
        /// Establishes the TCP/IP connection table for S7-1500 PLCs.
        /// </summary>
        /// <param name="IPAddress">
        /// IP-Address "n.n.n.n" of the PLC
        /// </param>
        /// <param name="PortAddress">
        /// Necessary setting: Port Address under which the SIMATIC_S7_PROTOCOL_SUITE is active, mostly 102.
        /// </param>
        /// <param name="IPAddressNetworkAdapter">
        /// IP-Address "n.n.n.n" of the LAN-Netwerkadapter, of the Computer<br/>
        /// Special case: Address [0] causes an Autobind which enables the user to connect to the gateway port but not to the first port for communication with the controller<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIp_S71500Ext_2(String IPAddress, UInt16 PortAddress, String IPAddressNetworkAdapter, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }

            // PortAddress is passed as given, and no default is applied here.
            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIp_S71500Ext_2(out handle, IPAddress, PortAddress, IPAddressNetworkAdapter, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }

        /// <summary>
        /// This function is used to open a connection to an third party Profibus NET card<br/>
        /// </summary>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_Open_SimaticNet(out UInt16 Error)
        {
            bool retval = false;
            
            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }

            // The driver fills the handle field on this path too.
            retval = ComDrvS7V6Wrapper._MPI6_Open_SimaticNet(out handle, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;


        }

        /// <summary>
        /// Gets the field of the active nodes
        /// </summary>
        /// <param name="Addresses">
        /// Array of addresses, data space must be created in user program and must be >= 128 Bytes before producing function.<br/>
        /// </param>
        /// <param name="countAddresses">
        /// Valid address field size (number of entries with valid node address).<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetAccessibleNodes(out int[] Addresses, out int countAddresses, out UInt16 Error)
        {
            // The buffer is always 128 entries, the size the driver contract asks for. Only the
            // first countAddresses entries are meaningful.
            int[] _Addresses = new int[128];
            // The out values are set before the handle check so that every return path, including
            // the early one, hands back a defined array and a count of 0.
            countAddresses = 0;
            Addresses = _Addresses;
            bool retval = false;

            // This needs an open connection, unlike the Open methods, which need the opposite.
            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // The driver fills the array in place, and countAddresses tells how many leading
            // entries it wrote.
            retval = ComDrvS7V6Wrapper._MPI6_GetAccessibleNodes(handle, _Addresses, out countAddresses, out Error);
            // The same array instance is returned whether the call succeeded or not.
            Addresses = _Addresses;
            if (retval == false)
            {
                checkThrowException(Error);
            }


            return retval;
        }

        /// <summary>
        /// Sets the routing parameters for connections. This can be routed networks or integrated networks.<br/>
        /// </summary>
        /// <param name="TargetSlotNr">
        /// Normally 2. Set to 0 for PLC_220 or when using S7 200 components via the Teleservice gateway (TS Adapter IE)<br/>
        /// </param>
        /// <param name="TargetRackNr">
        /// When overloading the PLCs S7-300/400, use value 0. The S7-400 selects the appropriate rack for accessing the specified connection slot.<br/>
        /// </param>
        /// <param name="TargetMPI_DP_Address">
        /// MPI or Profibus address of target system. When operating the NetLink-PRO products as DP or MPI node, this parameter defines the MPI or Profibus address under which the NetLink-PRO product<br/>
        /// can be accessed as routing network.<br/>
        /// </param>
        /// <param name="TargetIPAddressStr">
        /// IP address of the target system which can be e.g. a NetLink-PRO, the 1st interface of a S7<!-- Page 532--> NetLink module or a PLC_S71500 system.<br/>
        /// </param>
        /// <param name="TargetSubnetID_High">
        /// Only for PLC_S71500. Set to 0x0000.<br/>
        /// </param>
        /// <param name="TargetSubnetID_Low">
        /// Only for PLC_S71500. Set to 0x0000.<br/>
        /// </param>
        /// <param name="TargetNetIsMPI_DP_Net">
        /// true: Target Net is an integrated MPI or Profibus DP network which supports routing.<br/>
        /// false: Target Net is a routing network.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_SetRoutingData(Byte TargetSlotNr, Byte TargetRackNr, Byte TargetMPI_DP_Address, String TargetIPAddressStr, UInt16 TargetSubnetID_High, UInt16 TargetSubnetID_Low, Byte TargetNetIsMPI_DP_Net, out UInt16 Error)
        {
            bool retval = false;

            // Routing data can only be set on an open handle.
            if (!checkHandle(true, out Error))
            {
                return retval;
            }

            // TargetNetIsMPI_DP_Net is a byte here, and its value is passed unchanged to the
            // driver.
            retval = ComDrvS7V6Wrapper._MPI6_SetRoutingData(handle, TargetSlotNr, TargetRackNr, TargetMPI_DP_Address, TargetIPAddressStr, TargetSubnetID_High, TargetSubnetID_Low, TargetNetIsMPI_DP_Net, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Connect the target system, which is configured by MPI6_SetRoutingData.<br/>
        /// </summary>
        /// <param name="PlcAddress">
        /// MPI or Profibus address of target system. This address is configured when hardware is configured.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_ConnectToPLCRouting(Byte PlcAddress, out UInt16 Error)
        {
            bool retval = false;

            // This needs an open handle, which normally carries routing data set by
            // MPI6_SetRoutingData.
            if (!checkHandle(true, out Error))
            {
                return retval;
            }

            retval = ComDrvS7V6Wrapper._MPI6_ConnectToPLCRouting(handle, PlcAddress, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }
        
        /// <summary>
        /// Sets pause between read and write individual requests in milliseconds<br/>
        /// Giving a delay in milliseconds between two requests contributes to reducing the PLC load.<br/>
        /// </summary>
        /// <param name="DelayInMs">Delay in ms</param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_SetReadWriteDelayInMs(UInt16 DelayInMs, out UInt16 Error)
        {
            bool retval = false;

            // This needs an open handle. The delay applies to that connection.
            if (!checkHandle(true, out Error))
            {
                return retval;
            }

            retval = ComDrvS7V6Wrapper._MPI6_SetReadWriteDelayInMs(handle, DelayInMs, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;

        }

        /// <summary>
        /// Establish communication to the PLC
        /// </summary>
        /// <param name="PlcAddress">
        /// MPI address of the PLC, is checked again, because: <br/>
        /// MMC may have changed the node address from the PLC.<br/>
        /// There is only one chance to connect to one other node in the net as the active node taki 
        ///  be in a unique address. Checking the address makes sure that it stills exists.    
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_ConnectToPLC(Byte PlcAddress, out UInt16 Error)
        {
            bool retval = false;

            // This needs an open handle from one of the Open methods.
            if (!checkHandle(true, out Error))
            {
                return retval;
            }

            retval = ComDrvS7V6Wrapper._MPI6_ConnectToPLC(handle, PlcAddress, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }

        /// <summary>
        /// This is used to establish a direct connection to an S7-PLC via serial interface (without MPI bus)<br/>
        /// PC_ComNr sets the serial interface.
        /// </summary>
        /// <param name="PlcAddress">
        /// MPI address of the PLC<br/>
        /// Value range: [2, 125] Recommended value: 2 <br/>
        /// </param>
        /// <param name="PlcSlotNr">
        /// PlcSlotNr of the PLC<br/>
        /// S7-200 PLC: 0 <br/>
        /// S7-300 PLC normally: 2 <br/>
        /// S7-400/1200 PLC normally: 1 <br/>
        /// S7-1500 PLC: 0 <br/>
        /// </param>
        /// <param name="PlcRackNr">
        /// PlcRackNr of the PLC<br/>
        ///  S7-200 PLC normally: 0 <br/>
        /// S7-300 PLC normally: 0 <br/>
        /// S7-400 PLC: If the value is not equal to 0 and no PLC with this value is found, an error is returned. The value 0 functions generally<br/>
        /// S7-1200 PLC normally: 0 <br/>
        /// S7-1500 PLC normally: 0 <br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_ConnectToPLCRs232Ext(Byte PlcAddress, int PlcSlotNr, int PlcRackNr, out UInt16 Error)
        {
            bool retval = false;

            // This needs an open handle.
            if (!checkHandle(true, out Error))
            {
                return retval;
            }

            // Slot and rack are passed unchecked. The accepted values depend on the PLC family, as
            // the summary lists.
            retval = ComDrvS7V6Wrapper._MPI6_ConnectToPLCRs232Ext(handle, PlcAddress, PlcSlotNr, PlcRackNr, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Close the communication.
        /// 
        /// If the COM interface is lost during the first initialization, no error value (MPI6_ERROR_NO) is returned.<br/>
        /// </summary>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_CloseCommunication(out UInt16 Error)
        {
            bool retval = false;
            Error = 0;

            // Closing when nothing is open counts as success, with Error 0, and no native call is
            // made. Calling this twice is therefore harmless.
            if (handle == -1)
            {
                return true;
            }
            // As in dispose, the handle is cleared before the native close. After this method the
            // instance is always in the not-open state, whatever the close returns, so a new Open
            // call is allowed.
            int HandleBevorClose = handle;
            handle = -1;
            Error = 0;

            // A managed exception from the native close is swallowed. retval then stays false and
            // Error stays 0, so the failure is still reported below as code 0.
            try
            {
                retval = ComDrvS7V6Wrapper._MPI6_CloseCommunication(HandleBevorClose, out Error);
            }
            catch (Exception)
            { }

            // With exceptions enabled, a failed close throws even though the handle has already
            // been cleared. The connection counts as closed either way.
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }
        #endregion 1 : MPI-Verbindungen

        #region 2 : PLC read/write

        /// <summary>
        /// Opens a trace file in Borland error file format. 
        /// </summary>
        /// <returns></returns>
        public int MPI6_TraceFileOeffnen()
        {
            UInt16 Error = 0;
            // The local Error is discarded. On a closed handle this returns 0, or throws when
            // exceptions are enabled.
            if (!checkHandle(true, out Error))
            {
                return 0;
            }
            // The driver's int result is returned as is, with no translation to bool or Error.
            return ComDrvS7V6Wrapper._MPI6_TraceFileOeffnen(handle);
        }

        /// <summary>
        /// Closes the trace file in Borland error format. From here on only those operations are included in the trace file where the trace information has been explicitly switched on by using _MPI6_TraceFileOeffnen. 
        /// </summary>
        /// <returns></returns>
        public int MPI6_TraceFileSchliessen()
        {
            UInt16 Error = 0;
            // On a closed handle this returns 0, or throws when exceptions are enabled.
            if (!checkHandle(true, out Error))
            {
                return 0;
            }
            return ComDrvS7V6Wrapper._MPI6_TraceFileSchliessen(handle);
        }

        /// <summary>
        /// Reads a byte array from PLC.<br/>
        /// The prerequisite is that the caller uses an array with at least wCountBytes elements.<br/>
        /// </summary>
        /// <param name="operand">Area in PLC: <br/>
        /// 1= Inputs (E) <br/>
        /// 2= Outputs (A) <br/>
        /// 3= Bit Memory (M) <br/>
        /// 4= Data Object (DB) <br/>
        /// 5= Instance Data Object (DI) <br/>
        /// 6= Local Memory (L) <br/>
        /// 7= Local Memory of the higher priority execution level (V) <br/>
        /// </param>
        /// <param name="wAddress">Start address for reading (offset value for DB if DBNR &lt;&gt; 0)<br/>
        /// </param>
        /// <param name="byteBufferPtr">Where to store the data read.<br/>
        /// </param>
        /// <param name="wCountBytes">How many bytes are to be read?<br/>
        /// </param>
        /// <param name="wDBNR">Only value range [0, 126] Only E, A, M if wDBNR == 0.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_ReadByte(byte operand, UInt16 wAddress, out byte[] byteBufferPtr, UInt16 wCountBytes, UInt16 wDBNR, out UInt16 Error)
        {
            byte[] _byteBufferPtr = null;
            try
            {
                // The buffer is created here with exactly wCountBytes elements, so the caller does
                // not size it. A count of 0 gives an empty array.
                _byteBufferPtr = new byte[wCountBytes];
            }
            catch (Exception)
            {
                // Allocation failure throws when exceptions are enabled. Otherwise it returns
                // false with code 735 and a null buffer.
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_ReadByte: Exception while allocating data!", 0);
                }
                byteBufferPtr = null;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;
            // The handle is checked after allocation, so a closed connection still returns a
            // zero-filled buffer of the requested size.
            if (!checkHandle(true, out Error))
            {
                byteBufferPtr = _byteBufferPtr;
                return retval;
            }
            // The driver fills the array in place. It is handed back even on failure, so its
            // contents then may be partly written or still zero.
            retval = ComDrvS7V6Wrapper._MPI6_ReadByte(handle, operand, wAddress, _byteBufferPtr, wCountBytes, wDBNR, out Error);
            byteBufferPtr = _byteBufferPtr;
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Reads a word array from PLC.<br/>
        /// The prerequisite is that the caller uses an array with at least wCountWord elements.<br/>
        /// </summary>
        /// <param name="operand">Area in PLC: <br/>
        /// 1= Inputs (E) <br/>
        /// 2= Outputs (A) <br/>
        /// 3= Bit Memory (M) <br/>
        /// 4= Data Object (DB) <br/>
        /// 5= Instance Data Object (DI) <br/>
        /// 6= Local Memory (L) <br/>
        /// 7= Local Memory of the higher priority execution level (V) <br/>
        /// </param>
        /// <param name="wAddress">Start address for reading (offset value for DB if DBNR &lt;&gt; 0)<br/>
        /// </param>
        /// <param name="wordBufferPtr">Where to store the data read.<br/>
        /// </param>
        /// <param name="wCountWord">How many words are to be read?<br/>
        /// </param>
        /// <param name="wDBNR">Only value range [0, 126] Only for E, A, M if wDBNR == 0.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_ReadWord(byte operand, UInt16 wAddress, out UInt16[] wordBufferPtr, UInt16 wCountWord, UInt16 wDBNR, out UInt16 Error)
        {
            UInt16[] _wordBufferPtr = null;

            try
            {
                // The buffer holds wCountWord 16-bit elements. A count of 0 gives an empty array.
                _wordBufferPtr = new UInt16[wCountWord];
            }
            catch (Exception)
            {
                // Allocation failure gives code 735 and a null buffer when exceptions are
                // disabled.
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_ReadWord: Exception while allocating data!", 0);
                }
                wordBufferPtr = null;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;

            // On a closed connection a zero-filled buffer of the requested size is still returned.
            if (!checkHandle(true, out Error))
            {
                wordBufferPtr = _wordBufferPtr;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_ReadWord(handle, operand, wAddress, _wordBufferPtr, wCountWord, wDBNR, out Error);
            wordBufferPtr = _wordBufferPtr;
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Reads a word array from PLC.<br/>
        /// The prerequisite is that the caller uses an array with at least wCountTimer elements.<br/>
        /// </summary>
        /// <param name="wAddress">
        /// Start address for reading<br/></param>
        /// <param name="wordBufferPtr">
        /// Where to store the data read.<br/></param>
        /// <param name="wCountTimer">
        /// How many words are to be read?<br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_ReadTimer(UInt16 wAddress, out UInt16[] wordBufferPtr, UInt16 wCountTimer, out UInt16 Error)
        {
            UInt16[] _wordBufferPtr = null;
            try
            {
                // The buffer holds wCountTimer elements, one 16-bit word per timer.
                _wordBufferPtr = new UInt16[wCountTimer];
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_ReadTimer: Exception while allocating data!", 0);
                }
                wordBufferPtr = null;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;

            // On a closed connection a zero-filled buffer of the requested size is still returned.
            if (!checkHandle(true, out Error))
            {
                wordBufferPtr = _wordBufferPtr;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_ReadTimer(handle, wAddress, _wordBufferPtr, wCountTimer, out Error);
            wordBufferPtr = _wordBufferPtr;
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }


        /// <summary>
        /// Reads a word array from PLC.<br/>
        /// The prerequisite is that the caller uses an array with at least wCountCounter elements.<br/>
        /// </summary>
        /// <param name="wAddress">Start address for reading<br/>
        /// </param>
        /// <param name="wordBufferPtr">Where to store the data read.<br/>
        /// </param>
        /// <param name="wCountCounter">How many words are to be read?<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_ReadCounter(UInt16 wAddress, out UInt16[] wordBufferPtr, UInt16 wCountCounter, out UInt16 Error)
        {
            UInt16[] _wordBufferPtr = null;

            try
            {
                // The buffer holds wCountCounter elements, one 16-bit word per counter.
                _wordBufferPtr = new UInt16[wCountCounter];
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_ReadCounter: Exception while allocating data!", 0);
                }
                wordBufferPtr = null;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;

            // On a closed connection a zero-filled buffer of the requested size is still returned.
            if (!checkHandle(true, out Error))
            {
                wordBufferPtr = _wordBufferPtr;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_ReadCounter(handle, wAddress, _wordBufferPtr, wCountCounter, out Error);
            wordBufferPtr = _wordBufferPtr;
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Reads a double word array from PLC.<br/>
        /// The prerequisite is that the caller uses an array with at least wCountDword elements.<br/>
        /// </summary>
        /// <param name="operand">Area in PLC: <br/>
        /// 1= Inputs (E) <br/>
        /// 2= Outputs (A) <br/>
        /// 3= Bit Memory (M) <br/>
        /// 4= Data Object (DB) <br/>
        /// 5= Instance Data Object (DI) <br/>
        /// 6= Local Memory (L) <br/>
        /// 7= Local Memory of the higher priority execution level (V) <br/>
        /// </param>
        /// <param name="wAddress">Start address for reading<br/>
        /// </param>
        /// <param name="dwordBufferPtr">Where to store the data read.<br/>
        /// </param>
        /// <param name="wCountDword">How many double words are to be read?<br/>
        /// </param>
        /// <param name="wDBNR">Only value range [0, 126]<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_ReadDword(byte operand, UInt16 wAddress, out UInt32[] dwordBufferPtr, UInt16 wCountDword, UInt16 wDBNR, out UInt16 Error)
        {
            UInt32[] _dwordBufferPtr = null;
            try
            {
                // The buffer holds wCountDword 32-bit elements.
                _dwordBufferPtr = new UInt32[wCountDword];
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_ReadDWord: Exception while allocating data!", 0);
                }
                dwordBufferPtr = null;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;

            // On a closed connection a zero-filled buffer of the requested size is still returned.
            if (!checkHandle(true, out Error))
            {
                dwordBufferPtr = _dwordBufferPtr;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_ReadDword(handle, operand, wAddress, _dwordBufferPtr, wCountDword, wDBNR, out Error);
            dwordBufferPtr = _dwordBufferPtr;
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Write one bit in the PLC.<br/>
        /// No restrictions on address as with mixed write for multiple bits with 16-bit accesses<br/>
        /// </summary>
        /// <param name="operand">Area in PLC: <br/>
        /// 1= Inputs (E) <br/>
        /// 2= Outputs (A) <br/>
        /// 3= Bit Memory (M) <br/>
        /// 4= Data Object (DB) <br/>
        /// 5= Instance Data Object (DI) <br/>
        /// 6= Local Memory (L) <br/>
        /// 7= Local Memory of the higher priority execution level (V) <br/>
        /// </param>
        /// <param name="wByteAddress">Start address for writing<br/>
        /// </param>
        /// <param name="bBitAddress">Writing the bit with this bit address (range: 0-7).<br/>
        /// </param>
        /// <param name="bValue">Depending on the value (TRUE / FALSE), the bit is set or deleted<br/>
        /// </param>
        /// <param name="wDBNR">Only value range [0, 126] Only for E, A, M if wDBNR == 0.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_WriteBit_2(byte operand, UInt16 wByteAddress, byte bBitAddress, byte bValue, UInt16 wDBNR, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // bValue is a byte and is passed unchanged. The bit address range is not checked here.
            retval = ComDrvS7V6Wrapper._MPI6_WriteBit_2(handle, operand, wByteAddress, bBitAddress, bValue, wDBNR, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Write one byte array to the PLC.<br/>
        /// </summary>
        /// <param name="operand">Area in PLC: <br/>
        /// 1= Inputs (E) <br/>
        /// 2= Outputs (A) <br/>
        /// 3= Bit Memory (M) <br/>
        /// 4= Data Object (DB) <br/>
        /// 5= Instance Data Object (DI) <br/>
        /// 6= Local Memory (L) <br/>
        /// 7= Local Memory of the higher priority execution level (V) <br/>
        /// </param>
        /// <param name="wAddress">Start address for writing<br/>
        /// </param>
        /// <param name="byteBufferPtr">Where to store the data read.<br/>
        /// </param>
        /// <param name="wCountBytes">How many Bytes are to stored and written?<br/>
        /// </param>
        /// <param name="wDBNR">Only value range [0, 126]<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_WriteByte(byte operand, UInt16 wAddress, byte[] byteBufferPtr, UInt16 wCountBytes, UInt16 wDBNR, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // The caller's array goes to the driver as is. Its length is not compared with
            // wCountBytes here.
            retval = ComDrvS7V6Wrapper._MPI6_WriteByte(handle, operand, wAddress, byteBufferPtr, wCountBytes, wDBNR, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Write one word array to the the PLC.<br/>
        /// </summary>
        /// <param name="operand">Area in PLC: <br/>
        /// 1= Inputs (E) <br/>
        /// 2= Outputs (A) <br/>
        /// 3= Bit Memory (M) <br/>
        /// 4= Data Object (DB) <br/>
        /// 5= Instance Data Object (DI) <br/>
        /// 6= Local Memory (L) <br/>
        /// 7= Local Memory of the higher priority execution level (V) <br/>
        /// </param>
        /// <param name="wAddress">Start address for reading<br/>
        /// </param>
        /// <param name="wordBufferPtr">Where to store the data read.<br/>
        /// </param>
        /// <param name="wCountWord">How many Words are to stored and written?<br/>
        /// </param>
        /// <param name="wDBNR">Only value range [0, 126]<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_WriteWord(byte operand, UInt16 wAddress, UInt16[] wordBufferPtr, UInt16 wCountWord, UInt16 wDBNR, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // wCountWord is not compared with the array length here.
            retval = ComDrvS7V6Wrapper._MPI6_WriteWord(handle, operand, wAddress, wordBufferPtr, wCountWord, wDBNR, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }


        /// <summary>
        /// Write one word array to the the PLC.<br/>
        /// </summary>
        /// <param name="wAddress">Start address for reading<br/>
        /// </param>
        /// <param name="wordBufferPtr">Where to store the data read.<br/>
        /// </param>
        /// <param name="wCountTimer">How many Words are to stored and written?<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_WriteTimer(UInt16 wAddress, UInt16[] wordBufferPtr, UInt16 wCountTimer, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // wCountTimer is not compared with the array length here.
            retval = ComDrvS7V6Wrapper._MPI6_WriteTimer(handle, wAddress, wordBufferPtr, wCountTimer, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Write one word array to the the PLC. The array has to contain ar least wCountCounter elements!<br/>
        /// </summary>
        /// <param name="wAddress">Start address for reading<br/>
        /// </param>
        /// <param name="wordBufferPtr">Where to store the data read.<br/>
        /// </param>
        /// <param name="wCountCounter">How many Words are to stored and written?<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_WriteCounter(UInt16 wAddress, UInt16[] wordBufferPtr, UInt16 wCountCounter, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // wCountCounter is not compared with the array length here. The summary asks for at
            // least that many elements.
            retval = ComDrvS7V6Wrapper._MPI6_WriteCounter(handle, wAddress, wordBufferPtr, wCountCounter, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Write one double word array to the the PLC.<br/>
        /// </summary>
        /// <param name="operand">Area in PLC: <br/>
        /// 1= Inputs (E) <br/>
        /// 2= Outputs (A) <br/>
        /// 3= Bit Memory (M) <br/>
        /// 4= Data Object (DB) <br/>
        /// 5= Instance Data Object (DI) <br/>
        /// 6= Local Memory (L) <br/>
        /// 7= Local Memory of the higher priority execution level (V) <br/>
        /// </param>
        /// <param name="wAddress">Start address for reading<br/>
        /// </param>
        /// <param name="dwordBufferPtr">Where to store the data read.<br/>
        /// </param>
        /// <param name="wCountDword">How many Words are to stored and written?<br/>
        /// </param>
        /// <param name="wDBNR">Only value range [0, 126]<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_WriteDword(byte operand, UInt16 wAddress, UInt32[] dwordBufferPtr, UInt16 wCountDword, UInt16 wDBNR, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // wCountDword is not compared with the array length here.
            retval = ComDrvS7V6Wrapper._MPI6_WriteDword(handle, operand, wAddress, dwordBufferPtr, wCountDword, wDBNR, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }
        #endregion 2 : PLC read/write

        #region 3 : STEP7-Funktions

        /// <summary>
        /// The protection level is read here, however only for informational purposes because in principle it cannot be changed using this method.<br/>
        /// </summary>
        /// <param name="LevelModeSwitch">
        /// To be specified by PLC, value range: [0,3]<br/>
        /// </param>
        /// <param name="ParameterizedProtectionLevel">
        /// To be specified by PLC, value range: [0,3]<br/>
        /// </param>
        /// <param name="LevelPlc">
        /// Effective protection level to be read from the PLC.<br/>
        /// Value range: [0,3] <br/>
        /// </param>
        /// <param name="ModeSwitchPosition">
        /// Position of the mode selector in the PLC, to be read from her.<br/>
        /// Value range: [0,3] <br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetLevelOfProtection(out UInt16 LevelModeSwitch, out UInt16 ParameterizedProtectionLevel, out UInt16 LevelPlc, out UInt16 ModeSwitchPosition, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                // All four outputs are zeroed on the early return, because out parameters must be
                // assigned.
                LevelModeSwitch = 0;
                ParameterizedProtectionLevel = 0;
                LevelPlc = 0;
                ModeSwitchPosition = 0;
                return retval;
            }
            // The driver fills all four levels directly. Their values are passed through
            // untranslated.
            retval = ComDrvS7V6Wrapper._MPI6_GetLevelOfProtection(handle, out LevelModeSwitch, out ParameterizedProtectionLevel, out LevelPlc, out ModeSwitchPosition, out Error);
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Gets different system limits of the PLC.<br/>
        /// </summary>
        /// <param name="CountByteProcessImageInputs">Size of the process image input in bytes (write)<br/></param>
        /// <param name="CountByteProcessImageOutputs">Size of the process image output in bytes (write)<br/></param>
        /// <param name="CountByteBitMemory">Merkerbereich in Bytes(write) (Bit memory)<br/></param>
        /// <param name="CountTimer">Number of timers (write) <br/></param>
        /// <param name="CountCounter">Number of counters (write) <br/></param>
        /// <param name="CountByteWorkMemory">RAM size (write) <br/></param>
        /// <param name="CountByteLocalData">Total amount of local data in bytes (write) <br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetSystemValues(out UInt16 CountByteProcessImageInputs, out UInt16 CountByteProcessImageOutputs, out UInt16 CountByteBitMemory, out UInt16 CountTimer, out UInt16 CountCounter, out UInt32 CountByteWorkMemory, out UInt16 CountByteLocalData, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                // Every output is zeroed when there is no connection.
                CountByteProcessImageInputs = 0;
                CountByteProcessImageOutputs = 0;
                CountByteBitMemory = 0;
                CountTimer = 0;
                CountCounter = 0;
                CountByteWorkMemory = 0;
                CountByteLocalData = 0;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_GetSystemValues(handle, out CountByteProcessImageInputs, out CountByteProcessImageOutputs, out CountByteBitMemory, out CountTimer, out CountCounter, out CountByteWorkMemory, out CountByteLocalData, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Returns the error string for the internal error code of the DLL.
        /// </summary>
        /// <param name="ErrorString"></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetDLLError(out String ErrorString, UInt16 Error)
        {
            bool retval;
            System.Text.StringBuilder ErrorSB = null;
            try
            {
                // A capacity of 255 matches the buffer size used for driver error text elsewhere
                // in this class.
                ErrorSB = new System.Text.StringBuilder(255);
                // Setting Length pads the builder with '\0' characters, so it already holds 255
                // characters before marshalling.
                ErrorSB.Length = 255;
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_GetDLLError: Exception while allocating data!", 0);
                }
                // On allocation failure, Error is overwritten with 735. This only reaches the
                // caller's own variable when exceptions are disabled, because Error is a value
                // parameter here.
                ErrorString = String.Empty;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }

            // No handle check is done, so this also works with no connection open, using handle
            // -1.
            retval = ComDrvS7V6Wrapper._MPI_A_GetDLLError(handle, ErrorSB, Error);

            // The text is read even when the lookup failed, so it may be empty or padding.
            ErrorString = ErrorSB.ToString();

            if (retval == false)
            {
                // A failed lookup re-enters checkThrowException, which tries the same lookup again
                // before throwing.
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Get one error message of source DLL,Receive error string in english
        /// </summary>
        /// <param name="ErrorString"></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetDLLErrorEng(out String ErrorString, UInt16 Error)
        {
            bool retval;
            System.Text.StringBuilder ErrorSB = null;
            try
            {
                // This uses the same 255-character padded buffer as MPI6_GetDLLError.
                ErrorSB = new System.Text.StringBuilder(255);
                ErrorSB.Length = 255;
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_GetDLLErrorEng: Exception while allocating data!", 0);
                }
                ErrorString = String.Empty;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }

            // No handle check is done here, same as the German variant.
            retval = ComDrvS7V6Wrapper._MPI_A_GetDLLErrorEng(handle, ErrorSB, Error);

            ErrorString = ErrorSB.ToString();

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Writes bits using the 16-bit write access .<br/>
        /// If there are multiple write bit operations in a word (even if they are in different DBs) the prerequisite is that all involved bits have the same number.<br/>
        /// </summary>
        /// <param name="ByteAddress">Start address for write bit access<br/>
        /// </param>
        /// <param name="BitAddress">
        /// Value : 0 or 1  <br/>
        /// Writing a 1 or 0 to the start address, depending on the corresponding operation.<br/>
        /// General case: Also write the corresponding data.
        ///               Set the bits to 0 or remove = TRUE without bits to be written being affected<br/>
        /// Special case 1: If the high bit = TRUE (by specifying this value from external), only<br/>
        ///                 redefine the bits that have been set and otherwise leave memory values unchanged (dubious).<br/>
        /// Special case 2: LowBitValue = 2 means: "Only Copy BitFields" (see below).<br/>
        /// </param>
        /// <param name="DBNr">
        /// Crucial application parameters are a range in the PLC (bit memory or data block) and the data block number.<br/>
        /// Value range: Normal data blocks: 1-511, others: 0 <br/>
        /// </param>
        /// <param name="Operand">
        /// Area in PLC <br/>
        /// </param>
        /// <param name="WriteBuffer">Pointer to array containing write buffer content</param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_WriteBitOperand(UInt16 ByteAddress, UInt16 BitAddress, UInt16 DBNr, char Operand, out UInt16 WriteBuffer, out UInt16 Error)
        {
            bool retval = false;

            // WriteBuffer is an out value that the driver sets. It is zeroed on the early return.
            if (!checkHandle(true, out Error))
            {
                WriteBuffer = 0;
                return retval;
            }
            // Operand is a char here, whereas other write methods take a numeric byte.
            retval = ComDrvS7V6Wrapper._MPI6_WriteBitOperand(handle, ByteAddress, BitAddress, DBNr, Operand, out WriteBuffer, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Read MLFB in PLC.
        /// </summary>
        /// <param name="OrderNrStr">
        /// Where to store MLFB received from PLC.<br/>
        /// Array must be at least StringLength = 100.<br/>
        /// Set to String.Empty in C#.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetOrderNrPlc(out String OrderNrStr, out UInt16 Error)
        {
            System.Text.StringBuilder MLFBSB = null;

            try
            {
                // 100 characters is the minimum the driver contract states for the order number.
                MLFBSB = new System.Text.StringBuilder(100);
                MLFBSB.Length = 100;
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_GetOrderNrPlc: Exception while allocating data!", 0);
                }
                OrderNrStr = String.Empty;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;

            // The handle is checked after the buffer is built. On a closed connection the result
            // is an empty string.
            if (!checkHandle(true, out Error))
            {
                OrderNrStr = String.Empty;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_GetOrderNrPlc(handle, MLFBSB, out Error);
            // The string is read whether or not the call succeeded.
            OrderNrStr = MLFBSB.ToString();
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;

        }

        /// <summary>
        /// Returns the number of the DBs in the PLC.<br/>
        /// This value is also contained in the DB array, but cannot be determined beforehand.<br/>
        /// Required when reserving the neccesarry memory space before calling _MPI6_GetDBInPlc.<br/>
        /// </summary>
        /// <param name="CountDB">Number of DBs in PLC</param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetCountDB(out int CountDB, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                // CountDB is 0 on the early return.
                CountDB = 0;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_GetCountDB(handle, out CountDB, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Returns all DBs in the PLC.<br/>
        /// The prerequisite is that the caller uses an array with at least 65535 elements. <br/>
        /// </summary>
        /// <param name="DBNumbers">
        /// Contains the DB numbers<br/></param>
        /// <param name="CountDB">(not necessarily count in buffer Data! <br/>
        /// Indicates the valid elements in the DBNumbers array).</param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetDBInPlc(out UInt16[] DBNumbers, out int CountDB, out UInt16 Error)
        {
            UInt16[] _DBNumbers = null;

            try
            {
                // The array always has 65535 entries, the size the driver contract requires. Only
                // the first CountDB entries are meaningful.
                _DBNumbers = new UInt16[65535];
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_GetDBInPlc: Exception while allocating data!", 0);
                }
                // Here _DBNumbers is still null, so the caller gets a null array on allocation
                // failure.
                CountDB = 0;
                DBNumbers = _DBNumbers;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                DBNumbers = _DBNumbers;
                CountDB = 0;
                return retval;
            }
            // CountDB comes from the driver, not from the array length.
            retval = ComDrvS7V6Wrapper._MPI6_GetDBInPlc(handle, _DBNumbers, out CountDB, out Error);
            DBNumbers = _DBNumbers;
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Returns the length of DB in the PLC.
        /// </summary>
        /// <param name="DBNr">Number of DB in PLC</param>
        /// <param name="CountByte">
        /// Length of DB in PLC.</param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetLengthDB(UInt16 DBNr, out System.UInt16 CountByte, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                // CountByte is 0 on the early return.
                CountByte = 0;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_GetLengthDB(handle, DBNr, out CountByte, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// From ByteBuffer to real (REAL conversions)<br/>
        /// </summary>
        /// <param name="RealValue"></param>
        /// <param name="ByteBuffer"></param>
        /// <returns></returns>
        public bool MPI6_RealFrombByteBuffer(out Double RealValue, byte[] ByteBuffer)
        {
            bool retval;
            Single SinglePara;
            // Conversions need no connection and no handle check. The driver reads the buffer as
            // given.
            retval = ComDrvS7V6Wrapper._MPI_A_RealFromByteBuffer(out SinglePara, ByteBuffer);
            // Widening a float to double is exact. For example, 0.1f becomes 0.100000001490116,
            // not 0.1.
            RealValue = SinglePara;
            if (retval == false)
            {
                // Conversion failures throw with code 0, because the driver gives no error code
                // for them.
                checkThrowException(0);
            }
            return retval;

        }

        /// <summary>
        /// From WordBuffer to real (REAL conversions)<br/>
        /// </summary>
        /// <param name="RealValue"></param>
        /// <param name="WordBuffer"></param>
        /// <returns></returns>
        public bool MPI6_RealFromWordBuffer(out Double RealValue, UInt16[] WordBuffer)
        {
            bool retval;
            Single SinglePara;
            // The same rules apply as for the byte-buffer variant.
            retval = ComDrvS7V6Wrapper._MPI_A_RealFromWordBuffer(out SinglePara, WordBuffer);
            RealValue = SinglePara;
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;
        }

        /// <summary>
        /// From ByteBuffer to short (INT conversions)
        /// </summary>
        /// <param name="IntValue"></param>
        /// <param name="ByteBuffer"></param>
        /// <returns></returns>
        public bool MPI6_IntFromByteBuffer(out int IntValue, byte[] ByteBuffer)
        {
            bool retval;
            short ShortPara;
            retval = ComDrvS7V6Wrapper._MPI_A_IntFromByteBuffer(out ShortPara, ByteBuffer);
            // Widening short to int keeps the sign. For example, -2 stays -2.
            IntValue = ShortPara;
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;
        }

        /// <summary>
        /// From WordBuffer to short (INT conversions)
        /// </summary>
        /// <param name="IntValue"></param>
        /// <param name="WordBuffer"></param>
        /// <returns></returns>
        public bool MPI6_IntFromWordBuffer(out int IntValue, UInt16[] WordBuffer)
        {
            bool retval;
            short ShortPara;
            retval = ComDrvS7V6Wrapper._MPI_A_IntFromWordBuffer(out ShortPara, WordBuffer);
            IntValue = ShortPara;
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;
        }

        /// <summary>
        /// From ByteBuffer to int (DINT conversions)
        /// </summary>
        /// <param name="DIntValue"></param>
        /// <param name="ByteBuffer"></param>
        /// <returns></returns>
        public bool MPI6_DIntFromByteBuffer(out int DIntValue, byte[] ByteBuffer)
        {
            // No narrowing happens, because the driver writes straight into the int.
            bool retval = ComDrvS7V6Wrapper._MPI_A_DIntFromByteBuffer(out DIntValue, ByteBuffer);
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;

        }

        /// <summary>
        /// From WordBuffer to int (DINT conversions)
        /// </summary>
        /// <param name="DIntValue"></param>
        /// <param name="WordBuffer"></param>
        /// <returns></returns>
        public bool MPI6_DIntFromWordBuffer(out int DIntValue, UInt16[] WordBuffer)
        {
            // No handle check is needed. Failures use code 0.
            bool retval = ComDrvS7V6Wrapper._MPI_A_DIntFromWordBuffer(out DIntValue, WordBuffer);
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;
        }

        /// <summary>
        /// From ByteBuffer to int (DINT conversions)
        /// </summary>
        /// <param name="IntValue"></param>
        /// <param name="ByteBuffer"></param>
        /// <returns></returns>
        public bool MPI6_IntToByteBuffer(int IntValue, out byte[] ByteBuffer)
        {
            bool retval;
            // Only the low 16 bits of the value survive this cast. For example, 70000 becomes 4464
            // (70000 - 65536), and 40000 becomes -25536.
            Int16 ShortPara = (Int16)IntValue;
            // The output array is always 65535 bytes, however many the driver writes. Callers
            // should take just the leading bytes of the value.
            byte[] _ByteBuffer = new byte[65535];
            retval = ComDrvS7V6Wrapper._MPI_A_IntToByteBuffer(ShortPara, _ByteBuffer);
            ByteBuffer = _ByteBuffer;
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;
        }

        /// <summary>
        /// From ByteBuffer to int (DINT conversions)
        /// </summary>
        /// <param name="DIntValue"></param>
        /// <param name="ByteBuffer"></param>
        /// <returns></returns>
        public bool MPI6_DIntToByteBuffer(int DIntValue, out byte[] ByteBuffer)
        {
            bool retval;
            // The output array is always 65535 bytes. Only the leading bytes hold the converted
            // value.
            byte[] _ByteBuffer = new byte[65535];
            retval = ComDrvS7V6Wrapper._MPI_A_DIntToByteBuffer(DIntValue, _ByteBuffer);
            ByteBuffer = _ByteBuffer;
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;
        }

        /// <summary>
        /// From ByteBuffer to int (DINT conversions)
        /// </summary>
        /// <param name="DIntValue"></param>
        /// <param name="WordBuffer"></param>
        /// <returns></returns>
        public bool MPI6_DIntToWordBuffer(int DIntValue, out UInt16[] WordBuffer)
        {
            bool retval;
            // The output array is always 65535 words. Only the leading words hold the value.
            UInt16[] _WordBuffer = new UInt16[65535];
            retval = ComDrvS7V6Wrapper._MPI_A_DIntToWordBuffer(DIntValue, _WordBuffer);
            WordBuffer = _WordBuffer;
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;
        }

        /// <summary>
        /// From real to ByteBuffer (REAL conversions)
        /// </summary>
        /// <param name="RealValue"></param>
        /// <param name="ByteBuffer"></param>
        /// <returns></returns>
        public bool MPI6_RealToByteBuffer(Double RealValue, out byte[] ByteBuffer)
        {
            bool retval;
            // Narrowing to float rounds to about 7 significant digits. For example, 123456789.0
            // becomes 123456792.
            Single SinglePara = (Single)RealValue;
            // The output array is always 65535 bytes. Only the leading bytes hold the value.
            byte[] _ByteBuffer = new byte[65535];
            retval = ComDrvS7V6Wrapper._MPI_A_RealToByteBuffer(SinglePara, _ByteBuffer);
            ByteBuffer = _ByteBuffer;
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;
        }
        /// <summary>
        /// From real to WordBuffer (REAL conversions)
        /// </summary>
        /// <param name="RealValue"></param>
        /// <param name="WordBuffer"></param>
        /// <returns></returns>
        public bool MPI6_RealToWordBuffer(Double RealValue, out UInt16[] WordBuffer)
        {
            bool retval;
            // The same float rounding applies as in MPI6_RealToByteBuffer.
            Single SinglePara = (Single)RealValue;
            // The output array is always 65535 words. Only the leading words hold the value.
            UInt16[] _WordBuffer = new UInt16[65535];
            retval = ComDrvS7V6Wrapper._MPI_A_RealToWordBuffer(SinglePara, _WordBuffer);
            WordBuffer = _WordBuffer;
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;
        }

        /// <summary>
        /// Dec->BCD
        /// </summary>
        /// <param name="Dec"></param>
        /// <param name="Bcd"></param>
        /// <returns></returns>
        public bool MPI6_DecimalToBcd(Byte Dec, out Byte Bcd)
        {
            // This is a pure conversion, so no handle is needed. Failures throw with code 0 when
            // exceptions are enabled.
            bool retval = ComDrvS7V6Wrapper._MPI6_DecimalToBcd(Dec, out Bcd);

            if (retval == false)
            {
                checkThrowException(0);
            }

            return retval;
        }

        /// <summary>
        /// BCD->Dec
        /// </summary>
        /// <param name="Bcd"></param>
        /// <param name="Dec"></param>
        /// <returns></returns>
        public bool MPI6_BcdToDecimal(Byte Bcd, out Byte Dec)
        {
            // This is a pure conversion with code-0 failures.
            bool retval = ComDrvS7V6Wrapper._MPI6_BcdToDecimal(Bcd, out Dec);

            if (retval == false)
            {
                checkThrowException(0);
            }

            return retval;
        }

        /// <summary>
        /// Returns directly whether the PLC is in RUN or STOP mode
        /// </summary>
        /// <param name="PlcInRun"></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_IsPLCInRunMode(out bool PlcInRun, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                // PlcInRun is false on the early return, which is the same value as "not running".
                PlcInRun = false;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_IsPLCInRunMode(handle, out PlcInRun, out Error);
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Queries the version of ComDrvS7_V6.dll.<br/>
        /// The prerequisite is that the caller uses an array with at least 255 elements for storing the returned version.<br/>
        /// Version is a null-terminated string, e.g. "V6.0.0.3".<br/>
        /// </summary>
        /// <param name="VersionStr"></param>
        /// <returns></returns>
        public bool MPI6_GetVersionComDrvS7(out String VersionStr)
        {
            bool retval;
            // The 255-character capacity matches the size stated for the version string.
            System.Text.StringBuilder VersionStringBuilder = new System.Text.StringBuilder(255);

            // No handle is needed, because this asks about the driver library itself.
            retval = ComDrvS7V6Wrapper._MPI6_GetVersionComDrvS7(VersionStringBuilder);

            VersionStr = VersionStringBuilder.ToString();
            if (retval == false)
            {
                checkThrowException(0);
            }
            return retval;
        }

        /// <summary>
        /// Can the PLC send ident data? 
        /// </summary>
        /// <param name="PlcCanSendData"></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_CanPlcSendIdentData(out bool PlcCanSendData, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                // PlcCanSendData is false on the early return.
                PlcCanSendData = false;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_CanPlcSendIdentData(handle, out PlcCanSendData, out Error);
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// With S7-400 controls in particular the Programming PLC and Operation PLC always differ.<br/>
        /// However, the required Identification Data can only be determined from an Operation PLC.<br/>
        /// </summary>
        /// <param name="PlcName">PLC name PLC<br/>
        /// Array must be at least StringLength = 255.<br/>
        /// Set to String.Empty in C#.<br/>
        /// </param>
        /// <param name="ModuleName">Module name PLC<br/>
        /// Array must be at least StringLength = 255.<br/>
        /// Set to String.Empty in C#.<br/>
        /// </param>
        /// <param name="PlantDesignation">System designation PLC<br/>
        /// Array must be at least StringLength = 255<br/>
        /// Set to String.Empty in C#.<br/>
        /// </param>
        /// <param name="LocationIdentifier">Location identification PLC<br/>
        /// Array must be at least StringLength = 255.<br/>
        /// Set to String.Empty in C#.<br/>
        /// </param>
        /// <param name="SerialNrPlcStr">Serial No. PLC<br/>
        /// Array must be at least StringLength = 255.<br/>
        /// Set to String.Empty in C#.<br/>
        /// </param>
        /// <param name="MMCIdentNrStr">MMC serial number<br/>
        /// Array must be at least StringLength = 255.<br/>
        /// Set to String.Empty in C#.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetPlcIdentData(out String PlcName, out String ModuleName, out String PlantDesignation, out String LocationIdentifier, out String SerialNrPlcStr, out String MMCIdentNrStr, out UInt16 Error)
        {
            System.Text.StringBuilder PlcNameStringBuilder = new System.Text.StringBuilder();
            System.Text.StringBuilder ModuleNameStringBuilder = new System.Text.StringBuilder();
            System.Text.StringBuilder PlantDesignationStringBuilder = new System.Text.StringBuilder();
            System.Text.StringBuilder LocationIdentifierStringBuilder = new System.Text.StringBuilder();
            System.Text.StringBuilder SerialNrPlcStrStringBuilder = new System.Text.StringBuilder();
            System.Text.StringBuilder MMCIdentNrStrStringBuilder = new System.Text.StringBuilder();

            // Each builder is padded to 255 '\0' characters, so six buffers of the required size
            // exist before the call.
            PlcNameStringBuilder.Length = 255;
            ModuleNameStringBuilder.Length = 255;
            PlantDesignationStringBuilder.Length = 255;
            LocationIdentifierStringBuilder.Length = 255;
            SerialNrPlcStrStringBuilder.Length = 255;
            MMCIdentNrStrStringBuilder.Length = 255;

            bool retval = false;

            // The buffers are built before the handle check. On a closed connection all six
            // outputs are empty strings.
            if (!checkHandle(true, out Error))
            {
                PlcName = String.Empty;
                ModuleName = String.Empty;
                PlantDesignation = String.Empty;
                LocationIdentifier = String.Empty;
                SerialNrPlcStr = String.Empty;
                MMCIdentNrStr = String.Empty;
                return retval;
            }

            retval = ComDrvS7V6Wrapper._MPI6_GetPlcIdentData(handle, PlcNameStringBuilder, ModuleNameStringBuilder, PlantDesignationStringBuilder, LocationIdentifierStringBuilder, SerialNrPlcStrStringBuilder, MMCIdentNrStrStringBuilder, out Error);
            // All six strings are read even when the call failed.
            PlcName = PlcNameStringBuilder.ToString();
            ModuleName = ModuleNameStringBuilder.ToString();
            PlantDesignation = PlantDesignationStringBuilder.ToString();
            LocationIdentifier = LocationIdentifierStringBuilder.ToString();
            SerialNrPlcStr = SerialNrPlcStrStringBuilder.ToString();
            MMCIdentNrStr = MMCIdentNrStrStringBuilder.ToString();
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;

        }

        /// <summary>
        /// Gets status of error LEDs in PLC<br/>
        /// </summary>
        /// <param name="SF_LED_Status">
        /// State of SF_LED in PLC<br/>
        /// 2 = OFF <br/>
        /// 0 = ON <br/>
        /// 1 = FLASH_2HZ <br/>
        /// 3 = FLASH_0_5HZ <br/></param>
        /// <param name="SF_LED_FlashingFrequency">
        /// Flashing frequency of SF_LED in PLC<br/>
        /// User defined.<br/>
        /// Value range: [0,200] (Default: 125), Unit: [mHZ] <br/></param>
        /// <param name="BUS1F_LED_Status">
        /// State of BUS1F_LED in PLC<br/>
        /// 2 = OFF <br/>
        /// 0 = ON <br/>
        /// 1 = FLASH_2HZ <br/>
        /// 3 = FLASH_0_5HZ <br/></param>
        /// <param name="BUS1F_LED_FlashingFrequency">
        /// Flashing frequency of BUS1F_LED in PLC<br/>
        /// User defined.<br/>
        /// Value range: [0,200] (Default: 125), Unit: [mHZ] <br/></param>
        /// <param name="BUS2F_LED_Status">
        /// State of BUS2F_LED in PLC<br/>
        /// 2 = OFF <br/>
        /// 0 = ON <br/>
        /// 1 = FLASH_2HZ <br/>
        /// 3 = FLASH_0_5HZ <br/></param>
        /// <param name="BUS2F_LED_FlashingFrequency">
        /// Flashing frequency of BUS2F_LED in PLC<br/>
        /// User defined.<br/>
        /// Value range: [0,200] (Default: 125), Unit: [mHZ] <br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetPlcErrorLED(out byte SF_LED_Status, out byte SF_LED_FlashingFrequency, out byte BUS1F_LED_Status, out byte BUS1F_LED_FlashingFrequency, out byte BUS2F_LED_Status, out byte BUS2F_LED_FlashingFrequency, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                // All six LED outputs are 0 on the early return. Note that 0 also reads as the ON
                // status in the codes listed above.
                SF_LED_Status = 0;
                SF_LED_FlashingFrequency = 0;
                BUS1F_LED_Status = 0;
                BUS1F_LED_FlashingFrequency = 0;
                BUS2F_LED_Status = 0;
                BUS2F_LED_FlashingFrequency = 0;
                return retval;
            }

            retval = ComDrvS7V6Wrapper._MPI6_GetPlcErrorLED(handle, out SF_LED_Status, out SF_LED_FlashingFrequency, out BUS1F_LED_Status, out BUS1F_LED_FlashingFrequency, out BUS2F_LED_Status, out BUS2F_LED_FlashingFrequency, out Error);
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// MPI transfer: With this method, several items of data, which for PLCs must be arranged consecutively to be<br/>
        /// accessible (of the same operand, in the same DB (if required), or within the bit memory, etc.),<br/>
        /// can be retrieved with a request.<br/>
        /// </summary>
        /// <param name="Op_Type">Area in PLC: <br/>
        /// 1 = S7_OP_E    operand Inputs (E)<br/>
        /// 2 = S7_OP_A    operand Outputs (A)<br/>
        /// 3 = S7_OP_M    operand Bit Memory (M)<br/>
        /// 4 = S7_OP_DB   operand Data Object (DB)<br/>
        /// 5 = S7_OP_DI   operand Instance Data Object (DI)<br/>
        /// 6 = S7_OP_L    operand Local Memory (L)<br/>
        /// 7 = S7_OP_V    operand Local Memory of the higher priority execution level (V)<br/>
        /// 100 = VtPlcTimers (!!)     Here applies (exceptionally) that the data object to read are timers <br/>
        /// 101 = VtPlcCounters (!!)   Here applies (exceptionally) that the data object to read are counters <br/>
        /// </param>
        /// <param name="Op_Address">Address for reading as byte address<br/></param>
        /// <param name="DBNr">DB number when operand == S7_OP_DB or if operand== VtPlcTimers or operand == VtPlcCounters<br/></param>
        /// <param name="Op_LengthByte">Number of entries (bytes) to read starting from operand, DBNr, Op_Address<br/></param>
        /// <param name="Data">Reading buffer out comming data from PLC<br/></param>
        /// <param name="wCountParam">Number of parameter sets<br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_MixRead_2(UInt32[] Op_Type, UInt32[] Op_Address, UInt32[] DBNr, UInt32[] Op_LengthByte, out UInt32[] Data, UInt16 wCountParam, out UInt16 Error)
        {
            // Data is sized by wCountParam, one UInt32 per parameter set. The four input arrays
            // are not checked against this count.
            UInt32[] _Data = new UInt32[wCountParam];
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                // The caller gets a zeroed array of wCountParam entries even without a connection.
                Data = _Data;
                return retval;
            }
            // The driver fills _Data in place, and it is returned even on failure.
            retval = ComDrvS7V6Wrapper._MPI6_MixRead_2(handle, Op_Type, Op_Address, DBNr, Op_LengthByte, _Data, wCountParam, out Error);
            Data = _Data;

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// MPI transfer: With this method, various data, which for PLCs must be stored consecutively to be<br/>
        /// accessible (of the same operand, in the same DB (if required), or within the bit memory, etc.),<br/>
        /// can be written with a single request.<br/>
        /// </summary>
        /// <a name="Data" />
        /// <param name="Op_Type">Area in PLC: <br/>
        /// 1 = S7_OP_E    operand Inputs (E)<br/>
        /// 2 = S7_OP_A    operand Outputs (A)<br/>
        /// 3 = S7_OP_M    operand Bit Memory (M)<br/>
        /// 4 = S7_OP_DB   operand Data Object (DB)<br/>
        /// 5 = S7_OP_DI   operand Instance Data Object (DI)<br/>
        /// 6 = S7_OP_L    operand Local Memory (L)<br/>
        /// 7 = S7_OP_V    operand Local Memory of the higher priority execution level (V)<br/>
        /// 100 = VtPlcTimers (!!)     Here applies (exceptionally) that the data object to read are timers <br/>
        /// 101 = VtPlcCounters (!!)   Here applies (exceptionally) that the data object to read are counters <br/>
        /// </param>
        /// <param name="Op_Address">Address for reading as byte address<br/></param>
        /// <param name="DBNr">DB number when operand == S7_OP_DB or if operand== VtPlcTimers or operand == VtPlcCounters<br/></param>
        /// <param name="Op_LengthByte">Number of entries (bytes) to read starting from operand, DBNr, Op_Address<br/></param>
        /// <param name="Data">Reading buffer out comming data from PLC<br/></param>
        /// <param name="wCountParam">Number of parameter sets<br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_MixWrite_2(UInt32[] Op_Type, UInt32[] Op_Address, UInt32[] DBNr, UInt32[] Op_LengthByte, UInt32[] Data, UInt16 wCountParam, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // The input arrays are passed unchanged, and their lengths are not checked against
            // wCountParam.
            retval = ComDrvS7V6Wrapper._MPI6_MixWrite_2(handle, Op_Type, Op_Address, DBNr, Op_LengthByte, Data, wCountParam, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Checks, if password is set:<br/>
        /// If PasswordRequired = TRUE, the PLC must receive an input of the correct password from the external at the start.<br/>
        /// </summary>
        /// <param name="PasswordRequired">
        ///  true  = Password is set, external input required<br/>
        ///  false = no password required</param>
        /// <param name="Modus">Modus = 0  Keep Alive = EIN (Normal)<br/>
        ///  Modus = 1  Keep Alive = AUS <br/> </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_IsPasswordRequired(out bool PasswordRequired, byte Modus, out UInt16 Error)
        {
            bool retval = false;
            if (!checkHandle(true, out Error))
            {
                // PasswordRequired is false on the early return, the same as "no password".
                PasswordRequired = false;
                return retval;
            }
            // Modus is passed to the driver unchanged.
            retval = ComDrvS7V6Wrapper._MPI6_IsPasswordRequired(handle, out PasswordRequired, Modus, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// If PasswordRequired=true, the PLC must be sent the password, otherwise certain functions cannot be executed.<br/>
        /// The password must be sent only once. There is no logoff.<br/>
        /// The number of characters must match the individual password (26 in the example program).<br/>
        /// </summary>
        /// <param name="PasswordStr">PLC password<br/></param>
        /// <param name="PasswordIsCorrect">
        /// Is the password correct?<br/>
        /// True  = computer is ready <br/>
        /// False = computer is NOT ready </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_SendPasswordToPlc(String PasswordStr, out bool PasswordIsCorrect, out UInt16 Error)
        {
            bool retval = false;
            if (!checkHandle(true, out Error))
            {
                // PasswordIsCorrect is false on the early return.
                PasswordIsCorrect = false;
                return retval;
            }

            // The password string is passed as is, with no length check.
            retval = ComDrvS7V6Wrapper._MPI6_SendPasswordToPlc(handle, PasswordStr, out PasswordIsCorrect, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Read PLC clock<br/>
        /// The prerequisite is that the caller uses an array with at least 8 elements.<br/>
        /// </summary>
        /// <param name="byteBufferPtr">Read buffer containing dateTime in S7 format.<br/></param>
        /// <param name="DtString">Output date time as formatted string<br/>
        /// Array must be at least StringLength = 255.<br/>
        /// Set to String.Empty in C#.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_ReadPlcClock(out byte[] byteBufferPtr, out String DtString, out UInt16 Error)
        {
            // This uses a 255-character capacity for the formatted date string.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(255);
            // The raw buffer is 65535 bytes, far more than the 8 the contract names. Only the
            // leading bytes hold the S7 time value.
            byte[] _byteBufferPtr = new byte[65535];
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                byteBufferPtr = _byteBufferPtr;
                DtString = String.Empty;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_ReadPlcClock(handle, _byteBufferPtr, sb, out Error);
            // The formatted string is read even on failure.
            DtString = sb.ToString();
            byteBufferPtr = _byteBufferPtr;
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Write PLC clock<br/>
        /// The prerequisite is that the caller uses an array with at least 8 elements.<br/>
        /// </summary>
        /// <param name="byteBufferPtr">Write buffer containing dateTime in S7 format.</param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_WritePlcClock(byte[] byteBufferPtr, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // The buffer length is not checked here. The contract asks for at least 8 bytes.
            retval = ComDrvS7V6Wrapper._MPI6_WritePlcClock(handle, byteBufferPtr, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Writes data block on the PLC.<br/>
         /// Writes data block to the PLC from a file in WLD format which has already been loaded/generated.<br/>
        /// If the data block already exists in the PLC, it can either be overwritten or generate an error.<br/>
        /// </summary>
        /// <param name="WldFileWithPath">Name of WLD file with complete path</param>
        /// <param name="DBNr">Block number of the datablock to write DB can be written here without DB<br/></param>
        /// <param name="OverwriteIfExist">
        /// For value TRUE:<br/>
        /// 1. DBs in the PLC are overwritten.<br/>
        /// 2. Unlike S7-OPs: Only DBs contained in the WLD file (not the entire content of the PLC) can be written.<br/>
        /// <br/>
        /// For value FALSE:<br/>
        /// 1. If one of the DBs to be downloaded already exists, an error message is generated.<br/>
        /// 2. Only valid DBs are permitted!!<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_WriteDBFromWldToPlc(String WldFileWithPath, UInt16 DBNr, byte OverwriteIfExist, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // OverwriteIfExist is a byte, passed unchanged.
            retval = ComDrvS7V6Wrapper._MPI6_WriteDBFromWldToPlc(handle, WldFileWithPath, DBNr, OverwriteIfExist, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Read the desired DB in the PLC and store Binarily in a WLD file.<br/>
        /// </summary>
        /// <param name="WldFileWithPath">Name of WLD file with complete path</param>
        /// <param name="DBNr">Block number of the datablock to read<br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_ReadDBFromPlcAndWriteToWld(String WldFileWithPath, UInt16 DBNr, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // The target file path is passed unchanged to the driver.
            retval = ComDrvS7V6Wrapper._MPI6_ReadDBFromPlcAndWriteToWld(handle, WldFileWithPath, DBNr, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Returns the DB number of DBs contained in a WLD file<br/>
        /// The prerequisite is that the caller uses an array with at least 65535 elements.<br/>
        /// </summary>
        /// <param name="WldFileWithPath">Name des WLD-File mit kompletten Pfad</param>
        /// <param name="DBNrArray">Datablock array with DB numbers contained in the file.<br/></param>
        /// <param name="wcountDB">Number of DBs found in the wld file.<br/></param>
        /// <param name="MaxDBNumbers">When entering, indicates the the maximum size (how many elements contain the array) of the DBNrArray</param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_GetDBNrInWldFile(String WldFileWithPath, out UInt16[] DBNrArray, out UInt16 wcountDB, UInt16 MaxDBNumbers, out UInt16 Error)
        {
            // The array is always 65535 entries, while MaxDBNumbers tells the driver how many it
            // may use. Passing a value above 65535 is not prevented here.
            UInt16[] _DBNrArray = new UInt16[65535];
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                DBNrArray = _DBNrArray;
                wcountDB = 0;
                return retval;
            }
            // wcountDB comes from the driver. Only that many leading entries are valid.
            retval = ComDrvS7V6Wrapper._MPI6_GetDBNrInWldFile(handle, WldFileWithPath, _DBNrArray, out wcountDB, MaxDBNumbers, out Error);
            DBNrArray = _DBNrArray;
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Stores the DBs, inputs/outputs and bit memory assigned to the PLC in battery-backed memory.<br/>
        /// Caution, any process not yet archived is lost when the PLC performs a cold or warm restart or a memory reset.<br/>
        /// Programming devices with a STEP 7 package <V5.3 cannot be used for operating via the CP.<br/>
        /// </summary>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_CopyRamToRom(out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // This acts on the PLC's memory, so it needs an open handle.
            retval = ComDrvS7V6Wrapper._MPI6_CopyRamToRom(handle, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Hot restart of PLC.<br/>
        /// </summary>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_PLCHotRestart(out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // This needs an open handle.
            retval = ComDrvS7V6Wrapper._MPI6_PLCHotRestart(handle, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;

        }

        /// <summary>
        /// CPU re-start.<br/>
        /// Ownership required!<br/>
        /// </summary>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_CPUWiederanlauf(out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // This needs an open handle.
            retval = ComDrvS7V6Wrapper._MPI6_CPUWiederanlauf(handle, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Execute warm restart of PLC.<br/>
        /// There is no error return code but an error string is possible.<br/>
        /// Ownership required!<br/>
        /// </summary>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_PLCWarmRestart(out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // This needs an open handle.
            retval = ComDrvS7V6Wrapper._MPI6_PLCWarmRestart(handle, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Execute cold restart = Neustart of PLC.<br/>
        /// Ownership required!<br/>
        /// </summary>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_CPUNeustart(out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // This needs an open handle.
            retval = ComDrvS7V6Wrapper._MPI6_CPUNeustart(handle, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Direct transition from RUN to STOP in PLC<br/>
        /// </summary>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_SetPLCToStop(out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // This needs an open handle.
            retval = ComDrvS7V6Wrapper._MPI6_SetPLCToStop(handle, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }
        #endregion 3 : STEP7-Funktions

        #region 4 : Extended Functions

        #region 4.1 Type Conversions
        #endregion 4.1 Type Conversions

        #region 4.2 MPI Connections
        #endregion 4.2 MPI Connections

        #region 4.3 Other
        #endregion 4.3 Other

        #region 4.4 TCP/IP - PLC read/write
        #endregion 4.4 TCP/IP - PLC read/write

        #region 4.5 TCP/IP - S7-STEP7-Funktion
        #endregion 4.5 TCP/IP - S7-STEP7-Funktion

        #region 4.6 TCP/IP Extended functions (e.g. MLWEB2)

        #region Verbindungen

        /// <summary>
        /// Establishes the TCP/IP connection table.
        /// </summary>
        /// <param name="IPAddress">IP Address "n.n.n.n" of the PLC</param>
        /// <param name="PlcSlotNr">Always 0.<br/></param>
        /// <param name="PlcRackNr">Always 0<br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIpExt(String IPAddress, int PlcSlotNr, int PlcRackNr, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }
            // PlcSlotNr and PlcRackNr are passed unchecked.
            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIpExt(out handle, IPAddress, PlcSlotNr, PlcRackNr, out Error);
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Differences to MPI6_OpenTcpIpExt: With this method you can specify the port. Usually this port is 102 / 0x66 .<br/>
        /// Particularity: For RackNr and SlotNr see note in table ("see note page 134").<br/>
        /// </summary>
        /// <param name="IPAddress">IP Address "n.n.n.n" of the PLC</param>
        /// <param name="PlcSlotNr"><br/>When using S7-300/400 range [2,30] should be 2; when using S7-200 should be 0; When using DP Proxy or SINAUT_MD2 server address the value range must be [0, 7]</param>
        /// <param name="PlcRackNr"><br/>When using S7-300/400 so the value must always be 0.
        /// When using S7-400/1200 value must always be 0
        ///  When using PLC_1200 should be 0; when using Profibus gateways value must be 0.
        /// </param>
        /// <param name="PortAddress"><br/>Alternative portadresse for the TCP-IP-TSAP setting. The default setting is 102 for the communication with all devices </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIpExt_2(String IPAddress, int PlcSlotNr, int PlcRackNr, UInt16 PortAddress, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIpExt_2(out handle, IPAddress, PlcSlotNr, PlcRackNr, PortAddress, out Error);
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Same as MPI6_OpenTcpIpExt_2, but with additional parameter IPAddressNetworkAdapter,  <br/>
        /// which is important for a PC that runs communication over multiple LAN cards.<br/>
        /// </summary>
        /// <param name="IPAddress">IP Address "n.n.n.n" of the PLC</param>
        /// <param name="PlcSlotNr">When using S7-300/400 range [2,30] should be 2; when using S7-200 should be 0; When using DP Proxy or SINAUT_MD2 server address the value range must be [0, 7] </param>
        /// <param name="PlcRackNr">When using S7-300/400 so the value must always be 0.
        /// When using S7-400/1200 value must always be 0
        ///  When using PLC_1200 should be 0; when using Profibus gateways value must be 0.</param>
        /// <param name="PortAddress">Alternative portadresse for the TCP-IP-TSAP setting. The default setting is 102 for the communication with all devices </param>
        /// <param name="IPAddressNetworkAdapter">
        /// IP address of the LAN network adapter, which has to be used for the TCP connection.<br/>
        /// Special case: Address [0] causes an Autobind which enables the user to connect to the gateway port but not to the first port for communication with the controller.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIpExt_3(String IPAddress, int PlcSlotNr, int PlcRackNr, UInt16 PortAddress, String IPAddressNetworkAdapter, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIpExt_3(out handle, IPAddress, PlcSlotNr, PlcRackNr, PortAddress, IPAddressNetworkAdapter, out Error);
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }
        #endregion Verbindungen

        #region S7-STEP7-Functions

        /// <summary>
        /// The function is used to back up the PLC in a WLD file (ASCII). An error is generated if the PLC contains
        ///unrecoverable data.<br/>
        /// </summary>
        /// <param name="WldFileWithPath">Name des WLD-File mit kompletten Pfad</param>
        /// <param name="WarningsArray">Array of warnings</param>
        /// <param name="WarningsNumber">Number of warnings, number of valid elements in the WarningsArray</param>
        /// <param name="FatalError">Transfer error code in case of failure</param>
        /// <returns></returns>
        public bool MPI6_EXT_BackupPlc(String WldFileWithPath, out UInt16[] WarningsArray, out UInt16 WarningsNumber, out UInt16 FatalError)
        {
            UInt16[] _WarningsArray = null;
            try
            {
                // The warnings array is always 65535 entries. Only WarningsNumber leading entries
                // are valid.
                _WarningsArray = new UInt16[65535];
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception(" MPI6_EXT_BackupPlc: Exception while allocating data!", 0);
                }
                // Allocation failure leaves a null array and puts 735 into FatalError, which here
                // plays the role Error plays elsewhere.
                WarningsArray = null;
                WarningsNumber = 0;
                FatalError = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;

            // FatalError receives the handle-check code, 733 when nothing is open.
            if (!checkHandle(true, out FatalError))
            {
                WarningsArray = _WarningsArray;
                WarningsNumber = 0;
                return retval;
            }
            // The driver fills _WarningsArray in place, and it is returned even on failure.
            retval = ComDrvS7V6Wrapper._MPI6_EXT_BackupPlc(handle, WldFileWithPath, _WarningsArray, out WarningsNumber, out FatalError);
            WarningsArray = _WarningsArray;
            if (retval == false)
            {
                checkThrowException(FatalError);
            }
            return retval;
        }

        /// <summary>
        /// The function is used to restore the PLC from a WLD file (ASCII). The PLC is treated as in a command load, so the last operating state is set after the transfer.<br/>
        /// If the PLC contains data that could not be backed up, they are deleted. Data exchange is not suspended during the download.<br/>
        /// </summary>
        /// <param name="WldFileWithPath">Name des WLD-File mit kompletten Pfad</param>
        /// <param name="ErrorBstStr">
        /// Array must contain at least 555 elements.<br/>
        /// Set to String.Empty in C#.<br/>
        /// No error arises if the string is NOT empty.<br/>
        /// Instead returns the error message for AWL elements which cannot be shown in the statement list.<br/>
        /// Note: If an error message is produced for all cases except AWL blocks, unrecoverable (by design)<br/>
        /// data was found. This does not impair the function, which is correctly executed, against the exception whereby only one AWL block is overwritten.<br/>
        /// </param>
        /// <param name="CountBlocksSend">Number of blocks of the PLC actually sent </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_EXT_RestorePlc(String WldFileWithPath, out String ErrorBstStr, out UInt16 CountBlocksSend, out UInt16 Error)
        {
            System.Text.StringBuilder ErrorSB = null;

            try
            {
                // This sets the capacity only, not the length. The 555 characters are the minimum
                // the contract states.
                ErrorSB = new System.Text.StringBuilder(555);
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_EXT_RestorePlc: Exception while allocating data!", 0);
                }
                ErrorBstStr = String.Empty;
                CountBlocksSend = 0;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;

            // On a closed connection the outputs are an empty string and 0 blocks.
            if (!checkHandle(true, out Error))
            {
                ErrorBstStr = String.Empty;
                CountBlocksSend = 0;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_EXT_RestorePlc(handle, WldFileWithPath, ErrorSB, out CountBlocksSend, out Error);
            // A non-empty ErrorBstStr does not by itself mean failure. retval decides that.
            ErrorBstStr = ErrorSB.ToString();
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;

        }

        /// <summary>
        /// The function deletes the hardware configuration of the PLC.
        /// </summary>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_EXT_DeleteHardwareCfgInPlc(out UInt16 Error)
        {
            bool retval = false;

            // Deleting the hardware configuration needs an open handle.
            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_EXT_DeleteHardwareCfgInPlc(handle, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// The function queries existing blocks of a specific type in the PLC. <br/>
        /// BlockType range is from 0x01 to 0x08, only one bit should set in buffer on return.<br/>
        /// </summary>
        /// <param name="BlockType">
        /// 0x01 ob      Organization block <br/>
        /// 0x02 db      Datablock <br/>
        /// 0x03 fc      Function <br/>
        /// 0x04 sdb     System data block<br/>
        /// 0x05 sfc     System function<br/>
        /// 0x06 fb      Functionblock<br/>
        /// 0x07 sb      System datablock or public function block. Not yet implemented.<br/>
        /// 0x08 pb      Peripheral access block, not yet implemented.<br/>
        /// </param>
        /// <param name="BlockArray">Array must contain at least 65535 elements.<br/></param>
        /// <param name="Number">Number of blocktypes in the PLC, number of valid elements in the arrays</param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_EXT_GetBlocksInPlc(byte BlockType, out UInt16[] BlockArray, out UInt16 Number, out UInt16 Error)
        {
            UInt16[] _BlockArray = null;
            try
            {
                // The block array is always 65535 entries. Only Number leading entries are valid.
                _BlockArray = new UInt16[65535];
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_EXT_GetBlocksInPlc: Exception while allocating data!", 0);
                }
                // On allocation failure the array is null and Number is 0.
                BlockArray = null;
                Number = 0;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                BlockArray = _BlockArray;
                Number = 0;
                return retval;
            }
            // BlockType is passed unchanged, and its range is not checked here.
            retval = ComDrvS7V6Wrapper._MPI6_EXT_GetBlocksInPlc(handle, BlockType, _BlockArray, out Number, out Error);
            BlockArray = _BlockArray;
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// The function deletes the corresponding block. The method can only be used for deleting data blocks.<br/>
        /// If the block type is not equal to 0x02 (DataBlock) an error occurs.<br/>
        /// </summary>
        /// <param name="BlockType">
        /// 0x01 ob      Organization block  <br/>
        /// 0x02 db      Datablock <br/>
        /// 0x03 fc      Function <br/>
        /// 0x04 sdb     System data block<br/>
        /// 0x05 sfc     System function<br/>
        /// 0x06 fb      Functionblock<br/>
        /// 0x07 sb      System datablock or public function block. Not yet implemented.<br/>
        /// 0x08 pb      Peripheral access block, not yet implemented.<br/>
        /// </param>
        /// <param name="BlockNr">Number of block to be deleted.<br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_EXT_DeleteBlockPlc(byte BlockType, UInt16 BlockNr, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // Non-DB block types are rejected by the driver, not here.
            retval = ComDrvS7V6Wrapper._MPI6_EXT_DeleteBlockPlc(handle, BlockType, BlockNr, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }


        /// <summary>
        /// The function downloads one or several blocks into the PLC, depending on the parameter (Number of blocks).<br/>
        /// The offline path must be set before invoking the function and the TargetFilesystem is defined as FS_EXTERNAL_FILESYSTEM.<br/>
        /// </summary>
        /// <param name="WldFileWithPath">Name des WLD-File mit kompletten Pfad</param>
        /// <param name="BlockTypeArray">
        /// Array with type of blocks requested.<br/>
        /// Array range is from 0x01 (ob) to 0x08 (pb).<br/>
        /// Used if CountBlocks > 0. The array must contain a number of elements corresponding to CountBlocks.<br/>
        /// 0x01 ob      Organization block <br/>
        /// 0x02 db      Datablock <br/>
        /// 0x03 fc      Function <br/>
        /// 0x04 sdb     System data block<br/>
        /// 0x05 sfc     System function<br/>
        /// 0x06 fb      Functionblock<br/>
        /// 0x07 sb      System datablock or public function block. Not yet implemented.<br/>
        /// 0x08 pb      Peripheral access block, not yet implemented.<br/>
        /// </param>
        /// <param name="BlockNumberArray">
        /// Array with numbers of blocks requested.<br/>
        /// Used if CountBlocks > 0. The array must contain a number of elements corresponding to CountBlocks.<br/>
        /// </param>
        /// <param name="CountBlocks">
        /// 0 = All blocks are downloaded.<br/>
        /// Greater than 0 = Number of blocks to download, which are specified by BlockTypeArray and BlockNumberArray.<br/>
        /// </param>
        /// <param name="SuccessArray">
        /// After returning you can find the following numbers as indicator for a successful call.<br/>
        /// 0 = FAILED <br/>
        /// 1 = SUCCESSFUL <br/>
        /// 2 = STILLWORKING <br/>
        /// The index corresponds to the number of blocks transmitted<br/>
        /// </param>
        /// <param name="ErrorIfFileExist">
        /// 1 = Ignore files already existing<br/>
        /// 2 = Stop load operation it a file already exists<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_EXT_LoadBlocksFromPlc(String WldFileWithPath, ref byte[] BlockTypeArray, ref UInt16[] BlockNumberArray, UInt16 CountBlocks, out byte[] SuccessArray, byte ErrorIfFileExist, out UInt16 Error)
        {
            byte[] _BlockTypeArray = null;
            UInt16[] _BlockNumberArray = null;
            byte[] _SuccessArray = null;
            try
            {
                // All three arrays are 65535 entries; the caller's block list is copied into the
                // type and number arrays.
                _BlockTypeArray = new byte[65535];
                _BlockNumberArray = new UInt16[65535];
                _SuccessArray = new byte[65535];
                BlockTypeArray?.CopyTo(_BlockTypeArray, 0);
                BlockNumberArray?.CopyTo(_BlockNumberArray, 0);
            }
            catch (Exception)
            {
                if (this.exceptionsBeiFehler)
                {
                    //Fehler
                    throw new ComDrvS7Exception("MPI6_EXT_LoadBlocksFromPlc: Exception while allocating data!", 0);
                }
                // On allocation failure all three arrays are null.
                BlockTypeArray = null;
                BlockNumberArray = null;
                SuccessArray = null;
                Error = (UInt16)COMDRVS7_ERROR_CODE.ERROR_ALLOC_MEMORY;
                return false;
            }
            bool retval = false;

            // On a closed connection the block list comes back as passed, the success array zero-filled.
            if (!checkHandle(true, out Error))
            {
                BlockTypeArray = _BlockTypeArray;
                BlockNumberArray = _BlockNumberArray;
                SuccessArray = _SuccessArray;
                return retval;
            }
            // CountBlocks and ErrorIfFileExist pass through unchanged. The driver writes results
            // into all three arrays.
            retval = ComDrvS7V6Wrapper._MPI6_EXT_LoadBlocksFromPlc(handle, WldFileWithPath, _BlockTypeArray, _BlockNumberArray, CountBlocks, _SuccessArray, ErrorIfFileExist, out Error);
            BlockTypeArray = _BlockTypeArray;
            BlockNumberArray = _BlockNumberArray;
            SuccessArray = _SuccessArray;
            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// The items in memory card are compressed. The PLC is in STOP mode.<br/>
        /// This function is rarely needed, because the items in the memory card are automatically compressed.<br/>
        /// </summary>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_EXT_CompressPlc(out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // This needs an open handle.
            retval = ComDrvS7V6Wrapper._MPI6_EXT_CompressPlc(handle, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        #endregion S7-STEP7-Functions
        #endregion 4.6 TCP/IP Extended functions (e.g. MLWEB2)

        #region 4.7 Special functions for Logo! and S7-1200

        #region Connections
        /// <summary>
        /// Establishes the TCP/IP connection table for the Logo! PLC.
        /// </summary>
        /// <param name="IPAddress">
        /// IP-Address "n.n.n.n" of the PLC
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIp_Logo(String IPAddress, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }

            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIp_Logo(out handle, IPAddress, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }
        #endregion Connections

        #region Read/Write

        #region S7-200, S7-1200, Logo PLC to read / write mixed access

        /// <summary>
        /// Performs a mixed read. The desired number ranges and parameter sets are specified in the parameter. The returned values are one byte array.<br/>
        /// </summary>
        /// <param name="Op_Type">Area in PLC: <br/>
        /// 1 = S7_OP_E    operand Inputs (E)<br/>
        /// 2 = S7_OP_A    operand Outputs (A)<br/>
        /// 3 = S7_OP_M    operand Bit Memory (M)<br/>
        /// 4 = S7_OP_DB   operand Data Object (DB)<br/>
        /// 7 = S7_OP_V    operand Local Memory of the higher priority execution level (V) <br/>
        /// </param>
        /// <param name="Op_StartAddress">Address for reading as byte address<br/></param>
        /// <param name="DBNr">DB number when operand == S7_OP_DB, otherwise always 0<br/></param>
        /// <param name="Op_ArrayLengthByte">
        /// Array length in bytes (not number of entries, but length in bytes),<br/>
        /// which are to be read starting from<br/>
        /// operand, DBNr, Op_Address<br/>
        /// </param>
        /// <param name="wCountArrays">Number of arrays<br/></param>
        /// <param name="Data">Array must be full length, if buffer is to small <br/>
        /// call method first with NULL for Data.<br/>
        /// Information about the required array size put the resulting size into wLengthData variable.<br/>
        /// </param>
        /// <param name="wLengthData">
        /// Requested length of buffer. Used as parameter input for verification<br/>
        /// Returned total length of all matching input arrays.<br/>
        /// Can be used to cross check the length of the results.<br/>
        /// Buffer must have this length, otherwise "invalid parameter" is returned.<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_MixRead_ByteArray(UInt16[] Op_Type, UInt16[] Op_StartAddress, UInt16[] DBNr, UInt16[] Op_ArrayLengthByte, UInt16 wCountArrays, out byte[] Data, out UInt16 Error)
        {
            // The scratch buffer is always 65535 bytes. The driver reports how many of them it
            // filled.
            byte[] _Data = new byte[65535];
            UInt16 _wLengthData = 0;
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                // Without a connection the caller gets the whole 65535-byte zeroed scratch array,
                // not a trimmed one.
                Data = _Data;
                return retval;
            }
            retval = ComDrvS7V6Wrapper._MPI6_MixRead_ByteArray(handle, Op_Type, Op_StartAddress, DBNr, Op_ArrayLengthByte, wCountArrays, _Data, out _wLengthData, out Error);
            // The result is trimmed to the reported length. For example, two ranges of 4 and 6
            // bytes give _wLengthData = 10 and a 10-byte Data. On failure the length may be 0,
            // which gives an empty array.
            Data = new byte[_wLengthData];
            // This copies byte by byte. Using Array.Copy with _wLengthData would give the same
            // result.
            for (int i = 0; i < _wLengthData; i++)
            {
                Data[i] = _Data[i];
            }

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;
        }

        /// <summary>
        /// Performs a mixed write. The desired number ranges and parameter sets are specified in the parameter. The parameter Data is a byte array.<br/>
        /// </summary>
        /// <param name="Op_Type">Area in PLC: <br/>
        /// 1 = S7_OP_E    operand Inputs (E)<br/>
        /// 2 = S7_OP_A    operand Outputs (A)<br/>
        /// 3 = S7_OP_M    operand Bit Memory (M)<br/>
        /// 4 = S7_OP_DB   operand Data Object (DB)<br/>
        /// 7 = S7_OP_V    operand Local Memory of the higher priority execution level (V) <br/>
        /// </param>
        /// <param name="Op_StartAddress">Address for reading as byte address<br/></param>
        /// <param name="DBNr">DB number when operand == S7_OP_DB or otherwise always 0<br/></param>
        /// <param name="Op_ArrayLengthByte">
        /// Array length in bytes (not number of entries, but length in bytes),<br/>
        /// which are to be read starting from<br/>
        /// operand, DBNr, Op_Address<br/>
        /// </param>
        /// <param name="wCountArrays">Number of arrays<br/></param>
        /// <param name="Data">Data to be transfered<br/></param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_MixWrite_ByteArray(UInt16[] Op_Type, UInt16[] Op_StartAddress, UInt16[] DBNr, UInt16[] Op_ArrayLengthByte, UInt16 wCountArrays, byte[] Data, out UInt16 Error)
        {
            bool retval = false;

            if (!checkHandle(true, out Error))
            {
                return retval;
            }
            // Data is passed unchanged, and its length is not compared with the sum of
            // Op_ArrayLengthByte.
            retval = ComDrvS7V6Wrapper._MPI6_MixWrite_ByteArray(handle, Op_Type, Op_StartAddress, DBNr, Op_ArrayLengthByte, wCountArrays, Data, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }
            return retval;

        }
        #endregion S7-200, S7-1200, Logo PLCs for read / write mixed access

        #endregion Read/Write

        #region Connections
        /// <summary>
        /// Establishes the TCP/IP connection table for S7-1200 PLC.
        /// </summary>
        /// <param name="IPAddress">
        /// IP-Address "n.n.n.n" of the PLC
        /// </param>
        /// <param name="IPAddressNetworkAdapter">
        /// IP-Address "n.n.n.n" of the LAN-Netwerkadapter from the Computer.
        /// Special case: Address [0] causes an Autobind which enables the user to connect to the gateway port but not to the first port for communication with the controller.
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIp_S71200Ext(String IPAddress, String IPAddressNetworkAdapter, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }

            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIp_S71200Ext(out handle, IPAddress, IPAddressNetworkAdapter, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }

        /// <summary>
        /// Establishes the TCP/IP connection table for Logo PLCs.
        /// </summary>
        /// <param name="IPAddress">
        /// IP-Address "n.n.n.n" of the PLC
        /// </param>
        /// <param name="IPAddressNetworkAdapter">
        /// IP-Address "n.n.n.n" of the LAN-Netwerkadapter from the computer<br/>
        /// Special case: Address [0] causes an Autobind which enables the user to connect to the gateway port but not to the first port for communication with the controller<br/>
        /// </param>
        /// <param name="Error"></param>
        /// <returns></returns>
        public bool MPI6_OpenTcpIp_LogoExt(String IPAddress, String IPAddressNetworkAdapter, out UInt16 Error)
        {
            bool retval = false;

            // This is refused while a connection is held.
            if (!checkHandle(false, out Error))
            {
                return retval;
            }

            retval = ComDrvS7V6Wrapper._MPI6_OpenTcpIp_LogoExt(out handle, IPAddress, IPAddressNetworkAdapter, out Error);

            if (retval == false)
            {
                checkThrowException(Error);
            }

            return retval;
        }
        #endregion Connections

        #endregion 4.7 Special functions for Logo! and S7-1200

        #endregion 4 : Extended Functions

        #region IDisposable Member

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            // release resources
            dispose(true);
            // Destruktor ausschalten
            GC.SuppressFinalize(this);
        }

        #endregion
        #endregion public methods
    }
}
