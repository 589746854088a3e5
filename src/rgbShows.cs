/// <summary>
/// Numbers of the shows stored in the RGB light kit's firmware, for rgbMode.runShow (0-63). Shows
/// the code starts by bare number: 2, 3, 17, 19-23, 50.
/// </summary>
public enum rgbShows
{
    chainsaw_lf_slow = 24,
    chainsaw_lf_fast = 25
}
