namespace CPhyGen
{
    /// <summary>
    /// Icon values for the third argument of MsgBox.OK/YesNo/OKCancel.
    /// </summary>
    static class MsgBoxIcon
    {
        public const int Warning = MsgBox.Icon.Warning;
    }
}
