/// <summary>
/// Holds a menu entry's value, default and bounds, plus the setting_options given at construction.
/// </summary>
public class menuItem {
	public string itemName;
	public int value;
	public int defaultvalue;
	public int minValue;
	public int maxValue;
	public bool isArray;
	public setting_options item_setting;

	public menuItem(setting_options so) {
		item_setting = so;
	}
}
