namespace CPhyGenCtlRPC
{
    public static class VALTAVIKCommands
    {
        /// <summary>
        /// Upper-byte tags of a packet command code (DSI 0x400, CSI 0x500). Codes with these tags
        /// carry the VC in bits 6-7 of the low byte.
        /// </summary>
        public enum DataType
        {
            DT_SH_COMMANDS = 0x0400,
            DT_LONGCMD_PACKETS = 0x0500
        }
    }
}
