/*
 * Declares managed entry points into the native MPIA32_V60_VC.dll through P/Invoke, all static and
 * all using the cdecl calling convention, so callers use the class without creating an instance.
 * Open calls write an Int32 handle through an out parameter, and the read, write, diagnostic and
 * block calls take that handle as their first argument; the number-conversion helpers take none.
 * Most calls return a Boolean status and also report a UInt16 code through an out Error parameter,
 * and that code can be turned into text by passing it, with the handle, to _MPI_A_GetDLLError.
 * Data moves through caller-allocated arrays and StringBuilder buffers that the native side reads
 * or fills in place, so sizing them is up to the caller.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;


namespace RALSARO.ComDrvS7V6_Net
{
    /// <summary>
    /// Holds no fields or instance members, only static extern declarations and the nested
    /// baud-rate enum, so nothing on the managed side keeps state between calls; per-connection
    /// state sits behind the Int32 handle in the native library.
    /// </summary>
    public class ComDrvS7V6Wrapper
    {

        /*NET interface for COmDrvS7*/
        public enum VorgabeBaudrate :ushort {
            /// <summary>
            /// The underlying values are consecutive indices 0 through 9, not rates, and because
            /// the enum is based on ushort each one crosses into native code as a 2-byte value when
            /// passed to _MPI6_Open_NetLinkPro_TCP_SelectBaud. Inserting or reordering members
            /// shifts these indices and changes what the native side receives.
            /// </summary>
            MPIA_BAUD_96 = 0,
            MPIA_BAUD_19_2 = 1,
            MPIA_BAUD_45_45 = 2,
            MPIA_BAUD_93_75 = 3,
            MPIA_BAUD_187_5 = 4,
            MPIA_BAUD_500 = 5,
            MPIA_BAUD_1500 = 6,
            MPIA_BAUD_3000 = 7,
            MPIA_BAUD_6000 = 8,
            MPIA_BAUD_12000 = 9

        }

        //ACTIVATION
        //------------------
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ActivateComDrvS7(String CustomerName, String CustomerCity, String ActivationKey);

        /// <summary>
        /// Like the activation call above it, this takes no handle and reports no error code, only
        /// the Boolean. Every Boolean return in this class has no MarshalAs attribute, so it is
        /// read as a 4-byte Win32 BOOL where any nonzero value becomes true.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ActivateComDrvS7SerialOnly(String Serial);

        //OPEN CONNECTION
        //------------------
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenRS232(out System.Int32 Handle, System.Int32 ComNr, System.Int32 BaudRate, System.Byte PGAddress, System.Byte HighestAddress, out System.Boolean ComWasAlreadyUsed, out System.UInt16 Error);

        /// <summary>
        /// This declaration sets no CharSet, but C# DllImport defaults to ANSI, so _IPAddress is
        /// marshalled as a null-terminated ANSI string just like the address strings of the calls
        /// that state CharSet.Ansi. Use Handle only after the call returns true.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenNetLink(out System.Int32 Handle, System.String _IPAddress, System.Byte PGAddress, System.Byte HighestAddress, out System.UInt16 Error);

        /// <summary>
        /// Takes the same parameters as _MPI6_OpenNetLink; the SelectBaud declaration below adds a
        /// bus-type flag and a baud-rate index that this one does not take.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_Open_NetLinkPro_TCP_AutoBaud(out System.Int32 Handle, System.String IPAddressStr, System.Byte PGAddress, System.Byte HighestAddress, out System.UInt16 Error);

        /// <summary>
        /// MarshalAs(U1) sends IsProfibusDP as a single byte rather than the 4-byte default for
        /// bool, and BaudrateUsed goes over as the enum's 2-byte index, so passing MPIA_BAUD_187_5
        /// sends the number 4. Parameter order is positional on the native stack and has to match
        /// exactly.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_Open_NetLinkPro_TCP_SelectBaud(out System.Int32 Handle, System.String IPAddressStr, System.Byte PGAddress, System.Byte HighestAddress, [MarshalAs(UnmanagedType.U1)] bool IsProfibusDP, VorgabeBaudrate BaudrateUsed, out System.UInt16 Error);

        /// <summary>
        /// Passes a slot number but no rack; _MPI6_OpenTcpIpExt, _Ext_2 and _Ext_3 further down
        /// add, in turn, a rack number, a UInt16 port and an adapter address string.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIp(out System.Int32 Handle, System.String IPAddress, System.Int32 PlcSlotNr, out System.UInt16 Error);

        /// <summary>
        /// Takes only the target address, with no slot, rack or port.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIp_S71200(out System.Int32 Handle, System.String IPAddress, out System.UInt16 Error);

        /// <summary>
        /// Adds a second ANSI string, IPAddressNetworkAdapter, placed after the target address;
        /// swapping the two strings would send each value in the other's position.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIp_S71200Ext(out System.Int32 Handle, System.String IPAddress, System.String IPAddressNetworkAdapter, out System.UInt16 Error);

        /// <summary>
        /// Same shape as _MPI6_OpenTcpIp_S71200: target address in, handle and error code out.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIp_S71500(out System.Int32 Handle, System.String IPAddress, out System.UInt16 Error);

        /// <summary>
        /// Same extra IPAddressNetworkAdapter string as _MPI6_OpenTcpIp_S71200Ext.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIp_S71500Ext(out System.Int32 Handle, System.String IPAddress, System.String IPAddressNetworkAdapter, out System.UInt16 Error);

        /// <summary>
        /// PortAddress is a UInt16, so ports range from 0 to 65535, and it sits between the target
        /// address and the adapter address in the argument list.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIp_S71500Ext_2(out System.Int32 Handle, System.String IPAddress, System.UInt16 PortAddress, System.String IPAddressNetworkAdapter, out System.UInt16 Error);

        /// <summary>
        /// Takes no address or bus setting at all and only writes the handle and the error code.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_Open_SimaticNet(out System.Int32 Handle, out System.UInt16 Error);

        /// <summary>
        /// Addresses is passed as a bare pointer to the pinned Int32 array, so the native side
        /// cannot see its length; allocate it before the call with room for every address that may
        /// be reported, and read only the first countAddresses entries afterwards.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetAccessibleNodes(System.Int32 Handle, [MarshalAs(UnmanagedType.LPArray)] System.Int32[] Addresses, out System.Int32 countAddresses, out System.UInt16 Error);

        /// <summary>
        /// The subnet ID travels as two UInt16 halves, so a 32-bit value 0x00120034 is passed as
        /// TargetSubnetID_High = 0x0012 and TargetSubnetID_Low = 0x0034. TargetNetIsMPI_DP_Net is a
        /// plain byte, not a bool, so the caller picks the exact numeric value sent.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_SetRoutingData(System.Int32 Handle, System.Byte TargetSlotNr, System.Byte TargetRackNr, System.Byte TargetMPI_DP_Address, System.String TargetIPAddressStr, System.UInt16 TargetSubnetID_High, System.UInt16 TargetSubnetID_Low, System.Byte TargetNetIsMPI_DP_Net, out System.UInt16 Error);

        /// <summary>
        /// Takes the same handle, address and error parameters as _MPI6_ConnectToPLC; the routing
        /// settings passed to _MPI6_SetRoutingData reach the native side only through the shared
        /// handle.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ConnectToPLCRouting(System.Int32 Handle, System.Byte PlcAddress, out System.UInt16 Error);

        /// <summary>
        /// PlcAddress is a single byte, so addresses from 0 to 255 can be expressed.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ConnectToPLC(System.Int32 Handle, System.Byte PlcAddress, out System.UInt16 Error);

        /// <summary>
        /// Adds slot and rack numbers as Int32 after the byte address, matching the slot and rack
        /// types of _MPI6_OpenTcpIpExt.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ConnectToPLCRs232Ext(System.Int32 Handle, System.Byte PlcAddress, System.Int32 PlcSlotNr, System.Int32 PlcRackNr, out System.UInt16 Error);

        /// <summary>
        /// EntryPoint maps this managed name to the native _MPI_A_TraceFileOeffnen, and
        /// ExactSpelling stops the runtime from trying suffixed variants, so the native export must
        /// carry exactly that name. It returns an Int32 rather than a Boolean, so its result is not
        /// read as a BOOL.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", EntryPoint = "_MPI_A_TraceFileOeffnen", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Int32 _MPI6_TraceFileOeffnen(System.Int32 Handle);

        /// <summary>
        /// Mapped the same way as the trace-open call, onto _MPI_A_TraceFileSchliessen, also with
        /// an Int32 result.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", EntryPoint = "_MPI_A_TraceFileSchliessen", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Int32 _MPI6_TraceFileSchliessen(System.Int32 Handle);

        /// <summary>
        /// The handle is passed by value, so the caller's Int32 variable keeps its number after
        /// this call.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_CloseCommunication(System.Int32 Handle, out System.UInt16 Error);

        /// <summary>
        /// DelayInMs is a UInt16, which caps the value at 65535 milliseconds.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_SetReadWriteDelayInMs(System.Int32 Handle, System.UInt16 DelayInMs, out System.UInt16 Error);

        //READ
        //------------------
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ReadByte(System.Int32 Handle, System.Byte operand, System.UInt16 wAddress, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] byteBufferPtr, System.UInt16 wCountBytes, System.UInt16 wDBNR, out System.UInt16 Error);

        /// <summary>
        /// wCountWord counts 16-bit words, not bytes: reading 3 words needs a UInt16 array of at
        /// least 3 elements, and the native side writes straight into the pinned array with no
        /// length check from the managed side.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ReadWord(System.Int32 Handle, System.Byte operand, System.UInt16 wAddress, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] wordBufferPtr, System.UInt16 wCountWord, System.UInt16 wDBNR, out System.UInt16 Error);

        /// <summary>
        /// Takes no operand or data block number; wCountTimer gives the number of timers, with one
        /// UInt16 slot per timer in the buffer.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ReadTimer(System.Int32 Handle, System.UInt16 wAddress, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] wordBufferPtr, System.UInt16 wCountTimer, out System.UInt16 Error);

        /// <summary>
        /// Same layout as _MPI6_ReadTimer, one UInt16 slot per counter.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ReadCounter(System.Int32 Handle, System.UInt16 wAddress, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] wordBufferPtr, System.UInt16 wCountCounter, out System.UInt16 Error);

        /// <summary>
        /// wCountDword counts 32-bit values, so reading 2 dwords fills 8 bytes and needs a UInt32
        /// array of at least 2 elements.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ReadDword(System.Int32 Handle, Byte operand, UInt16 wAddress, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] dwordBufferPtr, System.UInt16 wCountDword, System.UInt16 wDBNR, out System.UInt16 Error);


        //WRITE
        //------------------
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_WriteBit_2(System.Int32 Handle, System.Byte operand, System.UInt16 wByteAddress, System.Byte bBitAddress, System.Byte bValue, System.UInt16 wDBNR, out System.UInt16 Error);

        /// <summary>
        /// Here the array is read by the native side rather than filled; wCountBytes must not
        /// exceed the array length, because only the pointer and the count cross the boundary.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_WriteByte(System.Int32 Handle, System.Byte operand, System.UInt16 wAddress, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] byteBufferPtr, System.UInt16 wCountBytes, System.UInt16 wDBNR, out System.UInt16 Error);

        /// <summary>
        /// wCountWord again counts UInt16 elements taken from wordBufferPtr, starting at index 0.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_WriteWord(System.Int32 Handle, System.Byte operand, System.UInt16 wAddress, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] wordBufferPtr, System.UInt16 wCountWord, System.UInt16 wDBNR, out System.UInt16 Error);

        /// <summary>
        /// Writes wCountTimer UInt16 values from the buffer, with no operand or data block number.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_WriteTimer(System.Int32 Handle, System.UInt16 wAddress, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] wordBufferPtr, System.UInt16 wCountTimer, out System.UInt16 Error);

        /// <summary>
        /// Same layout as _MPI6_WriteTimer, one UInt16 per counter.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_WriteCounter(System.Int32 Handle, System.UInt16 wAddress, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] wordBufferPtr, System.UInt16 wCountCounter, out System.UInt16 Error);

        /// <summary>
        /// Each array element supplies one 32-bit value, so wCountDword of 4 reads 16 bytes from
        /// dwordBufferPtr.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_WriteDword(System.Int32 Handle, Byte operand, UInt16 wAddress, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] dwordBufferPtr, System.UInt16 wCountDword, System.UInt16 wDBNR, out System.UInt16 Error);

        //Sonstige Funktionen
        //------------------
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetLevelOfProtection(System.Int32 Handle, out System.UInt16 LevelModeSwitch, out System.UInt16 ParameterizedProtectionLevel, out System.UInt16 LevelPlc, out System.UInt16 ModeSwitchPosition, out System.UInt16 Error);

        /// <summary>
        /// All outputs are UInt16 except CountByteWorkMemory, which is UInt32; since out parameters
        /// map by position, their order and widths must match the native signature.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetSystemValues(System.Int32 Handle, out System.UInt16 CountByteProcessImageInputs, out System.UInt16 CountByteProcessImageOutputs, out System.UInt16 CountByteBitMemory, out System.UInt16 CountTimer, out System.UInt16 CountCounter, out System.UInt32 CountByteWorkMemory, out System.UInt16 CountByteLocalData, out System.UInt16 Error);

        /// <summary>
        /// Unlike the other calls, Error here is an input passed by value: the code returned by an
        /// earlier call. ErrorString must be created with enough capacity, for example new
        /// StringBuilder(256), because the marshaller hands the native side a buffer of that size
        /// and copies the ANSI text back.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_GetDLLError(System.Int32 Handle, StringBuilder ErrorString, System.UInt16 Error);

        /// <summary>
        /// Same signature and buffer rules as _MPI_A_GetDLLError.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_GetDLLErrorEng(System.Int32 Handle, StringBuilder ErrorString, System.UInt16 Error);

        /// <summary>
        /// With CharSet.Ansi the Char operand is sent as a single ANSI byte. Byte and bit addresses
        /// are UInt16 here, whereas _MPI6_WriteBit_2 takes a byte for the bit address and a byte
        /// operand code.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_WriteBitOperand(System.Int32 Handle, System.UInt16 ByteAddress, System.UInt16 BitAddress, System.UInt16 DBNr, Char Operand, out System.UInt16 WriteBuffer, out System.UInt16 Error);

        /// <summary>
        /// OrderNrStr must be given its capacity before the call; the native side writes the text
        /// into that buffer.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetOrderNrPlc(System.Int32 Handle, StringBuilder OrderNrStr, out System.UInt16 Error);

        /// <summary>
        /// CountDB is an Int32, the same type _MPI6_GetDBInPlc reports its count in.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetCountDB(System.Int32 Handle, out System.Int32 CountDB, out System.UInt16 Error);

        /// <summary>
        /// DBNumbers is passed as a bare pointer, so it must be allocated with room for every
        /// number the native side may write; only the first CountDB entries hold results.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetDBInPlc(System.Int32 Handle, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] DBNumbers, out System.Int32 CountDB, out System.UInt16 Error);

        /// <summary>
        /// CountByte is a UInt16, so a reported length cannot exceed 65535 bytes.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetLengthDB(System.Int32 Handle, System.UInt16 DBNr, out System.UInt16 CountByte, out System.UInt16 Error);

        /// <summary>
        /// Takes no handle and has no error output, only the StringBuilder, which must have its
        /// capacity set before the call.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetVersionComDrvS7(System.Text.StringBuilder VersionStr);

        /// <summary>
        /// MarshalAs(R4) fixes the output to a 4-byte float. No buffer length is passed, so the
        /// array must be at least as long as the bytes the conversion reads.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_RealFromByteBuffer([MarshalAs(UnmanagedType.R4)] out System.Single RealValue, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] ByteBuffer);

        /// <summary>
        /// Same as the byte-buffer version but takes a UInt16 array.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_RealFromWordBuffer([MarshalAs(UnmanagedType.R4)] out System.Single RealValue, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] WordBuffer);

        /// <summary>
        /// IntValue is a 16-bit signed value filled from the start of the byte buffer.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_IntFromByteBuffer(out System.Int16 IntValue, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] ByteBuffer);

        /// <summary>
        /// Word-buffer counterpart of _MPI_A_IntFromByteBuffer.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_IntFromWordBuffer(out System.Int16 IntValue, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] WordBuffer);

        /// <summary>
        /// DIntValue is a 32-bit signed value; the byte buffer needs enough elements for it, as no
        /// length is passed.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_DIntFromByteBuffer(out System.Int32 DIntValue, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] ByteBuffer);

        /// <summary>
        /// Word-buffer counterpart of _MPI_A_DIntFromByteBuffer.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_DIntFromWordBuffer(out System.Int32 DIntValue, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] WordBuffer);

        /// <summary>
        /// The To-conversions run in the opposite direction: the value goes in by value, and the
        /// native side writes into the caller's pinned array, which must already be large enough.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_IntToByteBuffer(System.Int16 IntValue, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] ByteBuffer);

        /// <summary>
        /// Writes the 32-bit value into the caller's byte array.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_DIntToByteBuffer(System.Int32 DIntValue, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] ByteBuffer);

        /// <summary>
        /// Writes the 32-bit value into the caller's UInt16 array.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_DIntToWordBuffer(System.Int32 DIntValue, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] WordBuffer);

        /// <summary>
        /// The float is sent as a 4-byte R4 and written into the caller's byte array.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_RealToByteBuffer([MarshalAs(UnmanagedType.R4)] System.Single RealValue, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] ByteBuffer);

        /// <summary>
        /// Word-buffer counterpart of _MPI_A_RealToByteBuffer.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI_A_RealToWordBuffer([MarshalAs(UnmanagedType.R4)] System.Single RealValue, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] WordBuffer);

        /// <summary>
        /// In packed BCD each nibble holds one decimal digit, so decimal 42 corresponds to 0x42 (66
        /// as a plain byte); one byte holds two digits.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_DecimalToBcd(System.Byte Dec, out System.Byte Bcd);

        /// <summary>
        /// Reverse of _MPI6_DecimalToBcd: 0x42 corresponds to decimal 42.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_BcdToDecimal(System.Byte Bcd, out System.Byte Dec);

        /// <summary>
        /// The Boolean return reports whether the call worked, and the U1 out flag reports the run
        /// state; they are separate results and both should be checked.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_IsPLCInRunMode(System.Int32 Handle, [MarshalAs(UnmanagedType.U1)] out System.Boolean PlcInRun, out System.UInt16 Error);

        /// <summary>
        /// As with _MPI6_IsPLCInRunMode, the out flag is marshalled as one byte and is separate
        /// from the call's own success value.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_CanPlcSendIdentData(System.Int32 Handle, [MarshalAs(UnmanagedType.U1)] out System.Boolean PlcCanSendData, out System.UInt16 Error);

        /// <summary>
        /// All six StringBuilders need their capacity set before the call, because each becomes a
        /// separate native buffer that is filled and copied back.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetPlcIdentData(System.Int32 Handle, StringBuilder PlcName, StringBuilder ModuleName, StringBuilder PlantDesignation, StringBuilder LocationIdentifier, StringBuilder SerialNrPlcStr, StringBuilder MMCIdentNrStr, out System.UInt16 Error);

        /// <summary>
        /// Outputs come in three status and flashing-frequency pairs, one byte each, in a fixed
        /// positional order.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetPlcErrorLED(System.Int32 Handle, out System.Byte SF_LED_Status, out System.Byte SF_LED_FlashingFrequency, out System.Byte BUS1F_LED_Status, out System.Byte BUS1F_LED_FlashingFrequency, out System.Byte BUS2F_LED_Status, out System.Byte BUS2F_LED_FlashingFrequency, out System.UInt16 Error);

        /// <summary>
        /// Op_Type, Op_Address, DBNr and Op_LengthByte are parallel arrays in which index i
        /// describes entry i, and wCountParam tells the native side how many entries to use, so
        /// each array needs at least wCountParam elements. Data is also a pinned UInt32 array the
        /// native side works on in place.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_MixRead_2(System.Int32 Handle, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] Op_Type, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] Op_Address, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] DBNr, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] Op_LengthByte, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] Data, System.UInt16 wCountParam, out System.UInt16 Error);

        /// <summary>
        /// Uses the same parallel-array layout as _MPI6_MixRead_2, with Data supplying the values
        /// sent.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_MixWrite_2(System.Int32 Handle, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] Op_Type, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] Op_Address, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] DBNr, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] Op_LengthByte, [MarshalAs(UnmanagedType.LPArray)] System.UInt32[] Data, System.UInt16 wCountParam, out System.UInt16 Error);

        /// <summary>
        /// Modus is passed through as a raw byte.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_IsPasswordRequired(System.Int32 Handle, [MarshalAs(UnmanagedType.U1)] out System.Boolean PasswordRequired, System.Byte Modus, out System.UInt16 Error);

        /// <summary>
        /// The Boolean return and PasswordIsCorrect are distinct: the call can succeed while the
        /// password is reported as wrong.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_SendPasswordToPlc(System.Int32 Handle, System.String PasswordStr, [MarshalAs(UnmanagedType.U1)] out System.Boolean PasswordIsCorrect, out System.UInt16 Error);

        /// <summary>
        /// Fills both the byte buffer and the DtString text; with no CharSet given, the text uses
        /// the default ANSI marshalling, and the StringBuilder needs capacity set first.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ReadPlcClock(System.Int32 Handle, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] byteBufferPtr, StringBuilder DtString, out System.UInt16 Error);

        /// <summary>
        /// The native side reads the clock value from the caller's byte array.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_WritePlcClock(System.Int32 Handle, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] byteBufferPtr, out System.UInt16 Error);

        /// <summary>
        /// OverwriteIfExist is a plain byte rather than a bool, so the exact numeric value is up to
        /// the caller.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_WriteDBFromWldToPlc(System.Int32 Handle, System.String WldFileWithPath, System.UInt16 DBNr, System.Byte OverwriteIfExist, out System.UInt16 Error);

        /// <summary>
        /// The path string is ANSI by default because no CharSet is set.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_ReadDBFromPlcAndWriteToWld(System.Int32 Handle, System.String WldFileWithPath, System.UInt16 DBNr, out System.UInt16 Error);

        /// <summary>
        /// MaxDBNumbers is the only capacity the native side receives for DBNrArray, so it should
        /// not exceed the array length; for example, a UInt16[100] goes with MaxDBNumbers = 100.
        /// wcountDB then gives how many entries were filled.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_GetDBNrInWldFile(System.Int32 Handle, System.String WldFileWithPath, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] DBNrArray, out System.UInt16 wcountDB, System.UInt16 MaxDBNumbers, out System.UInt16 Error);

        /// <summary>
        /// Takes only the handle and reports the outcome through the return value and Error.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_CopyRamToRom(System.Int32 Handle, out System.UInt16 Error);

        /// <summary>
        /// This call and the three after it share one shape, handle in and error code out, so they
        /// differ only in which native entry point is called.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_PLCHotRestart(System.Int32 Handle, out System.UInt16 Error);

        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_CPUWiederanlauf(System.Int32 Handle, out System.UInt16 Error);

        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_PLCWarmRestart(System.Int32 Handle, out System.UInt16 Error);

        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_CPUNeustart(System.Int32 Handle, out System.UInt16 Error);

        /// <summary>
        /// Same handle-in, error-out shape as the restart calls above.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_SetPLCToStop(System.Int32 Handle, out System.UInt16 Error);

        /// <summary>
        /// Adds PlcRackNr after the slot number of _MPI6_OpenTcpIp.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIpExt(out System.Int32 Handle, System.String IPAddress, System.Int32 PlcSlotNr, System.Int32 PlcRackNr, out System.UInt16 Error);

        /// <summary>
        /// Adds a UInt16 PortAddress after the rack number.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIpExt_2(out System.Int32 Handle, System.String IPAddress, System.Int32 PlcSlotNr, System.Int32 PlcRackNr, System.UInt16 PortAddress, out System.UInt16 Error);

        /// <summary>
        /// Adds IPAddressNetworkAdapter after the port, so this is the longest of the TCP open
        /// variants.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIpExt_3(out System.Int32 Handle, System.String IPAddress, System.Int32 PlcSlotNr, System.Int32 PlcRackNr, System.UInt16 PortAddress, System.String IPAddressNetworkAdapter, out System.UInt16 Error);

        /// <summary>
        /// Reports through FatalError instead of an Error parameter. WarningsArray receives no
        /// capacity argument, so it must be allocated with room for every warning, and
        /// WarningsNumber tells how many entries were written.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_EXT_BackupPlc(System.Int32 Handle, System.String WldFileWithPath, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] WarningsArray, out System.UInt16 WarningsNumber, out System.UInt16 FatalError);

        /// <summary>
        /// ErrorBstStr needs capacity set before the call; CountBlocksSend reports a block count
        /// alongside the error code.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_EXT_RestorePlc(System.Int32 Handle, System.String WldFileWithPath, StringBuilder ErrorBstStr, out System.UInt16 CountBlocksSend, out System.UInt16 Error);

        /// <summary>
        /// Takes only the handle and reports through the return value and Error.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_EXT_DeleteHardwareCfgInPlc(System.Int32 Handle, out System.UInt16 Error);

        /// <summary>
        /// BlockArray goes over as a bare pointer with no capacity argument, so it must be large
        /// enough for every block number reported; only the first Number entries are meaningful.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_EXT_GetBlocksInPlc(System.Int32 Handle, System.Byte BlockType, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] BlockArray, out System.UInt16 Number, out System.UInt16 Error);

        /// <summary>
        /// BlockType is a raw byte and BlockNr a UInt16.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_EXT_DeleteBlockPlc(System.Int32 Handle, System.Byte BlockType, System.UInt16 BlockNr, out System.UInt16 Error);

        /// <summary>
        /// BlockTypeArray and BlockNumberArray are parallel, index i naming one block, and
        /// CountBlocks sets how many are used; SuccessArray is filled with one byte per block, so
        /// all three arrays need at least CountBlocks elements.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_EXT_LoadBlocksFromPlc(System.Int32 Handle, System.String WldFileWithPath, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] BlockTypeArray, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] BlockNumberArray, System.UInt16 CountBlocks, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] SuccessArray, System.Byte ErrorIfFileExist, out System.UInt16 Error);

        /// <summary>
        /// Takes only the handle and reports through the return value and Error.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_EXT_CompressPlc(System.Int32 Handle, out System.UInt16 Error);

        /// <summary>
        /// Takes only the target address, like _MPI6_OpenTcpIp_S71200.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIp_Logo(out System.Int32 Handle, System.String IPAddress, out System.UInt16 Error);

        /// <summary>
        /// Adds IPAddressNetworkAdapter after the target address, the same as the other Ext open
        /// calls.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_OpenTcpIp_LogoExt(out System.Int32 Handle, System.String IPAddress, System.String IPAddressNetworkAdapter, out System.UInt16 Error);

        /// <summary>
        /// Op_Type, Op_StartAddress, DBNr and Op_ArrayLengthByte are parallel UInt16 arrays of
        /// wCountArrays entries, but Data is a single byte buffer for all entries, so it must be
        /// sized for the byte lengths requested. CountBytesData reports the resulting byte count.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_MixRead_ByteArray(System.Int32 Handle, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] Op_Type, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] Op_StartAddress, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] DBNr, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] Op_ArrayLengthByte, System.UInt16 wCountArrays, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] Data, out System.UInt16 CountBytesData, out System.UInt16 Error);

        /// <summary>
        /// Same parallel-array layout as _MPI6_MixRead_ByteArray, with Data read by the native side
        /// and no byte-count output.
        /// </summary>
        [DllImport("MPIA32_V60_VC.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.Boolean _MPI6_MixWrite_ByteArray(System.Int32 Handle, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] Op_Type, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] Op_StartAddress, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] DBNr, [MarshalAs(UnmanagedType.LPArray)] System.UInt16[] Op_ArrayLengthByte, System.UInt16 wCountArrays, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] Data, out System.UInt16 Error);

    }
}
