namespace TorlaVex.Common.Enums
{
    /// <summary>
    /// The channel an account signs in through.
    /// </summary>
    enum AccountCategory
    {
        TorlaVex,
        Lenovo,
        Microsoft
    }
}
