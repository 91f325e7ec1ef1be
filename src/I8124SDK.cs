/*
 * Declares platform-invoke entry points into two native libraries, I8124_VCPP.dll and
 * I8124_eVC.dll, so that managed code can drive an I-8124 module chosen by slot number and reach
 * devices on its network by a one-byte MAC ID. No logic runs on the managed side: each method
 * forwards its arguments to the native export of the same name and returns that export's UInt32
 * result unchanged. Buffers are arrays that the caller allocates and that are marshaled both in
 * and out. Counts such as DataLen or TotalDevices are passed by reference so native code can
 * update them. The runtime loads each library on the first call that binds to it, not when the
 * class loads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace I8124_CE6
{
    /// <summary>
    /// Holds only static extern declarations and no fields, so it keeps no state between calls, and
    /// nothing here checks any order of calls that the module may require.
    /// </summary>
    public class I8124SDK
    {
        /// <summary>
        /// TotalModules comes back through the ref byte, and SlotNoList is marshaled in and out so
        /// native code can fill it. The marshaler passes only a pointer and no managed length, so
        /// the caller must allocate that array large enough before the call.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_TotalI8124Module(ref Byte TotalModules, [In, Out] Byte[] SlotNoList);

        /// <summary>
        /// cSlot is a byte here and in every later call, so slot values range from 0 to 255. The
        /// same slot value links ActiveModule, CloseModule and all the per-module calls.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_ActiveModule(byte cSlot);

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_CloseModule(byte cSlot);

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetDLLVersion();

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetFirmwareVersion(byte cSlot);

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_ResetFirmware(byte cSlot);

        /* 
         * ===========================
         * Master APIs
         * =========================== 
         */

        /* Network */

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetMasterMACID(byte cSlot);

        /// <summary>
        /// MasterMACID is a single byte, the same width as every DesMACID parameter below, so one
        /// byte names each node.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_SetMasterMACID(byte cSlot, Byte MasterMACID);

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetBaudRate(byte cSlot);

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_SetBaudRate(byte cSlot, Byte BaudRate);

        /* Device State */
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetMasterStatus(byte cSlot);

        /// <summary>
        /// Unlike GetMasterStatus, this call takes a DesMACID, so status is requested for one
        /// device on the module's network.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetSlaveStatus(byte cSlot, Byte DesMACID);

        // Device Network...
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_StartDevice(byte cSlot, Byte DesMACID);

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_StopDevice(byte cSlot, Byte DesMACID);

        /// <summary>
        /// The All variants take only the slot and no MAC ID, unlike StartDevice and StopDevice.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_StartAllDevice(byte cSlot);

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_StopAllDevice(byte cSlot);

        /* Device Configuration */

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_AddDevice(byte cSlot, Byte DesMACID, UInt16 Explicit_EPR);

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_RemoveDevice(byte cSlot, Byte DesMACID);

        /// <summary>
        /// ConType, both data lengths and EPR are passed by value and nothing comes back except the
        /// result code. Each UInt16 is limited to 0 to 65535.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_AddIOConnection(
            byte cSlot,
            Byte DesMACID,
            Byte ConType,
            UInt16 DeviceInputLen,
            UInt16 DeviceOutputLen,
            UInt16 EPR
        );
        /// <summary>
        /// Takes the same slot, MAC ID and ConType as AddIOConnection, so a connection is removed
        /// by naming those three values.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_RemoveIOConnection(byte cSlot, Byte DesMACID, Byte ConType);

        /*
         * ==============================
         * Send Messages
         * ============================== 
         */

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetAttribute(
            byte cSlot,
            Byte DesMACID,
            Byte ClassID,
            Byte InstanceID,
            Byte AttributeID
        );

        /// <summary>
        /// The W variant widens ClassID and InstanceID to UInt16, so an ID such as 300, which is
        /// above the Byte limit of 255 in GetAttribute, can be sent. It binds to I8124_eVC.dll, so
        /// that library must also be present when this is first called.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern UInt32 I8124_GetAttributeW(
            byte cSlot,
            Byte DesMACID,
            UInt16 ClassID,
            UInt16 InstanceID,
            Byte AttributeID
        );

        /// <summary>
        /// The request, this check and GetAttributeValue share only the slot and MAC ID arguments,
        /// and nothing on the managed side pairs a returned value with the request that produced
        /// it.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_IsGetAttributeOK(byte cSlot, Byte DesMACID);

        /// <summary>
        /// DataLen is passed by reference and DATA in and out, so the caller supplies a buffer and
        /// reads the length back after the call.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetAttributeValue(
            byte cSlot,
            Byte DesMACID,
            ref UInt16 DataLen,
            [In, Out] Byte[] DATA
        );

        /// <summary>
        /// DataLen travels by value beside DATA because the marshaled array carries no length to
        /// native code. Keeping DataLen no larger than DATA.Length is up to the caller.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_SetAttribute(
            byte cSlot,
            Byte DesMACID,
            Byte ClassID,
            Byte InstanceID,
            Byte AttributeID,
            UInt16 DataLen,
            [In, Out] Byte[] DATA
        );

        /// <summary>
        /// Same 16-bit widening of ClassID and InstanceID as GetAttributeW, and it is also bound to
        /// I8124_eVC.dll.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern UInt32 I8124_SetAttributeW(
            byte cSlot,
            Byte DesMACID,
            UInt16 ClassID,
            UInt16 InstanceID,
            Byte AttributeID,
            UInt16 DataLen,
            [In, Out] Byte[] DATA
        );

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_IsSetAttributeOK(byte cSlot, Byte DesMACID);

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_ClearAllConfig(byte cSlot);

        /*
         * ==========================
         * Scan List
         * ========================== 
         */

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_SearchAllDevices(byte cSlot);

        /// <summary>
        /// ListCount tells native code how many entries of DesMACIDList to use, since the array's
        /// own length is not marshaled.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_SearchSpecificDevice(
            byte cSlot,
            UInt16 ListCount,
            [In, Out] Byte[] DesMACIDList
        );

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_IsSearchOK(byte cSlot);

        /// <summary>
        /// TotalDevices comes back by reference while four separate arrays are marshaled in and
        /// out. Each array must be allocated in advance by the caller to hold as many entries as
        /// may be reported.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetSearchedDevices(
            byte cSlot,
            ref UInt16 TotalDevices,
            [In, Out] Byte[] DesMACID,
            [In, Out] Byte[] Type,
            [In, Out] UInt16[] DeviceInputLen,
            [In, Out] UInt16[] DeviceOutputLen
        );

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetDeviceInfoFromScanList(
            byte cSlot,
            Byte DesMACID,
            ref UInt16 ListCount,
            [In, Out] Byte[] ConnectionTypeList,
            [In, Out] UInt16[] InputDataLenList,
            [In, Out] UInt16[] OutputDataLenList,
            [In, Out] UInt16[] EPRList
        );

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetScanList(
            byte cSlot,
            ref UInt16 TotalDevices,
            [In, Out] Byte[] DesMACIDList,
            [In, Out] Byte[] ConnectionTypeList,
            [In, Out] UInt16[] InputDataLenList,
            [In, Out] UInt16[] OutputDataLenList,
            [In, Out] UInt16[] EPR_List
        );

        /// <summary>
        /// Has the same five-array shape as GetScanList, but ListCount goes in by value here, so it
        /// is input only and the arrays carry data the caller supplies.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_ImportEEPROM(
            byte cSlot,
            UInt16 ListCount,
            [In, Out] Byte[] DesMACIDList,
            [In, Out] Byte[] ConnectionTypeList,
            [In, Out] UInt16[] InputDataLenList,
            [In, Out] UInt16[] OutputDataLenList,
            [In, Out] UInt16[] EPR_List
        );

        /*
         * =========================
         * I/O Data
         * ========================= 
         */

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_ReadInputData(
            byte cSlot,
            Byte DesMACID,
            Byte ConType,
            ref UInt16 IOLen,
            [In, Out] Byte[] IODATA
        );

        /// <summary>
        /// Unlike ReadInputData, IOLen is passed by value here, so it is input only and cannot
        /// report a length back.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_WriteOutputData(
            byte cSlot,
            Byte DesMACID,
            Byte ConType,
            UInt16 IOLen,
            [In, Out] Byte[] IODATA
        );

        /// <summary>
        /// This form limits ClassID and InstanceID to one byte each (0 to 255), and
        /// SendExplicitMSG_W widens both to UInt16.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_SendExplicitMSG(
            byte cSlot,
            Byte DesMACID,
            Byte ServiceID,
            Byte ClassID,
            Byte InstanceID,
            UInt16 DataLen,
            [In, Out] Byte[] DATA
        );

        [DllImport("I8124_eVC.dll")]
        public static extern UInt32 I8124_SendExplicitMSG_W(
            byte cSlot,
            Byte DesMACID,
            Byte ServiceID,
            UInt16 ClassID,
            UInt16 InstanceID,
            UInt16 DataLen,
            [In, Out] Byte[] DATA
        );

        /// <summary>
        /// Binds to I8124_eVC.dll, while SendExplicitMSG and GetExplicitMSGRespValue bind to
        /// I8124_VCPP.dll, so both libraries must load for a full exchange that uses the byte-wide
        /// send.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern UInt32 I8124_IsExplicitMSGRespOK(byte cSlot, Byte DesMACID);

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_GetExplicitMSGRespValue(
            byte cSlot,
            Byte DesMACID,
            ref UInt16 DataLen,
            [In, Out] Byte[] DATA
        );

        /// <summary>
        /// Has the same signature as ReadInputData, including the ref IOLen that can be updated by
        /// native code.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_ReadbackOutputData(
            byte cSlot,
            Byte DesMACID,
            Byte ConType,
            ref UInt16 IOLen,
            [In, Out] Byte[] IODATA
        );

        /*
         * ======================
         * I/O Area
         * ====================== 
         */

        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_ReadInputArea(
            byte cSlot,
            UInt16 Offset,
            UInt16 DataLen,
            [In, Out] Byte[] DataArray
        );

        /// <summary>
        /// Offset and DataLen each range from 0 to 65535. As with every array here, DataArray must
        /// hold at least DataLen entries.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_WriteOutputArea(
            byte cSlot,
            UInt16 Offset,
            UInt16 DataLen,
            [In, Out] Byte[] DataArray
        );

        /// <summary>
        /// Takes the same arguments as WriteOutputArea, with DataArray marshaled in and out so
        /// native code can write into it.
        /// </summary>
        [DllImport("I8124_VCPP.dll")]
        public static extern UInt32 I8124_ReadbackOutputArea(
            byte cSlot,
            UInt16 Offset,
            UInt16 DataLen,
            [In, Out] Byte[] DataArray
        );

    } // end of class
}
