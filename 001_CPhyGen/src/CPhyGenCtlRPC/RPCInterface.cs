/*
 * Turns typed calls into byte-buffer RPC requests and turns replies back into error and status
 * strings; it also holds the server-side remotable entry point and shared command and error codes.
 * RPCScript keeps one delegate that does the actual transport. Each RPCCmd, RPCQuery and VALTAVIK
 * method builds an argument buffer when there are arguments (through MyMarshal or a BinaryWriter),
 * hands it with a command code to that delegate, then decodes the reply with ParseResponse. The
 * delegate's integer result is returned unchanged, while a marshalling failure returns -1 and an
 * out-of-range VC returns -108, both without calling the delegate. RPCServerInterface forwards
 * each call to RPCServer.Callback along with the caller's client ID.
 */
using System;
using System.Text;
using System.IO;

namespace CPhyGenCtlRPC
{
    // RPC definitions
    //
    public class RPCScript
    {
        /// <summary>
        /// Transport contract: cmd selects the operation, args is the marshalled request (null when
        /// there are no arguments), resp receives the reply buffer that ParseResponse decodes, and
        /// the int result goes straight back to RPCScript's callers.
        /// </summary>
        public delegate int RPCCmdDelegate(int cmd, byte[] args, ref byte[] resp);
        public RPCCmdDelegate RPCCommand;

        /// <summary>
        /// The delegate is stored as given, with no null check.
        /// </summary>
        public RPCScript(RPCCmdDelegate rpcCommand)
        {
            this.RPCCommand = rpcCommand;
        }

        private void ParseResponse(byte[] resp, out string errMsg, out string statusMsg)
        {
            // Out strings must be assigned before they can be passed by ref, so both start empty;
            // whatever ParseArgs leaves in them is what callers see.
            errMsg = "";
            statusMsg = "";
            MyMarshal.ParseArgs(resp, ref errMsg, ref statusMsg);
        }

        /// <summary>
        /// Returns the byte count BinaryWriter.Write(string) produces: the ASCII byte count plus a
        /// 7-bit variable-length prefix, one byte per 7 bits of the count. A 100-byte string never
        /// enters the loop and gives 1 + 100 = 101; a 200-byte string has 200 &gt;= 0x80, adds one
        /// prefix byte and gives 2 + 200 = 202; an empty string takes 1.
        /// </summary>
        private static int StringFieldSize(string s)
        {
            int n = System.Text.Encoding.ASCII.GetByteCount(s);
            int prefix = 1;
            for (uint v = (uint)n; v >= 0x80; v >>= 7) prefix++;
            return prefix + n;
        }

        private void ParseResponse<T>(byte[] resp, out T respVal, out string errMsg, out string statusMsg)
        {
            errMsg = "";
            statusMsg = "";
            // respVal starts at default(T), null for reference types and zero for numbers, so that
            // is what remains if ParseArgs does not set it.
            respVal = default(T);
            MyMarshal.ParseArgs(resp, ref respVal, ref errMsg, ref statusMsg);
        }

        /// <summary>
        /// Sends a command with no arguments: args is null, and the reply is read only for its
        /// error and status strings.
        /// </summary>
        public int RPCCmd(int cmdCode, ref string errMsg, ref string statusMsg)
        {
            byte[] resp = null;
            int ret = this.RPCCommand(cmdCode, null, ref resp);
            this.ParseResponse(resp, out errMsg, out statusMsg);
            return ret;
        }

        public int RPCCmd<T1>(int cmdCode, T1 arg1, ref string errMsg, ref string statusMsg)
        {
            byte[] argBuf, resp = null;
            // A marshalling failure returns -1 before anything is sent and without touching errMsg
            // or statusMsg, so the caller's previous strings remain.
            if (MyMarshal.MarshalArgs(out argBuf, arg1) < 0)
            {
                return -1;
            }
            int ret = this.RPCCommand(cmdCode, argBuf, ref resp);
            this.ParseResponse(resp, out errMsg, out statusMsg);
            return ret;
        }

        /// <summary>
        /// Same sequence as the one-argument overload; the arguments are packed in the order given.
        /// </summary>
        public int RPCCmd<T1,T2>(int cmdCode, T1 arg1, T2 arg2, ref string errMsg, ref string statusMsg)
        {
            byte[] argBuf, resp = null;
            if(MyMarshal.MarshalArgs(out argBuf, arg1, arg2) < 0)
            {
                return -1;
            }
            int ret = this.RPCCommand(cmdCode, argBuf, ref resp);
            this.ParseResponse(resp, out errMsg, out statusMsg);
            return ret;
        }
        public int RPCCmd<T1, T2, T3>(int cmdCode, T1 arg1, T2 arg2, T3 arg3, ref string errMsg, ref string statusMsg)
        {
            byte[] argBuf, resp = null;
            if (MyMarshal.MarshalArgs(out argBuf, arg1, arg2, arg3) < 0)
            {
                return -1;
            }
            int ret = this.RPCCommand(cmdCode, argBuf, ref resp);
            this.ParseResponse(resp, out errMsg, out statusMsg);
            return ret;
        }
        public int RPCCmd<T1, T2, T3, T4>(int cmdCode, T1 arg1, T2 arg2, T3 arg3, T4 arg4, ref string errMsg, ref string statusMsg)
        {
            byte[] argBuf, resp = null;
            if (MyMarshal.MarshalArgs(out argBuf, arg1, arg2, arg3, arg4) < 0)
            {
                return -1;
            }
            int ret = this.RPCCommand(cmdCode, argBuf, ref resp);
            this.ParseResponse(resp, out errMsg, out statusMsg);
            return ret;
        }

        /// <summary>
        /// Reply-only query with no request arguments; the reply is decoded into a byte array as
        /// well as the two strings.
        /// </summary>
        private int RPCQuery<T1>(int cmdCode, ref byte[] respVal, ref string errMsg, ref string statusMsg)
        {
            byte[] resp = null;
            respVal = new byte[0];
            int ret = this.RPCCommand(cmdCode, null, ref resp);
            this.ParseResponse(resp, out respVal, out errMsg, out statusMsg);
            return ret;
        }

        // Query routines to RPC call via response value
        private int RPCQuery<T1, T2>(int cmdCode, T1 arg1, ref T2 respVal, ref string errMsg, ref string statusMsg)
        {
             byte[] argBuf, resp = null;
             if (MyMarshal.MarshalArgs(out argBuf, arg1) < 0)
            {
                return -1;
            }
            int ret = this.RPCCommand(cmdCode, argBuf, ref resp);
            this.ParseResponse(resp, out respVal, out errMsg, out statusMsg);
            return ret;
        }

        private int RPCQuery<T1, T2, T3>(int cmdCode, T1 arg1, T2 arg2, T3 respVal, ref string errMsg, ref string statusMsg)
        {
            byte[] argBuf, resp = null;
            if (MyMarshal.MarshalArgs(out argBuf, arg1, arg2) < 0)
            {
                return -1;
            }
            int ret = this.RPCCommand(cmdCode, argBuf, ref resp);
            this.ParseResponse(resp, out respVal, out errMsg, out statusMsg);
            return ret;
        }

        #region VALTAVIK command calls

        /// <summary>
        /// Sends one VALTAVIK command to the server's queue. The request layout is seven 4-byte ints,
        /// then fn as a length-prefixed ASCII string, then the raw data bytes with no length
        /// prefix. This layout must match what the server reads.
        /// </summary>
        public int VALTAVIKCmd(int cmdCode, int DCSCmdCode, bool BTA, int DTMode, int VC,
            int arg1, int arg2, int arg3, string fn, byte[] data, ref string errMsg, ref string statusMsg)
        {
            byte[] resp = null;
            // Only the short-command and long-packet data types, compared on the bits above the
            // low byte, carry a virtual channel; any other code passes through unchanged and VC is
            // ignored.
            if (((cmdCode & ~0xFF) == (int)VALTAVIKCommands.DataType.DT_SH_COMMANDS) ||
                ((cmdCode & ~0xFF) == (int)VALTAVIKCommands.DataType.DT_LONGCMD_PACKETS))
            {
                if ((VC < 0) || (VC > 3))
                {
                    errMsg = string.Format("VC out of range ({0})", VC);
                    // -108 returns with errMsg set but statusMsg left as the caller passed it, and
                    // nothing is sent.
                    return -108;
                }
                // VC goes into bits 6 and 7 of the low byte: VC = 2 gives 2 << 6 = 0x80, which is
                // OR-ed into cmdCode. The range check above rejects values the & 0x03 would
                // otherwise wrap into the field.
                cmdCode = (cmdCode | ((VC & 0x03) << 6));
            }
            // The arithmetic is 7 ints = 28 bytes, plus the length prefix, plus the fn bytes.
            // BinaryWriter uses a one-byte prefix only for strings shorter than 128 bytes; a
            // longer fn takes more prefix bytes.
            int len = 4 * sizeof(int) + sizeof(int) + sizeof(int) + sizeof(int) + StringFieldSize(fn);
            if (data != null) len += data.Length;
            try
            {
                // The buffer is sized exactly, and a MemoryStream over an existing array cannot
                // grow, so if more bytes are written than len allows the writer throws and the
                // catch below returns -1.
                byte[] argBuf = new byte[len];
                using (var stream = new MemoryStream(argBuf))
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII))
                {
                    writer.Write(cmdCode);
                    writer.Write(DCSCmdCode);
                    // BTA travels as a full 4-byte int, 1 or 0, which is why it counts among the
                    // seven ints.
                    writer.Write(BTA ? 1 : 0);
                    writer.Write(DTMode);
                    writer.Write(arg1);
                    writer.Write(arg2);
                    writer.Write(arg3);
                    writer.Write(fn);
                    if (data != null) writer.Write(data);
                }
                // Sent under the queue command code; the reply is decoded only for errMsg and
                // statusMsg.
                int ret = this.RPCCommand((int)RPCClientCmds.QUEUE_VALTAVIK_AND_PG_EMB_CMD, argBuf, ref resp);
                this.ParseResponse(resp, out errMsg, out statusMsg);
                return ret;
            }
            catch
            {
                // Any exception in sizing, writing, the RPC call or reply parsing ends here with
                // -1; errMsg and statusMsg keep the caller's values unless ParseResponse had
                // already started.
                return -1;
            }
        }
        // AddVALTAVIKCmd only adds to m_newSeqRam buffer in loader, as opposed to VALTAVIKCmd which tries to double-buffer
        // and immediately send command(s) to FPGA
        public int AddVALTAVIKCmd(string cmdName, int cmdCode, int DCSCmdCode, bool BTA, int DTMode, int VC,
            int arg1, int arg2, int arg3, string fn, byte[] data, ref string errMsg, ref string statusMsg)

        {
            byte[] resp = null;
            if (((cmdCode & ~0xFF) == (int)VALTAVIKCommands.DataType.DT_SH_COMMANDS) ||
                ((cmdCode & ~0xFF) == (int)VALTAVIKCommands.DataType.DT_LONGCMD_PACKETS))
            {
                if ((VC < 0) || (VC > 3))
                {
                    errMsg = string.Format("VC out of range ({0})", VC);
                    return -108;
                }
                cmdCode = (cmdCode | ((VC & 0x03) << 6));
            }
            // Same sizing as VALTAVIKCmd plus a second string field for cmdName; a 10-char cmdName
            // and a 20-char fn give 28 + 11 + 21 = 60 bytes before data.
            int len = 4 * sizeof(int) + sizeof(int) + sizeof(int) + sizeof(int) + StringFieldSize(fn) + StringFieldSize(cmdName);
            if (data != null) len += data.Length;
            try
            {
                byte[] argBuf = new byte[len];
                using (var stream = new MemoryStream(argBuf))
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII))
                {
                    // cmdName is written first, ahead of the ints, so this request layout differs
                    // from VALTAVIKCmd's and goes under a different command code.
                    writer.Write(cmdName);
                    writer.Write(cmdCode);
                    writer.Write(DCSCmdCode);
                    writer.Write(BTA ? 1 : 0);
                    writer.Write(DTMode);
                    writer.Write(arg1);
                    writer.Write(arg2);
                    writer.Write(arg3);
                    writer.Write(fn);
                    if (data != null) writer.Write(data);
                }
                int ret = this.RPCCommand((int)RPCClientCmds.ADD_TO_SEQRAM_AS_VALTAVIK_CMD, argBuf, ref resp);
                this.ParseResponse(resp, out errMsg, out statusMsg);
                return ret;
            }
            catch
            {
                return -1;
            }
        }
        public int ImpairedVALTAVIKCmd(int cmdCode, int DCSCmdCode, bool BTA, int DTMode, int VC,
            int arg1, int arg2, int arg3, int customPHCRC, int customCRC, int errByteOff, int errByteMask,
            string fn, byte[] data, ref string errMsg, ref string statusMsg)
        {
            byte[] resp = null;
            if (((cmdCode & ~0xFF) == (int)VALTAVIKCommands.DataType.DT_SH_COMMANDS) ||
                ((cmdCode & ~0xFF) == (int)VALTAVIKCommands.DataType.DT_LONGCMD_PACKETS))
            {
                if ((VC < 0) || (VC > 3))
                {
                    errMsg = string.Format("VC out of range ({0})", VC);
                    return -108;
                }
                cmdCode = (cmdCode | ((VC & 0x03) << 6));
            }
            // Eleven ints: 8 * 4 + 3 * 4 = 44 bytes, the seven VALTAVIKCmd ints plus the four
            // impairment fields, then fn and data.
            int len = 8*sizeof(int) + sizeof(int) + sizeof(int) + sizeof(int) + StringFieldSize(fn);
            if (data != null) len += data.Length;
            try
            {
                byte[] argBuf = new byte[len];
                using (var stream = new MemoryStream(argBuf))
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII))
                {
                    writer.Write(cmdCode);
                    writer.Write(DCSCmdCode);
                    writer.Write(BTA ? 1 : 0);
                    writer.Write(DTMode);
                    writer.Write(arg1);
                    writer.Write(arg2);
                    writer.Write(arg3);
                    // The four impairment values sit between arg3 and fn, so the fn string starts
                    // at byte 44 instead of 28.
                    writer.Write(customPHCRC);
                    writer.Write(customCRC);
                    writer.Write(errByteOff);
                    writer.Write(errByteMask);
                    writer.Write(fn);
                    if (data != null) writer.Write(data);
                }
                int ret = this.RPCCommand((int)RPCClientCmds.QUEUE_IMPAIRED_VALTAVIK_CMD, argBuf, ref resp);
                this.ParseResponse(resp, out errMsg, out statusMsg);
                return ret;
            }
            catch
            {
                return -1;
            }
        }
        #endregion
    }
    // RPCInterface class
    // A singleton instance of this class is passed between the client
    // This is the remotable class that the client side needs to communicate with
    public class RPCServerInterface : MarshalByRefObject
    {
        /// <summary>
        /// Every overload passes clientID and cmd through unchanged; this one and the next create a
        /// local reply buffer and discard it, so only the integer result reaches the caller.
        /// </summary>
        public int RPCCmd(int clientID, int cmd)
        {
            byte[] resp = null;
            return RPCServer.Callback(clientID, cmd, null, ref resp);
        }

        public int RPCCmd(int clientID, int cmd, byte[] args)
        {
            byte[] resp = null;
            return RPCServer.Callback(clientID, cmd, args, ref resp);
        }

        public int RPCCmd(int clientID, int cmd, byte[] args, ref byte[] resp)
        {
            // Only this overload gives the caller the reply buffer, through its ref parameter.
            return RPCServer.Callback(clientID, cmd, args, ref resp);
        }
    }

    public class RPCBaseCmds
    {
        /// <summary>
        /// In decimal these are 100001 and 100002.
        /// </summary>
        public const int ATTACH = 0x186a1;
        public const int DETACH = 0x186a2;
    }
    public class RPCBaseErrs
    {
        /// <summary>
        /// Consecutive codes from -100000 down to -100003; none equals the -1 or -108 that
        /// RPCScript returns locally.
        /// </summary>
        public const int RPC_FAILED = -100000;
        public const int RPC_NOT_LICENSED = -100001;
        public const int SERVER_BUSY = -100002;
        public const int NO_CALLBACK = -100003;
    }
}
