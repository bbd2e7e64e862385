namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    /// <summary>
    /// Results of IFileSystemProvider.CanAccessFileInReadOnlyMode: 0 when the file opens for
    /// reading, -1 when it is missing or the error has no code, else the low word of the error's
    /// HRESULT (the Win32 error code).
    /// </summary>
    internal static class ReadOnlyFileAccessVerificationResult
    {
        public const int AccessGranted = 0;

        public const int FileNotFound = -1;

        public const int AccessDenied = 5;

        public const int SharingViolation = 32;

        public const int LockViolation = 33;
    }
}
