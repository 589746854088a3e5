public static class VideoPlaybackBehavior
{
    // The frame argument of vplayer.baseVideoControl that means "leave the frame where it is".
    public const int IgnorePlaylists = 65535;
}
