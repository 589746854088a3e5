using System.Collections.Generic;

/// <summary>
/// A set of voice clips (the high score and extra ball calls basegameMode builds) played one at a
/// time through audioHelper. With shuffle the order is shuffled, and shuffled again once every
/// clip has played.
/// </summary>
public class audio_control
{
    public List<string> clips;
    public bool shuffle;
    int index;

    public audio_control(List<string> clips, bool shuffle)
    {
        this.clips = clips;
        this.shuffle = shuffle;
        if (shuffle)
        {
            clips.Shuffle();
        }
    }

    /// <summary>
    /// Plays the next clip of the set, as audioHelper.playVoice does.
    /// </summary>
    public void play(bool interrupt = false, bool nowait = false)
    {
        if (index >= clips.Count)
        {
            index = 0;
            if (shuffle)
            {
                clips.Shuffle();
            }
        }
        audioHelper.playVoice(clips[index++], interrupt, nowait);
    }
}
