/*
 * Runs the device jobs against the instrument reached through Connect(1234): connect and send, DUT
 * answers to BTA and read requests, flash programming and verify, and the licence checks. Each
 * test connects inside App.Ui, keeps its checks in a try and calls Disconnect in finally.
 */
using System;
using System.Windows.Forms;
using BelriTia;
using Xunit;
using static CPhyGen.Tests.UiDrive;

namespace CPhyGen.Tests
{
    /// <summary>
    /// Jobs that need the attached instrument (serial 1234 of the CyUSB stand-in). Each test
    /// connects as the UI does and disconnects at the end, so later tests run offline.
    /// </summary>
    public class DeviceTests
    {
        [Fact]
        public void ConnectSendAndDisconnect()
        {
            App.Ui(() =>
            {
                try
                {
                    // Connect returns 0 on success and records the serial in G.m_serNum; the
                    // device label shows serial and version.
                    Assert.Equal(0, App.Main.Connect(1234));
                    Assert.Equal(1234, G.m_serNum);
                    Assert.Equal("Ready.", App.Main.GetStatus());
                    var devLabel = Field<ToolStripStatusLabel>(App.Main, "devLabel");
                    Assert.Equal("1234 -- v2.10", devLabel.Text);

                    // the Send button with the form's current packet command
                    ((Button)App.Form.Controls.Find("SendButton", true)[0]).PerformClick();
                    Assert.StartsWith("Command sent", App.Main.GetStatus());
                    Assert.True(G.m_inst.IsPGRunning());
                    // the processor's go bit is set in the instrument, and it is not yet at its end
                    int ldrCtl = 0;
                    Assert.Equal(0, G.m_comm.GetReg(30, ref ldrCtl));
                    Assert.Equal(1, ldrCtl & 1);
                    Assert.False(G.m_inst.IsWaitingAtEnd());
                }
                finally
                {
                    App.Main.Disconnect();
                }
                // These checks sit outside the try, so they run only when the connected part
                // passed; after Disconnect the serial is 0 and the generator is stopped.
                Assert.Equal(0, G.m_serNum);
                Assert.False(G.m_inst.IsPGRunning());
            });
        }

        [Fact]
        public void DUTAnswersABTAAndAReadRequest()
        {
            CPhyGenForm f = App.Form;
            Cmd bta = AddCmd("dBta", "Send BTA"), wr = AddCmd("dWr", "DCS Short Write"), rd = AddCmd("dRd", "DCS Read Request");
            // Write and read use the same custom DCS definition and register B0h, so the read
            // returns the 5Ah just written.
            wr.dcsCmdDef = rd.dcsCmdDef = CmdDefs.m_DCSReadCmdDefList.Find(d => d.name == "Custom DCS Command");
            wr.argVals[1] = rd.argVals[1] = "B0h";
            wr.argVals[2] = "5Ah";
            rd.BTA = true;
            // The expected ECC is computed from the same three header bytes the response shows, so
            // no checksum value is written into the test.
            string ecc = VALTAVIKSupport.ComputeECC(new byte[] { 0x21, 0x5A, 0 }, 0).ToString("X2");
            try
            {
                App.Ui(() =>
                {
                    try
                    {
                        Assert.Equal(0, App.Main.Connect(1234));
                        // Each reply sends the command, refreshes the status, presses the DUT
                        // response button and returns the label text.
                        Func<Cmd, string> reply = c =>
                        {
                            Call(f, "SendCommand", c);
                            f.UpdateStatus();
                            Click(f, "GetDUTRespButton");
                            return Field<Label>(f, "DUTRespLabel").Text;
                        };
                        // a BTA alone: the DUT acknowledges (escape code 84h, marked by bit 8)
                        Assert.Equal("DUT Resp: 184h ", reply(bta));
                        Assert.True(G.m_inst.SawBTAAck());
                        // a register written, then read with BTA: a DCS short read response (LPDT 87h)
                        Call(f, "SendCommand", wr);
                        Assert.Equal("DUT Resp: 187h 21h 5Ah 00h " + ecc + "h ", reply(rd));
                    }
                    finally
                    {
                        App.Main.Disconnect();
                    }
                });
            }
            finally { RemoveCmds("dBta", "dWr", "dRd"); }
        }

        [Fact]
        public void FlashProgramAndVerify()
        {
            // The pattern i × 7 + (i >> 8) makes copies shifted by 256 bytes differ; byte 0x100 is
            // 1, not 0.
            byte[] image = new byte[0x3000];
            for (int i = 0; i < image.Length; i++)
                image[i] = (byte)(i * 7 + (i >> 8));
            App.Ui(() =>
            {
                try
                {
                    Assert.Equal(0, App.Main.Connect(1234));
                    PELNOFENComm comm = G.m_commSupport.m_pelnofenComm;
                    ProgState state = new ProgState();
                    // the firmware dialog's program and verify calls
                    Assert.Equal(0, comm.ProgramPLDFlash(3, image, image.Length, state));
                    Assert.Equal(ProgState.PS_DONE_SUCCESS, state.statusCode);
                    Assert.Equal(0, comm.VerifyPLDFlash(3, 3, image, image.Length, false, state, true));
                    Assert.Equal("Verify successful.", state.statusString);

                    image[0x1234] ^= 0x10;
                    // Flipping bit 4 of image offset 0x1234 gives one error at flash address 3 +
                    // 0x1234 = 0x1237, and VerifyPLDFlash returns 1.
                    Assert.Equal(1, comm.VerifyPLDFlash(3, 3, image, image.Length, false, state, true));
                    Assert.StartsWith("Verify completed with 1 errors (first address = 0x1237)", state.statusString);

                    // programming up to a block boundary leaves the next block alone
                    byte[] next = { 1, 2, 3, 4 };
                    // Four bytes are written at 0x20000, then 0x20000 − 3 bytes from address 3 end
                    // exactly at 0x20000 (3 + 0x1FFFD). The verify shows the first write survived.
                    Assert.Equal(0, comm.ProgramPLDFlash(0x20000, next, next.Length, state));
                    Assert.Equal(0, comm.ProgramPLDFlash(3, new byte[0x20000 - 3], 0x20000 - 3, state));
                    Assert.Equal(0, comm.VerifyPLDFlash(0x20000, 0x20000, next, next.Length, false, state, true));
                }
                finally
                {
                    App.Main.Disconnect();
                }
            });
        }

        [Fact]
        public void LicensedFeaturesRefusedWhileConnected()
        {
            App.Ui(() =>
            {
                try
                {
                    Assert.Equal(0, App.Main.Connect(1234));
                    // While connected, both checks return -6 and set ERR.m_errorMsg. The generator
                    // check with false still returns 0.
                    Assert.False(DSCCodec.IsLicensed());
                    Assert.Equal(-6, DSCCodec.CheckLicense());
                    Assert.Equal("Error: instrument is not licensed for DSC compression support", ERR.m_errorMsg);
                    Assert.Equal(-6, G.m_dsiToPG.CheckLicense(true));
                    Assert.Equal("Error: instrument is not licensed for CSI compression", ERR.m_errorMsg);
                    Assert.Equal(0, G.m_dsiToPG.CheckLicense(false));
                }
                finally
                {
                    App.Main.Disconnect();
                }
                // offline (serial 0) the licence passes; sending stays blocked there
                Assert.Equal(0, DSCCodec.CheckLicense());
            });
        }
    }
}
