/// <summary>
/// LED numbers of the lamps outside the insert range that the code addresses by position: the two
/// apron blocks (lights.apronLeft is 107, lights.apronRight 106).
/// </summary>
public enum LampBoardPositions
{
    Apron_Block_Blue = 106,
    Apron_Block_Red = 107
}
