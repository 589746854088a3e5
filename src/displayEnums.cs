/// <summary>
/// Names for the line and style slots of statusmode.addInfoDetail. Line 0 is the description
/// line, so first..fourth are 1..4 (the mode score goes on third, the top score on fourth).
/// </summary>
public static class displayEnums
{
	public enum lineItems { first = 1, second, third, fourth }

	public enum lineThickness { Small = 2 }
}
