/// <summary>
/// One named record: a mode's top score ("TOP DINNER"), or a place in the high score table. It is
/// saved as part of the high score file.
/// </summary>
public class mode_score
{
    public string modeName;
    public string playerName;
    public long score;

    public mode_score()
    {
    }

    public mode_score(string modeName, string playerName, long score)
    {
        this.modeName = modeName;
        this.playerName = playerName;
        this.score = score;
    }
}
