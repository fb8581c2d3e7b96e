/*
 * Names the DSC-compressed video format with RPCDefs.FMT_DSC_COMPRESSED's value.
 */
using System;

namespace CPhyGen
{
    public enum VideoFormat
    {
        DSCCompression = RPCDefs.FMT_DSC_COMPRESSED
    }
}
