namespace BelriTia
{
    /// <summary>
    /// The pipe to a helper process.
    /// </summary>
    public class PipeMgr
    {
        public void Disconnect()
        {
        }
    }
}
