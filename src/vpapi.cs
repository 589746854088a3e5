/// <summary>
/// The link staticVars uses to parse its asset table entries; the display front end sets it when
/// it is created, as the controller sets pinAPI.game.
/// </summary>
public static class vpapi
{
	public static displayAPI game;
}
