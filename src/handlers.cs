/// <summary>
/// Raised when a shot arrow is collected, with the three values given to arrow.modeHandler.
/// </summary>
public delegate void arrowHandler(int p0, int p1, int p2);
/// <summary>
/// Raised for a combo; it carries no data.
/// </summary>
public delegate void comboHandler();
