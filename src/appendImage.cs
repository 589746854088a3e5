using UnityEngine;

/// <summary>
/// The component on the appendImage prefab. spawn_X puts the sprite on the object's
/// SpriteRenderer and names the object "image_&lt;name&gt;:&lt;layer&gt;" as vplayer's lookups
/// expect. shown tells whether the image is on screen now.
/// </summary>
public class appendImage : MonoBehaviour
{
	public string imageWhichLayer;
	public string imageName;
	public SpriteRenderer sr;
	// Blink speed 1..n: the image turns on or off every 25/n ticks; 0 holds it steady.
	public int blink_speed;
	public float alpha = 1f;
	public bool shown = true;
	// localScale at the spawn; display.scale_image scales in percent of it.
	public Vector3 spawnScale = Vector3.one;

	private int blinkTick;

	public void spawn_X(TCPChat.MyPacket p, Sprite s, string name)
	{
		if (string.IsNullOrEmpty(imageWhichLayer))
		{
			imageWhichLayer = p.layer;
		}
		imageName = name;
		gameObject.name = "image_" + name + ":" + imageWhichLayer;
		sr = GetComponent<SpriteRenderer>();
		sr.sprite = s;
		spawnScale = transform.localScale;
		setBlink(p.flags);
	}

	public void setAlpha(float newAlpha)
	{
		alpha = newAlpha;
		Color c = sr.material.color;
		c.a = newAlpha;
		sr.material.color = c;
	}

	public void setBlink(int blinkSpeed)
	{
		blink_speed = blinkSpeed;
		blinkTick = 0;
		shown = true;
	}

	private void FixedUpdate()
	{
		if (blink_speed > 0 && ++blinkTick >= System.Math.Max(1, 25 / blink_speed))
		{
			blinkTick = 0;
			shown = !shown;
		}
	}
}
