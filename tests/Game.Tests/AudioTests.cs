// Sound: the game boots (without the board) so the controller starts the audio loaders; then SFX
// channels, fades, the voice queue with music ducking, and the volume buttons are checked on the
// mixer's AudioSources.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes one instance for all of AudioTests. It boots once without the board and waits up to
/// 20 s until every audio file has loaded.
/// </summary>
public sealed class AudioFixture : IDisposable
{
    public readonly Harness h;

    public AudioFixture()
    {
        h = Harness.Start(false);
        Assert.True(h.ticksUntil(() => h.game != null && audioHelper.soundManager != null
            && pinAPI.audioLoadProgress >= pinAPI.audioFilesToLoad, 50 * 20), h.report());
    }

    /// <summary>
    /// Stops the shared harness after the class's last test.
    /// </summary>
    public void Dispose()
    {
        h.Dispose();
    }
}

/// <summary>
/// Shares the "cabinet" collection with AttractStartTests, so the static audioHelper is never used
/// by two tests at once.
/// </summary>
[Collection("cabinet")]
public class AudioTests : IClassFixture<AudioFixture>
{
    readonly Harness h;
    /// <summary>
    /// Reads the static sound manager on each use.
    /// </summary>
    SoundManager sm => audioHelper.soundManager;

    /// <summary>
    /// xUnit makes a new instance for each test. Stopping every channel here means each test starts
    /// silent, even though the fixture is shared.
    /// </summary>
    public AudioTests(AudioFixture fixture)
    {
        h = fixture.h;
        audioHelper.stopAllSFX();
        audioHelper.stopVoice();
        audioHelper.stopMusic();
    }

    /// <summary>
    /// Counts .ogg files in the folder and all its subfolders under the test root.
    /// </summary>
    static int files(string folder)
    {
        return Directory.GetFiles(Path.Combine(Harness.root, folder), "*.ogg", SearchOption.AllDirectories).Length;
    }

    [Fact]
    public void the_loaders_load_every_placeholder_clip_and_then_the_audio_counts_as_loaded()
    {
        Assert.Equal(files("assets/sound/sfx"), audioHelper.sfxClips.Count);
        Assert.Equal(files("assets/sound/voice"), audioHelper.voiceClips.Count);
        Assert.Equal(files("src/Resources/music"), audioMusicFiles.clips.Count);
        Assert.Equal(0, audioHelper.sfx_count);
        Assert.Equal(0, audioHelper.voice_count);
        // Loading is complete when progress equals the number of files to load.
        Assert.Equal(pinAPI.audioFilesToLoad, pinAPI.audioLoadProgress);
        Assert.True(h.ticksUntil(() => h.logged("AUDIO LOADED"), 5), h.report());
    }

    [Fact]
    public void an_sfx_plays_on_the_channel_asked_or_in_turn_on_the_pool_and_a_suppressed_one_is_skipped()
    {
        // Arguments: clip, channel 7, loop, and a volume of 0.5. The source volume is that level
        // times the master and SFX master volumes, checked to 4 decimals; with a master of 0.8 and
        // an SFX master of 1 it reads 0.4.
        audioHelper.playSFX("saw_start", 7, true, 0.5f);
        AudioSource saw = sm.sfx_channel[7];
        Assert.Equal("saw_start", saw.clip.name);
        Assert.True(saw.isPlaying && saw.loop);
        Assert.Equal(0.5f * sm.masterVolume * sm.sfxMasterVolume, saw.volume, 4);

        audioHelper.playSFX("chainsaw_idle", (int)soundMixer.soundChannels.chainsawLF);
        Assert.Equal("chainsaw_idle", sm.sfx_channel[(int)soundMixer.soundChannels.chainsawLF].clip.name);

        // With no channel given, the two clips land on different channels, so the second does not
        // replace the first.
        audioHelper.playSFX("tick");
        audioHelper.playSFX("tock");
        Assert.Equal(1, Array.FindAll(sm.sfx_channel, s => s.isPlaying && s.clip.name == "tick").Length);
        Assert.Equal(1, Array.FindAll(sm.sfx_channel, s => s.isPlaying && s.clip.name == "tock").Length);

        // The flag drops only the next call and then clears itself; buzzer still plays.
        audioHelper.suppressNextSFX = true;
        audioHelper.playSFX("changeScoopDoes");
        audioHelper.playSFX("buzzer");
        Assert.DoesNotContain(sm.sfx_channel, s => s.isPlaying && s.clip.name == "changeScoopDoes");
        Assert.Contains(sm.sfx_channel, s => s.isPlaying && s.clip.name == "buzzer");
        Assert.False(audioHelper.suppressNextSFX);
    }

    [Fact]
    public void a_fade_reaches_its_level_keeps_playing_and_a_fade_to_zero_stops_the_channel()
    {
        AudioSource saw = sm.sfx_channel[7];
        // Starts the saw at volume 0 and fades it to 0.6 over 1 s. After 25 ticks it is partway,
        // and after 55 it has arrived.
        audioHelper.playSFX("chainsaw_idle", 7, true, 0f);
        audioHelper.fadeSFXChannelTo(7, 0.6f, 1f);
        h.ticks(25);
        Assert.InRange(saw.volume, 0.01f, 0.6f * sm.masterVolume * sm.sfxMasterVolume - 0.01f);
        h.ticks(30);
        Assert.Equal(0.6f * sm.masterVolume * sm.sfxMasterVolume, saw.volume, 4);
        // The channel's input level keeps 0.6 before the master volumes are applied.
        Assert.Equal(0.6f, sm.sfx_channel_input_volume[7]);
        // Leatherface fades again to the level the channel has reached: the saw keeps running.
        audioHelper.fadeSFXChannelTo(7, 0.6f, 1f);
        h.ticks(55);
        Assert.True(saw.isPlaying);

        // A fade to 0 over 0.5 s is still playing at 10 ticks; by 30 ticks the channel has stopped
        // at volume 0.
        audioHelper.fadeSFXChannelTo(7, 0f, 0.5f);
        h.ticks(10);
        Assert.True(saw.isPlaying);
        h.ticks(20);
        Assert.False(saw.isPlaying);
        Assert.Equal(0f, saw.volume);
    }

    [Fact]
    public void a_voice_line_queued_behind_another_plays_after_it_and_ducks_the_music_meanwhile()
    {
        setting_options duck = h.game.AV_settings.music_voice_duck;
        // Music ducking is switched on and reset in finally, because the harness is shared across
        // tests.
        duck.value = true;
        try
        {
            audioHelper.playMusicChannel("mb_1", 0f, 1f, true);
            float full = sm.music.source.volume;
            Assert.True(full > 0f);

            audioHelper.playVoice("speak_on");
            audioHelper.playVoice("speak_off");
            // The clip's length converted to ticks; 1.2 s gives 60.
            int lineTicks = (int)(audioHelper.voiceClips["speak_on"].length * 50);
            h.ticks(1);
            Assert.Equal("speak_on", sm.voice_channel.clip.name);
            // Ducked music plays at the duck level as a percentage of full volume; full 0.8 and a
            // level of 30 give 0.24. Going through object lets Convert read the setting's stored
            // value.
            Assert.Equal(full * Convert.ToSingle((object)h.game.AV_settings.music_voice_duck_level.value) / 100f, sm.music.source.volume, 4);
            // After speak_on's length the queued line plays; after another, the voice is silent
            // and the music is back at full volume.
            h.ticks(lineTicks);
            Assert.Equal("speak_off", sm.voice_channel.clip.name);
            Assert.True(sm.voice_channel.isPlaying);
            h.ticks(lineTicks);
            Assert.False(sm.voice_channel.isPlaying);
            Assert.Equal(full, sm.music.source.volume, 4);

            // A line that interrupts cuts the one playing and the queue.
            audioHelper.playVoice("speak_on");
            audioHelper.playVoice("speak_off");
            audioHelper.playVoice("gas_warning", true, true);
            Assert.Equal("gas_warning", sm.voice_channel.clip.name);
            h.ticks(lineTicks + 2);
            Assert.False(sm.voice_channel.isPlaying);
        }
        finally
        {
            duck.value = false;
        }
    }

    [Fact]
    public void speechRange_plays_a_numbered_line_and_returns_its_length_and_without_the_queue_drops_it_while_busy()
    {
        // Picks one of tilt_1 to tilt_4 and returns that clip's length.
        float length = audioHelper.speechRange("tilt_", 4, false, true, true);
        string played = sm.voice_channel.clip.name;
        Assert.Matches("^tilt_[1-4]$", played);
        Assert.Equal(audioHelper.voiceClips[played].length, length);
        Assert.True(length > 0f);

        // With the queue flags off, a line asked for while the voice is busy is dropped, not
        // queued. The voice is silent once the first line ends.
        audioHelper.speechRange("skill_miss_", 7, false, false, false);
        Assert.Equal(played, sm.voice_channel.clip.name);
        h.ticks((int)(length * 50) + 1);
        Assert.False(sm.voice_channel.isPlaying);
    }

    [Fact]
    public void countdown_ticks_in_its_window_and_the_chosen_voice_counts_when_countdown_voice_is_on()
    {
        bool voiceOn = h.game.countdownVoiceEnable;
        h.game.countdownVoiceEnable = true;
        try
        {
            // At 12 against a window of 10, neither a tick nor a voice plays.
            audioHelper.countdown(12, 10);
            Assert.DoesNotContain(sm.sfx_channel, s => s.isPlaying);
            Assert.False(sm.voice_channel.isPlaying);

            audioHelper.countdownVoiceSelect("hitchhiker");
            // With the hitchhiker voice chosen, 7 is spoken but no tick plays.
            audioHelper.countdown(7, 5);
            Assert.DoesNotContain(sm.sfx_channel, s => s.isPlaying);
            Assert.Equal("hitchhiker_count_7", sm.voice_channel.clip.name);

            audioHelper.countdownVoiceSelect("narrator");
            // At 4, inside the window of 5, the tick sounds and the narrator counts.
            audioHelper.countdown(4, 5);
            Assert.Contains(sm.sfx_channel, s => s.isPlaying && s.clip.name == "tick");
            Assert.Equal("narrator_count_4", sm.voice_channel.clip.name);
        }
        finally
        {
            h.game.countdownVoiceEnable = voiceOn;
        }
    }

    [Fact]
    public void volume_up_outside_a_game_raises_the_master_level_and_plays_windyDoom_which_fades_away()
    {
        int before = h.game.volume;
        h.game.machinemode.sw_volumeUp_active();
        try
        {
            // The master volume is the new step over 20, capped at step 20. Example: 10 gives 11 /
            // 20 = 0.55.
            Assert.Equal(Math.Min(before + 1, 20) / 20f, sm.masterVolume);
            Assert.Equal("windyDoom", sm.music.source.clip.name);
            Assert.True(sm.music.source.isPlaying);
            // 0.2 s later the clip fades out over 2 s and stops.
            h.ticks(50 * 3);
            Assert.False(sm.music.source.isPlaying);
        }
        finally
        {
            // Volume down undoes the step, and 4 s lets windyDoom finish fading before the next
            // test.
            h.game.machinemode.sw_volumeDown_active();
            h.ticks(50 * 4);
        }
    }
}
