namespace CPhyGen
{
    /// <summary>
    /// Flag values for the third argument of MsgBox.OK/YesNo/OKCancel.
    /// </summary>
    static class MsgBoxExFlags
    {
        public const int Warning = MsgBox.Icon.Warning;
    }
}
