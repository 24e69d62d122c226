/* Stand-in for the native S7 driver DLL MPIA32_V60_VC.dll and for the PLC behind it.
 * Built by RALSARO.ComDrvS7V6Net's project with gcc into libMPIA32_V60_VC.so, which Mono loads for
 * [DllImport("MPIA32_V60_VC.dll")]. It exports exactly the functions ComDrvS7V6Wrapper declares,
 * cdecl: a plain Boolean is a 4-byte int, a U1 bool one byte, out parameters are pointers.
 * Every Open gives a new handle onto one plain in-memory PLC (MPI address 2): areas E, A, M, L, V,
 * timers, counters and DBs, bytes held most significant first, a run/stop state and a clock kept
 * as an offset to the system clock. wld files are the stand-in's own plain format: per DB its
 * number, its length (two bytes each, high byte first) and its bytes. The licence activation
 * always refuses; nothing else needs it. */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

typedef unsigned char u8;
typedef unsigned short u16;
typedef unsigned int u32;

enum { E_PARAM = 1, E_ADDRESS, E_NODE, E_NODB, E_RANGE, E_FILE, E_EXISTS, E_FILEEXISTS, E_ROUTING,
       E_BLOCKTYPE, E_CLOCK, E_HANDLE = 733, E_MEMORY = 735 };

static const struct { u16 code; const char *de, *en; } texts[] = {
    {E_PARAM, "Ungültiger Parameter", "Invalid parameter"},
    {E_ADDRESS, "Ungültige IP-Adresse", "Invalid IP address"},
    {E_NODE, "Kein Teilnehmer unter dieser Adresse", "No node at this address"},
    {E_NODB, "Datenbaustein existiert nicht", "Data block does not exist"},
    {E_RANGE, "Adresse außerhalb des Bereichs", "Address out of range"},
    {E_FILE, "Datei kann nicht gelesen oder geschrieben werden", "File cannot be read or written"},
    {E_EXISTS, "Datenbaustein existiert bereits", "Data block already exists"},
    {E_FILEEXISTS, "Datei existiert bereits", "File already exists"},
    {E_ROUTING, "Keine Routingdaten gesetzt", "No routing data set"},
    {E_BLOCKTYPE, "Bausteintyp wird nicht unterstützt", "Block type not supported"},
    {E_CLOCK, "Ungültiges Datum oder ungültige Uhrzeit", "Invalid date or time"},
    {E_HANDLE, "Ungültiges Handle: Kommunikation ist noch nicht eingeleitet",
     "Invalid handle: communication needs to be established first"},
    {E_MEMORY, "Kein freies Handle", "No free handle"},
};

#define PLC_ADDRESS 2
#define MAX_CONN 64
static u8 inputs[1024], outputs[1024], flags[4096], local[1024], vlocal[1024], timers[512], counters[512];
static u8 *const fixed[8] = {0, inputs, outputs, flags, 0, 0, local, vlocal};
static const u32 fixed_size[8] = {0, sizeof inputs, sizeof outputs, sizeof flags, 0, 0, sizeof local, sizeof vlocal};
static struct { u8 *d; u16 n; } db[65536];
static int running = 1;
static long long clock_offset_ms;
static struct conn { int used, routed, com, baud; u16 delay; FILE *trace; } conns[MAX_CONN];
static u16 scratch[65536];

static int fail(u16 *err, u16 code) { if (err) *err = code; return 0; }
static u32 get(const u8 *p, int n) { u32 v = 0; while (n--) v = v << 8 | *p++; return v; }
static void put(u8 *p, u32 v, int n) { while (n--) { p[n] = (u8)v; v >>= 8; } }
static u8 bcd(int v) { return (u8)(v / 10 << 4 | v % 10); }
static int unbcd(u8 b) { return (b >> 4) > 9 || (b & 15) > 9 ? -1 : (b >> 4) * 10 + (b & 15); }

static struct conn *conn(int h, u16 *err)
{
    if (h < 1 || h > MAX_CONN || !conns[h - 1].used) { fail(err, E_HANDLE); return NULL; }
    if (err) *err = 0;
    return &conns[h - 1];
}
#define CHECK(h) if (!conn(h, Error)) return 0

/* Bytes [addr, addr+n) of an area (1 E, 2 A, 3 M, 4 DB, 5 DI, 6 L, 7 V, 100 timers, 101 counters;
 * timers and counters are numbered, two bytes each). A write creates or lengthens the DB. */
static u8 *area(int h, u32 op, u32 nr, u32 addr, u32 n, int write, u16 *err)
{
    struct conn *c = conn(h, err);
    if (!c) return NULL;
    struct timespec pause = {c->delay / 1000, c->delay % 1000 * 1000000L};
    while (c->delay && nanosleep(&pause, &pause) != 0 && errno == EINTR) {} /* Mono's signals cut sleeps short */
    if (c->trace) fprintf(c->trace, "%s area %u DB %u address %u, %u bytes\n", write ? "write" : "read", op, nr, addr, n);
    if (op == 100 || op == 101) {
        if ((addr *= 2) + n > sizeof timers) { fail(err, E_RANGE); return NULL; }
        return (op == 100 ? timers : counters) + addr;
    }
    if (op == 4 || op == 5) {
        if (nr == 0 || nr > 65535) { fail(err, E_PARAM); return NULL; }
        if (!db[nr].d && !write) { fail(err, E_NODB); return NULL; }
        if (!db[nr].d || addr + n > db[nr].n) {
            u8 *d;
            if (!write || addr + n > 65535) { fail(err, E_RANGE); return NULL; }
            if (!(d = realloc(db[nr].d, addr + n + 1))) { fail(err, E_MEMORY); return NULL; }
            memset(d + db[nr].n, 0, addr + n - db[nr].n);
            db[nr].d = d;
            db[nr].n = (u16)(addr + n);
        }
        return db[nr].d + addr;
    }
    if (op < 1 || op > 7) { fail(err, E_PARAM); return NULL; }
    if (addr + n > fixed_size[op]) { fail(err, E_RANGE); return NULL; }
    return fixed[op] + addr;
}

/* count elements of size bytes each between buf and the area, high byte first in the PLC */
static int xfer(int h, u32 op, u32 addr, void *buf, u32 count, int size, u32 nr, int write, u16 *err)
{
    u8 *p = area(h, op, nr, addr, count * size, write, err);
    if (!p) return 0;
    for (u32 i = 0; i < count; i++, p += size) {
        if (write) put(p, size == 1 ? ((u8 *)buf)[i] : size == 2 ? ((u16 *)buf)[i] : ((u32 *)buf)[i], size);
        else if (size == 1) ((u8 *)buf)[i] = (u8)get(p, 1);
        else if (size == 2) ((u16 *)buf)[i] = (u16)get(p, 2);
        else ((u32 *)buf)[i] = get(p, 4);
    }
    return 1;
}

static int list_dbs(u16 *out, u32 max)
{
    u32 n = 0;
    for (u32 i = 1; i < 65536; i++)
        if (db[i].d) { if (n < max) out[n] = (u16)i; n++; }
    return (int)n;
}

static int wld_write(const char *path, const u16 *nrs, int count, u16 *err)
{
    FILE *f = path ? fopen(path, "wb") : NULL;
    u8 hd[4];
    if (!f) return fail(err, E_FILE);
    for (int i = 0; i < count; i++) {
        put(hd, nrs[i], 2);
        put(hd + 2, db[nrs[i]].n, 2);
        fwrite(hd, 1, 4, f);
        fwrite(db[nrs[i]].d, 1, db[nrs[i]].n, f);
    }
    return fclose(f) == 0 ? 1 : fail(err, E_FILE);
}

/* Walks a wld file: lists the DB numbers (up to max) and, if load, puts the DB numbered only
 * (0: every DB) into the PLC. Returns how many DBs it took, or -1. */
static int wld_read(const char *path, u16 only, int load, int overwrite, u16 *list, u32 max, u16 *err)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    u8 hd[4];
    int n = 0;
    if (!f) return fail(err, E_FILE) - 1;
    while (fread(hd, 1, 4, f) == 4) {
        u16 nr = (u16)get(hd, 2), len = (u16)get(hd + 2, 2);
        u8 *d = malloc(len + 1u);
        int skip = only && nr != only;
        u16 code = !d ? E_MEMORY : fread(d, 1, len, f) != len ? E_FILE : load && !skip && db[nr].d && !overwrite ? E_EXISTS : 0;
        if (code) { free(d); fclose(f); return fail(err, code) - 1; }
        if (skip) { free(d); continue; }
        if (load) { free(db[nr].d); db[nr].d = d; db[nr].n = len; } else free(d);
        if (list && (u32)n < max) list[n] = nr;
        n++;
    }
    fclose(f);
    return n;
}

/* ---- activation: a licence check, always refused ---- */
int _MPI6_ActivateComDrvS7(const char *CustomerName, const char *CustomerCity, const char *ActivationKey) { return 0; }
int _MPI6_ActivateComDrvS7SerialOnly(const char *Serial) { return 0; }

/* ---- connections ---- */
static int open_(int *h, u16 *err)
{
    for (int i = 0; i < MAX_CONN; i++)
        if (!conns[i].used) {
            memset(&conns[i], 0, sizeof conns[i]);
            conns[i].used = 1;
            *h = i + 1;
            if (err) *err = 0;
            return 1;
        }
    *h = -1;
    return fail(err, E_MEMORY);
}
static int open_ip(int *h, const char *ip, u16 *err)
{
    struct in_addr a;
    if (!ip || inet_pton(AF_INET, ip, &a) != 1) { *h = -1; return fail(err, E_ADDRESS); }
    return open_(h, err);
}

int _MPI6_OpenRS232(int *Handle, int ComNr, int BaudRate, u8 PGAddress, u8 HighestAddress, int *ComWasAlreadyUsed, u16 *Error)
{
    *ComWasAlreadyUsed = 0;
    if (ComNr < 1 || ComNr > 128 || (BaudRate != 2400 && BaudRate != 9600 && BaudRate != 19200 && BaudRate != 187500)) {
        *Handle = -1;
        return fail(Error, E_PARAM);
    }
    for (int i = 0; i < MAX_CONN; i++)
        if (conns[i].used && conns[i].com == ComNr && conns[i].baud != BaudRate) *ComWasAlreadyUsed = 1;
    if (!open_(Handle, Error)) return 0;
    conns[*Handle - 1].com = ComNr;
    conns[*Handle - 1].baud = BaudRate;
    return 1;
}
int _MPI6_OpenNetLink(int *Handle, const char *IPAddress, u8 PGAddress, u8 HighestAddress, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_Open_NetLinkPro_TCP_AutoBaud(int *Handle, const char *IPAddressStr, u8 PGAddress, u8 HighestAddress, u16 *Error) { return open_ip(Handle, IPAddressStr, Error); }
int _MPI6_Open_NetLinkPro_TCP_SelectBaud(int *Handle, const char *IPAddressStr, u8 PGAddress, u8 HighestAddress, u8 IsProfibusDP, u16 BaudrateUsed, u16 *Error)
{
    if (BaudrateUsed > 9) { *Handle = -1; return fail(Error, E_PARAM); }
    return open_ip(Handle, IPAddressStr, Error);
}
int _MPI6_OpenTcpIp(int *Handle, const char *IPAddress, int PlcSlotNr, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_OpenTcpIp_S71200(int *Handle, const char *IPAddress, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_OpenTcpIp_S71200Ext(int *Handle, const char *IPAddress, const char *Adapter, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_OpenTcpIp_S71500(int *Handle, const char *IPAddress, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_OpenTcpIp_S71500Ext(int *Handle, const char *IPAddress, const char *Adapter, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_OpenTcpIp_S71500Ext_2(int *Handle, const char *IPAddress, u16 PortAddress, const char *Adapter, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_Open_SimaticNet(int *Handle, u16 *Error) { return open_(Handle, Error); }
int _MPI6_OpenTcpIpExt(int *Handle, const char *IPAddress, int PlcSlotNr, int PlcRackNr, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_OpenTcpIpExt_2(int *Handle, const char *IPAddress, int PlcSlotNr, int PlcRackNr, u16 PortAddress, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_OpenTcpIpExt_3(int *Handle, const char *IPAddress, int PlcSlotNr, int PlcRackNr, u16 PortAddress, const char *Adapter, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_OpenTcpIp_Logo(int *Handle, const char *IPAddress, u16 *Error) { return open_ip(Handle, IPAddress, Error); }
int _MPI6_OpenTcpIp_LogoExt(int *Handle, const char *IPAddress, const char *Adapter, u16 *Error) { return open_ip(Handle, IPAddress, Error); }

int _MPI6_CloseCommunication(int Handle, u16 *Error)
{
    struct conn *c = conn(Handle, Error);
    if (!c) return 0;
    if (c->trace) fclose(c->trace);
    memset(c, 0, sizeof *c);
    return 1;
}
int _MPI6_GetAccessibleNodes(int Handle, int *Addresses, int *countAddresses, u16 *Error)
{
    CHECK(Handle);
    Addresses[0] = PLC_ADDRESS;
    *countAddresses = 1;
    return 1;
}
int _MPI6_SetRoutingData(int Handle, u8 TargetSlotNr, u8 TargetRackNr, u8 TargetMPI_DP_Address, const char *TargetIPAddressStr,
                         u16 TargetSubnetID_High, u16 TargetSubnetID_Low, u8 TargetNetIsMPI_DP_Net, u16 *Error)
{
    struct conn *c = conn(Handle, Error);
    if (!c) return 0;
    c->routed = 1;
    return 1;
}
int _MPI6_ConnectToPLC(int Handle, u8 PlcAddress, u16 *Error)
{
    CHECK(Handle);
    return PlcAddress == PLC_ADDRESS ? 1 : fail(Error, E_NODE);
}
int _MPI6_ConnectToPLCRouting(int Handle, u8 PlcAddress, u16 *Error)
{
    struct conn *c = conn(Handle, Error);
    if (!c) return 0;
    return c->routed ? _MPI6_ConnectToPLC(Handle, PlcAddress, Error) : fail(Error, E_ROUTING);
}
int _MPI6_ConnectToPLCRs232Ext(int Handle, u8 PlcAddress, int PlcSlotNr, int PlcRackNr, u16 *Error) { return _MPI6_ConnectToPLC(Handle, PlcAddress, Error); }
int _MPI6_SetReadWriteDelayInMs(int Handle, u16 DelayInMs, u16 *Error)
{
    struct conn *c = conn(Handle, Error);
    if (!c) return 0;
    c->delay = DelayInMs;
    return 1;
}

/* The trace file (one per handle, in $TMPDIR or /tmp) gets a line for each data access. */
int _MPI_A_TraceFileOeffnen(int Handle)
{
    struct conn *c = conn(Handle, NULL);
    char path[512];
    if (!c) return 0;
    if (!c->trace) {
        snprintf(path, sizeof path, "%s/MPIA32_V60_VC_trace_%d.txt", getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp", Handle);
        c->trace = fopen(path, "a");
    }
    return c->trace != NULL;
}
int _MPI_A_TraceFileSchliessen(int Handle)
{
    struct conn *c = conn(Handle, NULL);
    if (!c || !c->trace) return 0;
    fclose(c->trace);
    c->trace = NULL;
    return 1;
}

/* ---- process data ---- */
int _MPI6_ReadByte(int Handle, u8 operand, u16 wAddress, u8 *buf, u16 wCountBytes, u16 wDBNR, u16 *Error) { return xfer(Handle, operand, wAddress, buf, wCountBytes, 1, wDBNR, 0, Error); }
int _MPI6_ReadWord(int Handle, u8 operand, u16 wAddress, u16 *buf, u16 wCountWord, u16 wDBNR, u16 *Error) { return xfer(Handle, operand, wAddress, buf, wCountWord, 2, wDBNR, 0, Error); }
int _MPI6_ReadDword(int Handle, u8 operand, u16 wAddress, u32 *buf, u16 wCountDword, u16 wDBNR, u16 *Error) { return xfer(Handle, operand, wAddress, buf, wCountDword, 4, wDBNR, 0, Error); }
int _MPI6_ReadTimer(int Handle, u16 wAddress, u16 *buf, u16 wCountTimer, u16 *Error) { return xfer(Handle, 100, wAddress, buf, wCountTimer, 2, 0, 0, Error); }
int _MPI6_ReadCounter(int Handle, u16 wAddress, u16 *buf, u16 wCountCounter, u16 *Error) { return xfer(Handle, 101, wAddress, buf, wCountCounter, 2, 0, 0, Error); }
int _MPI6_WriteByte(int Handle, u8 operand, u16 wAddress, u8 *buf, u16 wCountBytes, u16 wDBNR, u16 *Error) { return xfer(Handle, operand, wAddress, buf, wCountBytes, 1, wDBNR, 1, Error); }
int _MPI6_WriteWord(int Handle, u8 operand, u16 wAddress, u16 *buf, u16 wCountWord, u16 wDBNR, u16 *Error) { return xfer(Handle, operand, wAddress, buf, wCountWord, 2, wDBNR, 1, Error); }
int _MPI6_WriteDword(int Handle, u8 operand, u16 wAddress, u32 *buf, u16 wCountDword, u16 wDBNR, u16 *Error) { return xfer(Handle, operand, wAddress, buf, wCountDword, 4, wDBNR, 1, Error); }
int _MPI6_WriteTimer(int Handle, u16 wAddress, u16 *buf, u16 wCountTimer, u16 *Error) { return xfer(Handle, 100, wAddress, buf, wCountTimer, 2, 0, 1, Error); }
int _MPI6_WriteCounter(int Handle, u16 wAddress, u16 *buf, u16 wCountCounter, u16 *Error) { return xfer(Handle, 101, wAddress, buf, wCountCounter, 2, 0, 1, Error); }

int _MPI6_WriteBit_2(int Handle, u8 operand, u16 wByteAddress, u8 bBitAddress, u8 bValue, u16 wDBNR, u16 *Error)
{
    u8 *p = area(Handle, operand, wDBNR, wByteAddress, 1, 1, Error);
    if (!p) return 0;
    if (bBitAddress > 7) return fail(Error, E_PARAM);
    *p = bValue ? *p | 1 << bBitAddress : *p & ~(1 << bBitAddress);
    return 1;
}
/* Sets bit BitAddress (0-15) of the word at ByteAddress through a 16-bit access, as S7 numbers a
 * word's bits (0-7 in the second byte); Operand is 'E', 'A', 'M' or 'D' (DB DBNr). WriteBuffer
 * gets the word written. */
int _MPI6_WriteBitOperand(int Handle, u16 ByteAddress, u16 BitAddress, u16 DBNr, char Operand, u16 *WriteBuffer, u16 *Error)
{
    u32 op = Operand == 'E' ? 1 : Operand == 'A' ? 2 : Operand == 'M' ? 3 : Operand == 'D' ? 4 : 0;
    u8 *p = area(Handle, op, DBNr, ByteAddress, 2, 1, Error);
    if (!p) return 0;
    if (BitAddress > 15) return fail(Error, E_PARAM);
    put(p, get(p, 2) | 1u << BitAddress, 2);
    *WriteBuffer = (u16)get(p, 2);
    return 1;
}

/* One value of 1 to 4 bytes per parameter set, in Data[i] */
static int mix2(int h, u32 *type, u32 *addr, u32 *nr, u32 *len, u32 *data, u16 count, int write, u16 *err)
{
    if (!conn(h, err)) return 0;
    for (u32 i = 0; i < count; i++) {
        u8 *p;
        if (len[i] < 1 || len[i] > 4) return fail(err, E_PARAM);
        if (!(p = area(h, type[i], nr[i], addr[i], len[i], write, err))) return 0;
        if (write) put(p, data[i], (int)len[i]); else data[i] = get(p, (int)len[i]);
    }
    return 1;
}
int _MPI6_MixRead_2(int Handle, u32 *Op_Type, u32 *Op_Address, u32 *DBNr, u32 *Op_LengthByte, u32 *Data, u16 wCountParam, u16 *Error) { return mix2(Handle, Op_Type, Op_Address, DBNr, Op_LengthByte, Data, wCountParam, 0, Error); }
int _MPI6_MixWrite_2(int Handle, u32 *Op_Type, u32 *Op_Address, u32 *DBNr, u32 *Op_LengthByte, u32 *Data, u16 wCountParam, u16 *Error) { return mix2(Handle, Op_Type, Op_Address, DBNr, Op_LengthByte, Data, wCountParam, 1, Error); }

/* The ranges' bytes back to back in Data */
static int mixb(int h, u16 *type, u16 *addr, u16 *nr, u16 *len, u16 count, u8 *data, u16 *total, int write, u16 *err)
{
    u32 off = 0;
    if (!conn(h, err)) return 0;
    for (u32 i = 0; i < count; off += len[i++]) {
        u8 *p;
        if (off + len[i] > 65535) return fail(err, E_PARAM);
        if (!(p = area(h, type[i], nr[i], addr[i], len[i], write, err))) return 0;
        memcpy(write ? p : data + off, write ? data + off : p, len[i]);
    }
    if (total) *total = (u16)off;
    return 1;
}
int _MPI6_MixRead_ByteArray(int Handle, u16 *Op_Type, u16 *Op_StartAddress, u16 *DBNr, u16 *Op_ArrayLengthByte, u16 wCountArrays, u8 *Data, u16 *CountBytesData, u16 *Error) { return mixb(Handle, Op_Type, Op_StartAddress, DBNr, Op_ArrayLengthByte, wCountArrays, Data, CountBytesData, 0, Error); }
int _MPI6_MixWrite_ByteArray(int Handle, u16 *Op_Type, u16 *Op_StartAddress, u16 *DBNr, u16 *Op_ArrayLengthByte, u16 wCountArrays, u8 *Data, u16 *Error) { return mixb(Handle, Op_Type, Op_StartAddress, DBNr, Op_ArrayLengthByte, wCountArrays, Data, NULL, 1, Error); }

/* ---- PLC information ---- */
int _MPI6_IsPLCInRunMode(int Handle, u8 *PlcInRun, u16 *Error) { CHECK(Handle); *PlcInRun = (u8)running; return 1; }
int _MPI6_CanPlcSendIdentData(int Handle, u8 *PlcCanSendData, u16 *Error) { CHECK(Handle); *PlcCanSendData = 1; return 1; }
int _MPI6_GetPlcIdentData(int Handle, char *PlcName, char *ModuleName, char *PlantDesignation, char *LocationIdentifier, char *SerialNrPlcStr, char *MMCIdentNrStr, u16 *Error)
{
    CHECK(Handle);
    strcpy(PlcName, "Stand-in PLC");
    strcpy(ModuleName, "In-memory CPU");
    strcpy(PlantDesignation, "Test bench");
    strcpy(LocationIdentifier, "127.0.0.1");
    strcpy(SerialNrPlcStr, "STANDIN-0001");
    strcpy(MMCIdentNrStr, "no memory card");
    return 1;
}
int _MPI6_GetOrderNrPlc(int Handle, char *OrderNrStr, u16 *Error) { CHECK(Handle); strcpy(OrderNrStr, "STAND-IN CPU 1"); return 1; }
int _MPI6_GetPlcErrorLED(int Handle, u8 *SF, u8 *SF_Freq, u8 *BUS1F, u8 *BUS1F_Freq, u8 *BUS2F, u8 *BUS2F_Freq, u16 *Error)
{
    CHECK(Handle);
    *SF = *BUS1F = *BUS2F = 2; /* off: no fault */
    *SF_Freq = *BUS1F_Freq = *BUS2F_Freq = 125;
    return 1;
}
/* Level 1 everywhere: no protection, which goes with no password */
int _MPI6_GetLevelOfProtection(int Handle, u16 *LevelModeSwitch, u16 *ParameterizedProtectionLevel, u16 *LevelPlc, u16 *ModeSwitchPosition, u16 *Error)
{
    CHECK(Handle);
    *LevelModeSwitch = *ParameterizedProtectionLevel = *LevelPlc = *ModeSwitchPosition = 1;
    return 1;
}
int _MPI6_GetSystemValues(int Handle, u16 *Inputs, u16 *Outputs, u16 *BitMemory, u16 *Timers, u16 *Counters, u32 *WorkMemory, u16 *LocalData, u16 *Error)
{
    CHECK(Handle);
    *Inputs = sizeof inputs;
    *Outputs = sizeof outputs;
    *BitMemory = sizeof flags;
    *Timers = sizeof timers / 2;
    *Counters = sizeof counters / 2;
    *WorkMemory = 65535u * 65535u; /* room for every DB at full length */
    *LocalData = sizeof local;
    return 1;
}
int _MPI6_GetVersionComDrvS7(char *VersionStr) { strcpy(VersionStr, "V6.0 stand-in (in-memory PLC, no driver)"); return 1; }
int _MPI6_IsPasswordRequired(int Handle, u8 *PasswordRequired, u8 Modus, u16 *Error) { CHECK(Handle); *PasswordRequired = 0; return 1; }
/* No password is set, so whatever is sent opens the PLC */
int _MPI6_SendPasswordToPlc(int Handle, const char *PasswordStr, u8 *PasswordIsCorrect, u16 *Error) { CHECK(Handle); *PasswordIsCorrect = 1; return 1; }

/* ---- clock: S7 DATE_AND_TIME, BCD: year (90-99 = 19xx), month, day, hour, minute, second,
 * two ms digits, last ms digit and weekday (1 = Sunday) ---- */
static long long now_ms(void)
{
    struct timeval tv;
    gettimeofday(&tv, NULL);
    return tv.tv_sec * 1000LL + tv.tv_usec / 1000;
}
int _MPI6_ReadPlcClock(int Handle, u8 *b, char *DtString, u16 *Error)
{
    long long ms;
    time_t s;
    struct tm t;
    CHECK(Handle);
    ms = now_ms() + clock_offset_ms;
    s = (time_t)(ms / 1000);
    gmtime_r(&s, &t);
    ms %= 1000;
    b[0] = bcd(t.tm_year % 100); b[1] = bcd(t.tm_mon + 1); b[2] = bcd(t.tm_mday); b[3] = bcd(t.tm_hour);
    b[4] = bcd(t.tm_min); b[5] = bcd(t.tm_sec); b[6] = bcd((int)ms / 10); b[7] = (u8)(ms % 10 << 4 | (t.tm_wday + 1));
    if (DtString)
        sprintf(DtString, "%04d-%02d-%02d %02d:%02d:%02d.%03d", t.tm_year + 1900, t.tm_mon + 1, t.tm_mday, t.tm_hour, t.tm_min, t.tm_sec, (int)ms);
    return 1;
}
int _MPI6_WritePlcClock(int Handle, u8 *b, u16 *Error)
{
    struct tm t = {0};
    int v[7];
    CHECK(Handle);
    for (int i = 0; i < 7; i++)
        if ((v[i] = unbcd(b[i])) < 0) return fail(Error, E_CLOCK);
    if (v[1] < 1 || v[1] > 12 || v[2] < 1 || v[2] > 31 || v[3] > 23 || v[4] > 59 || v[5] > 59 || b[7] >> 4 > 9)
        return fail(Error, E_CLOCK);
    t.tm_year = v[0] < 90 ? v[0] + 100 : v[0];
    t.tm_mon = v[1] - 1; t.tm_mday = v[2]; t.tm_hour = v[3]; t.tm_min = v[4]; t.tm_sec = v[5];
    clock_offset_ms = timegm(&t) * 1000LL + v[6] * 10 + (b[7] >> 4) - now_ms();
    return 1;
}

/* ---- blocks: the PLC holds DBs only (block type 0x02) ---- */
int _MPI6_GetCountDB(int Handle, int *CountDB, u16 *Error) { CHECK(Handle); *CountDB = list_dbs(scratch, 0); return 1; }
int _MPI6_GetDBInPlc(int Handle, u16 *DBNumbers, int *CountDB, u16 *Error) { CHECK(Handle); *CountDB = list_dbs(DBNumbers, 65535); return 1; }
int _MPI6_GetLengthDB(int Handle, u16 DBNr, u16 *CountByte, u16 *Error)
{
    CHECK(Handle);
    if (!DBNr || !db[DBNr].d) return fail(Error, E_NODB);
    *CountByte = db[DBNr].n;
    return 1;
}
int _MPI6_EXT_GetBlocksInPlc(int Handle, u8 BlockType, u16 *BlockArray, u16 *Number, u16 *Error)
{
    CHECK(Handle);
    if (BlockType < 1 || BlockType > 8) return fail(Error, E_BLOCKTYPE);
    *Number = BlockType == 2 ? (u16)list_dbs(BlockArray, 65535) : 0;
    return 1;
}
int _MPI6_EXT_DeleteBlockPlc(int Handle, u8 BlockType, u16 BlockNr, u16 *Error)
{
    CHECK(Handle);
    if (BlockType != 2) return fail(Error, E_BLOCKTYPE);
    if (!BlockNr || !db[BlockNr].d) return fail(Error, E_NODB);
    free(db[BlockNr].d);
    db[BlockNr].d = NULL;
    db[BlockNr].n = 0;
    return 1;
}
/* RAM and ROM are the same memory here, DBs are held packed and there is no hardware
 * configuration: these three succeed on an open handle with nothing to change. */
int _MPI6_EXT_CompressPlc(int Handle, u16 *Error) { CHECK(Handle); return 1; }
int _MPI6_CopyRamToRom(int Handle, u16 *Error) { CHECK(Handle); return 1; }
int _MPI6_EXT_DeleteHardwareCfgInPlc(int Handle, u16 *Error) { CHECK(Handle); return 1; }

int _MPI6_ReadDBFromPlcAndWriteToWld(int Handle, const char *WldFileWithPath, u16 DBNr, u16 *Error)
{
    CHECK(Handle);
    if (!DBNr || !db[DBNr].d) return fail(Error, E_NODB);
    return wld_write(WldFileWithPath, &DBNr, 1, Error);
}
int _MPI6_WriteDBFromWldToPlc(int Handle, const char *WldFileWithPath, u16 DBNr, u8 OverwriteIfExist, u16 *Error)
{
    int n;
    CHECK(Handle);
    if ((n = wld_read(WldFileWithPath, DBNr, 1, OverwriteIfExist, NULL, 0, Error)) < 0) return 0;
    return n ? 1 : fail(Error, E_NODB);
}
int _MPI6_GetDBNrInWldFile(int Handle, const char *WldFileWithPath, u16 *DBNrArray, u16 *wcountDB, u16 MaxDBNumbers, u16 *Error)
{
    int n;
    CHECK(Handle);
    if ((n = wld_read(WldFileWithPath, 0, 0, 0, DBNrArray, MaxDBNumbers, Error)) < 0) return 0;
    *wcountDB = (u16)(n < MaxDBNumbers ? n : MaxDBNumbers);
    return 1;
}
int _MPI6_EXT_BackupPlc(int Handle, const char *WldFileWithPath, u16 *WarningsArray, u16 *WarningsNumber, u16 *FatalError)
{
    if (!conn(Handle, FatalError)) return 0;
    *WarningsNumber = 0;
    return wld_write(WldFileWithPath, scratch, list_dbs(scratch, 65535), FatalError);
}
int _MPI6_EXT_RestorePlc(int Handle, const char *WldFileWithPath, char *ErrorBstStr, u16 *CountBlocksSend, u16 *Error)
{
    int n;
    CHECK(Handle);
    if (ErrorBstStr) *ErrorBstStr = 0;
    if ((n = wld_read(WldFileWithPath, 0, 1, 1, NULL, 0, Error)) < 0) return 0;
    *CountBlocksSend = (u16)n;
    return 1;
}
/* Uploads blocks from the PLC into a wld file: CountBlocks 0 takes every DB and lists them in the
 * type and number arrays; SuccessArray gets 1 for each block saved, 0 for each not there. */
int _MPI6_EXT_LoadBlocksFromPlc(int Handle, const char *WldFileWithPath, u8 *BlockTypeArray, u16 *BlockNumberArray, u16 CountBlocks, u8 *SuccessArray, u8 ErrorIfFileExist, u16 *Error)
{
    int n = 0;
    CHECK(Handle);
    if (ErrorIfFileExist == 2 && WldFileWithPath && access(WldFileWithPath, F_OK) == 0) return fail(Error, E_FILEEXISTS);
    if (CountBlocks == 0) {
        CountBlocks = (u16)list_dbs(BlockNumberArray, 65535);
        memset(BlockTypeArray, 2, CountBlocks);
    }
    for (int i = 0; i < CountBlocks; i++)
        if ((SuccessArray[i] = BlockTypeArray[i] == 2 && BlockNumberArray[i] && db[BlockNumberArray[i]].d)) scratch[n++] = BlockNumberArray[i];
    return wld_write(WldFileWithPath, scratch, n, Error);
}

/* ---- run and stop ---- */
static int set_run(int h, int run, u16 *err) { if (!conn(h, err)) return 0; running = run; return 1; }
int _MPI6_SetPLCToStop(int Handle, u16 *Error) { return set_run(Handle, 0, Error); }
int _MPI6_PLCHotRestart(int Handle, u16 *Error) { return set_run(Handle, 1, Error); }
int _MPI6_CPUWiederanlauf(int Handle, u16 *Error) { return set_run(Handle, 1, Error); }
int _MPI6_PLCWarmRestart(int Handle, u16 *Error) { return set_run(Handle, 1, Error); }
int _MPI6_CPUNeustart(int Handle, u16 *Error) { return set_run(Handle, 1, Error); }

/* ---- error texts ---- */
static int error_text(char *s, u16 code, int english)
{
    for (size_t i = 0; i < sizeof texts / sizeof texts[0]; i++)
        if (texts[i].code == code) { strcpy(s, english ? texts[i].en : texts[i].de); return 1; }
    *s = 0;
    return 0;
}
int _MPI_A_GetDLLError(int Handle, char *ErrorString, u16 Error) { return error_text(ErrorString, Error, 0); }
int _MPI_A_GetDLLErrorEng(int Handle, char *ErrorString, u16 Error) { return error_text(ErrorString, Error, 1); }

/* ---- conversions, S7 order: bytes high first, high word first ---- */
static float to_real(u32 v) { float f; memcpy(&f, &v, 4); return f; }
static u32 from_real(float f) { u32 v; memcpy(&v, &f, 4); return v; }
int _MPI_A_RealFromByteBuffer(float *RealValue, u8 *b) { if (!b) return 0; *RealValue = to_real(get(b, 4)); return 1; }
int _MPI_A_RealFromWordBuffer(float *RealValue, u16 *w) { if (!w) return 0; *RealValue = to_real((u32)w[0] << 16 | w[1]); return 1; }
int _MPI_A_IntFromByteBuffer(short *IntValue, u8 *b) { if (!b) return 0; *IntValue = (short)get(b, 2); return 1; }
int _MPI_A_IntFromWordBuffer(short *IntValue, u16 *w) { if (!w) return 0; *IntValue = (short)w[0]; return 1; }
int _MPI_A_DIntFromByteBuffer(int *DIntValue, u8 *b) { if (!b) return 0; *DIntValue = (int)get(b, 4); return 1; }
int _MPI_A_DIntFromWordBuffer(int *DIntValue, u16 *w) { if (!w) return 0; *DIntValue = (int)((u32)w[0] << 16 | w[1]); return 1; }
int _MPI_A_IntToByteBuffer(short IntValue, u8 *b) { if (!b) return 0; put(b, (u16)IntValue, 2); return 1; }
int _MPI_A_DIntToByteBuffer(int DIntValue, u8 *b) { if (!b) return 0; put(b, (u32)DIntValue, 4); return 1; }
int _MPI_A_DIntToWordBuffer(int DIntValue, u16 *w) { if (!w) return 0; w[0] = (u16)((u32)DIntValue >> 16); w[1] = (u16)DIntValue; return 1; }
int _MPI_A_RealToByteBuffer(float RealValue, u8 *b) { return _MPI_A_DIntToByteBuffer((int)from_real(RealValue), b); }
int _MPI_A_RealToWordBuffer(float RealValue, u16 *w) { return _MPI_A_DIntToWordBuffer((int)from_real(RealValue), w); }
int _MPI6_DecimalToBcd(u8 Dec, u8 *Bcd) { if (Dec > 99) return 0; *Bcd = bcd(Dec); return 1; }
int _MPI6_BcdToDecimal(u8 Bcd, u8 *Dec) { int v = unbcd(Bcd); if (v < 0) return 0; *Dec = (u8)v; return 1; }
