/*
 * Wraps controller commands that write and read xbot edoc records, activate trajectories, control
 * streams, start asynchronous motion and auto-driving, run functions and load parts. Each method
 * holds the shared PMCXILock and builds a new DataBuffer whose payload starts at byte 8. It passes
 * the command number, the payload length and the expected reply length to SendAndReceivePMCCmd,
 * then reads a 32-bit return code from byte 8 of rcvBuffer. When that call returns false, the
 * method returns -1 instead. ID lists sit in fixed 600-byte regions of 150 four-byte slots, and
 * structures are marshalled into or out of the buffers through pinned GCHandles.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace RALVEVIK.APICompatibility
{
    //MCS 1.16.0 API for remote service
    class AM4A_116
    {
        /// <summary>
        /// Every method goes through this object's DataBuffer, DataBufPtr and rcvBuffer, so each
        /// one holds PMCXILock from building the request until the reply has been read, and no
        /// other holder of the lock can replace those buffers in between.
        /// </summary>
        PMCLIB.PMCXI Pmcxi = PMCLIB.PMCXI.PmcxiStatic;
        /// <summary>
        /// Sends edoc as one marshalled block. The payload length is the struct's unmanaged size,
        /// and the 20-byte reply carries only the return code.
        /// </summary>
        public int UpdateXbotEDoc(AM4AXBOTEDoc_116 edoc)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                UInt32 cmdNum = 0xf000;
                UInt32 dataLen = (UInt32)Marshal.SizeOf(edoc);
                UInt32 rcvLen = 8 + 8 + 4;
                Int32[] rtnErrCode = new Int32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                // Pinning stops the array from moving while StructureToPtr writes through the raw
                // address taken from it. The handle is released only after the command has
                // completed.
                GCHandle pinnedData = GCHandle.Alloc(Pmcxi.DataBuffer, GCHandleType.Pinned);

                Pmcxi.DataBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Pmcxi.DataBuffer, 8);
                // fDeleteOld is false because the target bytes are a freshly zeroed array, not an
                // earlier marshalled structure whose contents would need freeing.
                Marshal.StructureToPtr(edoc, Pmcxi.DataBufPtr, false);


                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    // Bytes 0 to 7 of the reply are skipped, and the 32-bit value at byte 8
                    // becomes the return code.
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = rtnErrCode[0];
                }
                else rtnCode = -1;

                pinnedData.Free();
            }
            return rtnCode;
        }
        /// <summary>
        /// Sends an 8-byte zeroed payload. The reply carries the return code at byte 8 and an
        /// AM4AXBOTEDocRead_116 from byte 16, which is why rcvLen is the struct size plus 16.
        /// </summary>
        public int ReadXbotEDoc(out AM4AXBOTEDocRead_116 edoc)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                // Assigned before sending, so the out value is a default struct when the send
                // fails and -1 is returned.
                edoc = new AM4AXBOTEDocRead_116();
                //Initialize
                UInt32 cmdNum = 0xf001;
                UInt32 dataLen = 8;
                UInt32 rcvLen = (UInt32)(Marshal.SizeOf(edoc) + 8 + 8);
                Int32[] rtnErrCode = new Int32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                //As the cmd loopback, no data need to send

                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {

                    //Get return error code at the first 4 bytes of the received buffer
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = rtnErrCode[0];

                    // The record is unmarshalled whatever value rtnCode holds.
                    GCHandle pinnedData = GCHandle.Alloc(Pmcxi.rcvBuffer, GCHandleType.Pinned);

                    Pmcxi.DataBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Pmcxi.rcvBuffer, 16);
                    edoc = (AM4AXBOTEDocRead_116)Marshal.PtrToStructure(Pmcxi.DataBufPtr, typeof(AM4AXBOTEDocRead_116));

                    pinnedData.Free();


                }
                else
                    rtnCode = -1;

            }
            return rtnCode;
        }


        /// <summary>
        /// Request layout is cmdLabel at 8, wsID at 12 and xbotNum at 16, then 150 xbot ID slots
        /// from 20 and 150 trajectory ID slots from 620. dataLen 150*8+16 = 1216 gives a 1224-byte
        /// buffer, so the last trajectory slot, bytes 1216 to 1219, still fits.
        /// </summary>
        public int ActivateTrajectory(int cmdLabel, int wsID, int xbotNum, int[] xbotID, int[] trajID)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                //Initialize
                UInt32 cmdNum = 0xb07;
                UInt32 dataLen = 150 * 8 + 16;
                UInt32 rcvLen = 8 + 8 + 4;
                Int32[] rtnErrCode = new Int32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                byte[] bArray = BitConverter.GetBytes(cmdLabel);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 8, bArray.Length);
                bArray = BitConverter.GetBytes(wsID);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 12, bArray.Length);
                bArray = BitConverter.GetBytes(xbotNum);
                // xbotNum is sent as given, even when the loops below copy fewer entries.
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 16, bArray.Length);


                int sentXbotCount;
                // Limits the copied entries to PMCXI116.MAXMOVER, and a zero or negative xbotNum
                // copies none. xbotID and trajID must hold at least sentXbotCount items, or the
                // indexing throws IndexOutOfRangeException.
                if (xbotNum < PMCXI116.MAXMOVER)
                    sentXbotCount = xbotNum;
                else
                    sentXbotCount = PMCXI116.MAXMOVER;

                for (int i = 0; i < sentXbotCount; i++)
                {
                    bArray = BitConverter.GetBytes(xbotID[i]);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 20 + i * 4, bArray.Length);
                }
                for (int i = 0; i < sentXbotCount; i++)
                {
                    bArray = BitConverter.GetBytes(trajID[i]);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 620 + i * 4, bArray.Length);
                }

                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    //Get return error code at the first 4 bytes of the received buffer
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = rtnErrCode[0];

                }
                else
                    rtnCode = -1;

            }
            return rtnCode;
        }

        /// <summary>
        /// Same pattern as ActivateTrajectory but without the wsID field, so xbotNum moves to 12,
        /// IDs start at 16 and trajectory IDs at 616. dataLen drops to 1208, and the 150th
        /// trajectory slot ends exactly at byte 1216, the buffer's length.
        /// </summary>
        public int ActivateDemoTrajectory(int cmdLabel, int xbotNum, int[] xbotID, int[] trajID)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                //Initialize
                UInt32 cmdNum = 0xf002;
                UInt32 dataLen = 150 * 8 + 8;
                UInt32 rcvLen = 8 + 8 + 4;
                Int32[] rtnErrCode = new Int32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                byte[] bArray = BitConverter.GetBytes(cmdLabel);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 8, bArray.Length);
                bArray = BitConverter.GetBytes(xbotNum);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 12, bArray.Length);

                //If you want to send more than 150 xbots, you should to send a multi-cmd

                int sentXbotCount;
                if (xbotNum < PMCXI116.MAXMOVER)
                    sentXbotCount = xbotNum;
                else
                    sentXbotCount = PMCXI116.MAXMOVER;

                for (int i = 0; i < sentXbotCount; i++)
                {
                    bArray = BitConverter.GetBytes(xbotID[i]);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 16 + i * 4, bArray.Length);
                }
                for (int i = 0; i < sentXbotCount; i++)
                {
                    bArray = BitConverter.GetBytes(trajID[i]);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 616 + i * 4, bArray.Length);
                }

                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    //Get return error code at the first 4 bytes of the received buffer
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = rtnErrCode[0];

                }
                else
                    rtnCode = -1;

            }
            return rtnCode;
        }





        /// <summary>
        /// Layout is cmdLabel at 8, wsID at 12, signal at 16 and the capped xbot count at 20, then
        /// 150 ID slots from 24 and one 24-byte stream record per xbot from 624. dataLen is
        /// 600+24+150*24 = 4224.
        /// </summary>
        public int StreamControl(int signal, int cmdLabel, int wsID, int xbotNum, int[] xbotID, PMCLIB.AM4AStreamParams[] minfo)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                //Initialize
                UInt32 cmdNum = 0xb0e;
                UInt32 dataLen = 600 + 24 + 150 * 24;
                UInt32 rcvLen = 8 + 8 + 4;
                Int32[] rtnErrCode = new Int32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];


                byte[] bArray = BitConverter.GetBytes(cmdLabel);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 8, bArray.Length);
                bArray = BitConverter.GetBytes(wsID);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 12, bArray.Length);

                // bArray keeps the signal bytes until they are copied after the cap, because
                // nothing reassigns it in between.
                bArray = BitConverter.GetBytes(signal);
                int sentXbotCount;

                if (xbotNum > PMCXI116.MAXMOVER)
                    sentXbotCount = PMCXI116.MAXMOVER;
                else
                    sentXbotCount = xbotNum;


                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 16, bArray.Length);
                // Sends the capped count rather than xbotNum as given.
                bArray = BitConverter.GetBytes(sentXbotCount);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 20, bArray.Length);

                for (int i = 0; i < sentXbotCount; i++)

                {

                    bArray = BitConverter.GetBytes(xbotID[i]);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 24 + i * sizeof(int), bArray.Length);

                }

                // The loop counts from 1, so i - 1 indexes minfo. Record k starts at 624 + 24k,
                // with stmID at +0, stmAxis at +4, offsetX at +8 and offsetY at +16; for the third
                // xbot (k = 2), offsetX lands at 600 + 48 + 32 = 680.
                for (int i = 1; i <= sentXbotCount; i++)
                {

                    bArray = BitConverter.GetBytes(minfo[i - 1].stmID);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 600 + (i - 1) * 24 + 24, bArray.Length);
                    bArray = BitConverter.GetBytes(minfo[i - 1].stmAxis);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 600 + (i - 1) * 24 + 28, bArray.Length);
                    bArray = BitConverter.GetBytes(minfo[i - 1].offsetX);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 600 + (i - 1) * 24 + 32, bArray.Length);
                    bArray = BitConverter.GetBytes(minfo[i - 1].offsetY);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 600 + (i - 1) * 24 + 40, bArray.Length);
                }





                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = rtnErrCode[0];
                }
                else
                    rtnCode = -1;
            }
            return rtnCode;
        }

        /// <summary>
        /// Layout is wsID at 8, xNum at 12, mode at 16 and xbot IDs from 24, then PMCXYPos records
        /// marshalled from byte 624, each Marshal.SizeOf(posInfo) bytes apart. dataLen reserves
        /// room for 150 records.
        /// </summary>
        public int ASynMotion(int wsID, int xNum, int mode, int[] xbotID, PMCLIB.PMCXYPos[] minfo)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                // posInfo is only used to measure the unmanaged size of PMCXYPos.
                PMCLIB.PMCXYPos posInfo = new PMCLIB.PMCXYPos();
                //Initialize
                UInt32 cmdNum = 0xb14;
                UInt32 dataLen = (UInt32)(16 + 600 + 150 * Marshal.SizeOf(posInfo));
                UInt32 rcvLen = 8 + 8 + 4;
                Int32[] rtnErrCode = new Int32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];

                byte[] bArray = BitConverter.GetBytes(wsID);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 8, bArray.Length);
                bArray = BitConverter.GetBytes(xNum);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 12, bArray.Length);
                bArray = BitConverter.GetBytes(mode);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 16, bArray.Length);

                for (int i = 0; i < xNum; i++)
                {
                    bArray = BitConverter.GetBytes(xbotID[i]);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 24 + i * sizeof(int), bArray.Length);
                }

                // Pinned before any address is taken, so each pointer from
                // UnsafeAddrOfPinnedArrayElement stays valid while StructureToPtr writes a record
                // there.
                GCHandle pinMinfo = GCHandle.Alloc(Pmcxi.DataBuffer, GCHandleType.Pinned);

                // The records written are capped at PMCXI116.MAXMOVER, and minfo must hold at
                // least that many of the first xNum entries.
                for (int i = 0; i < Math.Min(xNum, PMCXI116.MAXMOVER); i++)
                {
                    Pmcxi.DataBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Pmcxi.DataBuffer, 600 + 24 + i * Marshal.SizeOf(posInfo));

                    Marshal.StructureToPtr(minfo[i], Pmcxi.DataBufPtr, false);
                }

                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = rtnErrCode[0];
                }
                else
                    rtnCode = -1;


                pinMinfo.Free();
            }
            return rtnCode;
        }
        /// <summary>
        /// Same pattern as ASynMotion with mvel at 24 and macc at 28. That moves the ID list to 32
        /// and the position records to 632, and bytes 20 to 23 stay zero.
        /// </summary>
        public int AutoDrive(int wsID, int xNum, int mode, float mvel, float macc, int[] xbotID, PMCLIB.PMCXYPos[] minfo)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                PMCLIB.PMCXYPos posInfo = new PMCLIB.PMCXYPos();
                //Initialize

                UInt32 cmdNum = 0xb28;
                UInt32 dataLen = (UInt32)(24 + 600 + 150 * Marshal.SizeOf(posInfo));



                UInt32 rcvLen = 8 + 8 + 4;
                Int32[] rtnErrCode = new Int32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                byte[] bArray = BitConverter.GetBytes(wsID);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 8, bArray.Length);
                bArray = BitConverter.GetBytes(xNum);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 12, bArray.Length);
                bArray = BitConverter.GetBytes(mode);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 16, bArray.Length);
                bArray = BitConverter.GetBytes(mvel);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 24, bArray.Length);
                bArray = BitConverter.GetBytes(macc);
                Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 28, bArray.Length);

                for (int i = 0; i < xNum; i++)
                {
                    bArray = BitConverter.GetBytes(xbotID[i]);
                    Buffer.BlockCopy(bArray, 0, Pmcxi.DataBuffer, 32 + i * sizeof(int), bArray.Length);
                }




                GCHandle pinMinfo = GCHandle.Alloc(Pmcxi.DataBuffer, GCHandleType.Pinned);

                for (int i = 0; i < Math.Min(xNum, PMCXI116.MAXMOVER); i++)
                {
                    Pmcxi.DataBufPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Pmcxi.DataBuffer, 600 + 32 + i * Marshal.SizeOf(posInfo));

                    Marshal.StructureToPtr(minfo[i], Pmcxi.DataBufPtr, false);
                }


                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    Buffer.BlockCopy(Pmcxi.rcvBuffer, 8, rtnErrCode, 0, 4);
                    rtnCode = rtnErrCode[0];
                }
                else
                    rtnCode = -1;

                pinMinfo.Free();
            }
            return rtnCode;
        }

        /// <summary>
        /// Sends funcID at 8, the full length of xbotID at 12, mode at 16 and the raw ID array from
        /// 24. The buffer is 624 bytes, so 150 IDs fill it exactly (24 + 4*150 = 624). A longer
        /// array makes Buffer.BlockCopy throw ArgumentException, and a null one throws before
        /// anything is sent.
        /// </summary>
        public int RunFunction(int mode, int funcID, int[] xbotID)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                uint cmdNum = 0xc1a;
                uint dataLen = 600 + 16;
                uint rcvLen = 8 + 8 + 4;

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                Buffer.BlockCopy(BitConverter.GetBytes(funcID), 0, Pmcxi.DataBuffer, 8, 4);  //Copy Function ID
                Buffer.BlockCopy(BitConverter.GetBytes(xbotID.Count()), 0, Pmcxi.DataBuffer, 12, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(mode), 0, Pmcxi.DataBuffer, 16, 4);
                Buffer.BlockCopy(xbotID, 0, Pmcxi.DataBuffer, 24, 4 * xbotID.Length);

                if (Pmcxi.SendAndReceivePMCCmd( cmdNum,  dataLen,  rcvLen, false))
                {
                    // Reads the same return code at byte 8 directly with BitConverter instead of
                    // copying through a one-element array.
                    rtnCode = BitConverter.ToInt32(Pmcxi.rcvBuffer, 8);
                }
                else
                    rtnCode = -1;
            }

            return rtnCode;

        }


        /// <summary>
        /// Sends nParts at 8, then up to PMCXI116.MAXMOVER xbot IDs from 16 and the matching part
        /// types from 616. dataLen 1208 plus 8 gives 1216 bytes, so 150 part types end exactly at
        /// the buffer's end.
        /// </summary>
        public int LoadPartsToXbots(int nParts, int[] xbotID, int[] partType)
        {
            int rtnCode;
            lock (Pmcxi.PMCXILock)
            {
                //Initialize
                UInt32 cmdNum = 0xf00;
                UInt32 dataLen = 600*2 + 8;
                UInt32 rcvLen = 8 + 8 + 4;
                Int32[] rtnErrCode = new Int32[1];

                Pmcxi.DataBuffer = new byte[dataLen + 8];
                Buffer.BlockCopy(BitConverter.GetBytes(nParts), 0, Pmcxi.DataBuffer, 8, 4);

                int nAssign;
                // nParts is sent unchanged, but only nAssign entries are copied. A negative nParts
                // yields a negative byte count, so BlockCopy throws ArgumentOutOfRangeException;
                // either array shorter than nAssign makes it throw ArgumentException.
                if (nParts <= PMCXI116.MAXMOVER)
                    nAssign = nParts;
                else
                    nAssign = PMCXI116.MAXMOVER;
                Buffer.BlockCopy(xbotID, 0, Pmcxi.DataBuffer, 16, 4 * nAssign);
                Buffer.BlockCopy(partType, 0, Pmcxi.DataBuffer, 600 + 16, 4 * nAssign);

                if (Pmcxi.SendAndReceivePMCCmd(cmdNum, dataLen, rcvLen, false))
                {
                    rtnCode = BitConverter.ToInt32(Pmcxi.rcvBuffer, 8);
                }
                else
                    rtnCode = -1;

            }
            return rtnCode;
        }

    }
}
