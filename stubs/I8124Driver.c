/* Stand-in for the fieldbus master module and its native driver (I8124_VCPP.dll, I8124_eVC.dll):
   simulates a rack of slots and a network of slave devices. It is not the real driver. */
#include <stdint.h>
#include <string.h>

enum { E_SLOT = 1000, E_INACTIVE, E_RANGE, E_EXISTS, E_UNKNOWN, E_ROOM, E_NOANSWER, E_SERVICE, E_NOATTR, E_NOTREADY, E_NOSEARCH };
enum { DLL_VERSION = 100, FIRMWARE_VERSION = 110, AREA = 512, MAXCONN = 256, MAXATTR = 64, MAXVAL = 64 };
enum { GET = 1, SET, EXPLICIT };

/* The simulated world: modules in the rack's slots, slave devices on the network. */
static const uint8_t rack[] = {1, 3};
static const struct { uint8_t mac, type; uint16_t in, out; } net[] = {{5, 1, 4, 2}, {10, 2, 1, 0}};
#define NNET (int)(sizeof net / sizeof net[0])

typedef struct { uint8_t mac, type; uint16_t in, out, epr, inoff, outoff; } Conn;
typedef struct { uint8_t mac, id; uint16_t cls, inst, len; uint8_t val[MAXVAL]; } Attr;
typedef struct {
    int active, searched, nconn, nattr;
    uint8_t mac, baud, found[NNET];
    struct { uint8_t added, running; } dev[256];
    struct { uint8_t kind; uint16_t len; uint8_t data[MAXVAL]; } resp[256];
    Conn conn[MAXCONN];
    Attr attr[MAXATTR];
    uint8_t in[AREA], out[AREA];
} Module;
static Module mods[sizeof rack];

static Module *find(uint8_t slot) {
    for (unsigned i = 0; i < sizeof rack; i++) if (rack[i] == slot) return &mods[i];
    return 0;
}
#define MOD(slot) Module *m = find(slot); if (!m) return E_SLOT; if (!m->active) return E_INACTIVE;
#define ADDED(mac) if (!m->dev[mac].added) return E_UNKNOWN;
#define CONN(mac, type) Conn *c = conn(m, mac, type); if (!c) return E_UNKNOWN;
#define AREA_AT(off, len) if (off + len > AREA) return E_RANGE;

static Conn *conn(Module *m, uint8_t mac, uint8_t type) {
    for (int i = 0; i < m->nconn; i++) if (m->conn[i].mac == mac && m->conn[i].type == type) return &m->conn[i];
    return 0;
}
/* The next free place in the input (out = 0) or output area: past every connection's bytes. */
static int place(Module *m, int out) {
    int end = 0;
    for (int i = 0; i < m->nconn; i++) {
        Conn *c = &m->conn[i];
        int e = out ? c->outoff + c->out : c->inoff + c->in;
        if (e > end) end = e;
    }
    return end;
}
/* The slaves echo: each running connection's input bytes take its output bytes. */
static void echo(Module *m) {
    for (int i = 0; i < m->nconn; i++) {
        Conn *c = &m->conn[i];
        if (!m->dev[c->mac].running) continue;
        int n = c->in < c->out ? c->in : c->out;
        memcpy(m->in + c->inoff, m->out + c->outoff, n);
        memset(m->in + c->inoff + n, 0, c->in - n);
    }
}
static uint32_t addDevice(Module *m, uint8_t mac) {
    if (mac > 63) return E_RANGE;
    if (m->dev[mac].added) return E_EXISTS;
    m->dev[mac].added = 1;
    return 0;
}
static uint32_t addConn(Module *m, uint8_t mac, uint8_t type, uint16_t in, uint16_t out, uint16_t epr) {
    ADDED(mac);
    if (conn(m, mac, type)) return E_EXISTS;
    int inoff = place(m, 0), outoff = place(m, 1);
    if (inoff + in > AREA || outoff + out > AREA || m->nconn == MAXCONN) return E_ROOM;
    m->conn[m->nconn++] = (Conn){mac, type, in, out, epr, inoff, outoff};
    return 0;
}
static void clear(Module *m) { memset(m->dev, 0, sizeof m->dev); m->nconn = 0; }
static void stopAll(Module *m) { for (int i = 0; i < 64; i++) m->dev[i].running = 0; }
static uint32_t start(Module *m, uint8_t mac) {
    ADDED(mac);
    for (int i = 0; i < NNET; i++) if (net[i].mac == mac) return m->dev[mac].running = 1, 0;
    return E_NOANSWER;
}
static void fill(Conn *c, uint8_t *type, uint16_t *in, uint16_t *out, uint16_t *epr, int i) {
    type[i] = c->type; in[i] = c->in; out[i] = c->out; epr[i] = c->epr;
}

uint32_t I8124_TotalI8124Module(uint8_t *total, uint8_t *slots) { memcpy(slots, rack, *total = sizeof rack); return 0; }
uint32_t I8124_ActiveModule(uint8_t slot) { Module *m = find(slot); if (!m) return E_SLOT; m->active = 1; return 0; }
uint32_t I8124_CloseModule(uint8_t slot) { MOD(slot); m->active = 0; return 0; }
uint32_t I8124_GetDLLVersion(void) { return DLL_VERSION; }
uint32_t I8124_GetFirmwareVersion(uint8_t slot) { MOD(slot); return FIRMWARE_VERSION; }
uint32_t I8124_ResetFirmware(uint8_t slot) {
    MOD(slot);
    stopAll(m);
    memset(m->resp, 0, sizeof m->resp);
    m->searched = 0;
    return 0;
}

uint32_t I8124_GetMasterMACID(uint8_t slot) { MOD(slot); return m->mac; }
uint32_t I8124_SetMasterMACID(uint8_t slot, uint8_t mac) { MOD(slot); if (mac > 63) return E_RANGE; m->mac = mac; return 0; }
uint32_t I8124_GetBaudRate(uint8_t slot) { MOD(slot); return m->baud; }
uint32_t I8124_SetBaudRate(uint8_t slot, uint8_t baud) { MOD(slot); if (baud > 2) return E_RANGE; m->baud = baud; return 0; }

uint32_t I8124_GetMasterStatus(uint8_t slot) {
    MOD(slot);
    for (int i = 0; i < 64; i++) if (m->dev[i].running) return 1;
    return 0;
}
uint32_t I8124_GetSlaveStatus(uint8_t slot, uint8_t mac) { MOD(slot); ADDED(mac); return m->dev[mac].running; }
uint32_t I8124_StartDevice(uint8_t slot, uint8_t mac) { MOD(slot); return start(m, mac); }
uint32_t I8124_StopDevice(uint8_t slot, uint8_t mac) { MOD(slot); ADDED(mac); m->dev[mac].running = 0; return 0; }
uint32_t I8124_StartAllDevice(uint8_t slot) {
    MOD(slot);
    uint32_t first = 0;
    for (int i = 0; i < 64; i++) {
        uint32_t r = m->dev[i].added ? start(m, i) : 0;
        if (!first) first = r;
    }
    return first;
}
uint32_t I8124_StopAllDevice(uint8_t slot) { MOD(slot); stopAll(m); return 0; }

uint32_t I8124_AddDevice(uint8_t slot, uint8_t mac, uint16_t epr) { (void)epr; MOD(slot); return addDevice(m, mac); }
uint32_t I8124_RemoveDevice(uint8_t slot, uint8_t mac) {
    MOD(slot); ADDED(mac);
    int n = 0;
    for (int i = 0; i < m->nconn; i++) if (m->conn[i].mac != mac) m->conn[n++] = m->conn[i];
    m->nconn = n;
    m->dev[mac].added = m->dev[mac].running = 0;
    return 0;
}
uint32_t I8124_AddIOConnection(uint8_t slot, uint8_t mac, uint8_t type, uint16_t in, uint16_t out, uint16_t epr) {
    MOD(slot);
    return addConn(m, mac, type, in, out, epr);
}
uint32_t I8124_RemoveIOConnection(uint8_t slot, uint8_t mac, uint8_t type) {
    MOD(slot); CONN(mac, type);
    memmove(c, c + 1, (char *)(m->conn + m->nconn--) - (char *)(c + 1));
    return 0;
}
uint32_t I8124_ClearAllConfig(uint8_t slot) { MOD(slot); clear(m); return 0; }

/* Serves Get_Attribute_Single (0x0E) and Set_Attribute_Single (0x10, len bytes of value). */
static uint32_t request(Module *m, uint8_t mac, uint8_t kind, uint8_t service, uint16_t cls, uint16_t inst, uint8_t id, uint16_t len, const uint8_t *value) {
    m->resp[mac].kind = 0;
    if (!m->dev[mac].added || !m->dev[mac].running) return E_NOANSWER;
    if (service != 0x0E && service != 0x10) return E_SERVICE;
    Attr *a = 0;
    for (int i = 0; i < m->nattr; i++) {
        Attr *t = &m->attr[i];
        if (t->mac == mac && t->cls == cls && t->inst == inst && t->id == id) a = t;
    }
    if (service == 0x0E) {
        if (!a) return E_NOATTR;
        memcpy(m->resp[mac].data, a->val, m->resp[mac].len = a->len);
    } else {
        if (len > MAXVAL) return E_RANGE;
        if (!a && m->nattr == MAXATTR) return E_ROOM;
        if (!a) a = &m->attr[m->nattr++];
        *a = (Attr){mac, id, cls, inst, len, {0}};
        memcpy(a->val, value, len);
        m->resp[mac].len = 0;
    }
    m->resp[mac].kind = kind;
    return 0;
}
static uint32_t ready(Module *m, uint8_t mac, uint8_t kind) { return m->resp[mac].kind == kind ? 0 : E_NOTREADY; }
static uint32_t answer(Module *m, uint8_t mac, uint8_t kind, uint16_t *len, uint8_t *data) {
    if (ready(m, mac, kind)) return E_NOTREADY;
    memcpy(data, m->resp[mac].data, *len = m->resp[mac].len);
    return 0;
}

uint32_t I8124_GetAttributeW(uint8_t slot, uint8_t mac, uint16_t cls, uint16_t inst, uint8_t id) {
    MOD(slot);
    return request(m, mac, GET, 0x0E, cls, inst, id, 0, 0);
}
uint32_t I8124_GetAttribute(uint8_t slot, uint8_t mac, uint8_t cls, uint8_t inst, uint8_t id) {
    return I8124_GetAttributeW(slot, mac, cls, inst, id);
}
uint32_t I8124_IsGetAttributeOK(uint8_t slot, uint8_t mac) { MOD(slot); return ready(m, mac, GET); }
uint32_t I8124_GetAttributeValue(uint8_t slot, uint8_t mac, uint16_t *len, uint8_t *data) { MOD(slot); return answer(m, mac, GET, len, data); }
uint32_t I8124_SetAttributeW(uint8_t slot, uint8_t mac, uint16_t cls, uint16_t inst, uint8_t id, uint16_t len, uint8_t *data) {
    MOD(slot);
    return request(m, mac, SET, 0x10, cls, inst, id, len, data);
}
uint32_t I8124_SetAttribute(uint8_t slot, uint8_t mac, uint8_t cls, uint8_t inst, uint8_t id, uint16_t len, uint8_t *data) {
    return I8124_SetAttributeW(slot, mac, cls, inst, id, len, data);
}
uint32_t I8124_IsSetAttributeOK(uint8_t slot, uint8_t mac) { MOD(slot); return ready(m, mac, SET); }

/* DATA holds the attribute ID, then the value to set. */
uint32_t I8124_SendExplicitMSG_W(uint8_t slot, uint8_t mac, uint8_t service, uint16_t cls, uint16_t inst, uint16_t len, uint8_t *data) {
    MOD(slot);
    return request(m, mac, EXPLICIT, service, cls, inst, data[0], len - 1, data + 1);
}
uint32_t I8124_SendExplicitMSG(uint8_t slot, uint8_t mac, uint8_t service, uint8_t cls, uint8_t inst, uint16_t len, uint8_t *data) {
    return I8124_SendExplicitMSG_W(slot, mac, service, cls, inst, len, data);
}
uint32_t I8124_IsExplicitMSGRespOK(uint8_t slot, uint8_t mac) { MOD(slot); return ready(m, mac, EXPLICIT); }
uint32_t I8124_GetExplicitMSGRespValue(uint8_t slot, uint8_t mac, uint16_t *len, uint8_t *data) {
    MOD(slot);
    return answer(m, mac, EXPLICIT, len, data);
}

/* found[i] tells whether the last search found device i of the network. */
uint32_t I8124_SearchAllDevices(uint8_t slot) { MOD(slot); memset(m->found, 1, NNET); m->searched = 1; return 0; }
uint32_t I8124_SearchSpecificDevice(uint8_t slot, uint16_t count, uint8_t *macs) {
    MOD(slot);
    for (int i = 0; i < NNET; i++) m->found[i] = memchr(macs, net[i].mac, count) != 0;
    m->searched = 1;
    return 0;
}
uint32_t I8124_IsSearchOK(uint8_t slot) { MOD(slot); return m->searched ? 0 : E_NOSEARCH; }
uint32_t I8124_GetSearchedDevices(uint8_t slot, uint16_t *total, uint8_t *mac, uint8_t *type, uint16_t *in, uint16_t *out) {
    MOD(slot);
    int n = 0;
    for (int i = 0; i < NNET; i++)
        if (m->searched && m->found[i]) { mac[n] = net[i].mac; type[n] = net[i].type; in[n] = net[i].in; out[n++] = net[i].out; }
    *total = n;
    return 0;
}
uint32_t I8124_GetDeviceInfoFromScanList(uint8_t slot, uint8_t mac, uint16_t *count, uint8_t *type, uint16_t *in, uint16_t *out, uint16_t *epr) {
    MOD(slot); ADDED(mac);
    int n = 0;
    for (int i = 0; i < m->nconn; i++) if (m->conn[i].mac == mac) fill(&m->conn[i], type, in, out, epr, n++);
    *count = n;
    return 0;
}
uint32_t I8124_GetScanList(uint8_t slot, uint16_t *total, uint8_t *mac, uint8_t *type, uint16_t *in, uint16_t *out, uint16_t *epr) {
    MOD(slot);
    for (int i = 0; i < m->nconn; i++) { mac[i] = m->conn[i].mac; fill(&m->conn[i], type, in, out, epr, i); }
    *total = m->nconn;
    return 0;
}
uint32_t I8124_ImportEEPROM(uint8_t slot, uint16_t count, uint8_t *mac, uint8_t *type, uint16_t *in, uint16_t *out, uint16_t *epr) {
    MOD(slot);
    clear(m);
    for (int i = 0; i < count; i++) {
        uint32_t r = m->dev[mac[i]].added ? 0 : addDevice(m, mac[i]);
        if (!r) r = addConn(m, mac[i], type[i], in[i], out[i], epr[i]);
        if (r) return r;
    }
    return 0;
}

uint32_t I8124_ReadInputData(uint8_t slot, uint8_t mac, uint8_t type, uint16_t *len, uint8_t *data) {
    MOD(slot); CONN(mac, type);
    echo(m);
    memcpy(data, m->in + c->inoff, *len = c->in);
    return 0;
}
uint32_t I8124_WriteOutputData(uint8_t slot, uint8_t mac, uint8_t type, uint16_t len, uint8_t *data) {
    MOD(slot); CONN(mac, type);
    if (len > c->out) return E_RANGE;
    memcpy(m->out + c->outoff, data, len);
    return 0;
}
uint32_t I8124_ReadbackOutputData(uint8_t slot, uint8_t mac, uint8_t type, uint16_t *len, uint8_t *data) {
    MOD(slot); CONN(mac, type);
    memcpy(data, m->out + c->outoff, *len = c->out);
    return 0;
}

uint32_t I8124_ReadInputArea(uint8_t slot, uint16_t off, uint16_t len, uint8_t *data) {
    MOD(slot); AREA_AT(off, len);
    echo(m);
    memcpy(data, m->in + off, len);
    return 0;
}
uint32_t I8124_WriteOutputArea(uint8_t slot, uint16_t off, uint16_t len, uint8_t *data) {
    MOD(slot); AREA_AT(off, len);
    memcpy(m->out + off, data, len);
    return 0;
}
uint32_t I8124_ReadbackOutputArea(uint8_t slot, uint16_t off, uint16_t len, uint8_t *data) {
    MOD(slot); AREA_AT(off, len);
    memcpy(data, m->out + off, len);
    return 0;
}
