/// <summary>
/// How a base video call treats the playing video; the value is the frame argument of
/// vplayer.baseVideoControl, where 65535 means "leave the frame where it is".
/// </summary>
public enum VideoPlaybackBehavior
{
    IgnorePlaylists = 65535
}
