/*
 * Fades one SoundManager effect channel toward a target volume by a fixed step each time service()
 * is called. The constructor reads the channel's AudioSource and current volume and works out the
 * step. Callers keep calling service() until it returns true. jumpToTarget instead sets the scaled
 * volume at once.
 */
using System;
using UnityEngine;

[Serializable]
public class fadeObject
{
    public fadeObject(SoundManager manager, int whichChannel, float target, float fadeTime, float unscaled_Volume)
	{
		this.soundManager = manager;
		this.channel = whichChannel;
		this.source = this.soundManager.sfx_channel[this.channel];
		this.currentVolume = this.source.volume;
		this.targetVolume = target;
		this.unscaledTargetVolume = unscaled_Volume;
		float num;
		// Equal volumes take the downward branch with a zero step, so the fade ends on the first
		// service() call.
		if (this.currentVolume < this.targetVolume)
		{
			this.fadeDirection = true;
			num = this.targetVolume - this.currentVolume;
		}
		else
		{
			this.fadeDirection = false;
			num = this.currentVolume - this.targetVolume;
		}
		// The step reaches the target in 50 × fadeTime calls. For example, 0.2 to 1.0 over 2 gives
		// 0.8 / 100 = 0.008 per call, or 100 calls.
		this.fadeStep = num / (50f * fadeTime);
	}

    public bool service()
	{
		bool flag = false;
		if (this.fadeDirection)
		{
			this.source.volume += this.fadeStep;
			if (this.source.volume >= this.targetVolume)
			{
				flag = true;
			}
		}
		else
		{
			this.source.volume -= this.fadeStep;
			if (this.source.volume <= this.targetVolume)
			{
				flag = true;
				// A fade down to silence stops the channel when it ends; a fade that ends above zero
				// (also one to the level the channel already has) leaves it playing.
				if (this.targetVolume <= 0f)
				{
					this.soundManager.stopSFX(this.channel);
				}
			}
		}
		if (flag)
		{
			// The last step can overshoot, so the volume is set to the target exactly.
			this.source.volume = this.targetVolume;
			this.soundManager.sfx_channel_input_volume[this.channel] = this.unscaledTargetVolume;
			return true;
		}
		return false;
	}

    public void jumpToTarget()
	{
        source.volume = unscaledTargetVolume * (soundManager.masterVolume * soundManager.sfxMasterVolume);
	}

    public SoundManager soundManager;

    public AudioSource source;

    public int channel;

    public float currentVolume;

    public float targetVolume;

    public float unscaledTargetVolume;

    public float fadeStep;

    public bool fadeDirection = true;
}
