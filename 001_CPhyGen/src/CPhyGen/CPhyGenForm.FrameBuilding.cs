/*
 * Builds the per-frame pixel buffers that video-mode commands send, and holds the state for
 * defining macros over the remote-call interface. The public BuildFrameData parses the command's
 * arguments and passes them to the private BuildFrameData. That method either hands off to the
 * stereo path or loops over frames: it reads each frame, resizes or rotates it, then runs DSC
 * compression or converts the frame and runs CSI line compression. The stereo path splits or pairs
 * the eye images, rotates them, and either interleaves them into one composite buffer or emits
 * them as separate frames. CallThread runs a worker such as ThreadCompressFrame through a shared
 * object array and keeps the UI responsive while it waits. The RPC macro calls rely on
 * RPCMacroStart having set m_RPCMacro and m_definingRPCMacro, which CheckInMacro enforces.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Collections.Generic;
using BelriTia;
using System.Threading;
using CyUSB;

namespace CPhyGen {
    partial class CPhyGenForm : Form {

        /// <summary>
        /// Replaces frameData's pixels line by line. Each line's 10- or 12-bit symbols are unpacked
        /// into srcSyms, compressed into dstSyms, and packed at line * BytesPerLineOut in a new
        /// buffer. It returns 0 when compression is off and -1 with an ERR message on a bad
        /// combination. pixels, bitsPerPixel and bytesPerLine are only reassigned after every line
        /// succeeds, so an error return leaves frameData as it was.
        /// </summary>
        private int CSICompressFrame(FrameTiming timing, FrameData frameData) {
            if (!frameData.CSICompressEnable) return 0;

            int err;
            int H = timing.HActivePix;
            byte[] pixIn = frameData.pixels;
            int nBitsIn = frameData.bitsPerPixel;
            int BytesPerLineIn = frameData.bytesPerLine;
            int nBitsOut = frameData.CSICompressBitsPerPixel;
            // The compressed line must fill whole bytes. For example, H = 1920 at 7 bits is 13440
            // bits, or 1680 bytes, which is accepted. H = 1921 at 7 bits is 13447 bits, and 13447
            // & 7 = 7, so it is rejected.
            int LineLength = H * nBitsOut;
            int BytesPerLineOut = LineLength / 8;
            if ((LineLength & 7) != 0) {
                ERR.m_errorCode = -1;
                ERR.m_errorMsg = "Error: invalid compressed line length.  Must be integral number of bytes.";
                return ERR.m_errorCode;
            }

            byte[] newPixels = new byte[timing.VActiveLines * BytesPerLineOut ];
            // Chosen once from the input/output bit-depth pair and passed unchanged to the
            // compressor for every line.
            bool usePred1Flag = GetUsePred1Flag(nBitsIn, nBitsOut);

            int[] srcSyms = null;
            int[] dstSyms = null;
            // Allocated once with one symbol per active pixel and reused for every line, since
            // each unpack and compress call rewrites them in full.
            srcSyms = new int[H];
            dstSyms = new int[H];
            for (int line = 0; line < timing.VActiveLines; line++) {
                if (nBitsIn == 10 && nBitsOut == 8) {
                    err = UnpackSyms10(pixIn, line * BytesPerLineIn, H, ref srcSyms);
                    err = CompressLine10_8_10(usePred1Flag, srcSyms, ref dstSyms);
                }
                else if (nBitsIn == 10 && nBitsOut == 7) {
                    err = UnpackSyms10(pixIn, line * BytesPerLineIn, H, ref srcSyms);
                    err = CompressLine10_7_10(usePred1Flag, srcSyms, ref dstSyms);
                } 
                else if (nBitsIn == 10 && nBitsOut == 6) {
                    err = UnpackSyms10(pixIn, line * BytesPerLineIn, H, ref srcSyms);
                    err = CompressLine10_6_10(usePred1Flag, srcSyms, ref dstSyms);
                } 
                else if (nBitsIn == 12 && nBitsOut == 8) {
                    err = UnpackSyms12(pixIn, line * BytesPerLineIn, H, ref srcSyms);
                    err = CompressLine12_8_12(usePred1Flag, srcSyms, ref dstSyms);
                }
                else if (nBitsIn == 12 && nBitsOut == 7) {
                    err = UnpackSyms12(pixIn, line * BytesPerLineIn, H, ref srcSyms);
                    err = CompressLine12_7_12(usePred1Flag, srcSyms, ref dstSyms);
                }
                else if (nBitsIn == 12 && nBitsOut == 6) {
                    err = UnpackSyms12(pixIn, line * BytesPerLineIn, H, ref srcSyms);
                    err = CompressLine12_6_12(usePred1Flag, srcSyms, ref dstSyms);
                } else {
                    ERR.m_errorCode = -1;
                    ERR.m_errorMsg = "Error: unsupported compression parameters (srcBits = " + nBitsIn.ToString() + ", dstBits = " + nBitsOut.ToString() + ")";
                    return ERR.m_errorCode;
                }
                int dstPix = line * BytesPerLineOut;
                // At 8 bits each symbol is exactly one byte, so BytesPerLineOut equals H and the
                // symbols are copied directly. The 7- and 6-bit cases need the bit-packing
                // helpers.
                if (nBitsOut == 8) {
                    for (int i = 0; i < BytesPerLineOut; i++) {
                        newPixels[dstPix + i] = (byte)(dstSyms[i]);
                    }
                }
                else if (nBitsOut == 7) {
                    err = PackLineToRaw7(dstSyms, H, newPixels, dstPix);
                }
                else if (nBitsOut == 6) {
                    err = PackLineToRaw6(dstSyms, H, newPixels, dstPix);
                } else {
                    ERR.m_errorCode = -1;
                    ERR.m_errorMsg = "Error: unsupported compression parameters (srcBits = " + nBitsIn.ToString() + ", dstBits = " + nBitsOut.ToString() + ")";
                    return ERR.m_errorCode;
                }
                if (err < 0) {
                    ERR.m_errorCode = -1;
                    ERR.m_errorMsg = "Error: compressed line length must be an integral number of bytes";
                    return ERR.m_errorCode;
                }
            }

            // Commit point. After this the frame describes compressed data, so a second call sees
            // bitsPerPixel equal to the compressed width and fails as unsupported.
            frameData.pixels = newPixels;
            frameData.bitsPerPixel = nBitsOut;
            frameData.bytesPerLine = BytesPerLineOut;
            return 0;
        }

        /// <summary>
        /// Needs 3 bytes per pixel and at least X*Y*3 bytes. Output row x is source column x read
        /// from the bottom row upward, which is a clockwise quarter turn with rows stored top to
        /// bottom. For example, a 2x2 image A B / C D becomes C A / D B, and X and Y are swapped.
        /// </summary>
        public int RotateFrame90(FrameData frame)
        {
            if (frame.pixels.Length < (frame.X * frame.Y * 3))
            {
                return ERR.RErr(-1, "RotateFrame90: pixel buffer too small.");
            }
            int oX = frame.X;
            int oY = frame.Y;
            byte[] srcPixels = frame.pixels;
            int srcIdx = 0;
            // vertOffset steps srcIdx back one source row (3*oX bytes). horizOffset is the byte
            // offset of the last source row, where each column walk starts.
            int vertOffset = (-3 * oX);
            int horizOffset = 3 * (oY - 1) * oX;
            int x;
            int y;
            frame.X = oY;
            frame.Y = oX;
            // The new buffer keeps the source length, so any bytes past X*Y*3 stay zero.
            frame.pixels = new byte[srcPixels.Length];
            int dstIdx = 0;
            for (x = 0; x < oX; x++)
            {
                srcIdx = horizOffset + (3 * x);
                for (y = oY - 1; y >= 0; y--)
                {
                    frame.pixels[dstIdx++] = srcPixels[srcIdx];
                    frame.pixels[dstIdx++] = srcPixels[srcIdx + 1];
                    frame.pixels[dstIdx++] = srcPixels[srcIdx + 2];
                    srcIdx += vertOffset;
                }
            }
            return 0;
        }

        public int GeneratePPSFromFile(string fn, ref byte[] ppsBuf) {
            // Passes the current active width, height and m_DSCConfig, so the PPS matches the
            // present timing.
            return DSCCodec.GetOrGeneratePPS(fn, m_frameTiming.HActivePix, m_frameTiming.VActiveLines, m_DSCConfig, ref ppsBuf);
        }

        /// <summary>
        /// Pixel p goes to the left frame when p is even and to the right when odd. Because X is
        /// even, every row starts at an even p, so even columns always go left. For example, a row
        /// P0 P1 P2 P3 gives left P0 P2 and right P1 P3. Both outputs get X/2 by Y and fresh
        /// buffers.
        /// </summary>
        public int StereoSplitFrame(FrameData fullFrame, FrameData LFrame, FrameData RFrame) {
            if (fullFrame.pixels.Length < fullFrame.X * fullFrame.Y * 3)
                return ERR.RErr(-1, "StereoSplitFrame: pixel buffer too small.");
            if ((fullFrame.X & 1) == 1)
                return ERR.RErr(-1, "StereoSplitFrame: expected frame with even number of pixels in a line.");
            LFrame.X = fullFrame.X / 2;
            LFrame.Y = fullFrame.Y;
            LFrame.pixels = new byte[LFrame.X * LFrame.Y * 3];
            RFrame.X = fullFrame.X / 2;
            RFrame.Y = fullFrame.Y;
            RFrame.pixels = new byte[RFrame.X * RFrame.Y * 3];
            int src = 0;
            int dstL = 0;
            int dstR = 0;
            for (int p = 0; p < fullFrame.X * fullFrame.Y; p++) {
                if ((p & 1) == 0) {
                    LFrame.pixels[dstL++] = fullFrame.pixels[src++];
                    LFrame.pixels[dstL++] = fullFrame.pixels[src++];
                    LFrame.pixels[dstL++] = fullFrame.pixels[src++];
                } else {
                    RFrame.pixels[dstR++] = fullFrame.pixels[src++];
                    RFrame.pixels[dstR++] = fullFrame.pixels[src++];
                    RFrame.pixels[dstR++] = fullFrame.pixels[src++];
                }
            }
            return 0;
        }

        /// <summary>
        /// Joins two RGB888 eye images into compositeFrame. Frame mode places them top and bottom,
        /// with blank lines between unless VSync3D. Line mode places each left row followed by the
        /// matching right row. Pixel mode alternates left and right pixels. The result is then
        /// converted to the composite frame's format. An unrecognised mode returns -1 without
        /// setting an ERR message and leaves compositeFrame unchanged.
        /// </summary>
        public int BuildCompositeStereoBuf(FrameTiming frameTiming, FrameData LFrame, FrameData RFrame, FrameData compositeFrame) {
            // Swap order if right eye first.
            FrameData leftFrame = LFrame;
            FrameData rightFrame = RFrame;
            if (frameTiming.IsRightEyeFirst()) {
                leftFrame = RFrame;
                rightFrame = LFrame;
            }
            // Both buffers are checked against LFrame's dimensions, so RFrame must be the same
            // size.
            int singleFrameLen = 3* LFrame.X * LFrame.Y;
            if (LFrame.pixels.Length != singleFrameLen || RFrame.pixels.Length != singleFrameLen)
                return ERR.RErr(-1, "BuildCompositeStereoBuf: unexpected frame buffer length");
            // Gap size is interFrameVAct blank lines of 3*compositeFrame.X bytes each. For
            // example, X = 1920 with 45 lines gives 259200 bytes. It is zero when VSync3D.
            int vsyncPixels = frameTiming.VSync3D ? 0 : (3 * compositeFrame.X * frameTiming.interFrameVAct);
            // In line and pixel modes any gap bytes are not written and stay zero at the end of
            // the buffer.
            byte[] dat = new byte[2 * singleFrameLen + vsyncPixels]; // New allocated frame buffer.
            int src;
            int dstL;
            int dstR;
            if (frameTiming.IsLRFrameMode()) {
                int dstP = 0;
                Array.Copy(leftFrame.pixels, 0, dat, dstP, singleFrameLen);
                dstP += singleFrameLen;
                if (!frameTiming.VSync3D) {
                    // Insert dummy lines between top and bottom frame:
                    for (int vSyncLine = 0; vSyncLine < frameTiming.interFrameVAct; vSyncLine++) {
                        for (int i = 0; i < 3 * compositeFrame.X; i++)
                            dat[dstP++] = 0;
                    }
                }
                Array.Copy(rightFrame.pixels, 0, dat, dstP, singleFrameLen);
            }
            else if (frameTiming.IsLRLineMode()) {
                src = 0;
                dstL = 0;
                dstR = 0;
                // Each composite row is 6*X bytes: the left row's 3*X bytes, then the right row's.
                for (int Y = 0; Y < leftFrame.Y; Y++) {
                    for (int X = 0; X < 3 * leftFrame.X; X++) {
                        dat[src++] = leftFrame.pixels[dstL++];
                    }
                    for (int X = 0; X < 3 * rightFrame.X; X++) {
                        dat[src++] = rightFrame.pixels[dstR++];
                    }
                }
        }
            else if (frameTiming.IsLRPixelMode()) {
                src = 0;
                dstL = 0;
                dstR = 0;
                for (int Y = 0; Y < leftFrame.Y; Y++) {
                    // Writes L0 R0 L1 R1 …, the reverse of StereoSplitFrame's even/odd split.
                    for (int X = 0; X < 1 * leftFrame.X; X++) {
                        dat[src++] = leftFrame.pixels[dstL++];
                        dat[src++] = leftFrame.pixels[dstL++];
                        dat[src++] = leftFrame.pixels[dstL++];
                        dat[src++] = rightFrame.pixels[dstR++];
                        dat[src++] = rightFrame.pixels[dstR++];
                        dat[src++] = rightFrame.pixels[dstR++];
                    }
                }
        } else {
                return (-1);
            }
            compositeFrame.pixels = dat;
            // Converts in place, using the format fields that compositeFrame already carries.
            FrameConvert.RGB888_To_FrameFormat(compositeFrame);
            return 0;
    }

        /// <summary>
        /// Derives one eye's image size from the active timing. In frame mode each eye uses the
        /// full size when VSync3D is set. Otherwise the blank gap is removed and the rest halved:
        /// 1920x2205 with a 45-line gap gives 1920x1080, and cross orientation then swaps X and Y.
        /// In other modes the width is halved (oX/2 by oY), or the result is oY/2 by oX with cross
        /// orientation.
        /// </summary>
        public void GetStereoDims(FrameTiming frameTiming, ref int stereoImX, ref int stereoImY) {
            int oX = frameTiming.HActivePix;
            int oY = frameTiming.VActiveLines;
        if (frameTiming.IsLRFrameMode()) {
                if (frameTiming.VSync3D) {
                    stereoImX = oX;
                    stereoImY = oY;
                } else {
                    stereoImX = oX;
                    stereoImY = (oY - frameTiming.interFrameVAct) / 2;
                }
                if (frameTiming.IsCrossOrientation()) {
                    int temp = stereoImX; stereoImX = stereoImY; stereoImY = temp;
                }
        }
            else {
                if (frameTiming.IsCrossOrientation()) {
                    stereoImX = oY / 2;
                    stereoImY = oX;
                }
                else {
                    stereoImX = oX / 2;
                    stereoImY = oY;
            }
        }
        }

    /// <summary>
    /// Builds stereo output frames. Binary sources pass straight through. For other sources each
    /// eye comes either from a second file (eye index 1) or from splitting one double-width image.
    /// Eyes are resized and rotated if needed, then emitted as two converted frames or one
    /// composite frame.
    /// </summary>
    public int BuildStereoFrameData(Cmd cmd, int srcFrameCnt, int videoFormat, int dataType, bool interlaced, int videoErr, int bayerType,
            FrameTiming timing, ref FrameData[] dstFrameData) {
        FrameData frameData = null;
        int stereoImX = 0;
        int stereoImY = 0;
        GetStereoDims(timing, ref stereoImX, ref stereoImY);
        FrameFileInfo frameSrc = new FrameFileInfo(null);
        if (frameSrc.Init(ref srcFrameCnt, cmd.fileName, true, stereoImX, stereoImY, videoFormat, timing.HActivePix,
                          timing.VActiveLines, cmd.payload, m_DSCConfig) < 0)
            return PSError(ERR.m_errorCode, ERR.m_errorMsg);
        // Check if the source frame is already compressed by its file extension.
        if (frameSrc.m_dscCompression || frameSrc.m_isDSC)
            return PSError(-1, "Error: DSC compression is not supported in stereoscopic mode.");
        frameSrc.InitOtherFields(0.0, interlaced, dataType, bayerType, videoErr, 0, false, 0);
        // Separate per-eye frames are only made for non-binary sources in frame mode with VSync3D.
        // Then the output array holds two entries per source frame, first eye then second.
        bool dstMultFrames = (!frameSrc.m_isBinary && timing.IsLRFrameMode() && timing.VSync3D);

        // Operate on each frame.
        int dstFrameCntI = 0;
        // For binary sources dstMultFrames is false, so the output count equals the source count
        // and the pass-through fills it one to one.
        int dstFrameCnt = srcFrameCnt;
        if (dstMultFrames) {
            dstFrameCnt *= 2;
        }
        dstFrameData = new FrameData[dstFrameCnt];
        for (int srcFrameCntI = 0; srcFrameCntI < srcFrameCnt; srcFrameCntI++) {
            // Pumping UI messages here lets the Stop button set m_abort between frames.
            Application.DoEvents();
            if (m_dsiToPG.m_abort) {
                return ERR.RErr(-114, "User aborted.");
            }
            G.mainFrm.Status("Building frame " + srcFrameCntI.ToString());
            if (frameSrc.ReadFrame(srcFrameCntI, 0, true, ref frameData) < 0)
                return PSError(ERR.m_errorCode, ERR.m_errorMsg);
            if (frameData.noConvert)
                return ERR.RErr(-114, "The CTS_COLORBARS frame cannot be used for stereo images.");
            {
                if (frameSrc.m_isBinary) {
                    dstFrameData[dstFrameCntI++] = frameData;
                }
                else {
                    // All three start as copies of the frame read for eye 0. With a stereo file
                    // pair, fdLeft is used as read and fdRight is replaced by eye 1. Otherwise
                    // leftFrame holds the whole double-width image, and StereoSplitFrame
                    // overwrites the size and pixels of fdLeft and fdRight.
                    FrameData fdLeft = new FrameData(frameData); 
                    FrameData fdRight = new FrameData(frameData);
                    FrameData leftFrame = new FrameData(frameData);
                // The pair path resizes each eye to m_stereoImX by m_stereoImY as set by Init. The
                // split path resizes the single image to 2*stereoImX by stereoImY from
                // GetStereoDims before halving it.
                if (frameSrc.m_isStereoFn) {
                    if (frameSrc.ReadFrame(srcFrameCntI, 1, true, ref fdRight) < 0)
                        return PSError(ERR.m_errorCode, ERR.m_errorMsg);
                        // Resize if input frames too big...
                        if (fdLeft.X != frameSrc.m_stereoImX || fdLeft.Y != frameSrc.m_stereoImY)
                            if (FrameConvert.ResizeFrame(fdLeft, frameSrc.m_stereoImX, frameSrc.m_stereoImY, 0) < 0)
                                return PSError(-1, "BuildStereoFrameData: error resizing left input frame ");
                        if (fdRight.X != frameSrc.m_stereoImX || fdRight.Y != frameSrc.m_stereoImY)
                            if (FrameConvert.ResizeFrame(fdRight, frameSrc.m_stereoImX, frameSrc.m_stereoImY, 0) < 0)
                                return PSError(-1, "BuildStereoFrameData: error resizing right input frame ");
                } else {
                        // Resize if input frame too big...
                        if (leftFrame.X != 2 * stereoImX || leftFrame.Y != stereoImY)
                            if (FrameConvert.ResizeFrame(leftFrame, 2 * stereoImX, stereoImY, 0) < 0)
                                return PSError(-1, "BuildStereoFrameData: error resizing input frame ");

                        // After the resize, leftFrame.X is even, which StereoSplitFrame requires.
                        if (StereoSplitFrame(leftFrame, fdLeft, fdRight) < 0)
                            return PSError(ERR.m_errorCode, ERR.m_errorMsg);
                    }

                    // The rotation swaps each eye's X and Y, matching the swapped dimensions that
                    // GetStereoDims reports for cross orientation.
                    if (timing.IsCrossOrientation()) {
                        if (RotateFrame90(fdLeft) < 0)
                            return PSError(-1, "BuildStereoFrameData: error rotating left input frame ");
                        if (RotateFrame90(fdRight) < 0)
                            return PSError(-1, "BuildStereoFrameData: error rotating right input frame ");
                    }
                    if (dstMultFrames) {
                        if (FrameConvert.RGB888_To_FrameFormat(fdLeft, frameSrc.m_videoFormat) < 0)
                            return PSError(ERR.m_errorCode, ERR.m_errorMsg);
                        if (FrameConvert.RGB888_To_FrameFormat(fdRight, frameSrc.m_videoFormat) < 0)
                            return PSError(ERR.m_errorCode, ERR.m_errorMsg);
                        // With right eye first, the right image becomes the earlier of the two
                        // output frames.
                        byte[] dataL = (timing.IsRightEyeFirst()) ? fdRight.pixels : fdLeft.pixels;
                        byte[] dataR = (timing.IsRightEyeFirst()) ? fdLeft.pixels : fdRight.pixels;
                        // Each output gets a fresh header from InitOutputFrame, whose pixels are
                        // then replaced by the converted eye buffer.
                        dstFrameData[dstFrameCntI] = frameSrc.InitOutputFrame();
                        dstFrameData[dstFrameCntI++].pixels = dataL;
                        dstFrameData[dstFrameCntI] = frameSrc.InitOutputFrame();
                        dstFrameData[dstFrameCntI++].pixels = dataR;
                    }
                    else {
                        // The composite buffer is built straight into the new output frame through
                        // its pixels field.
                        dstFrameData[dstFrameCntI] = frameSrc.InitOutputFrame();
                        if (BuildCompositeStereoBuf(timing, fdLeft, fdRight, dstFrameData[dstFrameCntI++]) < 0)
                            return PSError(-1, "BuildStereoFrameData: error building composite stereo buffer");
                    }
                }
            }
        }
        return 0;
    }

        /// <summary>
        /// Status callback for CallThread. On abort it forwards to DSCCodec.Abort; otherwise it
        /// appends the codec's percent progress to the base message. It returns 0 on both paths.
        /// </summary>
        public int ThreadCompressFrameStatusCallback(string baseStatusMsg, bool abort) {
            if (abort) {
                DSCCodec.Abort();
                return 0;
            }
            int progress = DSCCodec.GetCodecProgress();
            G.mainFrm.Status(baseStatusMsg + "   " + progress.ToString() + "% complete.");
            return 0;
        }

        // Calls DSCCodec.CompressFrame in separate thread.
        // On entry: argObjArray[0] : returns error code.
        //           argObjArray[1] : string object, returns error
        //                              message.
        //           argObjArray[2] : FrameData or string object 
        //                            containing source frame 
        //                            source or name of bmp file.
        //           argObjArray[3] - argObjArray[n] : frame 
        //                            compression parameters.
        // On complete:  argObjArray[0] is zero, 
        //                  or error code.
        //           argObjArray[1] contains error message, or "".
        //           argObjArray[3] - argObjArray[n] are unchanged.
        public void ThreadCompressFrame(object argObjArray) {
            int err = 0;
            object[] args = (object[])argObjArray;
            // objArgs[0] ... return code.
            // objArgs[1] ... return error message.
            // objArgs[2] ... FrameData or string object.
            // objArgs[3] ... DSCConfig object.
            // objArgs[4] ... dstFrame FrameData.
            DSCConfig dscConfig = (DSCConfig)args[3];
            FrameData dstFrame = (FrameData)args[4];
            // Chooses the CompressFrame overload by the runtime type of args[2]: an in-memory
            // frame or a source file name.
            if (args[2] is FrameData) {
                FrameData srcFrame = (FrameData)args[2];
                err = DSCCodec.CompressFrame(null, "", srcFrame, dscConfig, false,
                                             ref dstFrame);
            }
            else if (args[2] is String) {
                String srcFileName = (String)args[2];
                err = DSCCodec.CompressFrame(null, "", srcFileName, dscConfig, false,
                                             ref dstFrame);
            }
            else {
                err = -1;
                args[1] = "ThreadCompressFrame: internal error: unexpected argument type.";
            }
            // CallThread reads these two slots after the thread ends to form its return value.
            args[0] = err;
            args[1] = ERR.m_errorMsg;
        }

        /// <summary>
        /// tArgs reserves slots 0 and 1 for the result and copies the caller's first three
        /// arguments into slots 2–4, so at least three arguments are needed and any beyond three
        /// are not passed on. The thread is then polled every 10 ms: abort status is shown,
        /// statusFunc runs, and UI messages are pumped until the thread ends.
        /// </summary>
        public int CallThread(ParameterizedThreadStart threadFunc,
                              Util.CallbackSBRetI statusFunc,  string baseStatusMsg,
                              params object[] args) {
            object[] tArgs = new object[2 + args.Length];
            // tArgs[0] ... return code.
            // tArgs[1] ... return error message.
            // tArgs[2] ... first arg, etc...
            tArgs[2] = args[0];
            tArgs[3] = args[1];
            tArgs[4] = args[2];
            Thread thr = new Thread(threadFunc);
            thr.Start(tArgs);
                        // Wait for the thread to become alive:
            do {} while ((thr.ThreadState & System.Threading.ThreadState.Unstarted) != 0) ;
            // The status callback gets the current abort flag each pass, which is how an abort
            // reaches DSCCodec while compression runs.
            do {
                if (m_dsiToPG.m_abort) {
                    G.mainFrm.Status("Aborting... ");
                }
                if (statusFunc != null) {
                    statusFunc(baseStatusMsg, m_dsiToPG.m_abort);
                }
                Application.DoEvents();
                Util.Sleep(10);
            } while (thr.IsAlive);
            // tArgs[0] holds the boxed int result and tArgs[1] the message the worker stored.
            return ERR.RErr((int)tArgs[0], (String)tArgs[1]);
        }
        
        // If validateDim is true, validate that the FrameData fd dimensions match X x Y.
        public int ValidateDim(bool validateDim, FrameData fd, int X, int Y) {
            // Width is checked before height, so a frame wrong in both reports only the line
            // length.
            if (validateDim) {
                if (fd.X != X)
                    return PSError(-1, string.Format("Error {0} must have a line length of {1} pixels (dim: {2} x {3})", fd.srcFileName, X, fd.X, fd.Y));
                if (fd.Y != Y)
                    return PSError(-1, string.Format("Error {0} must have {1} lines (dim: {2} x {3})", fd.srcFileName, Y, fd.X, fd.Y));
            }
            return 0;
        }

        /// <summary>
        /// Calls must come in enable/disable pairs. Enable clears any pending abort, saves the
        /// previous enabled state on a stack and turns on the Stop button. Disable restores the
        /// saved state, so nested builds keep the outer setting.
        /// </summary>
        public void SetAbortProcessState(bool enable) {
            if (enable) {
                m_dsiToPG.SetAbort(false);
                m_abortEnableStack.Push(m_abortEnabledProcessing);
                m_abortEnabledProcessing = true;
                StopPGButton.Enabled = true;
            }
            else {
                m_abortEnabledProcessing = m_abortEnableStack.Pop();
                StopPGButton.Enabled = m_abortEnabledProcessing;
            }
        }

        /// <summary>
        /// Main frame builder. After an optional hand-off to the stereo path it reads each frame,
        /// then rescales or rotates, validates size, and compresses or converts the frame into
        /// frameData[i]. The per-frame route depends on whether the source is DPX, binary, a frame
        /// buffer or DSC, and whether DSC or CSI compression is on.
        /// </summary>
        private int BuildFrameData(Cmd cmd, int frameCnt, int videoFormat, int dataType, bool interlaced, bool CSICompressEnable,
                int CSICompressBitsPerPixel, int videoErr, int bayerType, bool disable3D, bool allowImageRescaling, bool validateDim,
                FrameTiming timing, ref FrameData[] frameData) {
            try {
                int err = 0;
                FrameData nextFrameData = null;
                FrameFileInfo frameFileInfo = new FrameFileInfo(m_userFrames);
                double rotDegPerFrame = 0;
                int frameWidth = timing.HActivePix;
                int frameHeight = timing.VActiveLines;

                // Paired with the finally block, so the abort state is restored on every return
                // from inside the try, including early error returns.
                SetAbortProcessState(true);

                // Stereo is only built for the DSI standard when the timing enables 3D and the
                // caller has not disabled it. With more than one sublink, subLinkImageMode must be
                // 0.
                if (!disable3D && timing.enable3D && m_standard == DSIToPG.DSI_STANDARD) {
                    if (m_subLinkCnt > 1 && timing.subLinkImageMode != 0) {
                        return PSError(-1, "Error: 3D frame support is not available in other than image clone mode.");
                    }
                    return BuildStereoFrameData(cmd, frameCnt, videoFormat, dataType, interlaced, videoErr, bayerType, timing, ref frameData);
                }

                // A negative frame count without payload spreads a full rotation across the frames.
                if (cmd.payload == null && frameCnt < 0) {
                    // For example, a count of -8 with no payload gives 8 frames at 45° each, and
                    // frame i is turned by 45*i degrees.
                    frameCnt = -frameCnt;
                    rotDegPerFrame = 360.0 / frameCnt;
                }

                // Init can change frameCnt through the ref, so the array below is sized from the
                // updated value.
                if ((err = frameFileInfo.Init(ref frameCnt, cmd.fileName, videoFormat, frameWidth, frameHeight, cmd.payload, m_DSCConfig)) < 0)
                    return PSError(ERR.m_errorCode, ERR.m_errorMsg);

                // Only write-memory commands carry the RGB888 bit-order setting; all others pass
                // 0.
                int rgb888WriteMemOrderIfAny = cmd.IsWriteMemCmd(m_standard) ? m_wmRGBBitOrder : 0;

                frameFileInfo.InitOtherFields(rotDegPerFrame, interlaced, dataType, bayerType, videoErr, rgb888WriteMemOrderIfAny,
                    CSICompressEnable, CSICompressBitsPerPixel);
                frameData = new FrameData[frameCnt];
                for (int frameCntI = 0; frameCntI < frameCnt; frameCntI++) {
                    Application.DoEvents();
                    if (m_dsiToPG.m_abort) {
                        return ERR.RErr(-114, "User aborted.");
                    }
                    string buildFrameMsg = "";
                    if (frameFileInfo.m_dscCompression) {
                        buildFrameMsg = "Building DSC frame " + frameCntI.ToString() + "...";
                    }
                    else {
                        buildFrameMsg = "Building frame " + frameCntI.ToString() + "...";
                    }
                    G.mainFrm.Status(buildFrameMsg);
                    // DPX files with DSC are compressed directly from their file name. Only the
                    // output header's dimensions can be validated beforehand.
                    if (frameFileInfo.m_isDPX && frameFileInfo.m_dscCompression) {
                        nextFrameData = frameFileInfo.InitOutputFrame();
                        // Validate dims... if required...
                        err = ValidateDim(validateDim, nextFrameData, frameWidth, frameHeight);
                        if (err < 0)
                            return err;
                        string fn = frameFileInfo.BuildFrameFn(frameCntI, 0);
                        err = DSCCodec.CompressFrame(new Util.CallbackS(G.mainFrm.Status), buildFrameMsg, fn, frameFileInfo.m_dscConfig, false, ref nextFrameData);
                        if (err < 0)
                            return PSError(err, ERR.m_errorMsg);
                    } else {
                        err = frameFileInfo.ReadFrame(frameCntI, 0, validateDim, ref nextFrameData);
                        if (err < 0)
                            return PSError(ERR.m_errorCode, ERR.m_errorMsg);

                        // Preprocess and postprocess the frame buffers, if required.
                        if (!frameFileInfo.m_isBinary & !frameFileInfo.m_isFrameBuf & !frameFileInfo.m_isDSC) {
                            // The angle is cumulative (m_rotDegPerFrame * frameCntI). Resizing
                            // runs when the size differs or the angle is nonzero, and is skipped
                            // for frames flagged noConvert.
                            if (allowImageRescaling && !nextFrameData.noConvert) {
                                double degPerFrame = frameFileInfo.m_rotDegPerFrame * frameCntI;
                                if (nextFrameData.X != frameWidth || nextFrameData.Y != frameHeight || degPerFrame != 0) {
                                    err = FrameConvert.ResizeFrame(nextFrameData, frameWidth, frameHeight, degPerFrame);
                                    if (err < 0)
                                        return PSError(ERR.m_errorCode, ERR.m_errorMsg);
                                }
                            }
                            err = ValidateDim(validateDim, nextFrameData, frameWidth, frameHeight);
                            if (err < 0)
                                return err;
                            // The codec writes its result back into nextFrameData through the ref
                            // argument.
                            if (frameFileInfo.m_dscCompression) {
                                err = DSCCodec.CompressFrame(new Util.CallbackS(G.mainFrm.Status), buildFrameMsg, nextFrameData, frameFileInfo.m_dscConfig, false, ref nextFrameData);
                                if (err < 0)
                                    return PSError(err, ERR.m_errorMsg);
                            }
                            else {
                                // A license check is required before any CSI-compressed frame is
                                // converted.
                                if (nextFrameData.CSICompressEnable) {
                                    err = m_dsiToPG.CheckLicense(true);
                                    if (err < 0)
                                        return PSError(ERR.m_errorCode, ERR.m_errorMsg);
                                }
                                err = FrameConvert.RGB888_To_FrameFormat(nextFrameData);
                                if (err < 0)
                                    return PSError(ERR.m_errorCode, ERR.m_errorMsg);
                                if (nextFrameData.CSICompressEnable) {
                                    // Runs after format conversion, so CSICompressFrame reads
                                    // lines in the packed 10- or 12-bit layout that the conversion
                                    // set up.
                                    err = CSICompressFrame(timing, nextFrameData);
                                    if (err < 0) {
                                        return PSError(err, string.Format("Error {0} compressing CSI frame: {1}", err, ERR.m_errorMsg));
                                    }
                                }
                            }
                        }
                        else if (frameFileInfo.m_isBinary && nextFrameData.CSICompressEnable) {
                            // A binary source keeps its bytes unchanged; only the header is
                            // updated to the compressed width. For example, 1920 pixels at 6 bits
                            // is 11520 bits, giving bytesPerLine 1440.
                            nextFrameData.bitsPerPixel = nextFrameData.CSICompressBitsPerPixel;
                            int lineLengthBits = timing.HActivePix * nextFrameData.bitsPerPixel;
                            if ((lineLengthBits & 7) != 0) {
                                ERR.m_errorMsg = "Invalid compressed line length.  Must be integral number of bytes.";
                                return PSError(-1, string.Format("Error -1 compressing CSI frame: {0}", ERR.m_errorMsg));
                            }
                            nextFrameData.bytesPerLine = lineLengthBits / 8;
                        }
                        // The status line is updated after every frame, not once at the end.
                        if (frameFileInfo.m_dscCompression) {
                            G.mainFrm.Status("DSC frame(s) built.");
                        } else {
                            G.mainFrm.Status("Frame(s) built.");
                        }
                    }
                    // Recorded on each frame so later stages can tell raw binary payloads from
                    // built frames.
                    nextFrameData.isBinary = frameFileInfo.m_isBinary;
                    frameData[frameCntI] = nextFrameData;
                }
            }
            finally {
                SetAbortProcessState(false);
            }
            return 0;

        }

        /// <summary>
        /// Applies CSI compression to every frame flagged for it and stops at the first error.
        /// Frames already compressed fail because of the bit-depth rule in CSICompressFrame.
        /// </summary>
        private int CompressFrames(FrameTiming timing, FrameData[] frameData) {
            int err;
            for (int i = 0; i < frameData.Length; i++) {
                if (frameData[i].CSICompressEnable) {
                    if ((err = CSICompressFrame(timing, frameData[i])) < 0)
                        return err;
                }
            }
            return 0;
        }

        /// <summary>
        /// Both conditions are evaluated. It fails unless a definition is open and a macro object
        /// exists.
        /// </summary>
        private int CheckInMacro() {
            if (!m_definingRPCMacro | m_RPCMacro == null)
                return ERR.RErr(-1,"Error: START_MACRO must be called first.");
            return 0;
        }

        /// <summary>
        /// Starts a new remote macro and discards any one in progress. It uses the same internal
        /// macro definition and code 0xFD that SaveMacro gives UI-built macros.
        /// </summary>
        private void RPCMacroStart() {
            m_RPCMacro = new Cmd();
            m_RPCMacro.name = "RPC Macro";
            m_RPCMacro.cmdDef = new CmdDef(true);
            m_RPCMacro.cmdDef.name = "InternalMacro";
            m_RPCMacro.cmdDef.cmdCode = 0xFD;
            m_RPCMacro.macroList = new List<Cmd>();
            m_definingRPCMacro = true;
        }

        /// <summary>
        /// Commands are kept in the order added, which is the order the macro plays them.
        /// </summary>
        private int RPCMacroAddCmd(Cmd cmd) {
            int err;
            if ((err = CheckInMacro()) < 0) {
                return err;
            }
            m_RPCMacro.macroList.Add(cmd);
            return 0;
        }

        // Add the new command to the command list.
        // If !autoDelete, fail if there is already a command by that name.
        // If autoDelete, delete an existing command by the same name.
        // Return 0, or negative error.
        private int RPCAddCmd(Cmd newCmd, bool autoDelete) {
            // autoDelete : delete an existing command of the same name.
            int ii = m_curCmdList.FindIndex(x => x.name == newCmd.name);
            // Names must match exactly. With autoDelete only the first match is removed before the
            // insert.
            if (ii >= 0) {
                if (autoDelete) {
                    m_curCmdList.RemoveAt(ii);
                } else {
                    return ERR.RErr(-1, "Error adding new command (" + newCmd.name + " already exists).");
                }
            }
            // Don't add unnamed commands (containing frames of nonstandard reg set size, and other special cases.
            if (newCmd.name != "") {
                // Unnamed commands are left out of the list, but the UI update below still runs.
                Util.AddItemToSortedList(newCmd, m_curCmdList, "Cmd list", false, ref m_sortCmdList);
            }
            object[] args = new object[1];
            args[0] = newCmd;
            // Invoke runs UIUpdateCmdInfo on the form's UI thread and waits for it to finish.
            Invoke(new UISendValtavikCmdDelegate(this.UIUpdateCmdInfo), args);
            return 0;
        }

        // Used primarily for RPC interface to update the CPhyGen UI component for each new command (macro or single cmd). 
        private void UIUpdateCmdInfo(Cmd newCmd) {
            UpdateCmdButtonLabels();
            UpdateCmdNameCombo(newCmd);
        }

        /// <summary>
        /// Closes the definition and adds the macro under macroName. m_RPCMacro is cleared whether
        /// or not the add succeeds, so after a failure a new START_MACRO is needed.
        /// </summary>
        private int RPCMacroDefine(string macroName, bool autoDelete) {
            int err = CheckInMacro();
            if (err < 0) {
                return err;
            }
            m_definingRPCMacro = false;
            m_RPCMacro.name = macroName;
            err = RPCAddCmd(m_RPCMacro, autoDelete);
            m_RPCMacro = null;
            if (err < 0) {
                G.mainFrm.Status(string.Format("Error defining macro ({0}).", macroName));
                return err;
            }
            G.mainFrm.Status(string.Format("Macro defined ({0}).", macroName));
            return 0;
        }

        /// <summary>
        /// Plays the open macro after instrument setup, if setup is pending. Clearing
        /// m_definingRPCMacro means a later add, define, measure or send fails CheckInMacro until a
        /// new start. STATUS_NO_ERROR_PRINT is turned into -1 before returning.
        /// </summary>
        private int RPCMacroMeasure() {
            int err = CheckInMacro();
            if (err < 0) {
                return err;
            }
            if (m_needSetupPG) SetupInst();
            m_definingRPCMacro = false;
            err = PlayMacro(m_RPCMacro, false, true);
            if (ERR.m_errorCode == ERR.STATUS_NO_ERROR_PRINT) ERR.m_errorCode = -1;
            return err;
        }

        /// <summary>
        /// Returns the global ERR code after sending rather than a value from SendCommand, and maps
        /// STATUS_NO_ERROR_PRINT to -1 as the measure path does.
        /// </summary>
        private int RPCMacroSend() {
            int err = CheckInMacro();
            if (err < 0) {
                return err;
            }
            m_definingRPCMacro = false;
            SendCommand(m_RPCMacro, false, m_loop);
            if (ERR.m_errorCode == ERR.STATUS_NO_ERROR_PRINT) ERR.m_errorCode = -1;
            return ERR.m_errorCode;
        }

        /// <summary>
        /// Saves the UI's m_macroCmdList as a macro under name. It refuses to replace a non-macro
        /// command and asks before replacing an existing macro. It returns false on refusal or
        /// cancel and true once saved.
        /// </summary>
        private bool SaveMacro(string name) {
            UpdateStatusMsg();
            Cmd existingCmd = m_curCmdList.Find(x => x.name == name);
            if (existingCmd != null) {
                if (existingCmd.macroList == null) {
                    MsgBox.OK("Can't overwrite existing command with macro by same name.");
                    return false;
                } else { // Replacing existing macro definition on same name:
                    if (!MsgBox.OKCancel(
                        string.Format("Replace existing macro definition for {0}?", name),
                        "Confirm", MsgBox.Icon.Warning)) {
                        G.mainFrm.Status("Canceled.");
                        return false;
                    }
                    // A new list is filled, so later edits to m_macroCmdList do not change the
                    // saved macro, although the Cmd objects themselves are shared.
                    existingCmd.macroList = new List<Cmd>();
                    foreach (Cmd cmd in m_macroCmdList) {
                        existingCmd.macroList.Add(cmd);
                    }
                    G.mainFrm.Status(string.Format("Saved changes to macro ({0}).", name));
                }
            }
            else {
                Cmd newCmd = new Cmd();
                newCmd.name = name;
                newCmd.cmdDef = new CmdDef(true);
                newCmd.cmdDef.name = "InternalMacro";
                newCmd.cmdDef.cmdCode = 0xFD;
                newCmd.macroList = new List<Cmd>();
                foreach (Cmd cmd in m_macroCmdList) {
                    newCmd.macroList.Add(cmd);
                }
                Util.AddItemToSortedList(newCmd, m_curCmdList, "Cmd list", true, ref m_sortCmdList);
                UpdateCmdButtonLabels();
                UpdateCmdNameCombo(newCmd);
                G.mainFrm.Status(string.Format("New macro saved ({0}).", name));
            }
            // The command is marked unmodified while the overall setup is marked modified.
            SetCmdModified(false);
            m_modified = true;
            return true;
        }

        /// <summary>
        /// Parses the optional video arguments, each with a default when absent. VC must be 0–3.
        /// Frame Count defaults to 1 and must be nonzero; a negative count later means per-frame
        /// rotation. Interlaced must be 0 or 1. Video Error defaults to 0. It then calls the full
        /// builder with 3D allowed and size checks on.
        /// </summary>
        public int BuildFrameData(Cmd cmd, ArgList argList, int dstVideoFmt, ref FrameData[] frameData) {
            int err = 0;
            if (cmd.fileName.ToUpper().StartsWith("USERFRAME"))
                return ERR.RErr(-108, "Error: video mode command does not support USERFRAME syntax");

            int VC = 0;
            if (argList.FindArgIndex("VC") >= 0) {
                if ((err = ParseIntRadixArg(argList, "VC", ref VC)) < 0 || VC < 0 || VC > 3)
                    return ERR.RErr(-108, "Virtual channel must be integer between 0 and 3 (inclusive).");
            }
            // The virtual channel is stored on the shared m_frameTiming even if a later argument
            // fails.
            m_frameTiming.SetVirtChan(VC);

            int frameCnt = 1;
            if (argList.FindArgIndex("Frame Count") >= 0) {
                if ((err = ParseIntRadixArg(argList, "Frame Count", ref frameCnt)) < 0)
                    return ERR.RErr(-108, "Can't parse integer Frame Count.");
                if (frameCnt == 0)
                    return ERR.RErr(-108, "FrameCnt must be greater than zero for video-mode command.");
            }
            bool interlaced = false;
            if (argList.FindArgIndex("Interlaced") >= 0) {
                int interlaceFlag = 0;
                if ((err = ParseIntRadixArg(argList, "Interlaced", ref interlaceFlag)) < 0 || 
                    (interlaceFlag != 0 && interlaceFlag != 1))
                        return ERR.RErr(-108, "Interlace value should be 0 or 1.");
                interlaced = (interlaceFlag == 1);
                if (interlaced && !cmd.IsDSIVideoInterlaceCapable(cmd.cmdDef.cmdCode))
                    return ERR.RErr(-108, "Only YCbCr video modes support interlace.");
            }
            int videoErr = 0;
            if (argList.FindArgIndex("Video Error") >= 0) {
                if ((err = ParseIntRadixArg(argList, "Video Error", ref videoErr)) < 0)
                    return ERR.RErr(-108, "Can't parse Video Error as integer.");
            }

            int dataType = 0;
            int dataTypeMapForCSI2_0 = 0;
            // The command code and standard decide whether the command is CSI-compressed. When it
            // is, this call also fills dataTypeMapForCSI2_0, which is passed on as the compressed
            // bits per pixel.
            bool CSICompressEnable = G.m_dphyPkt.IsCSICompressionVideoCmd(cmd.cmdDef.cmdCode, m_standard, ref dataTypeMapForCSI2_0); // For standards with explicit compression flags in themselves.
            if (CSICompressEnable) {
                // Compressed commands must supply their data type in "User DataType". Other
                // commands use the command code itself as the data type.
                if ((err = ParseIntRadixArg(argList, "User DataType", ref dataType)) < 0) {
                    return PSError(err, string.Format("Error: can't parse User DataType"));
                }
            } else {
                dataType = cmd.cmdDef.cmdCode;
            }

            err = BuildFrameData(cmd, frameCnt, dstVideoFmt, dataType, interlaced, CSICompressEnable, dataTypeMapForCSI2_0, videoErr,
                m_bayerType, false, m_allowImageRescaling, true, m_frameTiming, ref frameData);
            if (err < 0)
                return err;

            return 0;
        }
    }
}
