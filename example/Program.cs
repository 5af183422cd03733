/*
 * Initializes the library, prints the channel count and firmware version, sends one standard and
 * one extended frame on channel 0, then prints every frame channel 1 has received before closing.
 */
using System;
using static EMCB.EMCBLib;

static class Program
{
    static void Main()
    {
        uint channels = 0, firmware = 0;
        EMCBLibInitialize();
        EMCBDeviceGetValue(EMCB_IID_CHANNEL_NUM, ref channels);
        EMCBDeviceGetValue(EMCB_IID_FW_VER, ref firmware);
        Console.WriteLine($"Channels: {channels}, firmware: 0x{firmware:X8}");
        EMCBMsgTx(0, 0x123, EMCB_SID, 0, new byte[] { 1, 2 }, 2);
        EMCBMsgTx(0, 0x1234567, EMCB_EID, 0, new byte[] { 3, 4, 5 }, 3);
        byte[] data = new byte[8];
        // len is reset to 8 on each pass because a read replaces it with the frame's length.
        for (byte len = 8; EMCBMsgRx(1, out uint id, out byte eid, out _, data, ref len) == EMCB_STATUS_SUCCESS; len = 8)
            Console.WriteLine($"Channel 1: {(eid == EMCB_EID ? "extended" : "standard")} 0x{id:X} {BitConverter.ToString(data, 0, len)}");
        EMCBLibUninitialize();
    }
}
