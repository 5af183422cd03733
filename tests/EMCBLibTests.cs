/*
 * Exercises the EMCBLib calls end to end. Each test gets a library opened in the constructor and
 * closed in Dispose, sends with Tx on channel 0, reads with Rx on channel 1, and checks status
 * codes, received fields and channel settings.
 */
using Xunit;
using static EMCB.EMCBLib;

// One class: the stand-in's one device can't serve two tests at once.
public class EMCBLibTests : System.IDisposable
{
    /// <summary>
    /// Rx writes into these fields; len goes in as the buffer size and comes back as the frame
    /// length.
    /// </summary>
    uint id, value;
    byte eid, rtr, len = 8;
    byte[] data = new byte[8];

    public EMCBLibTests() => Assert.Equal(EMCB_STATUS_SUCCESS, EMCBLibInitialize());

    public void Dispose() => EMCBLibUninitialize();

    uint Rx() => EMCBMsgRx(1, out id, out eid, out rtr, data, ref len);

    uint Tx(uint ID, byte Len = 0) => EMCBMsgTx(0, ID, EMCB_SID, 0, data, Len);

    uint Get(uint item) { EMCBGetChannelValue(1, item, out value); return value; }

    [Fact]
    public void OpensAndCloses()
    {
        // A second initialize is reported, not repeated. After closing, calls fail with
        // NOT_INITIALIZED, and Dispose's later close has its status ignored.
        Assert.Equal(EMCB_STATUS_INITIALIZED, EMCBLibInitialize());
        Assert.Equal(EMCB_STATUS_SUCCESS, EMCBLibUninitialize());
        Assert.Equal(EMCB_STATUS_NOT_INITIALIZED, EMCBReset(0));
    }

    [Fact]
    public void ReadsDeviceValues()
    {
        EMCBDeviceGetValue(EMCB_IID_CHANNEL_NUM, ref value);
        Assert.Equal(2u, value);
        Assert.Equal(EMCB_STATUS_UNSUPPORTED, EMCBDeviceGetValue(EMCB_IID_BUS_SPEED, ref value));
    }

    [Fact]
    public void SetsAndReadsChannelValues()
    {
        EMCBSetChannelValue(1, EMCB_IID_TERMINAL_RES, EMCB_TR_ENABLE);
        Assert.Equal(EMCB_TR_ENABLE, Get(EMCB_IID_TERMINAL_RES));
        Assert.Equal(EMCB_STATUS_UNSUPPORTED, EMCBSetChannelValue(1, EMCB_IID_BUS_STATUS, 0));
        Assert.Equal(EMCB_STATUS_INVALID_PARAMETER, EMCBGetChannelValue(2, EMCB_IID_BUS_MODE, out value));
    }

    [Fact]
    public void FlagsOverflowInBusStatusUntilReset()
    {
        // Seventeen frames with nothing read exceed what channel 1's receive queue holds.
        for (int i = 0; i < 17; i++) Tx(1);
        Assert.Equal(BUS_STATUS_RX0OVR, Get(EMCB_IID_BUS_STATUS));
        EMCBReset(1);
        Assert.Equal(BUS_STATUS_NORMAL, Get(EMCB_IID_BUS_STATUS));
    }

    [Fact]
    public void SendsAndReceivesFrames()
    {
        EMCBMsgTx(0, 0x1ABCDEF0, EMCB_EID, 1, new byte[] { 1, 2, 3 }, 3);
        Rx();
        Assert.Equal((0x1ABCDEF0u, EMCB_EID, (byte)1, (byte)3, (byte)3), (id, eid, rtr, len, data[2]));
        Assert.Equal(EMCB_STATUS_NO_DATA, Rx());
    }

    [Fact]
    public void RefusesWhatCannotBeSentOrReceived()
    {
        // Nine bytes exceed the eight a frame can carry.
        Assert.Equal(EMCB_STATUS_INVALID_PARAMETER, Tx(1, 9));
        Tx(1, 8);
        len = 2;
        // The buffer is too small, so len reports the 8 bytes needed and the frame stays queued;
        // the next Rx, with len 8, returns it.
        Assert.Equal(EMCB_STATUS_MORE_DATA, Rx());
        Assert.Equal(8, len);
        Assert.Equal(EMCB_STATUS_SUCCESS, Rx());
        // Once channel 1's speed is changed, channel 0's frame no longer arrives.
        EMCBSetChannelValue(1, EMCB_IID_BUS_SPEED, 250);
        Tx(1);
        Assert.Equal(EMCB_STATUS_NO_DATA, Rx());
        EMCBSetChannelValue(0, EMCB_IID_BUS_MODE, EMCB_MODE_LISTENONLY);
        Assert.Equal(EMCB_STATUS_WRITE_ERROR, Tx(1));
    }

    [Fact]
    public void MasksAndFiltersChooseFrames()
    {
        EMCBSetMask(1, EMCB_MASK0, 0x7F0, EMCB_SID);
        EMCBSetMask(1, EMCB_MASK1, 0x7FF, EMCB_SID);
        EMCBSetFilter(1, EMCB_FILTER1, 0x120, EMCB_SID);
        EMCBSetFilter(1, EMCB_FILTER5, 0x300, EMCB_EID);
        // Under mask 0x7F0, 0x12F reduces to 0x120 and matches FILTER1, while 0x130 stays 0x130.
        // 0x300 is sent with a standard ID, but FILTER5 was set for an extended one.
        Tx(0x12F); Tx(0x130); Tx(0x300);
        Rx();
        Assert.Equal(0x12Fu, id);
        Assert.Equal(EMCB_STATUS_NO_DATA, Rx());
        Assert.Equal(EMCB_STATUS_INVALID_PARAMETER, EMCBSetMask(1, 2, 0, EMCB_SID));
    }

    [Fact]
    public void ResetEmptiesQueueAndKeepsSettings()
    {
        EMCBSetChannelValue(1, EMCB_IID_BUS_MODE, EMCB_MODE_LISTENONLY);
        Tx(1);
        EMCBReset(1);
        Assert.Equal(EMCB_STATUS_NO_DATA, Rx());
        Assert.Equal(EMCB_MODE_LISTENONLY, Get(EMCB_IID_BUS_MODE));
    }

    [Fact]
    public void WritesAndReadsRegistersOverSPI()
    {
        byte read = 0;
        EMCBSPIWrite(1, 0x02, 0x2B, 0x5A);
        EMCBSPIRead(1, 0x03, 0x2B, ref read);
        Assert.Equal(0x5A, read);
    }
}
