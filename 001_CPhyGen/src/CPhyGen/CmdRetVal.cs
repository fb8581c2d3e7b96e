using System;

namespace CPhyGen
{
    /// <summary>
    /// ABORT_FLAG is the code the DSC codec returns when its work was aborted.
    /// </summary>
    public enum CmdRetVal
    {
        ABORT_FLAG = -114
    }
}
