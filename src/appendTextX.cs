using UnityEngine;

/// <summary>
/// The component on the text prefabs (text_prefabs/...). vplayer spawns a prefab and calls
/// append_text_spawn, which gives the object its string, place, size, colours, blink and show/hide
/// times, and names it "text_&lt;name&gt;_&lt;layer&gt;" as vplayer's lookups expect. shown tells
/// whether the text is on screen now.
/// </summary>
public class appendTextX : MonoBehaviour
{
	public bool isPermanent;
	public bool isBlinking;
	// Blink speed 1..n: the text turns on or off every 25/n ticks; 0 holds it steady.
	public int blink_speed;
	public string text = " ";
	public string layer;
	public string font;
	public string justify;
	public float size;
	public float lineSpacing;
	public Color32 color;
	public Color32 borderColor;
	public Vector2 offset;
	public bool offsetEnable;
	public double showAt;
	public double hideAt = 1999d;
	public bool shown = true;

	private int age;
	private int blinkTick;
	private bool blinkOn = true;
	private int tempBlinkTicks;
	private Vector3 spawnScale = Vector3.one;

	public void append_text_spawn(TCPChat.MyPacket p, int blinkSpeed, bool isBlinking, bool isPermanent, Vector3 pos, float lineSpacing)
	{
		layer = p.layer;
		gameObject.name = "text_" + p.name + "_" + p.layer;
		text = p.text;
		font = p.font;
		justify = p.justify;
		size = p.size;
		this.lineSpacing = lineSpacing;
		color = new Color32((byte)Mathf.RoundToInt(p.red * 255f), (byte)Mathf.RoundToInt(p.green * 255f), (byte)Mathf.RoundToInt(p.blue * 255f), 255);
		borderColor = new Color32((byte)Mathf.RoundToInt(p.borderRed * 255f), (byte)Mathf.RoundToInt(p.borderGreen * 255f), (byte)Mathf.RoundToInt(p.borderBlue * 255f), 255);
		offset = new Vector2(p.offsetX, p.offsetY);
		offsetEnable = p.offsetEnable;
		showAt = p.showAt;
		hideAt = p.hideAt;
		this.isPermanent = isPermanent;
		this.isBlinking = isBlinking;
		blink_speed = blinkSpeed;
		transform.position = pos;
		spawnScale = transform.localScale;
		age = 0;
		refresh();
	}

	public void update_(string newText)
	{
		text = newText;
	}

	public void update_blink(bool blinking, int blinkSpeed)
	{
		isBlinking = blinking;
		blink_speed = blinking ? blinkSpeed : 0;
		blinkOn = true;
		refresh();
	}

	/// <summary>
	/// Blinks at blinkSpeed for blinkTime ticks, then holds steady.
	/// </summary>
	public void temp_blink(int blinkSpeed, int blinkTime)
	{
		update_blink(true, blinkSpeed);
		tempBlinkTicks = blinkTime;
	}

	public void update_textAndSize(TCPChat.MyPacket p)
	{
		text = p.text;
		size = p.size;
	}

	/// <summary>
	/// Scale in percent of the spawned size.
	/// </summary>
	public void update_scale(float percent)
	{
		transform.localScale = spawnScale * (percent / 100f);
	}

	public void setPosition(Vector3 pos)
	{
		transform.position = pos;
	}

	public void set_color(Color32 newColor)
	{
		color = newColor;
	}

	public void textOn()
	{
		blinkOn = true;
		refresh();
	}

	private void FixedUpdate()
	{
		age++;
		if (tempBlinkTicks > 0 && --tempBlinkTicks == 0)
		{
			update_blink(false, 0);
		}
		if (blink_speed > 0 && ++blinkTick >= System.Math.Max(1, 25 / blink_speed))
		{
			blinkTick = 0;
			blinkOn = !blinkOn;
		}
		refresh();
	}

	private void refresh()
	{
		double seconds = age / 50d;
		shown = blinkOn && seconds >= showAt && seconds < hideAt;
	}
}
