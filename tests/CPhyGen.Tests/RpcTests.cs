/*
 * Drives the program's RPC server from an RPCClient over loopback, sending one command for each
 * argument kind (none, int, string, float, bool, two ints, two strings, a long file name) and
 * checking the form state it changes, then the error codes the server gives for bad arguments. RPC
 * is enabled on a free port before the client connects, and the standard is set before the
 * named-command list is read and extended. The finally block puts back the standard, command list,
 * partition interval, skew delay and lane-2 default saved at the start.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using CPhyGen;
using CPhyGenCtlRPC;
using Xunit;
using static CPhyGen.Tests.UiDrive;

namespace CPhyGen.Tests
{
    public class RpcTests
    {
        static int FreePort()
        {
            // Port 0 lets the OS choose an unused loopback port; stopping the listener releases it
            // so SetRPCEnable can bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void ClientDrivesTheProgramThroughEachArgumentKind()
        {
            CPhyGenForm form = App.Form;
            int port = FreePort();
            int std = App.Ui(() => form.GetStandard());
            // Kept so the lane settings it holds can be checked and restored.
            CPhyTiming timing = Field<CPhyTiming>(form, "m_CPhyTiming");
            double interval = form.m_wmPartInterval, skew = timing.m_maxSkewDelay;
            bool lane2 = timing.m_default[2];
            // These stay null until the command list is read, so the finally block only restores
            // the list when it was saved.
            List<Cmd> list = null, saved = null;
            Action update = () => Call(form, "UpdateCmdNameCombo");
            RPCClient client = new RPCClient();
            try
            {
                Assert.Equal(0, App.Ui(() => form.SetRPCEnable(true, port)));
                Assert.True(form.GetRPCEnable());
                Assert.Equal(0, client.Connect(IPAddress.Loopback.ToString(), port));
                RPCScript rpc = new RPCScript(client.RPCCommand);
                string err = "", status = "";

                // int: the standard (a set command through UIGetRPCArgs returns the bytes parsed)
                Assert.True(0 <= rpc.RPCCmd(RPCCmds.SET_VALTAVIK_STANDARD, RPCDefs.STD_DSI, ref err, ref status));
                Assert.Equal(RPCDefs.STD_DSI, App.Ui(() => form.GetStandard()));
                list = Field<List<Cmd>>(form, "m_curCmdList");
                saved = new List<Cmd>(list);
                // Default commands are appended on the UI thread and the combo refreshed, so the
                // count below includes them.
                App.Ui(() => { list.AddRange(form.CmdListDefaultCallback()); update(); });
                // none: the named-command count
                Assert.Equal(list.Count, rpc.RPCCmd(RPCCmds.GET_NAMED_CMD_COUNT, ref err, ref status));
                // string: select a named command; an unknown one reports its error text
                string name = list[1].name;
                // Selecting list[1] by name must move the combo to index 1, so the list needs at
                // least two entries.
                Assert.True(0 <= rpc.RPCCmd(RPCCmds.SELECT_NAMED_CMD, name, ref err, ref status));
                Assert.Equal(1, App.Ui(() => Field<System.Windows.Forms.ComboBox>(form, "CmdNameCombo").SelectedIndex));
                Assert.Equal(ERR.m_BAD_RPC_ARGS, rpc.RPCCmd(RPCCmds.SELECT_NAMED_CMD, "no such cmd", ref err, ref status));
                Assert.Contains("no such cmd", err);
                // float: partition interval
                Assert.Equal(0, rpc.RPCCmd(RPCCmds.SET_WM_PARTITION_INTERVAL, 2.5f, ref err, ref status));
                Assert.Equal(2.5, form.m_wmPartInterval);
                // bool: lane delays on
                Assert.Equal(0, rpc.RPCCmd(RPCCmds.SET_ENABLE_LANE_DELAYS, true, ref err, ref status));
                Assert.Equal(1.5e-8, timing.m_maxSkewDelay);
                // two ints: lane 2 uses the lane-0 default
                Assert.Equal(0, rpc.RPCCmd(RPCCmds.SET_CPHY_LANE_DEFAULT, 2, 1, ref err, ref status));
                Assert.True(timing.m_default[2]);
                // the lane map needs the config dialog that START_EDIT_CONFIG opens
                Assert.Equal(-174, rpc.RPCCmd(RPCCmds.SET_LANE_MAP, 0x3210, ref err, ref status));
                // two strings: the second is checked (the DSC file's extension)
                Assert.Equal(-1, rpc.RPCCmd(RPCCmds.DSC_COMPRESS_FILE, "in.bmp", "out.txt", ref err, ref status));
                Assert.Contains(".DSC", err);
                // a file name of 128 bytes or more is sent whole
                string longFn = new string('f', 200) + ".bin";
                // The name read back is 200 'f' characters plus ".bin", 204 in all, so matching it
                // shows nothing was cut.
                Assert.Equal(0, rpc.AddVALTAVIKCmd("longFn", 0x0429, 0, false, 0, 0, 0, 0, 0, longFn, null, ref err, ref status));
                Assert.Equal(longFn, list.Find(c => c.name == "longFn").fileName);

                // argument errors as the server maps them
                Assert.Equal(ERR.m_UNDERFLOW_ERROR, rpc.RPCCmd(RPCCmds.DSC_COMPRESS_FILE, "in.bmp", ref err, ref status));
                // An int sent where a string name is expected is a format error, not an unknown
                // name.
                Assert.Equal(ERR.CMDFMTERR, rpc.RPCCmd(RPCCmds.SELECT_NAMED_CMD, 5, ref err, ref status));
                Assert.Equal(ERR.m_BAD_RPC_CMD, rpc.RPCCmd(99999, ref err, ref status));

                client.Disconnect();
                // With RPC disabled the connect below must fail with a negative result.
                Assert.Equal(0, App.Ui(() => form.SetRPCEnable(false)));
                Assert.False(form.GetRPCEnable());
                Assert.True(client.Connect(IPAddress.Loopback.ToString(), port) < 0);
                // The port was freed: RPC can be enabled on it again.
                Assert.Equal(0, App.Ui(() => form.SetRPCEnable(true, port)));
            }
            finally
            {
                // Runs again here so a failed assertion still closes the client.
                client.Disconnect();
                // Disabling releases the port enabled again at the end of the try block.
                App.Ui(() => form.SetRPCEnable(false));
                if (list != null)
                    App.Ui(() => { list.Clear(); list.AddRange(saved); update(); });
                App.Ui(() => form.SetStandard(std, true, false));
                form.m_wmPartInterval = interval;
                // Set through SetMaxSkewDelay to undo the change that enabling lane delays made.
                timing.SetMaxSkewDelay(skew);
                timing.m_default[2] = lane2;
            }
        }
    }
}
