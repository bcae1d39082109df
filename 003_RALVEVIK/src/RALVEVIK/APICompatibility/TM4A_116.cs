/*
 * Wraps controller queries and settings for sector status, XID assignment from keys, absolute ID
 * mapping, xbots newly arrived at borders, and scan status. Each method locks PMCXILock, fills a
 * new DataBuffer from byte 8, calls SendAndReceivePMCCmd and reads the return code at byte 8 of
 * rcvBuffer, or returns -1 when the call returns false. Reply data sits from byte 16 onward and is
 * read either as marshalled structs through a pinned rcvBuffer or by copying fixed offsets. Every
 * out parameter gets a default value before the request is sent, so it is assigned on every path.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace RALVEVIK.APICompatibility
{
    //MCS 1.16.0 API for GUI
    class TM4A_116
    {
        PMCLIB.PMCXI Pmcxi = PMCLIB.PMCXI.PmcxiStatic;
        /// <summary>
        /// Sends sectorID at byte 8 and reads a TM4ASectorStatus_116 from byte 16 of the reply,
        /// after the return code. That is why rcvLen is the struct size plus 16.
        /// </summary>
        public int GetSectorStatus(int sectorID, out TM4ASectorStatus_116 sStatus)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                sStatus = new TM4ASectorStatus_116();
                //Initialize
                UInt32 cmdNum = 0xa35;
                UInt32 dataLen = 8;
                UInt32 rcvLen = (UInt32)(Marshal.SizeOf(sStatus) + 8 + 8);
                Int32[] rtnErrCode = new Int32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                byte[] bArray = BitConverter.GetBytes(sectorID);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 8, bArray.Length);


                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {

                    //Get return error code at the first 4 bytes of the received buffer
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = rtnErrCode[0];

                    GCHandle pinnedData = GCHandle.Alloc(Pmcxi.rcvBuffer, GCHandleType.Pinned);

                    Pmcxi.DataBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Pmcxi.rcvBuffer, 16);
                    // Unmarshalled whatever value rtnCode holds.
                    sStatus = (TM4ASectorStatus_116)Marshal.PtrToStructure(Pmcxi.DataBufPtr, typeof(TM4ASectorStatus_116));

                    pinnedData.Free();


                }
                else
                    rtnCode = -1;
            }
            return rtnCode;
        }

        /// <summary>
        /// Packs the XID entries into one TM4ASetXIDFromKeyInput_116 marshalled at byte 8. From the
        /// reply, it turns the first numXbots flags of TM4ASetXIDFromKeyResult_116 into isExisting.
        /// </summary>
        public int SetXIDFromKey(PMCLIB.TM4AXIDInfoSingle[] xidConfig,out bool[] isExisting)
        {
            int rtnCode=0;
            lock (Pmcxi.PMCXILock)
            {
                
                uint cmdNum =  0xa45 ;
                
                uint dataLen = (UInt32)Marshal.SizeOf(typeof(TM4ASetXIDFromKeyInput_116));
                uint rcvLen = (UInt32)(Marshal.SizeOf(typeof(TM4ASetXIDFromKeyResult_116)) + 8 + 8);

                isExisting = new bool[0];

                Int32[] rtnErrCode = new Int32[1];
                

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                // The request buffer stays pinned until after the reply has been processed, and is
                // freed at the end.
                GCHandle pinnedData = GCHandle.Alloc(Pmcxi.DataBuffer, GCHandleType.Pinned);

                Pmcxi.DataBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Pmcxi.DataBuffer, 8);
                
                
                TM4ASetXIDFromKeyInput_116 xidSpec = new TM4ASetXIDFromKeyInput_116();
                // Taken before the resize, so it counts the caller's entries rather than the
                // padded length.
                xidSpec.numXbots = (uint)xidConfig.Length;
                
                //Make the remaining spaces all 0
                Array.Resize(ref xidConfig, PMCXI116.MAXMOVER);
                // Array.Resize replaced only this method's copy of the reference, so the caller's
                // array is untouched. Each Select then produces one MAXMOVER-length column of the
                // input struct.
                xidSpec.rtID = xidConfig.Select(x => x.xbotID).ToArray();
                xidSpec.rLow = xidConfig.Select(x => x.rLow).ToArray();
                xidSpec.rHigh = xidConfig.Select(x => x.rHigh).ToArray();
                xidSpec.orient = xidConfig.Select(x => x.orient).ToArray();
                
                Marshal.StructureToPtr(xidSpec, Pmcxi.DataBufPtr, false);


                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = rtnErrCode[0];
                    GCHandle pinnedRcv = GCHandle.Alloc(Pmcxi.rcvBuffer, GCHandleType.Pinned);
                    Pmcxi.DataBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Pmcxi.rcvBuffer, 16);

                    TM4ASetXIDFromKeyResult_116 rtnResult =(TM4ASetXIDFromKeyResult_116)Marshal.PtrToStructure(Pmcxi.DataBufPtr, typeof(TM4ASetXIDFromKeyResult_116));
                    pinnedRcv.Free();

                    // A flag counts as existing only when it equals exactly 1; for numXbots = 3
                    // and flags 1, 0, 2, the result is true, false, false.
                    isExisting = rtnResult.isExistingXbot.Take((int)xidSpec.numXbots).Select(x => x == 1).ToArray();
                }
                else
                    rtnCode = -1;

                pinnedData.Free();
            }
            return rtnCode;
        }
        /// <summary>
        /// Sends xbotNum at 8, then capped RID entries from 12 and AID entries from 612, pairing
        /// RID[i] with AID[i]. dataLen 1204 plus 8 gives 1212 bytes, so the 150th AID slot ends
        /// exactly at the buffer's end.
        /// </summary>
        public int ConfigAbsoluteID(int xbotNum,int[] RID, int[] AID)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                //Initialize
                UInt32 cmdNum = 0xa0e;
                UInt32 dataLen = 1200 + 4;
                UInt32 rcvLen = 8 + 8 + 4;
                UInt32[] rtnErrCode = new UInt32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                byte[] bArray = BitConverter.GetBytes(xbotNum);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 8, bArray.Length);

                // If you want to send more than 150 xbots, you should send a multiple cmd
                int sentXbotCount;
                if (xbotNum > PMCXI116.MAXMOVER)
                    sentXbotCount = PMCXI116.MAXMOVER;
                else
                    sentXbotCount = xbotNum;

                for (int i = 0; i < sentXbotCount; i++)
                {
                    bArray = BitConverter.GetBytes(RID[i]);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 12 + i * 4, bArray.Length);
                    bArray = BitConverter.GetBytes(AID[i]);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 612 + i * 4, bArray.Length);
                }

                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    //Get return error code at the first 4 bytes of the received buffer
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    // Casting the UInt32 back to int keeps the bit pattern in the default
                    // unchecked context, so a negative code comes through unchanged.
                    rtnCode = (int)rtnErrCode[0];

                }
                else
                    rtnCode = -1;
            }
            return rtnCode;
        }
        /// <summary>
        /// Reads the count at byte 16 of the reply and the IDs from byte 20, four bytes each. R2AID
        /// always has PMCXI116.MAXMOVER slots, and unused ones stay 0.
        /// </summary>
        public int GetAbsoluteID(out int xbotNum,out int[] R2AID)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                xbotNum = 0;
                R2AID = new int[PMCXI116.MAXMOVER];
                //Initialize
                UInt32 cmdNum = 0xa0f;
                UInt32 dataLen = 4;
                UInt32 rcvLen = 8 + 8 + 4;
                UInt32[] rtnErrCode = new UInt32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                //As the cmd loopback, no data need to send

                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    //Get return error code at the first 4 bytes of the received buffer
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = (int)rtnErrCode[0];

                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 16, rtnErrCode, 0, 4);
                    xbotNum = (int)rtnErrCode[0];
                    // A count above the limit returns early with xbotNum set but R2AID all zeros.
                    // Leaving through return still releases the lock.
                    if (xbotNum > PMCXI116.MAXMOVER )
                        return rtnCode;
                    for (int i = 0; i < xbotNum; i++)
                    {
                        Buffer.BlockCopy(Pmcxi.rcvBuffer, 20 + i * 4, rtnErrCode, 0, 4);
                        R2AID[i] = (int)rtnErrCode[0];
                    }
                }
                else
                    rtnCode = -1;

            }
            return rtnCode;
        }

        /// <summary>
        /// The reply carries the count at byte 16, border IDs from 24 and xbot IDs from 624, 600
        /// bytes apart. With nXbot = 3, bytes 24 to 35 and 624 to 635 are copied.
        /// </summary>
        public int GetNewXbotFromBorder(out int nXbot,out int[] bdID,out int[] xbotID)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                //Initialize
                UInt32 cmdNum = 0xa2c;
                UInt32 dataLen = 8;
                UInt32 rcvLen = 8 + 8 + 8;
                Int32[] rtnErrCode = new Int32[1];

                bdID = new int[1];
                xbotID = new int[1];
                nXbot = 0;

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                //As the cmd loopback, no data need to send
                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    //Get return error code at the first 4 bytes of the received buffer
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = rtnErrCode[0];

                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 16, rtnErrCode, 0, 4);
                    nXbot = rtnErrCode[0];
                    // A zero, negative or over-limit count returns the one-element zero arrays set
                    // earlier, while nXbot keeps the received value.
                    if (nXbot <= 0 || nXbot > PMCXI116.MAXMOVER)
                        return rtnCode;
                    bdID = new int[nXbot];
                    xbotID = new int[nXbot];

                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 24, bdID, 0,nXbot *4);
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 600+24, xbotID, 0, nXbot * 4);

                }
                else
                    rtnCode = -1;

            }
            return rtnCode;
        }

        /// <summary>
        /// Sends one xbot ID at byte 8 and reads a single status byte at offset 24 of the reply.
        /// Any nonzero byte means scanned.
        /// </summary>
        public int CheckIfXbotScanned(int xbotID, out bool isScanned)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                //Initialize
                UInt32 cmdNum = 0xa46;
                UInt32 dataLen = 12;
                UInt32 rcvLen = 8 + 8 + 4;   
                byte[] result = new byte[150];

                isScanned = false;

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                Buffer.BlockCopy(BitConverter.GetBytes(xbotID), 0, Pmcxi.DataBuffer, 8, 4);

                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    //Get return error code at the first 4 bytes of the received buffer
                   rtnCode = BitConverter.ToInt32(Pmcxi.rcvBuffer, 8);

                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 24, result, 0, 1);
                    isScanned = result[0] != 0;
                }
                else
                    rtnCode = -1;

            }
            return rtnCode;
        }
        /// <summary>
        /// Sends the same command with ID 0 and reads a TM4AGetAllMoverScanStatus_116 from byte 16,
        /// keeping the first numXbots scan flags and IDs.
        /// </summary>
        public int GetAllXbotScanStatus(out bool[] isScanned, out int[] xbotIDs)
        {
            int rtnCode = 0;
            uint cmdNum;
            uint dataLen = 0;
            uint rcvLen = 0;
            byte[] result = new byte[150];
            short[] id = new short[150];

            isScanned = new bool[0];
            xbotIDs = new int[0];

            lock (Pmcxi.PMCXILock)
            {
                cmdNum = 0xa46;
                dataLen = 12;
                rcvLen = 8 + 8 + 4;   

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                //I should put 0 here, cuz we wanna get all the xbot scan status
                Buffer.BlockCopy(BitConverter.GetBytes(0), 0, Pmcxi.DataBuffer, 8, 4); 

                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    //Get return error code at the first 4 bytes of the received buffer
                    rtnCode = BitConverter.ToInt32(Pmcxi.rcvBuffer, 8);

                    GCHandle pinnedRcv = GCHandle.Alloc(Pmcxi.rcvBuffer, GCHandleType.Pinned);
                    Pmcxi.DataBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Pmcxi.rcvBuffer, 16);
                    TM4AGetAllMoverScanStatus_116 scanInfo = (TM4AGetAllMoverScanStatus_116)Marshal.PtrToStructure(Pmcxi.DataBufPtr, typeof(TM4AGetAllMoverScanStatus_116));
                    pinnedRcv.Free();

                    // Take yields nothing when numXbots is zero or negative, and each flag is true
                    // when nonzero.
                    isScanned = scanInfo.scanStatus.Take(scanInfo.numXbots).Select(x => x != 0).ToArray();

                    xbotIDs = scanInfo.xbotIDs.Take(scanInfo.numXbots).Select(x => x).ToArray();
                }
                else
                    rtnCode = -1;
            }
            return rtnCode;
        }
    }
}
