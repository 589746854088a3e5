/// <summary>
/// Names for SFX channels of the mixer (SoundManager) that a mode keeps for itself. The modes use
/// channels 0-9 by number; these two follow them, so Leatherface's two chainsaws can cross-fade
/// without cutting the loops other modes keep on 7 and 8.
/// </summary>
public static class soundMixer
{
    public enum soundChannels
    {
        chainsawLF = 10,
        chainsawHuman = 11
    }
}
