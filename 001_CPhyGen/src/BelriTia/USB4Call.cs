using System;

namespace BelriTia
{
    public static class USB4Call
    {
        public const int NO_ERROR = 0;
        // the update ran, and the instrument must be restarted
        public const int ERROR_UPDATE_EXECUTE = -999;
    }
}
