using UnityEngine;

/// <summary>
/// Once the link to a separate display program; the display front end now hands its packets
/// straight to vplayer, so only the packet layout is left.
/// </summary>
public class TCPChat
{
	/// <summary>
	/// One display request: what to draw, where and on which layer. vplayer reuses and writes into
	/// packets, so it is a class.
	/// </summary>
	public class MyPacket
	{
		// Screen position in pixels (1280x720 layout), depth relative to the parent layer's z.
		public int x;
		public int y;
		public int z;
		public int depth;
		public float rotation;
		public float size;
		public string name;
		// "base_layer_A/B", "splash_layer_A/B", "slice" or a parent's name; part of the object's name.
		public string layer;
		public string justify;
		public string font;
		public string text;
		public string image;
		public string video;
		// Colour as 0..1 floats, from the callers' Color32.
		public float red = 1f;
		public float green = 1f;
		public float blue = 1f;
		// Second (border) colour of chunky text.
		public float borderRed;
		public float borderGreen;
		public float borderBlue;
		public GameObject parentObject;
		// 0 selects the B layer's list and 1 the A layer's list.
		public int parentIndex;
		// Pixel offset, turned into world units by vplayer.
		public int offset;
		public float offsetX;
		public float offsetY;
		public bool offsetEnable;
		// Seconds after the spawn at which a text shows and hides; 1999 means until its layer goes.
		public double showAt;
		public double hideAt = 1999d;
		// Image flags; a nonzero value makes the image blink at that speed.
		public int flags;
		public float duration;
		public int fadeType;
	}
}
