/// <summary>
/// Entry type of vplayer.textObjects; nothing reads or fills the list, so it holds no members.
/// </summary>
public class textObject
{
}
