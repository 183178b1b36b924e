/*
 * Values of AccountManager.isLoginStatus beside -1 (waiting), 0 (done), 1 and 2 (failed).
 */
public static class AlvaraLoginResult
{
    // The SDK gave no user id: MainUI asks for the login again.
    public const int AlvaraLoginManual = -99;
}
