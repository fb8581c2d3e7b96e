/*
 * Builds and sends pattern-generator commands from the form. SendCommand checks the form's state,
 * builds the argument list and packet bytes, sets up the instrument, then routes the command to
 * script processing, macro editing or playback, insertion, non-packet encoding through
 * EncodeNonPktCmd, video playback or plain packet playback. Errors pass through the shared ERR
 * code and message, which PSError writes and PrintError turns into status text. SendCommandToFile
 * reuses BuildArgList to write one packet as editable hex text. The remaining handlers keep the
 * command combos, argument defaults and option flags in step, using m_lock to silence nested
 * selection events and m_previousCmd with m_setupSinceLastCmd to allow restarts.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;



namespace CPhyGen
{
	partial class CPhyGenForm : Form
	{
		/********************************************************/
		private int EncodeNonPktCmd(Cmd cmd, ArgList argList, byte[] pkt, bool inMacro)
		{
			// Fills pkt with the fields of the non-packet command selected by
			// cmd.cmdDef.nonPktCmd, each field packed as a 32-bit value at a fixed byte offset.
			// Returns CD_PASS when done, including for indexes with no branch, which leave pkt
			// untouched. On a parse or range failure it returns the result of PSSilentError, so
			// the message is already on the status bar. argList must hold the named arguments that
			// each branch reads.
			int val = 0;
			double dval = 0;
			int period = 0;
			int lpVal = 0;
			int cnt = 0;
			int wordCnt = 0;
			int loopCnt = 0;
			string s;
			int index;

			index = cmd.cmdDef.nonPktCmd;
			if (index == DSIToPG.ENTER_ULPS)
			{
				// The lane mask goes at offset 0 as a whole 32-bit word, and no range check is
				// applied to it here.
				if (ParseIntRadixArg(argList, "LaneMask[3:0]", ref val) < 0)
					return PSSilentError(-1, String.Format("Can't parse argument: LaneMask[3:0]"));

				BelriTia.Util.PackInt32(pkt, 0, val);
			}

			else if (index == DSIToPG.TGR_DATA_SEQ || index == DSIToPG.TGR_SYM_SEQ ||
											index == DSIToPG.TGR_STATE_SEQ)
			{
				// TGR layout: loop count at offset 0, params byte count at offset 4, and param
				// bytes from offset 8.
				if (ParseIntRadixArg(argList, "LoopCnt", ref loopCnt) < 0)
					return PSSilentError(-1, String.Format("Can't parse argument: LoopCnt "));
				BelriTia.Util.PackInt32(pkt, 0, loopCnt);

				int byteIndex = 0;

				// Without a preloaded payload, the Params[] argument text is parsed straight into
				// pkt from offset 8. byteIndex is passed by reference from 0 and is then stored as
				// the byte count.
				if (cmd.payload == null)
				{
					string pStr = argList.FindArgValue("Params[]");

					if (G.m_dphyPkt.ParseParms(pStr, 8, ref pkt, ref byteIndex) < 0)
						return PSSilentError(ERR.m_errorCode, ERR.m_errorMsg);
				}

				else
				{
					// A preloaded payload must fit after the 8-byte prefix; with a 1024-byte pkt,
					// up to 1016 bytes are accepted.
					int maxLen = pkt.Length - 8;
					byteIndex = cmd.payload.Length;
					if (byteIndex > maxLen)
						return PSSilentError(-1, String.Format("TGR sequence length too long (max len = " + maxLen + " bytes."));

					Array.Copy(cmd.payload, 0, pkt, 8, byteIndex);
				}
				// Written for all three TGR kinds, before the kind-specific byte checks below.
				BelriTia.Util.PackInt32(pkt, 4, byteIndex);

				if (index == DSIToPG.TGR_DATA_SEQ)
				{
					// TGR data params are taken as pairs, so an odd byte count is rejected.
					if ((byteIndex & 1) != 0)
						return PSSilentError(-1, "Error: Params array must be an even number of bytes.");
				}
				else if (index == DSIToPG.TGR_SYM_SEQ)
				{
					// The checks scan the bytes already placed in pkt, so they apply equally to
					// parsed and preloaded params.
					for (int i = 0; i < byteIndex; i++)
					{
						// Each TGR symbol byte must be at most SSP_HI or exactly SKIP; the
						// message text gives the accepted set as 0-4 and 7.
						if (pkt[8 + i] > PhyGenPkt.DIGOUT_STATE_SSP_HI && pkt[8 + i] != PhyGenPkt.DIGOUT_STATE_SKIP)
							return PSSilentError(-1, String.Format("Unexpected Params byte {0} ({1}Expected 0-4, 7", i, pkt[8 + i]));
					}
				}
				else if (index == DSIToPG.TGR_STATE_SEQ)
				{
					// Same scan with a single upper bound; the index i in the message counts from
					// offset 8.
					for (int i = 0; i < byteIndex; i++)
					{
						// Each TGR state byte must not exceed DIGOUT_STATE_NONE; the message
						// text gives 0-7.
						if (pkt[8 + i] > PhyGenPkt.DIGOUT_STATE_NONE)
							return PSSilentError(-1, String.Format("Unexpected Params byte {0} ({1}Expected 0-7", i, pkt[8 + i]));
					}
				}

			}//TGR_DATA_SEQ or TGR_SYM_SEQ or TGR_STATE_SEQ

			else if (index == DSIToPG.PRBS9_SEQ)
			{
				// Four per-lane seeds go at offsets 0, 4, 8 and 12 (lane i at 4*i), read from the
				// arguments L0_Seed[15:0] through L3_Seed[15:0].
				for (int i = 0; i < 4; i++)
				{
					s = String.Format("L{0}_Seed[15:0]", i);
					if (ParseIntRadixArg(argList, s, ref cnt) < 0)
						return PSSilentError(-1, String.Format("Can't parse argument: " + s));

					BelriTia.Util.PackInt32(pkt, 4 * i, cnt);
				}

				// The word count follows the seeds at offset 16, which gives a 20-byte field
				// block.
				if (ParseIntRadixArg(argList, "WordCnt", ref wordCnt) < 0)
					return PSSilentError(-1, String.Format("Can't parse argument: WordCnt "));
				BelriTia.Util.PackInt32(pkt, 16, wordCnt);
			}

			else if (index == DSIToPG.PRBS11_SEQ)
			{
				// Same layout as PRBS9: seeds at 4*i and the word count at 16.
				for (int i = 0; i < 4; i++)
				{
					s = String.Format("L{0}_Seed[15:0]", i);
					if (ParseIntRadixArg(argList, s, ref cnt) < 0)
						return PSSilentError(-1, String.Format("Can't parse argument: " + s));

					BelriTia.Util.PackInt32(pkt, 4 * i, cnt);
				}
				if (ParseIntRadixArg(argList, "WordCnt", ref wordCnt) < 0)
					return PSSilentError(-1, String.Format("Can't parse argument: WordCnt "));
				BelriTia.Util.PackInt32(pkt, 16, wordCnt);
			}

			else if (index == DSIToPG.PRBS18_SEQ)
			{
				// PRBS18 seeds are 18 bits wide, unlike the 16-bit seeds of the PRBS9 and
				// PRBS11 commands; the layout is otherwise the same.
				for (int i = 0; i < 4; i++)
				{
					// Argument names here end in [17:0], so the argument list must carry the
					// 18-bit names for this command.
					s = String.Format("L{0}_Seed[17:0]", i);
					if (ParseIntRadixArg(argList, s, ref cnt) < 0)
						return PSSilentError(-1, String.Format("Can't parse argument: " + s));

					BelriTia.Util.PackInt32(pkt, 4 * i, cnt);
				}
				if (ParseIntRadixArg(argList, "WordCnt", ref wordCnt) < 0)
					return PSSilentError(-1, String.Format("Can't parse argument: WordCnt "));
				BelriTia.Util.PackInt32(pkt, 16, wordCnt);
			}
			else if (index == DSIToPG.FILE_COMMAND)
			{
				// The file command packet holds the file name's byte length at offset 0 and the bytes
				// themselves from offset 4.
				byte[] b = cmd.fileName.GetBytes();

				BelriTia.Util.PackInt32(pkt, 0, b.Length);
				Array.Copy(b, 0, pkt, 4, b.Length);
			}//FILE_COMMAND

			else if (index == DSIToPG.CUSTOM_ESCAPE_PKT)
			{
				// The command byte is packed as a full 32-bit word at offset 0, and nothing above
				// bit 7 is masked off here.
				if (ParseIntRadixArg(argList, "CmdByte[7:0]", ref val) < 0)
					return PSSilentError(-1, String.Format("Can't parse argument: CmdByte[7:0]"));

				BelriTia.Util.PackInt32(pkt, 0, val);
			}//CUSTOM_ESCAPE_PKT

			else if (index == DSIToPG.CMD_INSERTION_POINT || index == DSIToPG.ASSERT_TRIG || index == DSIToPG.LP_DELAY_UI ||
												index == DSIToPG.LP_DELAY || index == DSIToPG.LP_DELAY_TO_POS)
			{
				// p holds the delay in serial bit periods as a long, so the range test below runs
				// before the value is narrowed to int.
				long p = 0;

				if (index == DSIToPG.ASSERT_TRIG || index == DSIToPG.LP_DELAY_UI)
				{
					// UI delays scale by m_hsRepl; for example, a period of 100 with m_hsRepl 4
					// gives p = 400.
					if (ParseIntRadixArg(argList, DCSCmdDefs.DCSstrDelayUI, ref period, true) < 0)
						return PSSilentError(-1, String.Format("Can't parse argument: " + DCSCmdDefs.DCSstrDelayUI));

					p = period * m_inst.m_hsRepl;
				}

				else
				{
					// Microsecond delays convert through the serial bit rate: 1.0 us at 2.5e9
					// bits/s gives p = 2500, truncated toward zero by the cast.
					if (ParseDoubleArg(argList, DCSCmdDefs.DCSstrDelayUs, ref dval) < 0)
						return PSSilentError(-1, String.Format("Can't parse argument: " + DCSCmdDefs.DCSstrDelayUs));

					p = (long)(dval * 1e-6 * m_inst.m_serialBitRate);
				}

				// The range check comes first, so only values between CPHYGEN_PERIOD_MIN and
				// CPHYGEN_PERIOD_MAX reach the int cast below.
				if (p < PhyGenPkt.CPHYGEN_PERIOD_MIN || p > PhyGenPkt.CPHYGEN_PERIOD_MAX)
					return PSSilentError(-1, String.Format("Delay period out-of-range."));

				BelriTia.Util.PackInt32(pkt, 0, (int)p);

				// All five delay-type commands carry the LP value word at offset 4.
				if (ParseIntRadixArg(argList, DCSCmdDefs.DCSstrLPVal, ref lpVal, true) < 0)
					return PSSilentError(-1, String.Format("Can't parse argument: " + DCSCmdDefs.DCSstrLPVal));

				// Keeps the low 3 bits of each of the four nibbles of lpVal and packs them 3 bits
				// apart. For example, 0x1234 gives 4 | 3<<3 | 2<<6 | 1<<9 = 0x29C, and the default
				// 7777h gives 0xFFF.
				int val2 = 0;
				for (int i = 0; i < 4; i++)
					val2 |= ((lpVal >> 4 * i) & 0x7) << 3 * i;

				BelriTia.Util.PackInt32(pkt, 4, val2);

				if (index == DSIToPG.ASSERT_TRIG)
				{
					// The trigger action goes at offset 8 and must be 1 to 4; a parse failure and
					// an out-of-range value share one message.
					if (ParseIntRadixArg(argList, DCSCmdDefs.DCSstrTrigCmd, ref val) < 0 || val < 1 || val > 4)
						return PSSilentError(-1, String.Format("{0} must be 1 (low), 2 (high), 3 (toggle), or 4 (pulse)", DCSCmdDefs.DCSstrTrigCmd));

					BelriTia.Util.PackInt32(pkt, 8, val);
				}

				else if (index == DSIToPG.CMD_INSERTION_POINT)
				{
					// Only the insertion point carries the discard value at offset 8; the plain LP
					// delays stop at offset 4.
					if (ParseIntRadixArg(argList, DCSCmdDefs.DCSstrDiscard, ref val) < 0)
						return PSSilentError(-1, String.Format("Can't parse argument: " + DCSCmdDefs.DCSstrDiscard));

					BelriTia.Util.PackInt32(pkt, 8, val);
				}

			}//CMD_INSERTION_POINT or ASSERT_TRIG or LP_DELAY_UI or LP_DELAY or LP_DELAY_TO_POS

			else if (index == DSIToPG.WAIT_EXT_EVENT)
			{
				// Uses the same LP value packing as the delay commands, but places it at offset 0
				// because this command has no period field.
				if (ParseIntRadixArg(argList, DCSCmdDefs.DCSstrLPVal, ref lpVal, true) < 0)
					return PSSilentError(-1, String.Format("Can't parse argument: " + DCSCmdDefs.DCSstrLPVal));

				int val2 = 0;
				for (int i = 0; i < 4; i++)
					val2 |= ((lpVal >> 4 * i) & 0x7) << 3 * i;

				BelriTia.Util.PackInt32(pkt, 0, val2);
			}

			return PhyGenPkt.CD_PASS;
		}
		/********************************************************/
		private bool PrepareForRestart(out Cmd cmd)
		{
			// cmd receives a copy of the last sent command; callers use it only when this returns
			// true.
			cmd = new Cmd(m_previousCmd);

			// A restart reuses the previous command's bit rate and skips argument building. Any PG
			// setting change since the last send blocks it; the flag is cleared at the end of a
			// successful SendCommand.
			if (m_setupSinceLastCmd)
			{
				PSError(-170, "Error: can't restart since PG settings have changed.");
				return false;
			}

			if (m_previousCmd == null)
			{
				PSError(-170, "Error: there is no previous command to restart.");
				return false;
			}

			// Restarting is refused in macro-editing mode, where SendCommand would add to the
			// macro rather than send.
			if (m_macro)
			{
				PSError(-170, "Error: can't restart while editing macro.");
				return false;
			}

			return true;
		}
		/********************************************************/
		public void ShowGUIOptionsDlg()
		{
			// The dialog starts from the current four suppression and ask flags. They are copied
			// back only when it reports m_changed, so closing it unchanged keeps the form's
			// values.
			GUIOptionsDlg dlg = new GUIOptionsDlg(m_suppressDiscardCmdMsg, m_suppressStopPGMsg,
												m_suppressDiscardTimingMsg, m_dontAskForMacroCompCmdNames);
			dlg.ShowDialog();

			if (dlg.m_changed)
			{
				m_suppressDiscardCmdMsg = dlg.SuppressDiscardCmdMsg;
				m_suppressDiscardTimingMsg = dlg.SuppressDiscardTimingMsg;
				m_suppressStopPGMsg = dlg.SuppressStopPGMsg;
				m_dontAskForMacroCompCmdNames = dlg.DontAskForCompCmdNames;
			}
		}//END: ShowGUIOptionsDlg()
		/********************************************************/
		private void PrintStartSendingStatus(Cmd cmd, bool insertPkt)
		{
			// A non-null macroList marks a macro; insertPkt only changes the verb for single
			// commands.
			if (cmd.macroList != null)
				G.mainFrm.Status(String.Format("Sending macro ({0})...", cmd.name));

			else
			{
				string verb = insertPkt ? "Inserting" : "Sending";
				G.mainFrm.Status(String.Format(verb + " command ({0})...", cmd.name));
			}
		}//END: PrintStartSendingStatus()
		/********************************************************/
		private void PrintDoneSendingStatus(Cmd cmd, bool needInsert)
		{
			if (cmd.macroList != null)
				G.mainFrm.Status(String.Format("Macro sent ({0}).", cmd.name));

			else if (needInsert)
			{
				// For insertions the instrument is asked whether the insert has happened. CD_PASS
				// reports it as inserted, and any other result reports it as still scheduled.
				if ((m_dsiToPG.CheckForInsertion(false, DEVICE_DSI.DEVICE_INSERT_POTENTIALLY_PENDING)) == PhyGenPkt.CD_PASS)
					G.mainFrm.Status(String.Format("Command inserted ({0}).", cmd.name));
				else
					G.mainFrm.Status(String.Format("Command scheduled for insertion ({0}).", cmd.name));

			}//needInsert

			else
				G.mainFrm.Status(String.Format("Command sent ({0}).", cmd.name));

		}//END: PrintDoneSendingStatus()
		/********************************************************/
		public bool OkayToClose()
		{
			// Picks the prompt from the modified flags. A button configuration change (m_modified)
			// comes first, and its prompt also names the command or macro when m_cmdModified is
			// set. With nothing changed and no macro open, no prompt is needed.
			string confirmMsg = "";
			bool okToDiscard = true;

			if (m_modified)
			{
				if (m_cmdModified)
				{
					if (m_macro)
						confirmMsg = "Discard current macro definition and button configuration?";
					else
						confirmMsg = "Discard current command definition and button configuration?";
				}

				else
					confirmMsg = "Discard current button configuration?";
			}

			else if (m_macro)
				confirmMsg = "Discard current macro definition?";

			else if (m_cmdModified)
				confirmMsg = "Discard current command definition?";

			else
				okToDiscard = false;

			// Returns false only when a prompt applies, prompts are not suppressed, and the user
			// answers No; with suppression, closing proceeds without asking.
			if (okToDiscard && (!m_suppressDiscardCmdMsg && (!MsgBox.YesNo(confirmMsg, "Warning"))))
				return false;

			return true;
		}
		/********************************************************/
		public bool OkToOutputCmdToFile(ref Cmd cmd, bool verbose)
		{
			// Checks run in order and stop at the first failure: licensed connection, a resolvable
			// command, then each command kind rejected below. verbose controls only the message
			// boxes; the result is the same either way.
			if (m_dsiToPG.CheckLicense(false) < 0)
			{
				if (verbose)
					MsgBox.OK("Error sending command to file: not connected to licensed instrument", "Error", MsgBoxExFlags.Warning);

				return false;
			}

			// A null cmd is filled from the form's controls, and because cmd is passed by ref the
			// caller receives it. A failure here returns false without a message box.
			if (cmd == null && GetCurrentCommandFromControls(ref cmd) < 0)
				return false;

			if (cmd == null || cmd.cmdDef == null)
			{
				if (verbose)
					MsgBox.OK("Error sending command to file: command is null.", "Error", MsgBoxExFlags.Warning);

				return false;
			}

			if (cmd.cmdDef.cmdCode == CmdDefs.CMD_VALTAVIK_SIGNAL)
			{
				if (verbose)
					MsgBox.OK("Error: DPhy signalling commands cannot be sent to files", "Error", MsgBoxExFlags.Warning);

				return false;
			}

			if (cmd.cmdDef.cmdCode == CmdDefs.CMD_RUN_SCRIPT)
			{
				if (verbose)
					MsgBox.OK("Error: RPC script commands cannot be sent to files", "Error", MsgBoxExFlags.Warning);

				return false;
			}

			if ((m_macro || cmd.macroList != null))
			{
				if (verbose)
					MsgBox.OK("Error: macro commands cannot be sent to files", "Error", MsgBoxExFlags.Warning);

				return false;
			}

			if (G.m_dphyPkt.IsVideoCmd(cmd, m_standard))
			{
				if (verbose)
					MsgBox.OK("Error: video commands cannot be sent to files", "Error", MsgBoxExFlags.Warning);

				return false;
			}

			return true;

		}//END: OkToOutputCmdToFile()
		/*********************************************************/
		public void SendCommandToFile(Cmd cmd, string fn)
		{
			// errMsg serves both for error text and as the buffer for each line of hex output.
			string errMsg = "";
			byte[] pkt = null;
			List<int> lenList = new List<int>();
			int pktLen = 0;

			UpdateStatusMsg();

			// This check also resolves cmd from the controls when it is null, so cmd is non-null
			// past this point.
			if (!OkToOutputCmdToFile(ref cmd, verbose: true))
				return;

			// BuildArgList's outcome is judged through ERR.m_errorCode, so any stale code is
			// cleared before the call.
			ERR.m_errorCode = 0;
			ERR.m_errorMsg = "";

			BuildArgList(cmd, ref pkt, ref lenList, ref pktLen);
			if (ERR.m_errorCode < 0)
			{
				// Oversized write-memory commands get their own message; all other build failures
				// go through PrintError.
				if (cmd.IsWriteMemCmd(m_standard) && ERR.m_errorCode == ERR.STATUS_LONG_PKT_TOO_LONG)
				{
					errMsg = "Error: DCS write memory commands requiring partitioning (i.e. having payload greater than " +
								"64000 bytes) cannot be sent to files";

					MsgBox.OK(errMsg, "Error", MsgBoxExFlags.Warning);
					return;
				}

				PrintError(ERR.m_errorCode, false);
				return;
			}


			// Every line below is appended, so an existing file is deleted first to start from
			// empty output.
			if (File.Exists(fn))
				File.Delete(fn);


			/* print header comments to file */
			BelriTia.FileIO.FileAppendString(fn, "// This file was generated by the PGRemote application with the", writeAlways: true);
			BelriTia.FileIO.FileAppendString(fn, "// \"Output Cmd To File\" menu option (File menu).  The format of", writeAlways: true);
			BelriTia.FileIO.FileAppendString(fn, "// this file is such that it can subsequently be modified and", writeAlways: true);
			BelriTia.FileIO.FileAppendString(fn, "// then used as the Data File Name argument to the File Command ", writeAlways: true);
			BelriTia.FileIO.FileAppendString(fn, "// to send it to VALTAVIK hardware.  This method would be used, for", writeAlways: true);
			BelriTia.FileIO.FileAppendString(fn, "// example, to insert bit errors in the PH, payload, or CRC", writeAlways: true);
			BelriTia.FileIO.FileAppendString(fn, "// bytes of the packet.  Note all bytes are hexadecimal.", writeAlways: true);
			BelriTia.FileIO.FileAppendString(fn, "//", writeAlways: true);

			BelriTia.FileIO.FileAppendString(fn, "#ASCII", writeAlways: true);
			BelriTia.FileIO.FileAppendString(fn, " ", writeAlways: true);


			/* write header bytes to file */
			BelriTia.FileIO.FileAppendString(fn, "// Header bytes", writeAlways: true);
			errMsg = "";
			// The first four bytes of pkt form the header line, each written as two uppercase hex
			// digits followed by a space.
			for (int i = 0; i < 4; i++)
				errMsg += pkt[i].ToString("X2") + " ";

			BelriTia.FileIO.FileAppendString(fn, errMsg, writeAlways: true);

			/* write payload bytes to file */
			if (pktLen > 4)
			{
				// The payload length excludes the 4 header bytes and the 2 trailing CRC bytes. For
				// example, pktLen 26 gives 20 payload bytes at pkt[4..23], with the CRC at pkt[24]
				// and pkt[25].
				int payloadLen = pktLen - 6;
				int index = 4;
				int chunkCnt = 0;

				BelriTia.FileIO.FileAppendString(fn, " ", writeAlways: true);

				while (payloadLen > 0)
				{
					// The payload is written ten bytes per line, with an offset comment before
					// every tenth line. The offset is computed before chunkCnt is incremented, so
					// the labels read 0, 100, 200 and so on.
					if (chunkCnt % 10 == 0)
					{
						BelriTia.FileIO.FileAppendString(fn, " ", writeAlways: true);
						BelriTia.FileIO.FileAppendString(fn, "// Payload bytes (offset = " + 10 * chunkCnt + ")", writeAlways: true);
					}
					chunkCnt++;

					errMsg = "";
					for (int i = 0; i < 10; i++)
					{
						errMsg += pkt[index++].ToString("X2") + " ";
						// Stops mid-line when the payload runs out, which leaves index on the
						// first CRC byte.
						if (--payloadLen == 0)
							break;
					}
					BelriTia.FileIO.FileAppendString(fn, errMsg, writeAlways: true);
				}

				// write CRC bytes to file 
				BelriTia.FileIO.FileAppendString(fn, " ", writeAlways: true);
				BelriTia.FileIO.FileAppendString(fn, "// CRC bytes", writeAlways: true);
				errMsg = pkt[index++].ToString("X2") + " ";
				errMsg += pkt[index++].ToString("X2") + " ";
				BelriTia.FileIO.FileAppendString(fn, errMsg, writeAlways: true);

				// Drops the packet buffer reference before forcing a collection, as SendCommand's
				// finally block also does.
				pkt = null;
				GC.Collect();

				// Posted only inside the pktLen > 4 branch; a header-only packet ends the file
				// after its header line with no status change.
				G.mainFrm.Status("Command sent to file.");
			}
		}
		/********************************************************/
		public bool GetOption(int option)
		{
			// Maps an RPC option id to the form's current flag, and ids not listed return false.
			// The one-chunk-per-packet option is read from the DSC configuration rather than from
			// a form field.
			if (RPCDefs.OPT_LOOP_COMMANDS == option)
				return m_loop;

			else if (RPCDefs.OPT_ENABLE_HOLD_LAST_SYMBOL_TEST_MODE == option)
				return m_enableHoldLastSymbolTestMode;

			else if (RPCDefs.OPT_WAIT_ON_EXT_EVENT_TO_START == option)
				return m_runPGOnExtEvt;

			else if (RPCDefs.OPT_DISABLE_EVENT_TIMEOUT == option)
				return m_disableEventTimeout;

			else if (RPCDefs.OPT_ENABLE_CMD_INSERTION == option)
				return m_insertOK;

			else if (RPCDefs.OPT_ENABLE_VIDEO_MODE_IN_MACROS == option)
				return m_enableVideoModeInMacro;

			else if (RPCDefs.OPT_SEND_SINGLE_PKT_PER_HS_BURST == option)
				return m_singlePktPerHSBurst;

			else if (RPCDefs.OPT_ALLOW_IMAGE_RESCALING == option)
				return m_allowImageRescaling;

			else if (RPCDefs.OPT_SEND_PPS_WITH_COMPRESSED_VIDEO == option)
				return m_autoSendPPS;

			else if (RPCDefs.OPT_ENABLE_DSI_SCRAMBLING == option)
				return m_scramble;

			else if (RPCDefs.OPT_ENABLE_EOT_PKTS == option)
				return m_enableEoTp;

			else if (RPCDefs.OPT_ALWAYS_USE_PREDICTOR1_FOR_COMPRESSION == option)
				return m_compressExceptionUsePred1;

			else if (RPCDefs.OPT_ENCODE_RAW_FORMAT_AS_BAYER == option)
				return m_rawIsBayer;

			else if (RPCDefs.OPT_ENABLE_WM_PARTITIONING == option)
				return m_wmPartEnable;

			else if (RPCDefs.OPT_WM_QUANTIZE_TO_LINE_LENGTH_MULTIPLE == option)
				return m_wmQuantToLineLenMultiple;

			else if (OPT_ONE_CHUNK_PER_PACKET == option)
				return m_DSCConfig.oneChunkPerPacket;

			else
				return false;
		}
		/********************************************************/
		void SendCommand(Cmd cmd)
		{
			// These shorthand overloads pass the current loop setting (first form only) and set
			// the insertion and send-button flags to false.
			SendCommand(cmd, false, m_loop, false, false);
		}
		void SendCommand(Cmd cmd, bool restart, bool loop)
		{
			SendCommand(cmd, restart, loop, false, false);
		}
		void SendCommand(Cmd cmd, bool restart, bool loop, bool insertUsingHostMode, bool srcIsSendButton)
		{
			// Send flow: reset the abort and error state, handle restart, scripts and macro
			// editing, and check the connection and busy flag. Inside try it then builds
			// arguments, sets up the instrument and dispatches to one play path. The finally block
			// restores the controls on every exit from the try, early returns included.
			int rc = 0;
			int frameIndex = -1;
			byte[] pkt = null;
			List<int> lenList = new List<int>();
			int pktLen = 0;
			int pktType = 0;
			int vc = 0;
			bool needInsert = false;
			bool cmdIsLPMode = false;
			ArgList argList = null;
			double hsBitRate = 0;
			bool isVideo = false;

			UpdateStatusMsg();

			// The abort flag is cleared so that an earlier PG Abort does not cancel this send.
			m_dsiToPG.SetAbort(false);
			ERR.m_errorCode = 0;
			ERR.m_errorMsg = "";

			// On restart, cmd is replaced by a copy of the last sent command; a refused restart
			// has already posted its error.
			if (restart && !PrepareForRestart(out cmd))
				return;

			if (cmd == null)
				return;

			// Script commands are recorded, then run with m_scriptNestLevel raised. The
			// ScriptWriteCmd call further down runs only while that level is 0.
			if (cmd.cmdDef != null && cmd.cmdDef.cmdCode == CmdDefs.CMD_RUN_SCRIPT)
			{
				rc = ScriptWriteCmd(cmd);

				if (rc < 0)
					return;

				m_scriptNestLevel++;
				rc = ProcessRPCScript(cmd.fileName, true);

				// A negative rc is still reported as complete when the ERR code is non-negative;
				// only an abort or a negative ERR code changes the message.
				if (rc < 0)
				{
					if (ERR.m_errorCode == ERR.STATUS_ABORTED)
						G.mainFrm.Status("Script aborted.");

					else if (ERR.m_errorCode < 0)
						MsgBox.OK(ERR.m_errorMsg, "Error", MsgBoxExFlags.Warning);

					else
						G.mainFrm.Status("Script complete.");

				}//rc<0

				else
					G.mainFrm.Status("Script complete.");

				m_scriptNestLevel--;

				return;

			}//cmdCode == CMD_RUN_SCRIPT


			// While a macro is being edited, sending adds the command to the macro instead of
			// reaching the instrument, so none of the connection checks below apply.
			if (m_macro)
			{
				// The name prompt appears only for edited commands sent from the Send button. The
				// DCS command name, when present, is the suggested default.
				if (m_cmdModified & srcIsSendButton)
				{
					if (!m_dontAskForMacroCompCmdNames)
					{
						string tstr = cmd.cmdDef.name;
						if (cmd.dcsCmdDef != null)
							tstr = cmd.dcsCmdDef.name;

						CustomControls.TextFieldEntry dlg = new CustomControls.TextFieldEntry("Name Dialog", "Enter component command name:", "Cmd Name",
										CustomControls.TextFieldEntry.ENTRY_FIELD_STRING, tstr);
						dlg.ShowDialog(this);

						if (dlg.m_changed)
							cmd.name = (string)dlg.m_value;

					}//!m_dontAskForMacroCompCmdNames

					else
						cmd.name = cmd.cmdDef.name;

				}//m_cmdModified & srcIsSendButton

				CtlTabControl.SelectedTab = MacroPage;
				AddMacroCmd(cmd);

				return;

			}//m_macro

			// A serial number of 0 is treated as no connected instrument.
			if (G.m_serNum == 0)
			{
				PSError(ERR.STATUS_NO_DEVICE, "No instrument connected.");
				return;

			}//m_serNum == 0

			if (m_errorConnection)
			{
				PSError(-1, "Sending commands is disabled because of connection error.  Please reconnect to instrument.");
				return;

			}//m_errorConnection

			// m_sendingCmd guards against re-entry while a send is running. It is set just before
			// the try, so the finally always clears it.
			if (m_sendingCmd)
			{
				PSError(ERR.STATUS_INST_BUSY, "Error: command already in progress...click PG Abort button to cancel.");
				return;

			}//m_sendingCmd

			m_sendingCmd = true;

			try
			{
				if (!restart)
				{
					// frameIndex starts at -1; a result of 0 or more selects the video path and
					// sets isVideo below.
					G.m_dphyPkt.GetVideoFormat(cmd, m_standard, m_rawIsBayer, ref frameIndex);

					// Macros, video and write-memory commands are built later by their own paths,
					// so only the base argument list is made here. Other commands get their packet
					// bytes and lengths from BuildArgList now.
					if (cmd.macroList != null || frameIndex >= 0 || cmd.IsWriteMemCmd(m_standard))
						argList = BuildBaseCmdArgList(cmd);

					else
					{
						G.mainFrm.Status("Building command arguments...");
						argList = BuildArgList(cmd, ref pkt, ref lenList, ref pktLen);

						if (ERR.m_errorCode < 0)
						{
							PrintError(ERR.m_errorCode, false);
							return;
						}

					}//else

				}//!restart

				EnableAllControlsAndAbort(false, m_runningScript);
				m_dsiToPG.SetNotify(UpdateStatus);

				bool tryInsert = false;

				// On restart nothing was rebuilt, so the bit rate and video flag come from the
				// last successful send, and tryInsert stays false.
				if (restart)
				{
					hsBitRate = m_previousCmdHSBitRate;
					isVideo = m_previousCmdIsVideo;
				}

				else
				{
					rc = GetHSSymRateForCmd(cmd, false, ref hsBitRate);
					if (rc < 0)
					{
						PrintError(ERR.m_errorCode, false, true);
						return;
					}

					isVideo = frameIndex >= 0;
					// Insertion is attempted only when it is enabled, host mode is off and the
					// command is not video. SetupInst then decides, through needInsert, whether
					// insertion actually happens.
					tryInsert = m_insertOK && !insertUsingHostMode && !isVideo;
				}

				rc = SetupInst(m_needSetupPG, !restart, tryInsert, hsBitRate, m_lpClkFreq, false, ref needInsert);
				if (rc < 0)
					return;

				PrintStartSendingStatus(cmd, needInsert);

				// Only top-level sends are recorded; while ProcessRPCScript runs, the level is
				// above zero.
				if (m_scriptNestLevel == 0)
				{
					rc = ScriptWriteCmd(cmd);
					if (rc < 0)
						return;
				}

				// A restart calls EndAndRunProgram instead of building anything new.
				if (restart)
					rc = m_dsiToPG.EndAndRunProgram(true, 0);

				else if (cmd.macroList != null || cmd.IsWriteMemCmd(m_standard))
				{
					if (cmd.IsWriteMemCmd(m_standard))
					{
						//have to create a macroList since the write mem cmd is implemented as such
						Cmd macroCmd = new Cmd();
						macroCmd.macroList = new List<Cmd>();
						macroCmd.macroList.Add(cmd);
						macroCmd.name = "Write Memory";
						cmd = macroCmd;
					}

					if (needInsert)
					{
						// For insertion the macro is built from entry 0 through its count, then
						// sent as an insert block; a failure at either step goes to
						// PrintMacroError.
						rc = BuildMacro(cmd, 0, cmd.macroList.Count, false, true, 0);
						if (rc < 0)
						{
							PrintMacroError(cmd, rc);
							return;
						}

						rc = m_dsiToPG.DefineAndSendInsertBlock(false, false);
						if (rc < 0)
						{
							PrintMacroError(cmd, rc);
							return;
						}
					}//needInsert

					else
					{
						// Without insertion the macro is played with the loop flag; a failure
						// returns here without calling PrintError.
						rc = PlayMacro(cmd, loop);
						if (rc < 0)
							return;
					}
				}//macroList

				// Encode nonpkt command
				else if (cmd.cmdDef.cmdCode == CmdDefs.CMD_VALTAVIK_SIGNAL)
				{
					// The non-packet fields are encoded into the pkt buffer that BuildArgList
					// filled; pktLen and lenList are passed on unchanged.
					rc = EncodeNonPktCmd(cmd, argList, pkt, inMacro: false);
					if (rc < 0)
						return;

					// The non-packet index is passed in place of a packet data type, with virtual
					// channel 0.
					rc = m_dsiToPG.PlayPkt(cmd.cmdDef.nonPktCmd, 0, cmd.BTA, pkt, lenList, pktLen, loop, needInsert,
										insertUsingHostMode);
				}//CMD_VALTAVIK_SIGNAL

				else if (frameIndex >= 0)
				{
					FrameData[] data = null;

					rc = BuildFrameData(cmd, argList, frameIndex, ref data);

					if (rc < 0)
					{
						PSError(ERR.m_errorCode, ERR.m_errorMsg);
						return;
					}

					// Clearing the message lets PrintError fall back to its fixed messages for
					// known codes if playback fails.
					ERR.m_errorMsg = "";
					rc = m_dsiToPG.PlayVideo(m_frameTiming, data, m_dupFrameCnt);
				}//frameIndex >= 0

				else // Normal packet path
				{
					pktType = CmdPktDataType(cmd);
					vc = 0;
					// Only short packets with a parameter take the virtual channel, from the top
					// two bits of the first byte; 0x45 gives vc 1.
					if (pktType == PhyGenPkt.RGT_CMD_DT_SHORT_W_PARM)
						vc = pkt[0] >> 6;

					ERR.m_errorMsg = "";
					rc = m_dsiToPG.PlayPkt(pktType, vc, cmd.BTA, pkt, lenList, pktLen, loop, needInsert, insertUsingHostMode);
				}

				// An abort code also aborts the instrument before the error is printed.
				if (rc < 0)
				{
					if (rc == ERR.STATUS_ABORTED)
						m_inst.Abort();

					PrintError(rc, cmdIsLPMode, true); return;
				}

				PrintDoneSendingStatus(cmd, needInsert);

				// Only completed sends, not insertions, update the displayed rate and become the
				// restart target. The rate is scaled by 1e-6, so 1.5e9 displays as 1500.00.
				if (!needInsert)
				{
					HSBitRateTextBox.Text = (hsBitRate * 1e-6).ToString("F2");
					// The rate box is enabled only after a non-video send.
					m_hsBitRateTextBoxEnable = (isVideo) ? false : true;

					m_previousCmd = new Cmd(cmd);
					m_previousCmdIsVideo = isVideo;
					m_previousCmdHSBitRate = hsBitRate;
				}

				// Cleared after every successful send, insertions included, which lets
				// PrepareForRestart accept the next restart.
				m_setupSinceLastCmd = false;

			}//try
			finally
			{
				// Runs on every exit from the try, including the early error returns: it clears
				// the busy flag, re-enables the controls, refreshes the status and releases the
				// packet buffer.
				m_sendingCmd = false;
				EnableAllControlsAndAbort(true, true);
				statusTimerTick(null, null);
				pkt = null;
				GC.Collect();
			}

		}//END SendCommand()
		/********************************************************/
		int PSSilentError(int errCode, string errMsg)
		{
			// Records and posts the error, but returns STATUS_NO_ERROR_PRINT instead of errCode. A
			// later PrintError given that result then returns without posting a second message.
			PSError(errCode, errMsg);
			return ERR.STATUS_NO_ERROR_PRINT;
		}
		/********************************************************/
		int PSError(int errCode, string errMsg)
		{
			return PSError(errCode, errMsg, silent: false);
		}
		/********************************************************/
		int PSError(int errCode, string errMsg, bool silent)
		{
			// Every error passes through the shared ERR fields, which later code such as
			// PrintError reads.
			ERR.m_errorCode = errCode;
			ERR.m_errorMsg = errMsg;

			// silent suppresses only the status message; ERR is updated either way.
			if (!silent && ERR.m_errorCode != ERR.STATUS_NO_ERROR_PRINT)
				G.mainFrm.Status(ERR.m_errorMsg);

			return errCode;
		}
		/********************************************************/
		void PrintError(int rc, bool burstMode)
		{
			PrintError(rc, burstMode, false);
		}
		/********************************************************/
		void PrintError(int rc, bool burstMode, bool customMessage)
		{
			// ERR.m_errorCode is set to rc even when nothing is printed. Branch order matters: a
			// custom message wins, then the fixed messages for known codes, then a -1 with a
			// stored message, then a generic message for any other negative code. Non-negative
			// codes print nothing.
			ERR.m_errorCode = rc;

			if (rc == ERR.STATUS_NO_ERROR_PRINT)
				return;

			if (customMessage && ERR.m_errorMsg != "")
				PSError(rc, ERR.m_errorMsg);

			else if (rc == ERR.STATUS_ABORTED)
				PSError(rc, "Command Aborted.");

			else if (rc == ERR.STATUS_BTA_TIMEOUT)
				PSError(rc, "Error: timed out waiting for BTA response.");

			else if (rc == ERR.STATUS_DSI_RUNNING)
				PSError(rc, String.Format("Error: PG is running"));

			else if (rc == ERR.STATUS_VIDEO_INVALID_ACTIVE_PIXEL_CNT)
				PSError(rc, String.Format("Error: Invalid active pixel count for frame format"));

			else if (rc == ERR.STATUS_LONG_PKT_TOO_LONG)
				PSError(rc, String.Format("Error: packet length is too long (must be less than 64 KB)"));

			else if (rc == ERR.STATUS_PG_BUFFER_OVFL)
				PSError(rc, String.Format("Error: command buffer full -- too many PG vectors required "));

			else if (rc == ERR.STATUS_FILE_OPEN_FAILED)
				PSError(rc, String.Format("Error: can't open file"));

			else if (rc == ERR.STATUS_FILE_TOO_SHORT)
				PSError(rc, String.Format("Error: file too short"));

			else if (rc == ERR.STATUS_SPLIT_VIDEO_INTO_PKTS_FAILED)
				PSError(rc, String.Format("Error: can't parse file command into component packets"));

			else if (rc == -1 && ERR.m_errorMsg != "")
				PSError(rc, ERR.m_errorMsg);

			else if (rc < 0)
			{
				string s = "";

				// s receives a name for rc from ERR, which is shown in parentheses after the
				// number.
				BelriTia.Util.FindIntFieldNameInClass(new ERR(), rc, ref s);
				PSError(rc, String.Format("Error {0} ({1}) sending command to instrument.", rc, s));
			}


		}//END: PrintError()
		/********************************************************/
		int GetCurrentCommandFromControls(ref Cmd cmd)
		{
			// An unedited combo selection is sent as a duplicate of that entry. Otherwise the
			// command is rebuilt from the controls, and a negative result from ExtractCmd signals
			// failure.
			if (CmdNameCombo.SelectedIndex >= 0 && !m_cmdModified)
			{
				cmd = DupCurComboCmd();
				return PhyGenPkt.CD_PASS;
			}

			cmd = new Cmd();
			return ExtractCmd(ref cmd, false, true);
		}//END: GetCurrentCommandFromControls()
		/********************************************************/
		void CmdButton_Click(object sender, EventArgs e)
		{
			Button tb = (Button)sender;

			// The command is matched by button text. Find returns null when nothing matches, and
			// SendCommand returns on a null command.
			Cmd cmd = m_curCmdList.Find(x => x.name == tb.Text);

			SendCommand(cmd);

		}//END: CmdButton_Click()
		/********************************************************/
		/* Function to handle "Send" button being pressed.      */
		/********************************************************/
		void SendButton_Click(object sender, EventArgs e)
		{
			Cmd cmd = null;
			int rc = GetCurrentCommandFromControls(ref cmd);

			if (rc < 0)
				return;

			// srcIsSendButton is true only here, which enables the component-name prompt while a
			// macro is being edited.
			SendCommand(cmd, false, m_loop, false, true);

		}//END: SendButton_Click()
		/********************************************************/
		/********************************************************/
		void SetCmdNameSelectedIndex(int index)
		{
			// Setting -1 while m_lock is held silences the handler, so the following assignment
			// always raises SelectedIndexChanged, even when index is already selected.
			m_lock = true;
			CmdNameCombo.SelectedIndex = -1;
			m_lock = false;

			CmdNameCombo.SelectedIndex = index;
		}
		/********************************************************/
		/********************************************************/
		void CmdNameCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Set by SetCmdNameSelectedIndex so that its intermediate -1 selection is ignored.
			if (m_lock)
				return;

			Trace.WriteLine("CmdNameCombo_SelectedIndexChanged entered");

			UpdateStatusMsg();


			// An index of -1 means no selection, and nothing is done then.
			if (CmdNameCombo.SelectedIndex >= 0)
			{
				Cmd cmd = DupCurComboCmd();

				// The discard prompt applies only outside macro editing and only when the current
				// command was edited. Cancelling restarts m_eventTimer and leaves the displayed
				// command as it was.
				if (!m_macro && m_cmdModified && !m_suppressDiscardCmdMsg && (!MsgBox.OKCancel(String.Format("OK to discard current command definition?"), "Confirm")))
				{
					m_eventTimer.Start();
					G.mainFrm.Status("Canceled.");
					return;

				}//canceled

				DisplayCmd(cmd, false, true, false);

				if (!m_macro)
				{
					// Outside macro editing, m_saveCmd mirrors the selection's macro list. The new
					// List copies the list itself but shares its Cmd entries.
					if (cmd.macroList == null)
						m_saveCmd.macroList = null;

					else
					{
						m_saveCmd.macroList = new List<Cmd>(cmd.macroList);
						m_saveCmd.name = cmd.name;
					}

				}

				Trace.WriteLine("CmdNameCombo_SelectedIndexChanged exited");

			}//CmdNameCombo.SelectedIndex >= 0
		}//END: CmdNameCombo_SelectedIndexChanged()
		/*********************************************************/
		void SetDCSCmdDef(Cmd cmd, DCSCmdDef dcsCmdDef)
		{
			// The DCS definition is stored even when null. Long DCS commands that take no file
			// then have the file-name field disabled on cmdDef.
			cmd.dcsCmdDef = dcsCmdDef;

			if (dcsCmdDef == null)
				return;

			if (CmdDefs.IsDCSLongCmdWithoutFile(cmd.dcsCmdDef.DCSCmd))
				cmd.cmdDef.enableFn = false;
		}
		/*********************************************************/
		void CommonSelectedIndexChanged(bool isDCSCmdCombo)
		{
			if (m_lock)
				return;

			UpdateStatusMsg();

			// A null current command ends the handler without resetting anything.
			Cmd cmd = GetCurrentCmd();
			if (cmd == null)
				return;

			if (isDCSCmdCombo)
				SetDCSCmdDef(cmd, GetCurrentDCSCmdDef());

			else
			{
				// On a packet-type change, the new type's first DCS definition is chosen, or none
				// when the type has no list.
				List<DCSCmdDef> dcsCmdDefList = GetCurrentDCSCmdDefList(cmd.cmdDef.cmdCode);

				if (dcsCmdDefList != null)
					SetDCSCmdDef(cmd, dcsCmdDefList[0]);

				else
					SetDCSCmdDef(cmd, null);

			}//!isDCSCmdCombo

			// Resets every argument slot. Slots past argNames get an empty string and named ones
			// get a default by name, for example 7777h for the LP value and 1.0 for a microsecond
			// delay.
			for (int i = 0; i < cmd.argVals.Length; i++)
			{
				cmd.argVals[i] = "";

				if (i < cmd.cmdDef.argNames.Length)
				{
					string argName = cmd.cmdDef.argNames[i];

					if (argName == null)
						cmd.argVals[i] = "0";

					else if (argName == DCSCmdDefs.DCSstrDelayUs)
						cmd.argVals[i] = "1.0";

					else if (argName == DCSCmdDefs.DCSstrLPVal)
						cmd.argVals[i] = "7777h";

					else if (argName.EndsWith(DCSCmdDefs.DCSstrSeed16))
						cmd.argVals[i] = "789ah";

					else if (argName.EndsWith(DCSCmdDefs.DCSstrSeed16))
						cmd.argVals[i] = "789ah";

					else if (argName.EndsWith(DCSCmdDefs.DCSstrSeed18))
						cmd.argVals[i] = "2789ah";

					else
						cmd.argVals[i] = "0";

				}//i < cmd.cmdDef.argNames.Length

			}//i = 0..cmd.argVals.Length-1


			// After a packet-type change, the video-related arguments get further defaults; a DCS
			// command change keeps the values set above.
			if (!isDCSCmdCombo)
			{
				for (int i = 0; i < cmd.cmdDef.argCnt; i++)
				{
					string argName = cmd.cmdDef.argNames[i];
					if (argName == DCSCmdDefs.DCSstrFrmCnt)
					{
						// When the label already shows the frame-count name, the user's frame
						// count and file name are kept; otherwise they default to 1 frame of
						// RAMP_3.
						if (m_labels[i].Text == argName)
						{
							cmd.argVals[i] = m_textBoxes[i].Text;
							cmd.fileName = FileNameTextBox.Text;
						}

						else
						{
							cmd.argVals[i] = "1";
							cmd.fileName = "RAMP_3";

						}

					}//DCSstrFrmCnt

					else if (argName == DCSCmdDefs.DCSstrInterlaced)
						cmd.argVals[i] = "0";

					else if (argName == DCSCmdDefs.DCSstrVideoError)
						cmd.argVals[i] = "0";

					else if (argName == DCSCmdDefs.DCSstrLoopCnt)
						cmd.argVals[i] = "10";


				}//i = 0..cmd.cmdDef.argCnt-1

			}//!isDCSCmdCombo


			// BTA is set only for the two listed command codes and the one listed non-packet
			// index, and cleared otherwise.
			cmd.BTA = ((cmd.cmdDef.cmdCode == 4 || cmd.cmdDef.cmdCode == 6
				|| cmd.cmdDef.nonPktCmd == 2) ? true : false);

			DisplayCmd(cmd, true, true, false);

		}//END CommonSelectedIndexChanged()
		/*********************************************************/
		void PktTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			CommonSelectedIndexChanged(isDCSCmdCombo: false);
		}
		/*********************************************************/
		void DCSCmdCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			CommonSelectedIndexChanged(isDCSCmdCombo: true);
		}
		/*********************************************************/
		/* Function to handle "Browse..." buttons being pressed */
		/*********************************************************/
		void BrowseButton_Click(object sender, EventArgs e)
		{
			UpdateStatusMsg();
			string fn = FileNameTextBox.Text, browsedFile;

			// RPC Files
			if (IsCurrentCmdRPCScript() && (fn.StartsWith("#") || fn.StartsWith("//")))
			{
				// For a script command whose file box holds text starting with # or //, that text
				// is edited in place in a dialog rather than browsed as a file name.
				CustomControls.ScriptEditDlg dlg = new CustomControls.ScriptEditDlg(FileNameTextBox.Text);
				dlg.ShowDialog();
				if (dlg.m_changed)
					FileNameTextBox.Text = dlg.m_text;

				return;
			}

			browsedFile = "";
			// After a file is picked, the command is re-extracted into m_saveCmd so that it
			// includes the new file name, then redisplayed.
			if (BelriTia.FileIO.BrowseOpenFile(FileNameTextBox.Text, true, ref browsedFile, null))
			{
				FileNameTextBox.Text = browsedFile;
				ExtractCmd(ref m_saveCmd, false, true);
				DisplayCmd(m_saveCmd, true, true, false);
			}

		}//END: BrowseButton_Click()
		/*********************************************************/
	}//END PARTIAL CLASS CPhyGenForm
}//END namespace CPhyGen
