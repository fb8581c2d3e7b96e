using System;

namespace CPhyGen
{
    public static class DEVICE_DSI
    {
        // ms to wait for an insertion that may still be pending
        public const int DEVICE_INSERT_POTENTIALLY_PENDING = 500;
    }
}
