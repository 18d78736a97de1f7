// Stand-in for Unity IAP's obfuscator output (GooglePlayTangle, AppleTangle). In a real project these hold the
// store's obfuscated public key and root certificate; the stand-ins hold no data and decode nothing.
public static class GooglePlayTangle
{
    public static byte[] Data() => new byte[0];
}

public static class AppleTangle
{
    public static byte[] Data() => new byte[0];
}
