namespace CPhyGenCtlRPC
{
    /// <summary>
    /// Command codes for the packet requests that RPCScript builds; the server's ProcessRPCCmd
    /// routes 1 to send, 2 to add-to-list and 4 to send-with-impairments.
    /// </summary>
    public enum RPCClientCmds
    {
        QUEUE_VALTAVIK_AND_PG_EMB_CMD = 0x01,
        ADD_TO_SEQRAM_AS_VALTAVIK_CMD = 0x02,
        QUEUE_IMPAIRED_VALTAVIK_CMD = 0x04
    }
}
