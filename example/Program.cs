/*
 * Runs one full session against the first module found: it sets the master's MAC ID and baud rate,
 * registers every device a network search finds with one I/O connection, starts them, exchanges
 * I/O data and an explicit message with the first scan-list entry, then stops, clears and closes.
 * Status codes are printed but never checked, so a failing call does not end the run.
 */
using System;
using static I8124_CE6.I8124SDK;

// A calling program's round through the module, printing each call's status and what came back.
class Program
{
    /// <summary>
    /// C# evaluates arguments left to right, so the status call runs before the result string is
    /// built, and any read-back in it sees the effect of that call.
    /// </summary>
    static void Show(string call, uint status, string result = "") => Console.WriteLine($"{call}: status {status} {result}");

    static void Main()
    {
        byte total = 0;
        var slots = new byte[8];
        Show("TotalI8124Module", I8124_TotalI8124Module(ref total, slots), "slots " + string.Join(" ", slots[..total]));
        // If no module is reported, slots[0] keeps the array's initial 0.
        byte slot = slots[0];
        Show("ActiveModule", I8124_ActiveModule(slot), $"slot {slot}");
        Console.WriteLine($"DLL version {I8124_GetDLLVersion()}, firmware version {I8124_GetFirmwareVersion(slot)}");
        Show("SetMasterMACID 1", I8124_SetMasterMACID(slot, 1), $"read back {I8124_GetMasterMACID(slot)}");
        Show("SetBaudRate 2", I8124_SetBaudRate(slot, 2), $"read back {I8124_GetBaudRate(slot)}");

        ushort n = 0, len = 0;
        var (mac, type, inLen, outLen, epr) = (new byte[64], new byte[64], new ushort[64], new ushort[64], new ushort[64]);
        Show("SearchAllDevices", I8124_SearchAllDevices(slot));
        Show("IsSearchOK", I8124_IsSearchOK(slot));
        // The four arrays are parallel: entry i of each describes the i-th found device, and n is
        // the number of filled entries.
        Show("GetSearchedDevices", I8124_GetSearchedDevices(slot, ref n, mac, type, inLen, outLen), $"{n} found");
        for (int i = 0; i < n; i++)
        {
            Show($"  AddDevice {mac[i]}", I8124_AddDevice(slot, mac[i], 2500));
            Show($"  AddIOConnection type {type[i]}, in {inLen[i]}, out {outLen[i]}", I8124_AddIOConnection(slot, mac[i], type[i], inLen[i], outLen[i], 100));
        }
        // This reuses n and the same arrays, so from here on they hold scan-list entries rather
        // than search results; mac[0] and type[0] below refer to the first scan-list connection.
        Show("GetScanList", I8124_GetScanList(slot, ref n, mac, type, inLen, outLen, epr), $"{n} connections");
        for (int i = 0; i < n; i++)
            Console.WriteLine($"  MAC ID {mac[i]}, type {type[i]}, in {inLen[i]}, out {outLen[i]}, EPR {epr[i]}");

        Show("StartAllDevice", I8124_StartAllDevice(slot), $"master status {I8124_GetMasterStatus(slot)}");
        for (int i = 0; i < n; i++)
            Console.WriteLine($"  slave {mac[i]} status {I8124_GetSlaveStatus(slot, mac[i])}");

        var data = new byte[64];
        // Two bytes 0x12, 0x34 are written, which Convert.ToHexString prints back as 1234 if the
        // read-back returns them unchanged.
        Show("WriteOutputData 1234", I8124_WriteOutputData(slot, mac[0], type[0], 2, new byte[] { 0x12, 0x34 }), $"to MAC ID {mac[0]}");
        Show("ReadbackOutputData", I8124_ReadbackOutputData(slot, mac[0], type[0], ref len, data), Convert.ToHexString(data, 0, len));
        Show("ReadInputData", I8124_ReadInputData(slot, mac[0], type[0], ref len, data), Convert.ToHexString(data, 0, len));

        // Attribute 1 of class 100, instance 1: set to ABCD (service 0x10), read back (0x0E).
        Show("SendExplicitMSG 0x10 ABCD", I8124_SendExplicitMSG(slot, mac[0], 0x10, 100, 1, 3, new byte[] { 1, 0xAB, 0xCD }));
        Show("SendExplicitMSG 0x0E", I8124_SendExplicitMSG(slot, mac[0], 0x0E, 100, 1, 1, new byte[] { 1 }));
        Show("IsExplicitMSGRespOK", I8124_IsExplicitMSGRespOK(slot, mac[0]));
        Show("GetExplicitMSGRespValue", I8124_GetExplicitMSGRespValue(slot, mac[0], ref len, data), Convert.ToHexString(data, 0, len));

        // Teardown runs in reverse of setup: stop I/O, drop the configuration, then release the
        // slot.
        Show("StopAllDevice", I8124_StopAllDevice(slot));
        Show("ClearAllConfig", I8124_ClearAllConfig(slot));
        Show("CloseModule", I8124_CloseModule(slot));
    }
}
