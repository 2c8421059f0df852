namespace CyneVex.Managers
{
    /// <summary>
    /// Set by the validation of the suite before a run; the caller resets it, runs the step and
    /// stops when it is set.
    /// </summary>
    public static class ErrorCheck
    {
        public static bool GlobalError { get; set; }

        public static void ResetError()
        {
            GlobalError = false;
        }
    }
}
