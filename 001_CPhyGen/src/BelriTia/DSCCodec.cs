/*
 * Runs a native DSC encoder/decoder from DSC.dll on a worker thread, converts images through an
 * external ImageMagickServer process, and reads and writes .dsc files laid out as a four-byte
 * "DSCF" tag, a 128-byte PPS and the raw chunk data. Encode and decode build a command-line style
 * argv and hand it to DSCCallThread. The UI thread then polls a shared status file for progress
 * and, on abort, deletes that file until the codec stops. Most public entry points first call
 * CheckLicense. Temporary DPX, BMP, DSC and log files are created per call and deleted afterwards.
 */
namespace BelriTia 
{
    using System;
    using System.Linq;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Forms;
    using System.Threading;

    /// <summary>
    /// Static-only class: all state lives in static fields, so codec runs in one process share the
    /// status file and abort flag.
    /// </summary>
    class DSCCodec
    {
        public static Util.CallbackS m_printStatusCallback = null;
        public static bool m_libLoaded = false;
        /// <summary>
        /// One temp file for the whole process. Every encode and decode run deletes and recreates
        /// it empty, passes it to the codec with -status, and reads its first line as a percentage.
        /// </summary>
        static string m_statusFn = FileIO.TempFile();
        /// <summary>
        /// Written by Abort from any thread and read by the polling loop and the worker thread,
        /// hence volatile. DSCCallThread resets it to false at the start of each run, so an Abort
        /// issued before a run begins is lost.
        /// </summary>
        public static volatile bool m_abort = false;
        public static MyProcess m_dscProcess = null;
        public static PipeMgr m_dscPipeMgr = null;
        public static bool m_dscProcessSpawnFailed = false;

        /// <summary>
        /// Registered on ProcessExit by the static constructor. It stops the helper process and
        /// pipe if they are set, then clears each field so a second call does nothing.
        /// </summary>
        static public void DSCCodec_Cleanup(object sender, EventArgs e)
        {
            if (m_dscProcess != null)
            {
                m_dscProcess.KillProcess();
                m_dscProcess = null;
            }
            if (m_dscPipeMgr != null)
            {
                m_dscPipeMgr.Disconnect();
                m_dscPipeMgr = null;
            }
        }
        
        static DSCCodec()
        {
            System.AppDomain.CurrentDomain.ProcessExit += new EventHandler(DSCCodec_Cleanup);
        }

        [DllImport("DSC.dll", EntryPoint = "CodecMain")]
        static extern int CodecMain(int argc, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] string[] argv);

        [DllImport("DSC.dll", EntryPoint = "CodecTest")]
        static extern int CodecTest();

        /// <summary>
        /// Reads progress written by the native codec. The result stays 0 when the status file
        /// yields no lines, for example just after it was recreated empty.
        /// </summary>
        public static int GetCodecProgress()
        {
            int codecProgress = 0;
            string[] lines = FileIO.SplitFileByLine(m_statusFn);
            if(lines != null && lines.Length > 0)
                Util.ParseInt(lines[0], 0, ref codecProgress);
            return codecProgress;
        }


        /// <summary>
        /// Only raises the flag. The polling loop in DSCCallThread does the actual work through
        /// ImplementAbort, and DSCThreadFunc turns the codec's result into ERR.ABORTED.
        /// </summary>
        public static void Abort()
        {
            m_abort = true;
        }

        /// <summary>
        /// Makes up to 10 delete attempts about 1 ms apart. It returns 0 as soon as the status file
        /// is gone, and -114 if the file still exists after all 10 tries.
        /// </summary>
        private static int ImplementAbort()
        {
            for (int i = 0; i < 10; i++)
            {
                if (!File.Exists(m_statusFn))
                    return 0;  // Thread is already deleting status file, so it will abort momentarily

                // Usually this should at least try to delete the status file right away
                // This should then force the DSC codec thread to throw a StatusFnMissing exception and abort.
                File.Delete(m_statusFn);
                Util.Sleep(1);
            }
            return -114;
        }

        public static int CheckForRuntime()
        {
            // Shows a message box, then returns -1 through ERR.RErr when the C++ runtime check
            // fails.
            if (!Util.HasVS2015Runtime())
            {
                MsgBox.OK("Image file conversion support requires the Visual Studio 2015 C++ runtime library to be installed on this machine. The runtime can be downloaded from the microsoft web site using the following link: https://www.microsoft.com/en-us/download/details.aspx?id=48145");
                return ERR.RErr(-1, "Error: need VS 2015 Runtime library for image file conversion.");
            }
            return 0;
        }

        // Uses ImageMagick to convert fn to a file of type newExt
        // =========================================================================
        public static int FileConvertImageByExt(string fn, string newExt)
        {
            string fnOut = FileIO.ReplaceExt(fn, newExt);
            return FileConvertImage(fn, fnOut);
        }

        // Uses ImageMagick to convert fnIn to format specified by fnOut
        public static int FileConvertImage(string fnIn, string fnOut)
        {
            // The process is only waited on for 2000 ms below, so large conversions that take
            // longer are reported as a timeout error.
            MyProcess magick = new MyProcess(true);

            string serverName = "ImageMagickServer.exe";
            string serverFullName = System.IO.Path.Combine(FileIO.AppDir(), serverName);

            if (!File.Exists(serverFullName))
                return ERR.RErr(ERR.STATUS_FILE_OPEN_FAILED, "Can't find ImageMagickServer");

            // The paths are wrapped in quotes so a path containing spaces reaches the server as a
            // single argument.
            string fnInQuoted = "\"" + fnIn + "\"";
            string fnOutQuoted = "\"" + fnOut + "\"";

            // Launch the codec and wait for it to complete.
            if (magick.StartProcess(serverFullName, new String[] { fnInQuoted, fnOutQuoted }) < 0)
                return ERR.RErr(-1, "Error starting ImageMagickServer");

            if (magick.WaitForExit(2000) == false)
                return ERR.RErr(-1, "Timeout waiting for ImageMagickServer to complete");

            // A nonzero exit code from the server is the only signal of a failed conversion; the
            // output file is not checked here.
            if (magick.ExitCode != 0)
                return ERR.RErr(-1, "Error: ImageMagickServer can't convert " + fnIn + " to " + fnOut);

            return 0; // success
        }

        // Read the license flag for file readback support
        public static bool IsLicensed()
        {
            bool supported = false;
            // Asks the license module for option 11 of the instrument serial number in G.m_serNum.
            // CheckLicense and every public codec entry point depend on this result.
            return License.CheckLicenseOption(G.m_serNum, 11, supported);
        }

        public static int CheckLicense()
        {
            if (!IsLicensed())
                return ERR.RErr(-6, "Error: instrument is not licensed for DSC compression support");
            return 0;
        }

        // Returns a PPS for the specified DSC or image file
        public static int GetOrGeneratePPS(string fn, int X, int Y, DSCConfig dscConfig, ref byte[] ppsBuf) 
        {
            int err = 0;
            FrameData framedataTmp = new FrameData();

            // Check licencing
            err = CheckLicense();
            if (err < 0)
                return err;

            // Deterimine the file type and actions to take
            FrameFileInfo fileInfo = new FrameFileInfo();
            fileInfo.ParseFileType(fn, false, false);
            // Binary frame files carry no image the encoder can read, so they are rejected before
            // any encoding is attempted.
            if (fileInfo.m_isBinary)
                return ERR.RErr(-1, "Error: can't generate PPS from binary file");

            string sourceFn = fn;
            // There are three ways to get a PPS. A .dsc file is parsed directly with ppsOnly set.
            // A DPX file is encoded with ppsOnly set. Anything else is replaced by a generated X
            // by Y RAMP test pattern, which is encoded via a temporary BMP. In the last case the
            // file's own pixels are never read.
            if (fileInfo.m_isDSC)
            {
                DSCImage dscImage = null;
                err = DSCCodec.ParseDSCFile(sourceFn, true, ref dscImage);
                if (err < 0)
                    return err;
                ppsBuf = dscImage.ppsBuf;
            }
            else if (fileInfo.m_isDPX)
            {
                // Compress frame to get PPS
                err = DSCCodec.CompressFrame(null, "", fn, dscConfig, true, ref framedataTmp);
                if (err < 0)
                    return err;
                ppsBuf = framedataTmp.dscImage.ppsBuf;
            }
            else // Not a DSC or DPX file...
            {
                framedataTmp.X = X;
                framedataTmp.Y = Y;
                err = FrameConvert.BuildTestPatFrame("RAMP", framedataTmp, false);
                if (err < 0)
                    return err;

                // Compress frame to get PPS
                err = DSCCodec.CompressFrame(null, "", framedataTmp, dscConfig, true, ref framedataTmp);
                if (err < 0)
                    return err;

                ppsBuf = framedataTmp.dscImage.ppsBuf;
            }
            return 0;
        }


        // Read in a dsc file.  Note: this does not support VBR slices yet
        public static int ReadDSC(string dscFileName, bool ppsOnly, ref FrameData fd)
        {
            int err = CheckLicense();
            if(err < 0)
                return err;
            
            // Precondition: fd must be non-null, because its dscImage field is passed by
            // reference. CompressFrame guarantees this by allocating fdOut when needed.
            err = ParseDSCFile(dscFileName, ppsOnly, ref fd.dscImage);
            if (err < 0)
                return err;
            fd.videoFormat = 33;

            // With ppsOnly the pixel fields are left untouched, since ParseDSCFile skipped the
            // chunk data. Only videoFormat and dscImage are updated.
            if (!ppsOnly)
            {
                fd.pixels = fd.dscImage.chunkData;
                fd.X = fd.dscImage.picWidth;
                fd.Y = fd.dscImage.picHeight;
                fd.bitsPerPixel = fd.dscImage.bitsPerPixel;
                // Each chunk is one slice's worth of a line. Example: picWidth 1920 and sliceWidth
                // 960 give chunksPerLine 2; with chunkSize 720 this yields 1440 bytes per line.
                fd.bytesPerLine = fd.dscImage.chunksPerLine * fd.dscImage.chunkSize;
            }

            return 0; // success
        }



        // Compress image file per provided configuration.
        // fdOut may be left null if the DSC file is not needed by subsequent operations (just getting the PPS)
        public static int CompressFrame(Util.CallbackS printStatusCallback, string baseStatusMsg, string imageFn, DSCConfig dscConfig, bool ppsOnly, ref FrameData fdOut)
        {
            // This flag is true for every input that is not .DPX. It is passed as the rbSwap
            // request, so converted inputs such as the BMP from the other overload get an -rbswp
            // argument.
            bool isNot565Rgb = Path.GetExtension(imageFn).ToUpper() != ".DPX";

            // Build a set of overrided arguments
            // ppsOnly = false - generate bit stream output
            string[] overrideArgs = BuildDSCEncodeOverrideArgs(dscConfig, ppsOnly, isNot565Rgb);

            string dscFn = FileIO.TempFileWithExt(".dsc");
            int err = DSCEncode(printStatusCallback, baseStatusMsg, imageFn, dscConfig.configFn, dscFn, overrideArgs);
            if (err < 0)
                return err;

            if(fdOut == null)
                fdOut = new FrameData();

            // The temporary .dsc is deleted right after reading, whether or not ReadDSC succeeded,
            // so fdOut is the only copy of the result.
            err = ReadDSC(dscFn, ppsOnly, ref fdOut);
            FileIO.Delete(dscFn);

            return err;
        }



        // Compress image file per provided configuration.
        public static int CompressFrame(Util.CallbackS printStatusCallback, string baseStatusMsg, FrameData fdIn, DSCConfig dscConfig, bool ppsOnly, ref FrameData fdOut)
        {
            int err = CheckLicense();
            if (err < 0)
                return err;

            // The frame is round-tripped through a temporary BMP, because the file overload and
            // the codec work on files. The BMP is deleted once the file overload returns.
            string imageFn = FileIO.TempFileWithExt(".bmp");
            err = FrameConvert.WriteBMPFromBuffer(fdIn, imageFn);
            if (err < 0)
                return err;

            err = CompressFrame(printStatusCallback, baseStatusMsg, imageFn, dscConfig, ppsOnly, ref fdOut);
            FileIO.Delete(imageFn);
            return err;
        }


        // Writes BE DSC to file
        public static int WriteDSCFile(DSCImage image, string dscFn)
        {
            if (Path.GetExtension(dscFn).ToUpper() != ".DSC")
                return ERR.RErr(-1, "WriteDSCFile: output file " + dscFn + " must have .dsc extension");

            // The chunk data must hold exactly one chunk per slice per line. Example: 720 × 2 ×
            // 1080 = 1,555,200 bytes. This is the same layout ParseDSCFile checks when reading.
            if (image.chunkSize * image.chunksPerLine * image.picHeight != image.chunkData.Length)
                return ERR.RErr(-1, "WriteDSCFile: DSC image data is too short for the current PPS");

            // Any existing file is removed first, then the header is written and the PPS and chunk
            // data are appended in that order. ParseDSCFile expects the PPS at byte offset 4.
            FileIO.Delete(dscFn);
            
            byte[] fileData = new byte[4];
            fileData[0] = (byte)'D';
            fileData[1] = (byte)'S';
            fileData[2] = (byte)'C';
            fileData[3] = (byte)'F';

            if (FileIO.FileWriteBytes(dscFn, fileData, 4) < 0)
                return ERR.RErr(-1, "WriteDSCFile: can't write file " + dscFn);

            if (FileIO.FileAppendBytes(dscFn, image.ppsBuf, image.ppsBuf.Length) < 0)
                return ERR.RErr(-1, "WriteDSCFile: can't write file " + dscFn);

            if (FileIO.FileAppendBytes(dscFn, image.chunkData, image.chunkData.Length) < 0)
                return ERR.RErr(-1, "WriteDSCFile: can't write file " + dscFn);

            return 0; // success
        }

        // Parses the image parameters out of the PPS at the specified offset
        public static int ParsePPS(byte[] dscData, int ppsByteOff, ref DSCImage image)
        {
            image = new DSCImage();

            // The PPS is a fixed 128 bytes starting at ppsByteOff. A shorter buffer is rejected
            // before copying.
            if (dscData.Length < ppsByteOff + 128)
                return ERR.RErr(-1, "ParsePPS: error dscData buffer too small");

            // Any exception inside the block becomes a generic parse error. That includes division
            // by zero when sliceWidth is 0.
            try
            {
                image.ppsBuf = new byte[128];
                Array.Copy(dscData, ppsByteOff, image.ppsBuf, 0, 128);

                image.bitsPerComponent = image.ppsBuf[3] >> 4;
                image.blockPredEnable = ((image.ppsBuf[4] >> 5) & 0x1) != 0;
                image.convertRGB = ((image.ppsBuf[4] >> 4) & 0x1) != 0;
                image.enable422 = ((image.ppsBuf[4] >> 3) & 0x1) != 0;
                image.vbrEnable = ((image.ppsBuf[4] >> 2) & 0x1) != 0;
                // Builds a 10-bit value from the low 2 bits of byte 4 and all of byte 5, then
                // shifts right by 4. Example: byte 4 low bits 0 and byte 5 0x80 give 128 >> 4 = 8.
                image.bitsPerPixel = (image.ppsBuf[5] | ((image.ppsBuf[4] & 0x3) << 8)) >> 4;
                // Multi-byte PPS fields are big-endian. Example: bytes 6 and 7 of 0x04 and 0x38
                // give picHeight 0x0438 = 1080.
                image.picHeight = image.ppsBuf[7] | (image.ppsBuf[6] << 8);
                image.picWidth = image.ppsBuf[9] | (image.ppsBuf[8] << 8);
                image.sliceHeight = image.ppsBuf[11] | (image.ppsBuf[10] << 8);
                image.sliceWidth = image.ppsBuf[13] | (image.ppsBuf[12] << 8);
                image.chunkSize = image.ppsBuf[15] | (image.ppsBuf[14] << 8);
                image.chunksPerLine = image.picWidth / image.sliceWidth;

                // The version is checked only after all fields are filled, so on this error the
                // caller still holds a populated image.
                int dscBitrateMajor = (int)(image.ppsBuf[0] >> 4);
                if (dscBitrateMajor != 1)
                    return ERR.RErr(-1, String.Format("ParsePPS: error invalid PPS version ({0}).  Expected major version = 1", dscBitrateMajor));
            }
            catch
            {
                return ERR.RErr(-1, "ParsePPS: error parsing PPS");
            }
            return 0;
        }

        // Parses the image parameters out of a DSC PPS
        public static int ParseDSCFile(string dscFn, bool ppsOnly, ref DSCImage image)
        {
            // The caller's reference is replaced before any check, so every error return leaves an
            // empty DSCImage rather than the caller's earlier object.
            image = new DSCImage();

            // Check licencing
            int err = CheckLicense();
            if (err < 0)
                return err;

            if (Path.GetExtension(dscFn).ToUpper() != ".DSC")
                return ERR.RErr(-1, "ParseDSCFile: input file " + dscFn + " must have .dsc extension");

            byte[] dscData = null;
            if ((err = FileIO.FileReadBytes(dscFn, out dscData)) < 0)
                return ERR.RErr(-1, "ParseDSCFile: error reading file " + dscFn);

            // Verify DSCF header
            if (dscData.Length < 4 || dscData[0] != 'D' || dscData[1] != 'S' || dscData[2] != 'C' || dscData[3] != 'F')
                return ERR.RErr(-1, "ParseDSCFile: invalid DSC file header in file " + dscFn);

            // Needs the 4-byte tag plus the full 128-byte PPS, so the minimum valid length is 132
            // bytes.
            if (dscData.Length < (128 + 4))
                return ERR.RErr(-1, "ParseDSCFile: invalid DSC file length for file " + dscFn);

            // Parse the PPS data
            err = ParsePPS(dscData, 4, ref image);
            if (err < 0)
                return err;

            if (!ppsOnly)
            {
                if (image.vbrEnable != false)
                    return ERR.RErr(-1, "ParseDSCFile: vbr parsing is not supported");

                // Everything after the 132-byte prefix is chunk data. Example: a 1,555,332-byte
                // file leaves 1,555,200 bytes, which at chunkSize 720 gives 2160 chunks, matching
                // 2 chunks per line × 1080 lines.
                int chunkDataBytes = dscData.Length - (128 + 4);

                image.chunkCnt = chunkDataBytes / image.chunkSize;

                // Verify some PPS fields are at least self consistent
                if (image.chunkCnt != (image.chunksPerLine * image.picHeight))
                    return ERR.RErr(-1, "ParseDSCFile: unexpected chunk count in DSC file");

                if ((image.picWidth % image.sliceWidth) != 0)
                    return ERR.RErr(-1, "ParseDSCFile: error in DSC file: picture width is not integral multiple of slice width");
                if (image.chunkCnt != (image.chunksPerLine * image.picHeight))
                    return ERR.RErr(-1, "ParseDSCFile: unexpected chunk count in DSC file");

                // chunkCnt was computed with integer division, so this comparison catches a
                // trailing partial chunk that the count checks above would miss.
                if (chunkDataBytes != (image.chunkCnt * image.chunkSize))
                    return ERR.RErr(-1, "ParseDSCFile: invalid DSC file length");

                image.chunkData = new byte[chunkDataBytes];
                Array.Copy(dscData, 128 + 4, image.chunkData, 0, chunkDataBytes);
            }

            return 0;
        }


        /// <summary>
        /// Loads DSC.dll from the x86 or x64 subfolder that matches the process bitness. Having it
        /// loaded by full path before CodecMain is called lets the DllImport bind to that copy. A
        /// failed load is not cached, so each later call retries and shows the message again.
        /// </summary>
        public static void LoadDSCDll()
        {
            if (m_libLoaded)
                return;

            string platform = Util.Is32BitProcess() ? "x86" : "x64";

            string dllDir = Path.Combine(FileIO.AppDir(), platform);
            string dllPathAndName = Path.Combine(dllDir, "DSC.dll");

            m_libLoaded = (NativeMethods.LoadLibrary(dllPathAndName) != (IntPtr)0);
            if (!m_libLoaded)
                MsgBox.OK("Can't find/load DSC dll " + dllPathAndName);
        }


        /// <summary>
        /// args is shared with DSCCallThread. Slot 0 receives the int result and slot 1 holds argv.
        /// Any exception, including a failed DLL load, becomes -1.
        /// </summary>
        public static void DSCThreadFunc(object argObjArray)
        {
            object[] args = (object[])argObjArray;
            string[] argv = (string[])args[1];

            try
            {
                LoadDSCDll();

                args[0] = CodecMain(argv.Length, argv);
            }
            catch(Exception)
            {
                args[0] = -1;
            }

            // The abort flag overrides whatever CodecMain returned, so an aborted run always
            // reports ERR.ABORTED even if the codec finished normally.
            if (m_abort)
                args[0] = ERR.ABORTED;
        }

        /// <summary>
        /// Runs CodecMain on a separate thread while this thread reports progress and handles
        /// Abort. It returns only after the worker has exited. The result comes back through the
        /// shared args array, whose slot 0 starts at 1.
        /// </summary>
        public static int DSCCallThread(Util.CallbackS printStatusCallback, string baseStatusMsg, string[] argv)
        {
            m_abort = false;
            object[] args = new object[] { 1, argv };

            Thread codecThread = new Thread(DSCThreadFunc);
            codecThread.Start(args);
            // Busy-waits until the thread has started, or has already finished. Without this, the
            // IsAlive check in the polling loop could be false before the thread ran, and the loop
            // would end at once.
            do { } while (codecThread.IsAlive == false && !codecThread.Join(0));
            // Poll progress
            do
            {
                // While aborting, ImplementAbort runs again on every pass, so the status file is
                // deleted again if the codec recreates it.
                if (m_abort)
                {
                    if (printStatusCallback != null)
                        printStatusCallback("Aborting...");

                    DSCCodec.ImplementAbort();
                }
                else
                {
                    int i = DSCCodec.GetCodecProgress();
                    if (printStatusCallback != null)
                        printStatusCallback(baseStatusMsg + "   " + i.ToString() + "% complete.");
                }
                // Waits up to 10 ms for the worker, so the status callback fires roughly every 10
                // ms or more.
                codecThread.Join(10);
                Util.SleepDoEvents(1);
            }
            while (codecThread.IsAlive);
            return (int)args[0];
        }

        public static int DSCDecodeToImageFile(Util.CallbackS printStatusCallback, string baseStatusMsg, string dscFn, string imageFn)
        {
            // The codec writes DPX only, so the result goes to a temporary DPX that is converted
            // to imageFn's format and then deleted whether or not the conversion succeeds.
            string tempImageFn = FileIO.TempFileWithExt(".dpx");
            
            // Decode DSC into temporary image
            int err = DSCDecode(printStatusCallback, baseStatusMsg, dscFn, tempImageFn, true, true);
            if (err < 0)
                return err;

            err = FileConvertImage(tempImageFn, imageFn);
            FileIO.Delete(tempImageFn);
            if (err < 0)
                return ERR.RErr(err, "Error: can't save image to " + imageFn);

            return 0;
        }

        /// <summary>
        /// Decodes a .dsc file to a .dpx file through the native codec. The -E file gives the error
        /// text, the -log file receives the codec log, and both are deleted on every path that
        /// reaches the end.
        /// </summary>
        public static int DSCDecode(Util.CallbackS printStatusCallback, string baseStatusMsg, string fnIn, string fnOut, bool padLineEnds, bool swapRBOut)
        {
            int err = CheckLicense();
            if (err < 0)
                return err;

            if (Path.GetExtension(fnIn).ToUpper() != ".DSC")
                return ERR.RErr(-1, "DSCDecode: input file " + fnIn + " must have .dsc extension");
            if (Path.GetExtension(fnOut).ToUpper() != ".DPX")
                return ERR.RErr(-1, "DSCDecode: output file " + fnOut + " must have .dpx extension");

            string decOutFn = FileIO.TempFile();
            string logFn = FileIO.TempFile();

            // Recreating the status file empty means GetCodecProgress reads 0 until the codec
            // writes its first value.
            FileIO.Delete(m_statusFn);
            FileIO.FileAppendString(m_statusFn, "");

            int argc = 0;
            // Sized for the worst case: 11 fixed entries plus two optional pairs is at most 15.
            string[] argv = new string[50];

            argv[argc++] = "DSC";
            argv[argc++] = "-E";
            argv[argc++] = decOutFn;
            argv[argc++] = fnIn;
            argv[argc++] = fnOut;
            argv[argc++] = "-O";
            argv[argc++] = "FUNCTION 2";
            argv[argc++] = "-log";
            argv[argc++] = logFn;
            argv[argc++] = "-status";
            argv[argc++] = m_statusFn;

            if (padLineEnds)
            {
                argv[argc++] = "-dpxpad";
                argv[argc++] = "1";
            }

            if(swapRBOut)
            {
                argv[argc++] = "-rbswpo";
                argv[argc++] = "1";
            }
            // Trims the unused slots so argv.Length equals the real argument count passed to
            // CodecMain as argc, with no trailing null entries.
            Array.Resize(ref argv, argc);

            err = DSCCallThread( printStatusCallback, baseStatusMsg, argv);
            if (err < 0)
            {
                if (err == ERR.ABORTED)
                    err = ERR.RErr(ERR.ABORTED, "Aborted.");
                else
                {
                    // The message is built from a copy of the -E file, and both files are removed
                    // afterwards. On abort, only "Aborted." is reported.
                    string decOutFnDup = decOutFn + "_Dup";
                    FileIO.Copy(decOutFn, decOutFnDup);
                    err = ERR.RErr(err, BuildCodecError(decOutFnDup));
                    FileIO.Delete(decOutFnDup, false);
                }
            }

            FileIO.Delete(decOutFn, false);
            FileIO.Delete(logFn, false);

            return err;
        }

        // Generated the override arguments needed to generate DSC with specified settings.
        public static string[] BuildDSCEncodeOverrideArgs(DSCConfig dscConfig, bool ppsOnly, bool rbSwap)
        {
            string[] overrideArgs = new string[20];
            int argc = 0;
            overrideArgs[argc++] = "-nsh";
            overrideArgs[argc++] = dscConfig.sliceWidth.ToString();
            overrideArgs[argc++] = "-nsv";
            overrideArgs[argc++] = dscConfig.sliceHeight.ToString();
            overrideArgs[argc++] = "-e422";
            overrideArgs[argc++] = dscConfig.enable422 ? "1" : "0";
            overrideArgs[argc++] = "-uyi";
            overrideArgs[argc++] = dscConfig.useYUVInput ? "1" : "0";
            overrideArgs[argc++] = "-bpe";
            overrideArgs[argc++] = dscConfig.useBlockPrediction ? "1" : "0";
            overrideArgs[argc++] = "-ppso";
            overrideArgs[argc++] = ppsOnly ? "1" : "0";

            int lineBufferBpc = 0;
            int bpc = 0;
            
            // Note: g_dscApp expects BPC to be the bit width (1-based), whereas DSC config file uses the decoded 0-based value.
            if ((!dscConfig.ParseConfigForSetting("LINE_BUFFER_BPC", false, ref lineBufferBpc)) && // not found
                (dscConfig.ParseConfigForSetting("BITS_PER_COMPONENT", false, ref bpc)))
            {
                overrideArgs[argc++] = "-lbpc";
                overrideArgs[argc++] = (bpc + 1).ToString();
            }

            // If swap is requested
            if(rbSwap)
            {
                // Look for R/B swap in the config file
                int rbSwapOffset = 0;
                if(dscConfig.ParseConfigForSetting("SWAP_R_AND_B", false, ref rbSwapOffset))
                {
                    rbSwap ^= (rbSwapOffset != 0) ? true : false;
                }

                overrideArgs[argc++] = "-rbswp";
                overrideArgs[argc++] = rbSwap ? "1" : "0";
            }

            Array.Resize(ref overrideArgs, argc);

            return overrideArgs;
        }

        // Compress image file per provided configuration.
        public static int DSCEncode(Util.CallbackS printStatusCallback, string baseStatusMsg, string fnIn, string cfgFn, string fnOut, string[] overrideArgs)
        {
            int err = 0;
            bool convertedInput = false;
            bool removeConvertedInput = false;

            string ext = Path.GetExtension(fnIn);
            string dpxFn = fnIn;
            err = CheckLicense();
            if (err < 0)
                return err;

            // Do different things based on the input file extension
            if (ext.ToUpper() != ".DPX")
            {
                convertedInput = true;
                dpxFn = FileIO.TempFileWithExt(".dpx");
                removeConvertedInput = true;
                // Conversion happens before the output extension and the config file are checked,
                // so invalid arguments are detected only after the temporary DPX exists.
                err = FileConvertImage(fnIn, dpxFn);
                if (err < 0)
                    return ERR.RErr(err, "DCSEncode: can't convert " + fnIn + " to DPX file");
            }
            
            // Check if the DSC output is properly named
            ext = Path.GetExtension(fnOut);
            if (ext.ToUpper() != ".DSC")
                return ERR.RErr(-1, "DSCEncode: output file must have .dsc extension: " + fnOut);

            if (!File.Exists(cfgFn))
                return ERR.RErr(-1, "DSCEncode: configuration file does not exist: " + cfgFn);

            if (!File.Exists(dpxFn))
                return ERR.RErr(-1, "DSCEncode: DPX file does not exist:" + dpxFn);


            string encOutFn = FileIO.TempFile();
            string logFn = FileIO.TempFile();

            FileIO.Delete(m_statusFn);
            FileIO.FileAppendString(m_statusFn, "");

            int argc = 0;
            // 13 fixed entries plus the -dpxbugs pair plus up to 16 override entries from
            // BuildDSCEncodeOverrideArgs fit within 50. A larger override array would overflow it.
            string[] argv = new string[50];
            argv[argc++]  = "DSC";
            argv[argc++]  = "-E";
            argv[argc++]  = encOutFn;
            argv[argc++]  = "-F";
            argv[argc++]  = cfgFn;
            argv[argc++]  = dpxFn;
            argv[argc++]  = fnOut;
            argv[argc++]  = "-O";
            argv[argc++] = "FUNCTION 1";
            argv[argc++] = "-log";
            argv[argc++] = logFn;
            argv[argc++] = "-status";
            argv[argc++] = m_statusFn;

            if (convertedInput)
            {
                // Tell the codec to insert pads in the temp file.
                argv[argc++] = "-dpxbugs";
                argv[argc++] = "1";
            }

            if(overrideArgs != null)
            {
                for(int i=0; i<overrideArgs.Length; ++i)
                    argv[argc++] = overrideArgs[i];
            }
            // Trims the unused slots so CodecMain's argc covers only filled entries.
            Array.Resize(ref argv, argc);

            err = DSCCallThread(printStatusCallback, baseStatusMsg, argv);
            if (err < 0)
            {
                if (err == ERR.ABORTED)
                    err = ERR.RErr(ERR.ABORTED, "Aborted.");
                else
                {
                    // Duplicate the file so we can clean it up, but see it for debugging
                    string encOutFnDup = encOutFn + "_Dup";
                    FileIO.Copy(encOutFn, encOutFnDup);
                    err = ERR.RErr(err, BuildCodecError(encOutFnDup));
                    FileIO.Delete(encOutFnDup, false);
                }
            }

            FileIO.Delete(encOutFn, false);
            FileIO.Delete(logFn, false);
            if (removeConvertedInput)
                FileIO.Delete(dpxFn, false);

            return err;
        }

        /// <summary>
        /// Formats the codec's error file into a message. Each non-blank line is indented three
        /// spaces and separated by a newline. A missing file gives just the heading, and a file
        /// that yields no lines gets a fixed note.
        /// </summary>
        public static string BuildCodecError(string errLogFn)
        {
            string err = "DSC Codec error: \n";

            // Did it generate an error log
            if (File.Exists(errLogFn))
            {
                string[] lines = FileIO.SplitFileByLine(errLogFn);

                if (lines != null)
                {
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // Filter out whitespace lines that may be in log file
                        if (lines[i] != " " && lines[i] != "" && lines[i].Length>0 && lines[i][0]!='\0') 
                        {
                            if (i > 0) // Line feeds between error lines
                                err += "\n";
                            err = err + "   " + lines[i];
                        }
                    }
                }
                else
                    err += "   (Reference encoder failed without error message)";
            }

            return err;
        }
    }
}
