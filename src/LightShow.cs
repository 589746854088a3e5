using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Plays a lamp show parsed from a text file, one list of changed-light records per frame, stepped
/// once per tick.
/// </summary>
public class LightShow {
	public int total_lights;
	Dictionary<int, List<byte>> animationData = new Dictionary<int, List<byte>>();
	public int current_index;
	public int totalFrames;
	public bool repeat;
	public bool running;
  public bool resetOnResume;
  public int priority = 100;
  public Delegate callback;

  public LightShow(string FileName, int colorMask = 0xFFFFFF) {
    current_index = 0;
    total_lights = LightConfig.inserts_in_RGB_lampshow;
    repeat = false;
    running = false;
    resetOnResume = true;
    convert(FileName, colorMask);
  }

	/// <summary>
	/// Returns false once a non-repeating show has run past its last frame; a repeating show wraps
	/// to frame zero and keeps playing.
	/// </summary>
	public bool theTick() {
		// The end check runs before drawing, so the last frame is shown on its own tick and the
		// stop happens on the tick after.
		if(current_index > totalFrames - 1) {
      reset();
      if (!repeat) {
        if(callback != null) {
          callback.DynamicInvoke(null);
        }
        lightShowManager.stop_show(this);
        pinAPI.led_disable(0, LightConfig.inserts_in_RGB_lampshow, false);
        return false;
      }
      if (totalFrames == 0) return true; // a repeating empty show has no frame to draw
    }
		// each frame holds only the lights that changed: light index, red, green, blue
		int entries = animationData[current_index].Count / 4;
		int pos = 0;
		// The four pos++ arguments are evaluated left to right, which keeps light, red, green and
		// blue in file order.
		while (entries-- > 0) {
			pinAPI.led_color(animationData[current_index][pos++], animationData[current_index][pos++], animationData[current_index][pos++], animationData[current_index][pos++], 1, false);
		}
		current_index++;
    return true;
	}

	/// <summary>
	/// Both hardware checks return before running is set, so on unsupported hardware the show never
	/// counts as running.
	/// </summary>
	public void play(byte mask = 2, bool repeat = false, Delegate callback = null) {
		if (pinAPI.RGBsystem == 10) {
			return; // hardware was NA (not available) -- likely because this is an older machine without lampshow capability.  do not run lampshow.
		}
    if (!pinAPI.lightShowEnable) {
			return; // hardware was NA (not available) -- likely because this is an older machine without lampshow capability.  do not run lampshow.
		}
		this.repeat = repeat;
		running = true;
    if(callback != null) {
      this.callback = callback;
    } else {
      this.callback = null;
    }
    lightShowManager.play_show(this, mask);
	}

	public void stop() {
    pinAPI.led_disable(0, LightConfig.inserts_in_RGB_lampshow, false);
    delaySystem.cancel_delayed("earlyStop", "LightShow"); // shouldn't we surely clear out any event delays trying to call further later methods, huh?  for instance, for options animations this kills the shutdown animations...
		running = false;
    lightShowManager.stop_show(this); // remove us from lightShow engine.
  }

  // reset back to frame zero.  useful for stopping a prior lightshow
  // and having this one be able to resume where it left off, instead
  // of from wherever it was before it was stopped.
  public void reset() {
    current_index = 0;
  }

  public void resume() {
    if (resetOnResume == true) {
      reset();
    }
  }

	/// <summary>
	/// File layout: the first line sets the frame count, then one line per light with 6 hex digits
	/// per frame after a '|'. For example, 1200 hex digits on the first line give 200 frames.
	/// </summary>
	public void convert(string filename, int colorMask) {
		string targetFileName = null;
		if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
			targetFileName = "/game/code/assets/lampshows/" + filename;
		} else {
			targetFileName =  "C:/GameEngine_Pinball_TCM/assets/lampshows/" + filename;
		}

		// The file is opened twice: the first pass reads only the frame count so every frame list
		// exists before the lights are filled in.
		using(StreamReader sr = new StreamReader(targetFileName)) {
      totalFrames = stripToHex(sr.ReadLine()).Count() / 6;
    }

		using(StreamReader sr = new StreamReader(targetFileName)) {
      for(int frame_count = 0; frame_count < totalFrames; frame_count++) {
        animationData[frame_count] = new List<byte>();
      }
      // Every light starts compared against black, so a light that stays black from frame zero
      // never writes a record.
      Color32[] lastFrameCmp = new Color32[total_lights];
      for(int k = 0; k < total_lights; k++) {
        lastFrameCmp[k] = new Color32(0, 0, 0, 255);
      }
			for (int l = 0; l < total_lights; l++) {
        string line = stripToHex(sr.ReadLine());
        for (int k = 0; k < totalFrames; k++) {
          string hex = line.Substring(k * 6, 6);
          // Alpha is set to 0 while the baseline uses 255, so the first sample of every light
          // never equals its baseline and frame zero always gets a record for each light.
          Color32 colorSample = new Color32(byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber), byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber), byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber), 0);
          Color32 newColor = new Color32(0,0,0,0);
          // Only changes are stored, so a frame with no changes has an empty list and tickTick
          // leaves every light as it was.
          if (!colorSample.Equals(lastFrameCmp[l]))
          {
            // A mask channel is copied only when all 8 of its bits are set, so 0xFF0000 keeps red
            // alone. A mask of 0 or less uses the red and green scaling instead.
            if (colorMask > 0)
            {
              if ((colorMask & 0xFF0000) == 0xFF0000) {
                newColor.r = colorSample.r;
              }
              if ((colorMask & 0x00FF00) == 0x00FF00) {
                newColor.g = colorSample.g;
              }
              if ((colorMask & 0x0000FF) == 0x0000FF) {
                newColor.b = colorSample.b;
              }
            } else {
              newColor = colorLightShowConvert(colorSample);
            }
            animationData[k].Add((byte)l);
            animationData[k].Add(newColor.r);
            animationData[k].Add(newColor.g);
            animationData[k].Add(newColor.b);
            // The unmasked sample is stored as the baseline, so change detection ignores the mask.
            lastFrameCmp[l] = colorSample;
          }
        }
			}
    }
	}

	public string stripToHex(string input) {
		// Throws if the line has no '|'.
		return input.Split('|')[1].Trim();
	}

	public Color32 colorLightShowConvert(Color32 color) {
		color.r = scaleR(color.r);
		color.g = scaleG(color.g);
		return color;
	}

	public byte scaleR(byte redIn) {
		// For example, 255 / 1.85 truncates to 137.
		return (byte)((float)redIn / 1.85f);
	}

	public byte scaleG(byte greenIn) {
		// For example, 255 / 1.25 gives 204.
		return (byte)((float)greenIn / 1.25f);
	}
}
