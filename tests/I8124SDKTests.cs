/*
 * Exercises the driver only through its exported calls, asserting status codes (0 means success
 * here) and the data written into out-parameters. Most tests start with Setup, which activates
 * slot 1 and clears leftover configuration before adding devices, because the driver's state
 * outlives each test. The expected values assume a driver that reports modules in slots 1 and 3
 * and a network that answers a search with MAC IDs 5 and 10. The instance fields n, len and the
 * arrays receive out-parameters; each array holds 8 entries, enough for every list these tests
 * read.
 */
using System;
using System.Linq;
using Xunit;
using static Xunit.Assert;
using static I8124_CE6.I8124SDK;

// The driver keeps one state per process, so all tests stay in this one class and run in turn.
public class I8124SDKTests
{
    const byte Slot = 1;
    ushort n, len;
    byte[] data = new byte[8], mac = new byte[8], type = new byte[8];
    ushort[] inLen = new ushort[8], outLen = new ushort[8], epr = new ushort[8];

    static void Ok(uint status) => Equal(0u, status);
    static void Fails(uint status) => NotEqual(0u, status);

    // Activates slot 1 and configures one connection per (MAC ID, type, input, output length).
    static void Setup(params (byte Mac, byte Type, ushort In, ushort Out)[] devices)
    {
        Ok(I8124_ActiveModule(Slot));
        // Without the clear, connections left by an earlier test would appear in the scan list and
        // change the counts asserted below.
        Ok(I8124_ClearAllConfig(Slot));
        foreach (var d in devices)
        {
            Ok(I8124_AddDevice(Slot, d.Mac, 1000));
            Ok(I8124_AddIOConnection(Slot, d.Mac, d.Type, d.In, d.Out, 100));
        }
    }

    // The first n entries of parallel arrays, one string a row.
    static string[] Rows(int n, params Array[] columns) =>
        Enumerable.Range(0, n).Select(k => string.Join(",", columns.Select(c => c.GetValue(k)))).ToArray();

    /// <summary>
    /// Leaves the scan list in the fields, so a following Rows call can read mac, type and the
    /// lengths.
    /// </summary>
    int ScanCount()
    {
        Ok(I8124_GetScanList(Slot, ref n, mac, type, inLen, outLen, epr));
        return n;
    }

    [Fact]
    public void Modules()
    {
        byte total = 0;
        Ok(I8124_TotalI8124Module(ref total, data));
        // total is 2 here, so only data[0] and data[1] are compared.
        Equal(new byte[] { 1, 3 }, data[..total]);
        Ok(I8124_ActiveModule(3));
        Equal((100u, 110u), (I8124_GetDLLVersion(), I8124_GetFirmwareVersion(3)));
        Ok(I8124_CloseModule(3));
        NotEqual(110u, I8124_GetFirmwareVersion(3));

        Setup((5, 1, 4, 2));
        Ok(I8124_StartDevice(Slot, 5));
        Ok(I8124_SearchAllDevices(Slot));
        // After a reset, the started slave drops back to status 0 and the search no longer reports
        // done, but the one configured connection is still listed.
        Ok(I8124_ResetFirmware(Slot));
        Equal(0u, I8124_GetSlaveStatus(Slot, 5));
        Fails(I8124_IsSearchOK(Slot));
        Equal(1, ScanCount());
    }

    [Fact]
    public void MasterNetworkSettings()
    {
        Setup();
        Ok(I8124_SetMasterMACID(Slot, 7));
        // MAC ID 64 must be rejected while 7 is accepted; baud rate 3 likewise fails while 2 is
        // kept.
        Fails(I8124_SetMasterMACID(Slot, 64));
        Ok(I8124_SetBaudRate(Slot, 2));
        Fails(I8124_SetBaudRate(Slot, 3));
        Equal((7u, 2u), (I8124_GetMasterMACID(Slot), I8124_GetBaudRate(Slot)));
    }

    [Fact]
    public void Status()
    {
        Setup((5, 1, 4, 2), (10, 2, 1, 0));
        Equal(0u, I8124_GetMasterStatus(Slot));
        Ok(I8124_StartDevice(Slot, 10));
        // Starting only device 10 is enough to turn the master status to 1; device 5 stays at 0.
        Equal((1u, 1u, 0u), (I8124_GetMasterStatus(Slot), I8124_GetSlaveStatus(Slot, 10), I8124_GetSlaveStatus(Slot, 5)));
    }

    [Fact]
    public void ConfigureDevicesAndConnections()
    {
        Setup((5, 1, 4, 2), (10, 2, 1, 0));
        // Adding device 5 twice must fail, as must a connection for MAC ID 9, which was never
        // added.
        Fails(I8124_AddDevice(Slot, 5, 1000));
        Fails(I8124_AddIOConnection(Slot, 9, 1, 4, 2, 100));
        Ok(I8124_AddIOConnection(Slot, 5, 3, 1, 1, 100));
        Ok(I8124_RemoveIOConnection(Slot, 5, 1));
        Ok(I8124_RemoveDevice(Slot, 10));
        Equal(new[] { "5,3" }, Rows(ScanCount(), mac, type));
        Ok(I8124_ClearAllConfig(Slot));
        Equal(0, ScanCount());
    }

    [Fact]
    public void ReadAndImportScanList()
    {
        Setup((20, 4, 8, 8));
        // The import holds three entries and replaces the list Setup built, which is why MAC ID 20
        // is not found afterwards.
        Ok(I8124_ImportEEPROM(Slot, 3, new byte[] { 5, 10, 5 }, new byte[] { 1, 2, 3 },
            new ushort[] { 4, 1, 2 }, new ushort[] { 2, 0, 2 }, new ushort[] { 100, 200, 300 }));
        Equal(new[] { "5,1,4,2,100", "10,2,1,0,200", "5,3,2,2,300" }, Rows(ScanCount(), mac, type, inLen, outLen, epr));
        // Only device 5's two connections come back, and n is set to 2.
        Ok(I8124_GetDeviceInfoFromScanList(Slot, 5, ref n, type, inLen, outLen, epr));
        Equal(new[] { "1,4,2,100", "3,2,2,300" }, Rows(n, type, inLen, outLen, epr));
        Fails(I8124_GetDeviceInfoFromScanList(Slot, 20, ref n, type, inLen, outLen, epr));
    }

    [Fact]
    public void StartAndStopDevices()
    {
        Setup((5, 1, 4, 2), (10, 2, 1, 0), (20, 1, 1, 1));
        Fails(I8124_StartDevice(Slot, 20));
        Ok(I8124_StartDevice(Slot, 5));
        Ok(I8124_StopDevice(Slot, 5));
        Equal(0u, I8124_GetSlaveStatus(Slot, 5));
        // StartAllDevice reports failure, yet devices 5 and 10 still end up started.
        Fails(I8124_StartAllDevice(Slot));
        Equal((1u, 1u), (I8124_GetSlaveStatus(Slot, 5), I8124_GetSlaveStatus(Slot, 10)));
        Ok(I8124_StopAllDevice(Slot));
        Equal(0u, I8124_GetMasterStatus(Slot));
    }

    [Fact]
    public void SearchNetwork()
    {
        Setup();
        Ok(I8124_SearchAllDevices(Slot));
        Ok(I8124_IsSearchOK(Slot));
        Ok(I8124_GetSearchedDevices(Slot, ref n, mac, type, inLen, outLen));
        Equal(new[] { "5,1,4,2", "10,2,1,0" }, Rows(n, mac, type, inLen, outLen));
        // The count is 2, so only MAC IDs 30 and 10 are searched; 30 does not answer, leaving only
        // device 10.
        Ok(I8124_SearchSpecificDevice(Slot, 2, new byte[] { 30, 10, 5 }));
        Ok(I8124_GetSearchedDevices(Slot, ref n, mac, type, inLen, outLen));
        Equal(new[] { "10,2,1,0" }, Rows(n, mac, type, inLen, outLen));
    }

    // The W calls come from I8124_eVC.dll, the others from I8124_VCPP.dll: one driver state answers both.
    [Fact]
    public void ReadAndWriteAttributes()
    {
        Setup((5, 1, 4, 2));
        Ok(I8124_StartDevice(Slot, 5));
        // Reading before anything was set must fail.
        Fails(I8124_GetAttribute(Slot, 5, 1, 1, 7));
        Ok(I8124_SetAttributeW(Slot, 5, 0x101, 1, 7, 2, new byte[] { 0x34, 0x12 }));
        Ok(I8124_IsSetAttributeOK(Slot, 5));
        Ok(I8124_SetAttribute(Slot, 5, 1, 1, 7, 1, new byte[] { 9 }));
        // The get uses class 0x101 and returns the 0x34, 0x12 set through the W call, not the 9
        // stored under class 1.
        Ok(I8124_GetAttributeW(Slot, 5, 0x101, 1, 7));
        Equal((0u, 0u), (I8124_IsGetAttributeOK(Slot, 5), I8124_GetAttributeValue(Slot, 5, ref len, data)));
        Equal(new byte[] { 0x34, 0x12 }, data[..len]);
        // Once a get has been issued, IsSetAttributeOK no longer reports success.
        Fails(I8124_IsSetAttributeOK(Slot, 5));
        Ok(I8124_GetAttribute(Slot, 5, 1, 1, 7));
        Ok(I8124_GetAttributeValue(Slot, 5, ref len, data));
        Equal(new byte[] { 9 }, data[..len]);
    }

    [Fact]
    public void ExplicitMessages()
    {
        Setup((5, 1, 4, 2));
        Ok(I8124_StartDevice(Slot, 5));
        // The first data byte is the attribute number, 3, followed by its value; the 0x0E request
        // names attribute 3 and gets AA BB back, and service 0x05 is refused.
        Ok(I8124_SendExplicitMSG(Slot, 5, 0x10, 4, 1, 3, new byte[] { 3, 0xAA, 0xBB }));
        Ok(I8124_SendExplicitMSG_W(Slot, 5, 0x0E, 4, 1, 1, new byte[] { 3 }));
        Equal((0u, 0u), (I8124_IsExplicitMSGRespOK(Slot, 5), I8124_GetExplicitMSGRespValue(Slot, 5, ref len, data)));
        Equal(new byte[] { 0xAA, 0xBB }, data[..len]);
        Fails(I8124_SendExplicitMSG(Slot, 5, 0x05, 4, 1, 1, new byte[] { 3 }));
    }

    [Fact]
    public void ConnectionIOData()
    {
        Setup((10, 2, 1, 0), (5, 1, 4, 2));
        Ok(I8124_StartDevice(Slot, 5));
        Ok(I8124_WriteOutputData(Slot, 5, 1, 2, new byte[] { 1, 2 }));
        // The connection's output length is 2, so a 3-byte write must fail.
        Fails(I8124_WriteOutputData(Slot, 5, 1, 3, new byte[] { 1, 2, 3 }));
        Ok(I8124_ReadbackOutputData(Slot, 5, 1, ref len, data));
        Equal(new byte[] { 1, 2 }, data[..len]);
        Ok(I8124_ReadInputData(Slot, 5, 1, ref len, data));
        // The 4-byte input reads back the two output bytes followed by zeros.
        Equal(new byte[] { 1, 2, 0, 0 }, data[..len]);
    }

    [Fact]
    public void ModuleIOArea()
    {
        Setup((10, 2, 1, 0), (5, 1, 4, 2));
        Ok(I8124_StartDevice(Slot, 5));
        // Setup adds device 10, with one input byte, before device 5, so device 5's four input
        // bytes are expected at offsets 1 to 4, starting with the 7, 8 written to its two output
        // bytes.
        Ok(I8124_WriteOutputArea(Slot, 0, 3, new byte[] { 7, 8, 9 }));
        Ok(I8124_ReadbackOutputArea(Slot, 0, 4, data));
        Equal(new byte[] { 7, 8, 9, 0 }, data[..4]);
        Ok(I8124_ReadInputArea(Slot, 0, 5, data));
        Equal(new byte[] { 0, 7, 8, 0, 0 }, data[..5]);
        // A 2-byte write starting at offset 511 must fail.
        Fails(I8124_WriteOutputArea(Slot, 511, 2, data));
    }

    [Fact]
    public void ErrorStatusComesBackAsItIs()
    {
        Fails(I8124_ActiveModule(2));
        // For a slot that was never activated, the getter returns the same error status as
        // ActiveModule rather than a MAC ID.
        Equal(I8124_ActiveModule(2), I8124_GetMasterMACID(2));
    }
}
