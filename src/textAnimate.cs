using UnityEngine;

/// <summary>
/// One animation of a spawned text, added through display.addAnimatedText and ticked by
/// vplayer.serviceTextAnimate 50 times a second. animType gives a and b their meaning:
/// "zoom" scales from a% to b%, "move" goes from (x,y) to (a,b), "shake" jitters up to a and b
/// pixels around (x,y), "hori" sweeps x between a and b and "vert" sweeps y between a and b.
/// Zoom and move finish; shake and the sweeps run until their layer's list is cleared.
/// A "chainStart" entry starts the entry after it when it finishes; that "chainEnd" entry waits
/// inactive until then.
/// </summary>
public class textAnimate
{
	private pinballController game;
	public string textName;
	public string textType;
	public string animType;
	public string chainMode;
	public bool active;
	private int x;
	private int y;
	private int a;
	private int b;
	private int ticks;
	private int sweep;
	private bool sweepUp = true;
	private double scaleTime = 0.3d;
	private float moveTime = 1f;
	private GameObject textGO;

	public textAnimate(pinballController game, string textName, string textType, int x, int y, int a, int b, string animType, string chainMode = "single")
	{
		this.game = game;
		this.textName = textName;
		this.textType = textType;
		this.x = x;
		this.y = y;
		this.a = a;
		this.b = b;
		this.animType = animType;
		this.chainMode = chainMode;
		// A follower in a chain waits until the entry before it finishes.
		active = chainMode != "chainEnd";
		sweep = animType == "vert" ? y : x;
	}

	// "chanStart" is a spelling that one caller uses for "chainStart".
	public bool chain
	{
		get { return chainMode == "chainStart" || chainMode == "chanStart"; }
	}

	/// <summary>
	/// Seconds the zoom takes. The flag is accepted for the callers that pass it; no caller shows
	/// what it changes.
	/// </summary>
	public textAnimate setScaleTime(double seconds, bool flag = false)
	{
		scaleTime = seconds;
		return this;
	}

	/// <summary>
	/// Seconds the move takes from its start to its end point.
	/// </summary>
	public textAnimate setMoveSpeed(float seconds)
	{
		moveTime = seconds;
		return this;
	}

	/// <summary>
	/// Advances the animation one tick; true once it has finished.
	/// </summary>
	public bool textTick()
	{
		if (!active)
		{
			return false;
		}
		if (textGO == null)
		{
			textGO = game.display.vp.get_font_gameobject(textName);
			if (textGO == null)
			{
				return false;
			}
		}
		ticks++;
		switch (animType)
		{
			case "zoom":
			{
				float t = Mathf.Clamp01((float)(ticks / (scaleTime * 50d)));
				textGO.GetComponent<appendTextX>().update_scale(a + (b - a) * t);
				return t >= 1f;
			}
			case "move":
			{
				float t = Mathf.Clamp01(ticks / (moveTime * 50f));
				game.display.vp.update_text_XY(textGO, (int)(x + (a - x) * t), (int)(y + (b - y) * t));
				return t >= 1f;
			}
			case "shake":
				game.display.vp.update_text_XY(textGO, x + Random.Range(-a, a + 1), y + Random.Range(-b, b + 1));
				return false;
			case "hori":
			case "vert":
				// One pixel a tick, turning at either end of the range.
				sweep += sweepUp ? 1 : -1;
				if (sweep >= System.Math.Max(a, b))
				{
					sweepUp = false;
				}
				if (sweep <= System.Math.Min(a, b))
				{
					sweepUp = true;
				}
				if (animType == "hori")
				{
					game.display.vp.update_text_XY(textGO, sweep, y);
				}
				else
				{
					game.display.vp.update_text_XY(textGO, x, sweep);
				}
				return false;
		}
		return true;
	}
}
