namespace RegClass
{
    /// <summary>
    /// What LicenseWarningF is shown for. T1 no licence file, T2 licensing or network error,
    /// T3 all licences in use, T4 licence about to expire, T5 invalid licence file, T6 spare,
    /// T7 demo licence, T8 student licence, T9 more than one licence file, T10 licence info.
    /// </summary>
    public enum DlgMode
    {
        T1,
        T2,
        T3,
        T4,
        T5,
        T6,
        T7,
        T8,
        T9,
        T10,
    }
}
