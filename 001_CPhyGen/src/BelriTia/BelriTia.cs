/*
 * Classifies a frame source name as a test pattern, user-frame buffer, image, video or binary
 * data, works out bits per pixel and line length from the video format, and checks stereo (L/R),
 * dual-image (A/B) and numbered multi-frame file sets. It then builds per-frame file names and
 * reads frames into FrameData. Init must run before BuildFrameFn or ReadFrame, because it sets the
 * type flags and the directory and base names they use. InitOtherFields supplies the remaining
 * properties that InitOutputFrame copies into each new frame. ImageHandling holds static helpers
 * that copy bitmap pixels to and from byte arrays and load, save, resize and rotate images.
 * MyComboBox replaces its normal drop-down with a context menu built from child-to-parent links
 * between item names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using Microsoft.Win32;

namespace BelriTia
{
    public class FrameFileInfo
    {
        // Program supports 4 user frame buffers.
        public const int USER_FRAME_CNT = 4;

        // Frame buffers may be jpg (etc.) and test pats pre-decoded into user frames.
        // Must point to 4-element array.
        public FrameData[] m_userFrames;

        /// <summary>
        /// For a multi-frame sequence this is the number parsed from the end of the given name;
        /// frame n is then read from number m_firstIndex + n.
        /// </summary>
        public int m_firstIndex = 0; // and these fields refer to file names
        public string m_fileNameIn = "";
        public string m_dirName = "";
        public string m_fileNameNoExt = "";
        public string m_fileExt = "";
        /// <summary>
        /// The part of the name before that trailing number, or the whole name (without extension)
        /// when the source is not multi-frame.
        /// </summary>
        public string m_fileBase = "";

        public int m_frameCnt = 0;
        public bool m_isDualImageFn = false;
        public bool m_isStereoFn = false;
        public bool m_isTestPat = false;
        public bool m_isImage = false;
        public bool m_isVideo = false;
        public bool m_isMultiFn = false;
        public bool m_isBinary = false;
        public bool m_isFrameBuf = false;
        public bool m_isDSC = false;
        public bool m_isDPX = false;
        public bool m_usesFile = false;

        /// <summary>
        /// Init treats format 33 as DSC compression and format 1000 as forced binary data.
        /// </summary>
        public int m_videoFormat = 0;
        public int m_X = 0;
        public int m_Y = 0;
        /// <summary>
        /// Both are rounded from the average bytes per pixel; Init shows a worked example.
        /// </summary>
        public int m_bitsPerPixel = 0;
        public int m_lineInBytes = 0;
        public bool m_stereoOK = false;
        public int m_stereoImX = 0; // in case left/right images are in M x N arrangement
        public int m_stereoImY = 0;
        /// <summary>
        /// Index into m_userFrames, set when the name matches USERFRAME followed by that index.
        /// </summary>
        public int m_frameBufInx = 0;
        public byte[] m_payload = null;  // in case data is fed directly through command param

        // Support for (even, odd) pairs of files and left/right image mode
        public bool m_isSlave = false;
        /// <summary>
        /// SplitImageMode treats modes 2 and 3 as split modes, where one frame is handed to a
        /// FrameConvert split routine and m_isSlave picks the side. Mode 1 instead reads a separate
        /// file pair whose names end in A and B.
        /// </summary>
        public const int DUAL_IF_MODE_CLONE_IMAGE = 0;
        public const int DUAL_IF_MODE_DUAL_IMAGE = 1;
        public const int DUAL_IF_MODE_LEFT_RIGHT_IMAGE = 2;
        public const int DUAL_IF_MODE_EVEN_ODD_PIXEL = 3;
        public int m_dualInterfaceMode = 0;  // see above cases

        // these are used only in conjunction with DSC
        public DSCConfig m_dscConfig;
        public double m_rotDegPerFrame = 0.0;
        public bool m_interlaced;
        public int m_dataType;
        public int m_bayerType;
        public int m_videoErr;
        public int m_RGBBitOrder;

        // For compression (DSC or CSI compression)
        public bool m_dscCompression;
        public bool m_CSICompressEnable = false;
        public int m_CSICompressBitsPerPixel = 0;

        // frames can come from a user-frame buffer
        // we need a default ctr to support rotated operation mode
        public FrameFileInfo()
        {
        }

        /// <summary>
        /// Init matches USERFRAME names against this array, and its entries may still be null if
        /// they have not been loaded.
        /// </summary>
        public FrameFileInfo( FrameData[] userFrames)
        {
            m_userFrames = userFrames;
        }

        // payload is non-null for command params
        public int Init(ref int frameCnt, string fn, int videoFormat, int X, int Y,
            byte[] payload, DSCConfig dscConfig)
        {
            // Forwards with stereo off, clone-image mode (0) and master role.
            return Init(ref frameCnt, fn, false, 0, 0, videoFormat, X, Y, 0, false, payload, dscConfig);
        }

        public int Init(ref int frameCnt, string fn, int videoFormat, int X, int Y, 
            int dualInterfaceMode, bool isSlave, byte[] payload, DSCConfig dscConfig)
        {
            return Init(ref frameCnt, fn, false, 0, 0, videoFormat, X, Y, dualInterfaceMode, isSlave, payload, dscConfig);
        }

        public int Init(ref int frameCnt, string fn, bool stereoOK, int stereoImX, int stereoImY, int videoFormat, int X, int Y,
            byte[] payload, DSCConfig dscConfig)
        {
            return Init( ref frameCnt, fn, stereoOK, stereoImX, stereoImY, videoFormat, X, Y, 0, false, payload, dscConfig);  
        }

        /// <summary>
        /// Returns 0 on success or a negative ERR.RErr code; any exception thrown inside becomes
        /// the can't-open-file error. frameCnt is passed by ref but only read here.
        /// </summary>
        public int Init(ref int frameCnt, string fn, bool stereoOK, int stereoImX, int stereoImY, int videoFormat, int X, int Y,
            int dualInterfaceMode, bool isSlave, byte[] payload, DSCConfig dscConfig)
        {
            int rc = 0;

            try
            {
                // This must come first, because it sets m_isFrameBuf, m_isVideo, m_usesFile,
                // m_dirName and m_fileNameNoExt, which every step below depends on. A non-null
                // payload or format 1000 forces the binary type.
                ParseFileType(fn, payload != null, videoFormat == 1000);

                m_frameCnt = frameCnt;

                m_videoFormat = videoFormat; 
                m_X = X;
                m_Y = Y;
                m_dualInterfaceMode = dualInterfaceMode;
                m_isSlave = isSlave;
                m_stereoOK = stereoOK;
                m_stereoImX = stereoImX;
                m_stereoImY = stereoImY;
                m_payload = payload;
                m_dscConfig = dscConfig;

                // For DSC, bits per pixel come from the configuration's BITS_PER_PIXEL setting
                // instead of the format table.
                m_dscCompression = videoFormat == 33;

                double DSCbytesPerPixel = 0.0;

                if (m_dscCompression)
                {
                    if (dscConfig == null)
                        return ERR.RErr(-1, "Error: null compression configuration ");

                    int vsScale = 0;
                    // If the setting can't be read, whatever ERR.m_errorCode then holds is
                    // returned unchanged.
                    ERR.m_errorMsg = "";
                    if (!dscConfig.ParseConfigForSetting("BITS_PER_PIXEL", true, ref vsScale))
                        return ERR.m_errorCode;

                    // Example: a BITS_PER_PIXEL value of 12 gives 1.5 bytes per pixel.
                    DSCbytesPerPixel = (double)vsScale / 8.0;
                }
                else
                {
                    // bytesPerPixel is only 4 bits, but prob OK since we don't need this info for most
                    // (special) video formats
                    DSCbytesPerPixel = FrameConvert.AvgBytesPerPixel(videoFormat);
                    // A table result of zero marks the format code as unknown.
                    if (DSCbytesPerPixel == 0)
                        return ERR.RErr(-1, string.Format("Error: unknown video format code " + videoFormat));
                }

                // Example: 1.5 bytes per pixel gives (int)(12 + 0.5) = 12 bits, and X = 1920 gives
                // 2880 bytes per line. At 2.5 bytes per pixel, X = 1001 gives (int)(2502.5 + 0.5)
                // = 2503.
                m_bitsPerPixel = (int)(8.0 * DSCbytesPerPixel + 0.5);
                m_lineInBytes = (int)((double)(X * DSCbytesPerPixel) + 0.5);

                // Both flags are set again only by the checks below, so a reused instance does not
                // keep an earlier stereo or multi-frame state.
                m_isStereoFn = false;
                m_isMultiFn = false;

                if (m_isFrameBuf)
                {
                    // see if it's a user-frame buffer          
                    string closedCaseFn = m_fileNameIn.ToUpper();
                    bool foundFrameBuf = false;
                    // With no user frame array nothing is matched, and the reference is refused
                    // below.
                    if (m_userFrames != null)
                    {
                        for (int i = 0; i < m_userFrames.Length; i++)
                        {
                            // Only the exact decimal index matches: "USERFRAME02" finds nothing
                            // and is rejected as an invalid reference.
                            if (closedCaseFn == "USERFRAME" + i)
                            {   // usr frame buffer
                                if (m_userFrames[i] == null)
                                    return ERR.RErr(-1, "Error: user frame " + m_fileNameIn + " has not been loaded.");
                                m_frameBufInx = i;   // return to caller for use with stereo
                                foundFrameBuf = true;
                                break;
                            }
                        }
                    }
                    if (!foundFrameBuf)
                        return ERR.RErr(-1, "Invalid user frame reference " + m_fileNameIn);
                }
                else
                {
                    if (m_isVideo)
                        return ERR.RErr(-1, "Error: video file decoding is no longer supported.");
                    if (m_usesFile)
                    {   // these types all use disk files
                        if (!File.Exists(fn))
                            return ERR.RErr(-1, "Error: can't find file " + fn);

                        // Binary and image files are typically named foo.valtavik, foo.jpg, etc.
                        // We require standard photo filenames only for multi-frame playback.
                        if (!m_isBinary)
                        {
                            // The stereo check returns 0 on every path; it only switches to L/R
                            // naming when the companion file is present.
                            rc = CheckStereoFnFormat(stereoOK);
                            if (rc < 0)
                                return rc;
                        }

                        if (m_dualInterfaceMode == DUAL_IF_MODE_DUAL_IMAGE)
                        {
                            rc = CheckDualImageFnFormat();
                            if (rc < 0)
                                return rc;
                        }

                        // This runs last, after the stereo or dual-image checks have removed the
                        // trailing L or A, so the frame number is looked for in the shortened
                        // name. Example: "img001L.jpg" with an existing "img001R.jpg" leaves
                        // "img001", which gives first index 1 and base "img".
                        rc = CheckMultiFnFormat(frameCnt); // adjusts frameCnt if necessary
                        if (rc < 0)
                            return rc;
                    }
                }
            }
            catch
            {
                return ERR.RErr(-1, "Error: can't open file " + fn);
            }

            return 0;
        }

        /// <summary>
        /// These values reach frames only through InitOutputFrame, so they must be set before
        /// ReadFrame for any source other than a user frame.
        /// </summary>
        public void InitOtherFields( double rotDegPerFrame, bool interlaced, int dataType, int bayerType, int videoErr, int RGBBitOrder, bool CSICompressEnable, int CSICompressBitsPerPixel)
        {
            m_rotDegPerFrame = rotDegPerFrame;
            m_interlaced = interlaced;
            m_dataType = dataType;
            m_bayerType = bayerType;
            m_videoErr = videoErr;
            m_RGBBitOrder = RGBBitOrder;
            m_CSICompressEnable = CSICompressEnable;
            m_CSICompressBitsPerPixel = CSICompressBitsPerPixel;
        }

        public bool SplitImageMode( int dualInterfaceMode)
        {
            return dualInterfaceMode == DUAL_IF_MODE_EVEN_ODD_PIXEL || dualInterfaceMode == DUAL_IF_MODE_LEFT_RIGHT_IMAGE;
        }

        /// <summary>
        /// With a payload or forceBinary, the name is only recorded and the source is binary.
        /// Otherwise the name is checked for a test pattern, a USERFRAME prefix and the extension
        /// lists (compared upper-case), and anything unmatched is binary. Only images, videos and
        /// binary sources read disk files, and none do when a payload is given.
        /// </summary>
        public void ParseFileType( string fn, bool cmdHasPayload, bool forceBinary)
        {
            m_fileNameIn = fn;
            
            m_fileExt = Path.GetExtension(fn);
            m_fileNameNoExt = Path.GetFileNameWithoutExtension(fn);
            m_dirName = "";

            // ref 21De14Cb09.2
            string[] PhotoExts = { ".BMP", ".JPG", ".DSC", ".DPX"}; // all assumed upper-case file exts
            string[] VideoExts = { ".MPEG", ".MPG", ".MP2", ".MP3", ".MP4", ".M2V", ".WMV", ".FLV", ".F4V", "MOV", "MKV", "AVI"};   

            m_isBinary = cmdHasPayload | forceBinary;

            m_isTestPat = false;
            m_isFrameBuf = false;
            m_isImage = false;
            m_isVideo = false;
            m_isDSC = false;
            
            if( !m_isBinary)
            {
                m_isTestPat = FrameConvert.IsTestPatName( fn);
                m_isFrameBuf = fn.ToUpper().StartsWith("USERFRAME");
                m_isImage = PhotoExts.Contains<string>(m_fileExt.ToUpper());
                m_isVideo = VideoExts.Contains<string>(m_fileExt.ToUpper());

                // Example: "data.raw" matches none of the checks above and is therefore read as
                // raw binary.
                m_isBinary = !m_isTestPat && !m_isFrameBuf && !m_isImage && !m_isVideo && !m_isDSC;
                // ".DSC" is also in PhotoExts, so such names set m_isImage too; ReadFrame tests
                // m_isDSC and m_isDPX before m_isImage, so the DSC reader or the DPX error takes
                // precedence.
                m_isDSC = m_fileExt.ToUpper() == ".DSC";
                m_isDPX = m_fileExt.ToUpper() == ".DPX";
            }

            m_usesFile = !cmdHasPayload && (m_isImage || m_isVideo || m_isBinary);

            if (m_usesFile)
                m_dirName = FileIO.GetDir(fn);
        }

        /// <summary>
        /// Stereo naming is enabled only when stereoOK is set, the name ends in 'L' and the
        /// matching 'R' file exists; otherwise the file is used as a single image without an error.
        /// Example: "shotL.bmp" plus "shotR.bmp" leaves m_fileNameNoExt "shot", and BuildFrameFn
        /// adds L or R from lrInx.
        /// </summary>
        int CheckStereoFnFormat( bool stereoOK)
        {
            if (!stereoOK)
                return 0;

            // 21Apr14Cb02.1
            if (!m_fileNameNoExt.EndsWith("L")) // ref 21Jul14Cb24.1
                return 0;

            string baseOfName = m_fileNameNoExt.Substring(0, m_fileNameNoExt.Length - 1);
            if (!File.Exists(m_dirName + baseOfName + "R" + m_fileExt))
                return 0;

            m_isStereoFn = true;
            m_fileNameNoExt = baseOfName;

            return 0;
        }

        /// <summary>
        /// Unlike stereo naming, a missing 'A' suffix or a missing 'B' companion is an error here.
        /// Example: "picA.jpg" needs "picB.jpg"; the master then reads A and the slave reads B.
        /// </summary>
        int CheckDualImageFnFormat()
        {
            if (!m_fileNameNoExt.EndsWith("A")) 
                return ERR.RErr(-1, "Error: dual-image filename must end in 'A' and have companion file ending in 'B'");

            string baseOfName = m_fileNameNoExt.Substring(0, m_fileNameNoExt.Length - 1);
            string BFileName = m_dirName + baseOfName + "B" + m_fileExt;
            if (!File.Exists(BFileName))
                return ERR.RErr(-1, "Error: dual-image mode requires companion file: " + BFileName);

            m_isDualImageFn = true;
            m_fileNameNoExt = baseOfName;

            return 0;
        }

        int CheckMultiFnFormat( int frameCnt)
        {
            m_fileBase = m_fileNameNoExt;
            m_isMultiFn = false;

            // A single-frame request always plays the named file as is.
            if (frameCnt > 1)
            {
                // if first instance not multiFN, assume single-frame playback
                Regex r = new Regex(@"0*[1-9][0-9]*");  // reges for a decimal number that doesn't start with 0 (unless all 0)
                MatchCollection matches = null;

                // require (1) match at end of file
                matches = Regex.Matches(m_fileNameNoExt, @"0*[1-9][0-9]*$");
                if (matches.Count <= 0)
                    return 0;

                // require (1) match overall
                matches = r.Matches(m_fileNameNoExt);
                if (matches.Count <= 0)
                    return 0;

                GroupCollection groups = matches[matches.Count - 1].Groups;
                // A digit run too large for int throws here, and Init's catch turns that into the
                // can't-open-file error.
                m_firstIndex = Convert.ToInt32(groups[0].Value);
                m_fileBase = m_fileNameNoExt.Substring(0, groups[0].Index);
                m_isMultiFn = true;

                // This probes the second frame (offset 1), tried with up to five leading zeros; if
                // it is absent, the single named file is repeated.
                if (!File.Exists(BuildFrameFn(1, 0)))
                {   // we want single-frame repeat operation after all!
                    m_fileBase = m_fileNameNoExt;
                    m_isMultiFn = false;
                }
            }

            return 0;
        }

        /// <summary>
        /// frameInx is an offset from m_firstIndex, and lrInx 0 selects the L file in stereo
        /// naming.
        /// </summary>
        public string BuildFrameFn(int frameInx, int lrInx)
        {
            if (m_isVideo) // not actually supported but just in case in future
                return m_fileNameIn;

            // 21Apr14Cb02.1
            string lrStr = "";
            if (m_isStereoFn)
                lrStr = lrInx == 0 ? "L" : "R";

            // The dual-image suffix overrides the stereo one: the slave reads B and the master
            // reads A.
            if (m_isDualImageFn)
                lrStr = m_isSlave ? "B" : "A";

            if (m_isMultiFn)
            {
                // The number is written without padding, and the loop below adds leading zeros.
                string fnNoDirOrBase = (m_firstIndex + frameInx).ToString() + lrStr + m_fileExt;
                string nextTry = "";
                // (eg) jpeg numbers: img1.jpg - img9.jpg, img10.jpg - img99.jpg, img100.jpg - img999.jpg, etc.
                for (int i = 0; i < 6; i++)
                {   // try to find file with leading zeos
                    string fn = m_dirName + m_fileBase + nextTry + fnNoDirOrBase;
                    if (File.Exists(fn))
                        return fn;
                    nextTry += "0";
                }
                // If none exist, the unpadded name is returned and the read fails later with that
                // name.
                return m_dirName + m_fileBase + fnNoDirOrBase; // caller can report error
            }

            return m_dirName + m_fileNameNoExt + lrStr + m_fileExt;
        }



        // allocate new frame of default video type, X, and Y
        // user will deep copy appropriate parts from input frame
        // user sets frame count
        public FrameData InitOutputFrame()
        {
            // The pixel array is left unset; the reader filling the frame provides it.
            FrameData f = new FrameData
            {
                srcFileName = "",
                videoFormat = m_videoFormat,
                X = m_X,
                Y = m_Y,
                bitsPerPixel = m_bitsPerPixel,
                bytesPerLine = m_lineInBytes,
                interlaced =  m_interlaced,
                dataType = m_dataType,
                CSICompressEnable =  m_CSICompressEnable,
                CSICompressBitsPerPixel = m_CSICompressBitsPerPixel,
                bayerType=  m_bayerType,
                videoErr = m_videoErr,
                RGBBitOrder = m_RGBBitOrder,
            };
            return f;
        }

        /// <summary>
        /// Returns 0 without touching the frame for modes 0 and 1.
        /// </summary>
        public int SplitFrameIfNecessary( FrameData fd)
        {
            if (SplitImageMode(m_dualInterfaceMode))
            {
                if (m_dualInterfaceMode == DUAL_IF_MODE_LEFT_RIGHT_IMAGE)
                    return FrameConvert.SplitImageBufferLR(fd, m_isSlave);
                else
                    return FrameConvert.SplitImageBufferEO(fd, m_isSlave);
            }

            return 0;
        }

        /// <summary>
        /// fd is replaced on every path that gets past the user-frame check. Returns 0 or a
        /// negative error code, and out of memory is reported as -198.
        /// </summary>
        public int ReadFrame(int frameInx, int lrInx, bool validateDim, ref FrameData fd)
        {
            int rc = 0;
            bool splitModeInUse = SplitImageMode( m_dualInterfaceMode);

            if (m_isFrameBuf)
            {   // deep copy from user frame
                // A user frame ignores frameInx and lrInx and skips the file naming and format
                // checks below.
                fd = new FrameData( m_userFrames[m_frameBufInx]);
                return 0;
            }

            // allocate output frame
            fd = InitOutputFrame();
            string fn = BuildFrameFn(frameInx, lrInx);
            fd.srcFileName = fn;

            try
            {
                if (m_isDSC)
                { 
                    if (splitModeInUse)
                        return ERR.RErr(-1, "DSC files are not supported in left/right image or even/odd pixel modes");
                    rc = DSCCodec.ReadDSC(fn, false, ref fd); // command doesn't tell us the real dimensions
                }
                else if (m_isDPX)
                {
                    return ERR.RErr(-1, "Error: DPX frames are only supported for DSC compression");
                }
                else if (m_isImage)
                {
                    rc = FrameConvert.ReadBMPOrJPG(fd, fn);
                    if (rc == 0)
                        rc = SplitFrameIfNecessary(fd); // image is wider than expected
                }
                else if (m_isVideo)
                    return ERR.RErr(-1, "Error: video file decoding is not supported");
                else if (m_isTestPat)
                {
                    // stereo OK and either-even-odd modes require the picture with to be twice as wide as the single-image size

                    if (m_stereoOK)
                    {
                        // The pattern is built at twice the single-image width so that each side
                        // keeps one image width after splitting. Example: m_stereoImX 960 gives a
                        // 1920-wide pattern.
                        fd.X = 2 * m_stereoImX;
                        fd.Y = m_stereoImY;
                    }

                    else if (splitModeInUse)
                        fd.X *= 2;

                    rc = FrameConvert.BuildTestPatFrame(fd, fn);

                    // Split modes are refused when the pattern builder sets fd.noConvert.
                    if (fd.noConvert && splitModeInUse)
                        return ERR.RErr(-1, "Test pattern + " + fn + " is not supported in left/right image or even/odd pixel modes");

                    if (rc == 0)
                        rc = SplitFrameIfNecessary(fd); // image is wider than expected
                }
                else if (m_isBinary)
                {
                    if (splitModeInUse)
                        return ERR.RErr(-1, "Binary files are not supported in left/right image or even/odd pixel modes");
                    rc = GetBinaryImageData(m_payload, fd, fn, validateDim);
                }
                else
                    return ERR.RErr(-1, "ReadFrame: unknown frame type");
            }
            catch (Exception ex) // most likely out of memory if file is too large ref 21May14Cb12.1
            {
                if (ex is OutOfMemoryException)
                    return ERR.RErr(-198, "Error: out of memory.");
                return ERR.RErr(-1, "ReadFrame: error building frame buffer");
            }

            return rc;
        }

        /// <summary>
        /// The expected size is Y times bytesPerLine (1080 × 2880 = 3,110,400 bytes). A file is
        /// read whole and kept at its full length even if it is longer, and a shorter file fails
        /// only when validateDim is set. A payload is cut to exactly that size when validating and
        /// is copied whole otherwise.
        /// </summary>
        public int GetBinaryImageData(byte[] payload, FrameData fd, string fileName, bool validateDim)
        {
            // validate size
            int len = fd.Y * fd.bytesPerLine;

            if (payload == null)
            {
                fd.srcFileName = fileName;
                if (FileIO.FileReadBytes(fileName, out fd.pixels) < 0)
                    return ERR.RErr(-104, "Error reading image file: " + fileName);
                if (validateDim && fd.pixels.Length < len)
                    return ERR.RErr(-106, "Error: file is too short for current timing configuration: " + fileName);
            }
            else
            {
                if (validateDim && len > payload.Length) // for dphy burst mode payload is headerless, may be too short
                    return ERR.RErr(-177, "Error: payload data is too short for current timing configuration");
                if (!validateDim)
                    len = payload.Length;
                fd.pixels = new byte[len];
                Array.Copy(payload, 0, fd.pixels, 0, len);
            }
            return 0;
        }


    } // end FrameFileInfo

    public class ImageHandling
    {
        /// <summary>
        /// The copy is |Stride| × Height bytes, so row padding is included: a 24-bit bitmap 5
        /// pixels wide has 15 data bytes per row but a stride of 16.
        /// </summary>
        public static byte[] GetBitmapBuffer(Bitmap bitmap)
        {
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(bounds, System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

            IntPtr ptr = bitmapData.Scan0;

            int bytes = Math.Abs(bitmapData.Stride) * bitmap.Height;
            byte[] buffer = new byte[bytes];
            System.Runtime.InteropServices.Marshal.Copy(ptr, buffer, 0, bytes);

            bitmap.UnlockBits(bitmapData);

            return buffer;
        }

        /// <summary>
        /// The buffer must match the bitmap's |Stride| × Height exactly, as one from
        /// GetBitmapBuffer on the same bitmap does; otherwise the bits are unlocked and -1 is
        /// returned.
        /// </summary>
        public static int SetBitmapBuffer(Bitmap bitmap, byte[] buf)
        {
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(bounds, System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
            IntPtr ptr = bitmapData.Scan0;
            int bytes = Math.Abs(bitmapData.Stride) * bitmap.Height;
            if (buf.Length != bytes)
            {
                bitmap.UnlockBits(bitmapData);
                return ERR.RErr(-1, "Error: incorrect buffer size (SetBitmapBuffer)");
            }
            System.Runtime.InteropServices.Marshal.Copy(buf, 0, ptr, bytes);
            bitmap.UnlockBits(bitmapData);
            return 0;
        }

        /// <summary>
        /// Returns null when the file can't be loaded; any image that isn't a Bitmap is converted
        /// into a new Bitmap.
        /// </summary>
        public static Bitmap ReadBitmapFromFile( string fn)
        {
            Image im = ReadImageFromFile(fn);
            if (im is Bitmap)
                return (Bitmap)im;

            return im == null ? null : new Bitmap(im);
        }

        public static Image ReadImageFromFile( string fn)
        {
            try
            {
                return Image.FromFile( fn);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The output type comes from the upper-cased extension alone, so names such as ".jpeg" or
        /// ".tif" are rejected.
        /// </summary>
        public static int WriteImageToFile( Image im, string fn, int format)
        {
            string ext = Path.GetExtension(fn).ToUpper();

            try
            {
                if (ext == ".BMP")
                    im.Save(fn, System.Drawing.Imaging.ImageFormat.Bmp);
                else if (ext == ".JPG")
                    im.Save(fn, System.Drawing.Imaging.ImageFormat.Jpeg);
                else if (ext == ".GIF")
                    im.Save(fn, System.Drawing.Imaging.ImageFormat.Gif);
                else if (ext == ".PNG")
                    im.Save(fn, System.Drawing.Imaging.ImageFormat.Png);
                else if (ext == ".TIFF")
                    im.Save(fn, System.Drawing.Imaging.ImageFormat.Tiff);
                else
                    return ERR.RErr(-1, "Error: image file must have extension: .jpg, .bmp, .gif, .png, or .tiff");
            }
            catch 
            {
                return ERR.RErr(-1, "Error saving image file (SaveImageToFile)");
            }

            return 0;
        }

        /// <summary>
        /// The size is truncated: a scale of 0.5 on a 1001x600 image gives 500x300. A scale small
        /// enough to make either side 0 keeps the original size.
        /// </summary>
        public static Image ResizeImage(Image image, double scale, double degRotate)
        {
            Size size = new Size((int)(scale * image.Width), (int)(scale * image.Height));
            return ResizeImage(image, size, degRotate, false);
        }

        public static Image ResizeImage(Image image, double xscale, double yscale, double degRotate)
        {
            Size size = new Size((int)(xscale * image.Width), (int)(yscale * image.Height));
            return ResizeImage(image, size, degRotate, false);
        }

        public static Image ResizeImage(Image image, int newWidth, int newHeight, double degRotate)
        {
            Size size = new Size( newWidth, newHeight);
            return ResizeImage(image, size, degRotate, false);
        }

        /// <summary>
        /// A zero width or height keeps the source size. With preserveAspectRatio the smaller ratio
        /// is used, so 1000x500 into 400x400 uses 0.4 and gives 400x200. On failure the error is
        /// recorded and null is returned.
        /// </summary>
        public static Image ResizeImage(Image image, Size size, double degRotate, bool preserveAspectRatio)
        {
            // reference: http://social.msdn.microsoft.com/Forums/vstudio/zh-CN/2bdd4cbb-b535-4185-a1e7-7bb5c74b7f40/c-resize-image-and-save-it-as-a-new-image-file?forum=csharpgeneral
            try
            {
                int newWidth;
                int newHeight;
                if (size.Width == 0 || size.Height == 0)
                {
                    newWidth = image.Width;
                    newHeight = image.Height;
                }
                else if (preserveAspectRatio)
                {
                    int originalWidth = image.Width;
                    int originalHeight = image.Height;
                    float percentWidth = (float)size.Width / (float)originalWidth;
                    float percentHeight = (float)size.Height / (float)originalHeight;
                    float percent = percentHeight < percentWidth ? percentHeight : percentWidth;
                    newWidth = (int)(originalWidth * percent);
                    newHeight = (int)(originalHeight * percent);
                }
                else
                {   // just use input dims
                    newWidth = size.Width;
                    newHeight = size.Height;
                }

                // The result is always 24-bit RGB, so any alpha channel is dropped.
                Image newImage = new Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb); // if using a jpeg with alpha factor, save now scales up pixel components
                using (Graphics graphic = Graphics.FromImage(newImage))
                {
                // Ref ProjNotes-PELNOFEN8FPGATesting.docx
                graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // Translating to the centre, rotating and translating back turns the image about
                // its centre; it is drawn at the full canvas size, so rotated corners are clipped.
                graphic.TranslateTransform(((float)newImage.Width) / 2, ((float)newImage.Height) / 2);
                graphic.RotateTransform((float)degRotate);
                graphic.TranslateTransform(-((float)newImage.Width) / 2, -((float)newImage.Height) / 2);
                graphic.DrawImage(image, 0, 0, newWidth, newHeight);
                }

                return newImage; 
            }
            catch
            {
                ERR.RErr(-1, "Resize Image: error resizing image.");
                return null;
            }
        }
}

   /// <summary>
   /// The menu width is fixed at 250 whatever the item text is; only the height comes from the base
   /// calculation.
   /// </summary>
   public class MyContextMenuStrip: ContextMenuStrip 

    {
      public override Size GetPreferredSize(Size proposedSize) 

        {
           Size preferredSize = base.GetPreferredSize(proposedSize);
            preferredSize.Width = 250;
            return preferredSize;
        }
       protected override void OnPaintBackground(PaintEventArgs e) {
       base.OnPaintBackground(e);
    }
    }

    public class MyComboBox : ComboBox
    {
        MyContextMenu m_menu;
        /// <summary>
        /// Maps each child item name to its parent name; a name that is not a key is a top-level
        /// node.
        /// </summary>
        Dictionary<string, string> m_links = new Dictionary<string, string>();

        public MyComboBox()
        {
            // Clicks in the menu arrive as item names and select the matching combo entry.
            m_menu = new MyContextMenu(this, new MyContextMenu.MenuClickCallback(this.SelectedNameChangedHandler));
        }

        /// <summary>
        /// If several items have the same text, the last one wins; a name that is not found leaves
        /// the selection unchanged.
        /// </summary>
        void SelectedNameChangedHandler(string name)
        {
            for (int i = 0; i < this.Items.Count; i++)
                if (this.Items[i].ToString() == name)
                    this.SelectedIndex = i;
        }

        /// <summary>
        /// The menu width is taken from the current combo width, so this must be called after the
        /// control has been sized.
        /// </summary>
        public void Init()
        {
            m_links.Clear();
            m_menu.ClearMenu();
            m_menu.SetMenuWidth(this.Width);
        }

        public void AddLink(string parentNodeName, string childNodeName)
        {
            // Dictionary.Add throws on a duplicate key, so each child can have only one parent.
            m_links.Add(childNodeName, parentNodeName);
        }

        public void DeleteAllLinks()
        {
            m_links.Clear();
        }

        /// <summary>
        /// Removes the node's link, then climbs the chain: if no other child still uses the parent,
        /// the parent's own link is removed as well. Example: with b→a and a→root, deleting b also
        /// removes a→root, and the recursion stops when root is not a key.
        /// </summary>
        public void DeleteLink(string nodeName)
        {
            string s = null;
            if (m_links.ContainsKey(nodeName))
            {
                s = m_links[nodeName]; // parent
                m_links.Remove(nodeName);
            }

            else
                return;

            foreach( string key in m_links.Keys)
            {   // don't delete the parent if it is still used
                if (m_links[key] == s)
                    return;
            }

                DeleteLink(s);
        }

        /// <summary>
        /// The menu is rebuilt each time it is opened. Example: links b→a and c→a with items b, c,
        /// d give menu level a with entries b and c, and d as a plain entry; when c is reached, a
        /// is already placed and is skipped.
        /// </summary>
        public void BuildMenu()
        {
            List< string> submenu = new List<string>();
            List<string> items = new List<string>();
            List<string> currentNodes = new List<string>();

            m_menu.ClearMenu();

            for (int i = 0; i < this.Items.Count; i++)
            {
                // compose a submenu based upon my links
                submenu.Clear();
                string nodeName = this.Items[i].ToString();
                if (m_links.ContainsKey(nodeName))
                {
                    string parentName = m_links[nodeName];
                    // currentNodes stops a parent or its siblings from being added again for a
                    // later child.
                    if (!currentNodes.Contains(parentName))
                    {
                        if (m_links.ContainsKey(parentName))
                        {
                            string grandparentName = m_links[parentName];

                            // the only way to get to a grandparent is to descend from the
                            // great-grandparent:
                            foreach (string key in m_links.Keys)
                            {
                                if (m_links[key] == grandparentName)
                                {
                                    submenu.Add(key);   // the parent is one of these
                                    currentNodes.Add( key);
                                }
                            }

                            m_menu.AddMenuLevel(grandparentName, submenu.ToArray());
                            currentNodes.Add( grandparentName);
                        }
                        else
                            submenu.Add(parentName);

                        // menu items are the nodes that rolled up into this parent
                        for (int j = 0; j < submenu.Count; j++)
                        {
                            parentName = submenu[j];
                            items.Clear();
                            foreach (string key in m_links.Keys)
                            {
                                if (m_links[key] == parentName)
                                {
                                    items.Add(key);
                                    currentNodes.Add(key);
                                }
                            }
                            m_menu.AddMenuLevel(parentName, items.ToArray());
                            currentNodes.Add(parentName); // so we don't add it twice
                        }
                    }
                }
                else if (!currentNodes.Contains(nodeName))
                    m_menu.AddMenuLevel(nodeName, (string[])null);
            }
        }

        /// <summary>
        /// Messages 513 and 515 open the custom menu just below the box instead of reaching the
        /// base ComboBox; all other messages are passed to it.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == 513 || m.Msg == 515)
            {
                BuildMenu();
                m_menu.Show(this, 0, Height);
            }
            else
                base.WndProc(ref m);
        }
    }

}
