/*
 * Named indices into SoundManager.AudioDatas.
 */
public static class SFX
{
    public static class SFXTYPE
    {
        public const int BUY_ITEM = 8;
    }
}
