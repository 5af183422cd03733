/*
 * Declares the entry points of the native "EMCB" library for P/Invoke, together with the numeric
 * codes those entry points take and return. Each extern returns a uint status, which callers
 * compare against the EMCB_STATUS values. The ID, EID, mask and filter constants are the byte or
 * uint arguments for message, filter and value calls. The class holds no state, so any setup order
 * is kept by the native side.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EMCB
{
    public static class EMCBLib
    {
        /// <summary>
        /// Success is 0, and every other status sits just below 0xFFFFFFFF. So a nonzero result
        /// cannot be read as a data value, and a plain "!= EMCB_STATUS_SUCCESS" test catches all of
        /// them.
        /// </summary>
        public const uint EMCB_STATUS_NOT_INITIALIZED = 0xFFFFFFFF;
        public const uint EMCB_STATUS_INITIALIZED = 0xFFFFFFFE;
        public const uint EMCB_STATUS_INVALID_PARAMETER = 0xFFFFFEFF;
        public const uint EMCB_STATUS_UNSUPPORTED = 0xFFFFFCFF;
        public const uint EMCB_STATUS_NOT_FOUND = 0xFFFFFBFF;
        public const uint EMCB_STATUS_TIMEOUT = 0xFFFFFBFE;
        public const uint EMCB_STATUS_READ_ERROR = 0xFFFFFAFF;
        public const uint EMCB_STATUS_WRITE_ERROR = 0xFFFFFAFE;
        public const uint EMCB_STATUS_WRITE_BUSY = 0xFFFFFAFD;
        public const uint EMCB_STATUS_MORE_DATA = 0xFFFFF9FF;
        public const uint EMCB_STATUS_NO_DATA = 0xFFFFF9FE;
        public const uint EMCB_STATUS_ERROR = 0xFFFFF0FF;
        public const uint EMCB_STATUS_SUCCESS = 0;

        /// <summary>
        /// Passed as the EID byte to EMCBMsgTx, EMCBSetMask and EMCBSetFilter, and returned through
        /// pEID by EMCBMsgRx.
        /// </summary>
        public const byte EMCB_SID = 0;
        public const byte EMCB_EID = 1;

        /// <summary>
        /// Slot indexes for the Mask and Filter arguments, so MASK0 and FILTER0 share the value 0.
        /// </summary>
        public const byte EMCB_MASK0 = 0;
        public const byte EMCB_MASK1 = 1;
        public const byte EMCB_FILTER0 = 0;
        public const byte EMCB_FILTER1 = 1;
        public const byte EMCB_FILTER2 = 0x02;
        public const byte EMCB_FILTER3 = 0x03;
        public const byte EMCB_FILTER4 = 0x04;
        public const byte EMCB_FILTER5 = 0x05;

        public const uint EMCB_IID_FW_VER = 0x00000000;
        public const uint EMCB_IID_LIB_VER = 0x00000001;
        public const uint EMCB_IID_CHANNEL_NUM = 0x00000010;

        /// <summary>
        /// This has the same value as EMCB_IID_FW_VER. Which item is meant depends only on whether
        /// it goes to the device calls or the channel calls.
        /// </summary>
        public const uint EMCB_IID_TERMINAL_RES = 0x00000000;
        public const uint EMCB_TR_DISABLE = 0;
        public const uint EMCB_TR_ENABLE = 1;

        public const uint EMCB_IID_BUS_STATUS = 0x00010000;
        public const uint BUS_STATUS_NORMAL = 0x00;
        /// <summary>
        /// Each flag is a single bit, so test it with bitwise AND. For example, 0x30 means both
        /// TXBO (0x20) and TXEP (0x10) are set, and NORMAL (0) means no bit is set.
        /// </summary>
        public const uint BUS_STATUS_RX1OVR = 0x80;
        public const uint BUS_STATUS_RX0OVR = 0x40;
        public const uint BUS_STATUS_TXBO = 0x20;
        public const uint BUS_STATUS_TXEP = 0x10;
        public const uint BUS_STATUS_RXEP = 0x08;
        public const uint BUS_STATUS_TXWAR = 0x04;
        public const uint BUS_STATUS_RXWAR = 0x02;
        public const uint BUS_STATUS_EWARN = 0x01;

        public const uint EMCB_IID_BUS_SPEED = 0x00010001;
        public const uint EMCB_IID_BUS_MODE = 0x00010002;
        public const uint EMCB_MODE_NORMAL = 0x00;
        public const uint EMCB_MODE_LISTENONLY = 0x03;

        public const uint EMCB_IID_RXB0_MODE = 0x00020000;
        public const uint EMCB_IID_RXB1_MODE = 0x00020001;
        public const uint EMCB_BUF_MODE_FILTER_MASK_OFF = 0x03;
        public const uint EMCB_BUF_MODE_EX_ONLY = 0x02;
        public const uint EMCB_BUF_MODE_STD_ONLY = 0x01;
        public const uint EMCB_BUF_MODE_BOTH = 0x00;

        /// <summary>
        /// The "EMCB" library is loaded on the first call to any of these methods. If it cannot be
        /// found, that call throws DllNotFoundException.
        /// </summary>
        [DllImport("EMCB", EntryPoint = "EMCBLibInitialize")]
        public static extern uint EMCBLibInitialize();

        [DllImport("EMCB", EntryPoint = "EMCBLibUninitialize")]
        public static extern uint EMCBLibUninitialize();

        /// <summary>
        /// The caller allocates pData. pLen is passed by reference so the native side can both read
        /// it and write it back.
        /// </summary>
        [DllImport("EMCB", EntryPoint = "EMCBMsgRx")]
        public static extern uint EMCBMsgRx(byte ch, out uint pID, out byte pEID, out byte pRTR, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] byte[] pData, ref byte pLen);

        /// <summary>
        /// SizeParamIndex 5 names Len, so Len should not exceed pData.Length.
        /// </summary>
        [DllImport("EMCB", EntryPoint = "EMCBMsgTx")]
        public static extern uint EMCBMsgTx(byte ch, uint ID, byte EID, byte RTR, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] byte[] pData, byte Len);

        [DllImport("EMCB", EntryPoint = "EMCBReset")]
        public static extern uint EMCBReset(byte ch);

        [DllImport("EMCB", EntryPoint = "EMCBSetMask")]
        public static extern uint EMCBSetMask(byte ch, byte Mask, uint ID, byte EID);

        [DllImport("EMCB", EntryPoint = "EMCBSetFilter")]
        public static extern uint EMCBSetFilter(byte ch, byte Filter, uint ID, byte EID);

        /// <summary>
        /// This takes pValue by ref, unlike the out of EMCBGetChannelValue, so C# requires the
        /// caller to assign it before the call.
        /// </summary>
        [DllImport("EMCB", EntryPoint = "EMCBDeviceGetValue")]
        public static extern uint EMCBDeviceGetValue(uint ItemID, ref uint pValue);

        [DllImport("EMCB", EntryPoint = "EMCBGetChannelValue")]
        public static extern uint EMCBGetChannelValue(byte ch, uint ItemID, out uint pValue);

        [DllImport("EMCB", EntryPoint = "EMCBSetChannelValue")]
        public static extern uint EMCBSetChannelValue(byte ch, uint ItemID, uint Value);

        /// <summary>
        /// CMD and Reg are passed to the native side unchanged.
        /// </summary>
        [DllImport("EMCB", EntryPoint = "EMCBSPIWrite")]
        public static extern uint EMCBSPIWrite(byte ch, byte CMD, byte Reg, byte Data);

        [DllImport("EMCB", EntryPoint = "EMCBSPIRead")]
        public static extern uint EMCBSPIRead(byte ch, byte CMD, byte Reg, ref byte pData);
    }
}
