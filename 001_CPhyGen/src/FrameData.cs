/*
 * Carries one image frame's pixel buffer together with its geometry, format and source-file
 * metadata. The copy constructor copies each field in turn. pixels is an array, so the copy shares
 * the same byte array with its source, and writing into one frame's pixels changes the other's.
 */
using System;
using BelriTia;

public class FrameData
{
    public string srcFileName = "";
    public int videoFormat;
    public int X;
    public int Y;
    public int bytesPerLine;
    public int bitsPerPixel;
    public int startPix;
    public int startLine;
    /// <summary>
    /// Starts at 3, unlike the other integer fields, which keep the zero default when the empty
    /// constructor is used.
    /// </summary>
    public int bayerType = 3;
    public bool interlaced;
    public bool CSICompressEnable;
    public int CSICompressBitsPerPixel;
    public int videoErr;
    public int dataType;
    public int RGBBitOrder;
    public bool noConvert;
    public byte[] pixels;
    public DateTime lastModifiedTime;
    public DSCImage dscImage;
    public bool isBinary;
    public FrameData()
    {
    }
    public FrameData(FrameData fdSrc)
    {
        srcFileName = fdSrc.srcFileName;
        videoFormat = fdSrc.videoFormat;
        X = fdSrc.X;
        Y = fdSrc.Y;
        bytesPerLine = fdSrc.bytesPerLine;
        bitsPerPixel = fdSrc.bitsPerPixel;
        startPix = fdSrc.startPix;
        startLine = fdSrc.startLine;
        bayerType = fdSrc.bayerType;
        interlaced = fdSrc.interlaced;
        CSICompressEnable = fdSrc.CSICompressEnable;
        CSICompressBitsPerPixel = fdSrc.CSICompressBitsPerPixel;
        videoErr = fdSrc.videoErr;
        dataType = fdSrc.dataType;
        noConvert = fdSrc.noConvert;
        pixels = fdSrc.pixels;
        lastModifiedTime = fdSrc.lastModifiedTime;
        dscImage = fdSrc.dscImage;
        isBinary = fdSrc.isBinary;
        RGBBitOrder = fdSrc.RGBBitOrder;
    }
}
