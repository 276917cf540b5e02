namespace RegClass
{
    /// <summary>
    /// The licence flag of this session: 1 while a valid licence is held, else 0. LandClass sets
    /// it; the CheckLicense LISP function and the drawing's "RLM" record read it back.
    /// </summary>
    public static class RLMLicense
    {
        private static int licenseValid;

        internal static void SetLicenseValid(int valid)
        {
            licenseValid = valid;
        }

        public static int GetLicenseData()
        {
            return licenseValid;
        }
    }
}
