/* Stand-in for the EMCB adapter's driver (libEMCB.so) for the tests and the example, built by
   EMCB.targets: no hardware; the adapter's two channels share one simulated CAN bus. */
#include <stdint.h>
#include <string.h>

#define NOT_INITIALIZED 0xFFFFFFFFu
#define INITIALIZED 0xFFFFFFFEu
#define INVALID_PARAMETER 0xFFFFFEFFu
#define UNSUPPORTED 0xFFFFFCFFu
#define WRITE_ERROR 0xFFFFFAFEu
#define MORE_DATA 0xFFFFF9FFu
#define NO_DATA 0xFFFFF9FEu
#define SUCCESS 0u

enum { TERMINAL_RES, BUS_STATUS, BUS_SPEED, BUS_MODE, RXB0_MODE, RXB1_MODE, ITEMS };
static const uint32_t item_ids[ITEMS] = { 0, 0x10000, 0x10001, 0x10002, 0x20000, 0x20001 };

typedef struct { uint32_t id; uint8_t eid, rtr, len, data[8]; } Frame;

typedef struct {
	uint32_t value[ITEMS], mask[2], filter[6];
	uint8_t filter_eid[6], regs[256];
	Frame queue[16];
	int count;
} Channel;

static Channel channels[2];
static int opened;

#define OPEN_CHANNEL(ch) \
	if (!opened) return NOT_INITIALIZED; \
	if (ch > 1) return INVALID_PARAMETER; \
	Channel *c = &channels[ch];

uint32_t EMCBLibInitialize(void)
{
	if (opened) return INITIALIZED;
	memset(channels, 0, sizeof channels);
	channels[0].value[BUS_SPEED] = channels[1].value[BUS_SPEED] = 500;
	opened = 1;
	return SUCCESS;
}

uint32_t EMCBLibUninitialize(void)
{
	if (!opened) return NOT_INITIALIZED;
	opened = 0;
	return SUCCESS;
}

/* Firmware (0) and library (1) version 1.0; channel count (0x10) */
uint32_t EMCBDeviceGetValue(uint32_t ItemID, uint32_t *pValue)
{
	if (!opened) return NOT_INITIALIZED;
	if (ItemID == 0x10) *pValue = 2;
	else if (ItemID <= 1) *pValue = 0x00010000;
	else return UNSUPPORTED;
	return SUCCESS;
}

static uint32_t *channel_value(Channel *c, uint32_t ItemID)
{
	for (int i = 0; i < ITEMS; i++)
		if (item_ids[i] == ItemID) return &c->value[i];
	return NULL;
}

uint32_t EMCBGetChannelValue(uint8_t ch, uint32_t ItemID, uint32_t *pValue)
{
	OPEN_CHANNEL(ch)
	uint32_t *value = channel_value(c, ItemID);
	if (!value) return UNSUPPORTED;
	*pValue = *value;
	return SUCCESS;
}

uint32_t EMCBSetChannelValue(uint8_t ch, uint32_t ItemID, uint32_t Value)
{
	OPEN_CHANNEL(ch)
	uint32_t *value = channel_value(c, ItemID);
	if (!value || value == &c->value[BUS_STATUS]) return UNSUPPORTED;
	*value = Value;
	return SUCCESS;
}

/* RXB0 answers to mask 0 and filters 0-1, RXB1 to mask 1 and filters 2-5 */
static int buffer_takes(Channel *c, int buffer, uint32_t ID, uint8_t EID)
{
	uint32_t mode = c->value[RXB0_MODE + buffer];
	if (mode == 0x03) return 1;
	if ((mode == 0x01 && EID) || (mode == 0x02 && !EID)) return 0;
	if (!c->mask[buffer]) return 1;
	for (int f = buffer * 2; f < buffer * 4 + 2; f++)
		if (c->filter_eid[f] == EID && !((c->filter[f] ^ ID) & c->mask[buffer])) return 1;
	return 0;
}

uint32_t EMCBMsgTx(uint8_t ch, uint32_t ID, uint8_t EID, uint8_t RTR, uint8_t *pData, uint8_t Len)
{
	OPEN_CHANNEL(ch)
	if (Len > 8 || ID >> (EID ? 29 : 11)) return INVALID_PARAMETER;
	if (c->value[BUS_MODE] == 0x03) return WRITE_ERROR;
	Channel *to = &channels[!ch];
	if (to->value[BUS_SPEED] != c->value[BUS_SPEED]) return SUCCESS;
	int buffer = buffer_takes(to, 0, ID, EID) ? 0 : buffer_takes(to, 1, ID, EID) ? 1 : -1;
	if (buffer < 0) return SUCCESS;
	if (to->count == 16) {
		to->value[BUS_STATUS] |= 0x40 << buffer; /* RX0OVR or RX1OVR */
		return SUCCESS;
	}
	Frame f = { ID, EID, RTR, Len };
	memcpy(f.data, pData, Len);
	to->queue[to->count++] = f;
	return SUCCESS;
}

uint32_t EMCBMsgRx(uint8_t ch, uint32_t *pID, uint8_t *pEID, uint8_t *pRTR, uint8_t *pData, uint8_t *pLen)
{
	OPEN_CHANNEL(ch)
	if (!c->count) return NO_DATA;
	Frame f = c->queue[0];
	uint8_t size = *pLen;
	*pLen = f.len;
	if (size < f.len) return MORE_DATA;
	*pID = f.id; *pEID = f.eid; *pRTR = f.rtr;
	memcpy(pData, f.data, f.len);
	memmove(c->queue, c->queue + 1, --c->count * sizeof f);
	return SUCCESS;
}

uint32_t EMCBSetMask(uint8_t ch, uint8_t Mask, uint32_t ID, uint8_t EID)
{
	OPEN_CHANNEL(ch)
	if (Mask > 1) return INVALID_PARAMETER;
	c->mask[Mask] = ID;
	return SUCCESS;
}

uint32_t EMCBSetFilter(uint8_t ch, uint8_t Filter, uint32_t ID, uint8_t EID)
{
	OPEN_CHANNEL(ch)
	if (Filter > 5) return INVALID_PARAMETER;
	c->filter[Filter] = ID;
	c->filter_eid[Filter] = EID;
	return SUCCESS;
}

uint32_t EMCBReset(uint8_t ch)
{
	OPEN_CHANNEL(ch)
	c->count = c->value[BUS_STATUS] = 0;
	return SUCCESS;
}

uint32_t EMCBSPIWrite(uint8_t ch, uint8_t CMD, uint8_t Reg, uint8_t Data)
{
	OPEN_CHANNEL(ch)
	c->regs[Reg] = Data;
	return SUCCESS;
}

uint32_t EMCBSPIRead(uint8_t ch, uint8_t CMD, uint8_t Reg, uint8_t *pData)
{
	OPEN_CHANNEL(ch)
	*pData = c->regs[Reg];
	return SUCCESS;
}
