using UnityEngine;

/// <summary>
/// The two slingshots. While a ball is in play the board fires each sling coil by itself when its
/// switch closes (a Warden auto rule), so the kick never waits on the game loop; this mode scores
/// the hit and plays its sound. It also holds the shared jackpot call-outs and victim screams.
/// </summary>
public class slingMode : Mode
{
    public pinballController game;
    /// <summary>
    /// Set by modes that give every switch a sound of their own, so the sling sound stays quiet.
    /// </summary>
    public bool anySwitchSuppress;
    public bool slingsEnabled;

    public slingMode(pinballController game) : base(game, 100, "slingmode", "system")
    {
        this.game = game;
        anySwitchSuppress = false;
        slingsEnabled = false;
    }

    public bool evt_ball_starting()
    {
        enable();
        return true;
    }

    public bool evt_ball_ending()
    {
        disable();
        return true;
    }

    public void enable()
    {
        Warden.add_autoaction(SwitchConfig.getSwitchNumber("sling_left_switch"), coilControl.getNumber("left_sling_coil"));
        Warden.add_autoaction(SwitchConfig.getSwitchNumber("sling_right_switch"), coilControl.getNumber("right_sling_coil"));
        slingsEnabled = true;
    }

    public void disable()
    {
        Warden.clear_autoactions();
        slingsEnabled = false;
    }

    public bool sw_sling_left_switch_active()
    {
        slingHit();
        return true;
    }

    public bool sw_sling_right_switch_active()
    {
        slingHit();
        return true;
    }

    private void slingHit()
    {
        if (!game.gameStarted || !slingsEnabled || game.tiltmode.tilted) return;
        game.addScore(1000, 0, true);
        if (!anySwitchSuppress)
        {
            audioHelper.playSFX("sling");
        }
    }

    /// <summary>
    /// The "JACKPOT" (or "SUPER JACKPOT") call-out, after the given delay in seconds.
    /// </summary>
    public void jackpotSpeech(bool isSuper = false, double delay = 0)
    {
        string prefix = isSuper ? "super_jackpot_" : "jackpot_";
        delaySystem.delay("jackpotSpeech", Name, delay, delegate () {
            audioHelper.speechRange(prefix, 4);
        });
    }

    public void killSoundMale()
    {
        audioHelper.playSFX("manScream_" + Random.Range(0, 3));
    }

    public void killSoundFemale()
    {
        audioHelper.playSFX("womanScream_" + Random.Range(0, 3));
    }
}
