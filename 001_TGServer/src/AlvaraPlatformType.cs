/*
 * The account platform the AlvaRa SDK reports as platformid (0 guest).
 */
public enum AlvaraPlatformType
{
    AlvaraVisitor = 0,
    AlvaraFacebookPlatform = 1,
    AlvaraWeChatPlatform = 2,
    AlvaraWeChatQQPlatform = 3,
    AlvaraChennelPlatform = 4
}
