/*
 * Serializable data classes for a command list. Cmd is one command instance: its CmdDef, an
 * optional DCSCmdDef, MAX_ARGS string argument values and optional custom header, payload and
 * error-insertion overrides. CmdDef and DCSCmdDef describe command types with their codes and
 * argument names. Fields marked OptionalField let binary data saved without them still
 * deserialize, leaving those fields at their defaults. The copy constructors copy field by field
 * and share referenced objects rather than cloning them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CPhyGen
{
    [Serializable()]
    public class Cmd
    {
        public const int MAX_ARGS = 10;

        public const Int32 DT_DEFAULT = 0;
        public const Int32 DT_LP = 1;
        public const Int32 DT_HS = 2;

        /// <summary>
        /// These are bit values for hdrSetFlags; bits 0 and 1 are not defined here.
        /// </summary>
        public const int HDR_SET_PHCRC      = (1 << 2);
        public const int HDR_SET_CRC        = (1 << 3);
        public const int HDR_IMPAIR_BYTE    = (1 << 4);
        public const int HDR_SET_ECC        = (1 << 5);

        public string name; //instance name
        public CmdDef cmdDef;
        public DCSCmdDef dcsCmdDef;
        public bool BTA;
        public string fileName;

        [OptionalField(VersionAdded = 2)]
        public List<Cmd> macroList;
        [OptionalField(VersionAdded = 3)]
        public Int32 DTMode;                     /* Either DT_DEFAULT, DT_LP or DT_HS. Using constant DT_LP and DT_HS to prevent magic numbers */
        [OptionalField(VersionAdded = 4)]
        public byte[] payload;                   /* Custom packet payload/payload override */
        [OptionalField(VersionAdded = 5)]
        public byte hdrSetFlags;                 /* Mask of bits indicating which fields in the custom header are to be set */
        [OptionalField(VersionAdded = 5)]
        public int customDataID;                 /* Custom header Data Identifier field */
        [OptionalField(VersionAdded = 5)]
        public int customWordCount;              /* Custom header Word Count field */
        [OptionalField(VersionAdded = 5)]
        public int customPHCRC;                  /* Custom header Payload Header CRC field appended to payload */
        [OptionalField(VersionAdded = 5)]
        public int customCRC;                    /* Custom header CRC field */
        [OptionalField(VersionAdded = 6)]
        public int errByteOff;                   /* Byte index with which to impair payload */
        [OptionalField(VersionAdded = 6)]
        public int errByteMask;                  /* Error bit-mask with which to impair selected payload byte */
        [OptionalField(VersionAdded = 7)]
        public int payloadSegOff;                /* Preset payload segment start byte index */
        [OptionalField(VersionAdded = 7)]
        public int payloadSegLen;                /* Preset payload segment length */
        [OptionalField(VersionAdded = 8)]
        public int customECC;                    /* Custom header Error Correction Code */

        /// <summary>
        /// The array always has MAX_ARGS entries, and the default constructor sets each one to ""
        /// so none is null.
        /// </summary>
        public string[] argVals = new string[MAX_ARGS];

        public Cmd()
        {
            for (int i = 0; i < Cmd.MAX_ARGS; i++) {
                argVals[i] = "";
            }
        }

        /// <summary>
        /// Shallow copy: cmdDef, dcsCmdDef and payload refer to the same objects as src, and
        /// macroList is a new list holding the same Cmd elements. argVals is copied element by
        /// element into this instance's own array, so src.argVals needs at least MAX_ARGS entries.
        /// </summary>
        public Cmd(Cmd src)
        {
            this.name = src.name;
            this.cmdDef = src.cmdDef;
            this.dcsCmdDef = src.dcsCmdDef;

            this.BTA  = src.BTA;
            this.DTMode = src.DTMode;
            this.fileName = src.fileName;
            
            this.hdrSetFlags = src.hdrSetFlags;
            this.customDataID = src.customDataID;
            this.customWordCount = src.customWordCount;
            this.customPHCRC = src.customPHCRC;
            this.customCRC = src.customCRC;
            this.errByteOff = src.errByteOff;
            this.errByteMask = src.errByteMask;
            this.payloadSegLen = src.payloadSegLen;
            this.payloadSegOff = src.payloadSegOff;
            this.customECC = src.customECC;

            for (int i = 0; i < Cmd.MAX_ARGS; i++) {
                this.argVals[i] = src.argVals[i];
            }

            if (src.macroList != null) {
                this.macroList = new List<Cmd>(src.macroList);
            }

            this.payload = src.payload;
        }

        public override string ToString()
        {
            return name;
        }

        /* Function to check if a command supports the Video Interlace flag. */
        public bool IsDSIVideoInterlaceCapable(int cmdCode) {
            // Uses no instance state and returns true only for codes 0x0C, 0x1C, 0x2C and 0x3D.
            switch (cmdCode) {
                case 0x0C:
                case 0x1C:
                case 0x2C:
                case 0x3D:
                    return true;
                default:
                    break;
            }

            return false;
        }

        /* Function to check if a command memory write sequence. */
        public bool IsWriteMemCmd(int standard) {
            // True only for the DSI standard with a DCS long write whose DCS command is
            // memory-write start or continue. A null dcsCmdDef gives false.
            if (standard == DSIToPG.DSI_STANDARD) {
                if (cmdDef.cmdCode == (int)PktTypes.DSICmdTypes.DSI_DCS_LONG_WRITE) {
                    if (dcsCmdDef == null) {
                        return false;
                    }

                    if (dcsCmdDef.DCSCmd == (int)PktTypes.DCSCmdTypes.DCS_WR_MEM_START) {
                        return true;
                    }
                    else if (dcsCmdDef.DCSCmd == (int)PktTypes.DCSCmdTypes.DCS_WR_MEM_CONTINUE) {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    [Serializable()]
    public class CmdDef
    {
        public const int MAX_ARGS = 6;

        public string name;
        public int cmdCode;
        public int nonPktCmd;
        public bool enableFn;

        /// <summary>
        /// parentGroup is never serialized, so it is 0 after deserialization.
        /// </summary>
        [OptionalField(VersionAdded = 2)][NonSerializedAttribute()] public int parentGroup;

        public int argCnt = 1;
        public string[] argNames = new string[MAX_ARGS];

        /// <summary>
        /// Init sets argCnt to 0 and leaves argNames[0] alone, so a default definition ends with
        /// one argument named "VC".
        /// </summary>
        public CmdDef()
        {
            Init();
            argCnt = 1;
            argNames[0] = "VC";
        }

        /// <summary>
        /// The result has argCnt 0 and no argument names.
        /// </summary>
        public CmdDef(bool nonPkt)
        {
            Init();
        }

        /// <summary>
        /// A null source gives the Init state with argCnt 0. Otherwise argument names are copied
        /// for all MAX_ARGS slots.
        /// </summary>
        public CmdDef(CmdDef src)
        {
            if (src == null) {
                Init();
            }
            else {
                name = src.name;
                cmdCode = src.cmdCode;
                enableFn = src.enableFn;
                nonPktCmd = src.nonPktCmd;
                argCnt = src.argCnt;
                for (int i = 0; i < MAX_ARGS; i++) {
                    argNames[i] = src.argNames[i];
                }
            }
        }

        /// <summary>
        /// Clears names from index 1 up; index 0 keeps its value.
        /// </summary>
        public void Init()
        {
            argCnt = 0;
            for (int i = 1; i < MAX_ARGS; i++) {
                argNames[i] = null;
            }
        }

        public override string ToString()
        {
            return name;
        }
    }

    [Serializable()]
    public class DCSCmdDef
    {
        public const int MAX_ARGS = 3;

        public string name;
        public int DCSCmd;
        public int modeMask;
        public int argCnt;
        public string[] argNames = new string[MAX_ARGS];

        [OptionalField(VersionAdded = 2)][NonSerializedAttribute()] public int parentGroup;

        public DCSCmdDef()
        {
            for (int i = 0; i < MAX_ARGS; i++) {
                argNames[i] = null;
            }
        }

        /// <summary>
        /// Unlike the CmdDef copy constructor, this one has no null check on src.
        /// </summary>
        public DCSCmdDef(DCSCmdDef src)
        {
            name = src.name;
            DCSCmd = src.DCSCmd;
            modeMask = src.modeMask;
            argCnt = src.argCnt;
            for (int i = 0; i < MAX_ARGS; i++) {
                argNames[i] = src.argNames[i];
            }
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class DBG {
        public DBG() {
        }
    }
}
