namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Result of opening a file for reading: granted, or the Win32 error code of the failure.
    /// </summary>
    public enum ReadOnlyFileAccessVerificationResult
    {
        Failed = -1,
        AccessGranted = 0,
        AccessDenied = 5,
        SharingViolation = 32,
        LockViolation = 33
    }
}
