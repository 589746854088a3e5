using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mixer: a component owning the engine's AudioSources. SFX channels 0-9 are used by number
/// (0-6 also form the pool that a playSFX without a channel takes turns on), then the
/// soundMixer.soundChannels; music, ambience and voice have one source each. A source plays at its
/// own unscaled level times masterVolume (MAIN VOLUME, 0-20) times the level of its kind (the AV
/// settings, in %). Fades and the voice queue run 50 times a second, in FixedUpdate.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public const int sfxChannelCount = (int)soundMixer.soundChannels.chainsawHuman + 1;
    public const int sfxPoolChannels = 7;

    public AudioSource[] sfx_channel;
    public float[] sfx_channel_input_volume;
    public List<fadeObject> fades = new List<fadeObject>();
    int nextPoolChannel;

    public streamChannel music;
    public streamChannel ambience;

    public AudioSource voice_channel;
    List<voiceLine> voiceQueue = new List<voiceLine>();
    int voiceTicksLeft;
    bool voiceDucks;

    public float masterVolume = 0.5f;
    public float sfxMasterVolume = 1f;
    public float voiceMasterVolume = 1f;
    public float musicMasterVolume = 1f;
    public float ambienceMasterVolume = 1f;
    public float musicDuck = 1f;

    struct voiceLine
    {
        public AudioClip clip;
        public bool duck;
    }

    void Awake()
    {
        sfx_channel = new AudioSource[sfxChannelCount];
        sfx_channel_input_volume = new float[sfxChannelCount];
        for (int i = 0; i < sfxChannelCount; i++)
        {
            sfx_channel[i] = gameObject.AddComponent<AudioSource>();
        }
        music = new streamChannel(gameObject.AddComponent<AudioSource>());
        ambience = new streamChannel(gameObject.AddComponent<AudioSource>());
        voice_channel = gameObject.AddComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        // A copy, since a fade may be added or cleared while the list is serviced.
        foreach (fadeObject fade in fades.ToArray())
        {
            if (fade.service())
            {
                fades.Remove(fade);
            }
        }
        music.tick();
        ambience.tick();
        if (voiceTicksLeft > 0 && --voiceTicksLeft == 0)
        {
            voice_channel.Stop();
            nextVoice();
        }
        applyLevels();
    }

    /// <summary>
    /// volume is MAIN VOLUME, 0 to 20.
    /// </summary>
    public void setVolume(int volume)
    {
        masterVolume = volume / 20f;
        applyLevels();
    }

    /// <summary>
    /// Reads the per-kind levels from the AV settings (the menu may change them at any time) and
    /// sets every source's volume from its unscaled level. Music lowers while a ducking voice line
    /// plays, when MUSIC LOWERS DURING VOICE is on.
    /// </summary>
    public void applyLevels()
    {
        AV_Settings av = audioHelper.game.AV_settings;
        sfxMasterVolume = percent(av.sfx_level);
        voiceMasterVolume = percent(av.voice_level);
        musicMasterVolume = percent(av.music_level);
        ambienceMasterVolume = percent(av.ambience_level);
        musicDuck = (voiceTicksLeft > 0 && voiceDucks && Convert.ToBoolean((object)av.music_voice_duck.value))
            ? percent(av.music_voice_duck_level) : 1f;

        music.source.volume = music.level * masterVolume * musicMasterVolume * musicDuck;
        ambience.source.volume = ambience.level * masterVolume * ambienceMasterVolume;
        voice_channel.volume = masterVolume * voiceMasterVolume;
        for (int i = 0; i < sfxChannelCount; i++)
        {
            // A fading channel's level belongs to its fadeObject until the fade ends.
            if (!fades.Exists(f => f.channel == i))
            {
                sfx_channel[i].volume = sfx_channel_input_volume[i] * masterVolume * sfxMasterVolume;
            }
        }
    }

    static float percent(setting_options setting)
    {
        return Convert.ToSingle((object)setting.value) / 100f;
    }

    /// <summary>
    /// Plays clip on channel (-1: the next pool channel in turn). pan runs 0 (left) to 1 (right)
    /// with 0.5 the centre. Returns the channel used.
    /// </summary>
    public int playSFX(AudioClip clip, int channel, bool loop, float volume, float pan, float pitch)
    {
        if (channel < 0)
        {
            channel = nextPoolChannel;
            nextPoolChannel = (nextPoolChannel + 1) % sfxPoolChannels;
        }
        // A fade left running on the channel would act on the new sound.
        fades.RemoveAll(f => f.channel == channel);
        AudioSource source = sfx_channel[channel];
        source.Stop();
        source.clip = clip;
        source.loop = loop;
        source.pitch = pitch;
        source.panStereo = Math.Clamp(pan * 2f - 1f, -1f, 1f);
        sfx_channel_input_volume[channel] = volume;
        source.volume = volume * masterVolume * sfxMasterVolume;
        source.Play();
        return channel;
    }

    public void stopSFX(int channel)
    {
        sfx_channel[channel].Stop();
    }

    public void stopAllSFX()
    {
        fades.Clear();
        for (int i = 0; i < sfxChannelCount; i++)
        {
            stopSFX(i);
        }
    }

    /// <summary>
    /// volume is unscaled (0-1); the fadeObject works on the scaled level, as jumpToTarget does.
    /// </summary>
    public void fadeSFXChannelTo(int channel, float volume, float seconds)
    {
        fades.RemoveAll(f => f.channel == channel);
        fades.Add(new fadeObject(this, channel, volume * masterVolume * sfxMasterVolume, seconds, volume));
    }

    public bool voiceBusy
    {
        get { return voiceTicksLeft > 0; }
    }

    /// <summary>
    /// interrupt cuts the line now playing and drops the queue; nowait puts the line at the front
    /// of the queue instead of the back. The line starts at once when the voice is free.
    /// </summary>
    public void playVoice(AudioClip clip, bool interrupt, bool nowait, bool duck)
    {
        if (interrupt)
        {
            stopVoice();
        }
        voiceLine line = new voiceLine { clip = clip, duck = duck };
        if (nowait)
        {
            voiceQueue.Insert(0, line);
        }
        else
        {
            voiceQueue.Add(line);
        }
        if (!voiceBusy)
        {
            nextVoice();
        }
    }

    void nextVoice()
    {
        if (voiceQueue.Count == 0)
        {
            applyLevels();
            return;
        }
        voiceLine line = voiceQueue[0];
        voiceQueue.RemoveAt(0);
        voice_channel.clip = line.clip;
        voice_channel.loop = false;
        voice_channel.Play();
        voiceDucks = line.duck;
        // The line holds the voice for the clip's length, counted in ticks (50 a second).
        voiceTicksLeft = Math.Max(1, (int)Math.Ceiling(line.clip.length * 50f));
        applyLevels();
    }

    public void stopVoice()
    {
        voiceQueue.Clear();
        voiceTicksLeft = 0;
        voice_channel.Stop();
        applyLevels();
    }

    public void clearVoiceQueue()
    {
        voiceQueue.Clear();
    }
}

/// <summary>
/// One of the mixer's music and ambience sources with its unscaled level and a running fade.
/// </summary>
public class streamChannel
{
    public AudioSource source;
    public float level;
    public bool fading;
    float target;
    float step;
    bool stopAtTarget;

    public streamChannel(AudioSource source)
    {
        this.source = source;
    }

    /// <summary>
    /// Starts clip at once; with fade above 0 it rises from silence to volume over fade seconds.
    /// </summary>
    public void play(AudioClip clip, float fade, float volume, bool looping)
    {
        source.Stop();
        source.clip = clip;
        source.loop = looping;
        fading = false;
        if (fade > 0)
        {
            level = 0f;
            fadeTo(volume, fade, false);
        }
        else
        {
            level = volume;
        }
        source.Play();
    }

    /// <summary>
    /// Moves the level to target over seconds (50 steps a second), then stops the source if
    /// stop is set.
    /// </summary>
    public void fadeTo(float target, float seconds, bool stop)
    {
        this.target = target;
        stopAtTarget = stop;
        step = seconds > 0 ? Math.Abs(target - level) / (50f * seconds) : float.MaxValue;
        fading = true;
    }

    public void stop()
    {
        fading = false;
        source.Stop();
    }

    public void tick()
    {
        if (!fading)
        {
            return;
        }
        level = level < target ? Math.Min(target, level + step) : Math.Max(target, level - step);
        if (level == target)
        {
            fading = false;
            if (stopAtTarget)
            {
                source.Stop();
            }
        }
    }
}
