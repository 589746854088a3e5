using UnityEngine;

/// <summary>
/// Judges the tilt bob (switch "tilt"). Each hit during a ball counts as a warning; once the count
/// passes the WARNINGS BEFORE TILT setting the ball is tilted: flippers and slings go dead, scoring
/// and the ball saves stop, and the balls drain. A hit within TILT COOLDOWN seconds of the last
/// counted one is the bob still swinging and is ignored. myTiltMode draws the warning and the tilt.
/// </summary>
public class tiltMode : Mode
{
    public pinballController game;
    public bool tilted;
    public int tiltWarningCount;
    /// <summary>
    /// Set by hookLock while the diverter fires, so the shake it makes is not read as a tilt.
    /// </summary>
    public bool diverterMask;
    private bool tiltSuppress;
    private bool coolingDown;

    public tiltMode(pinballController game) : base(game, 9999, "tiltmode", "system")
    {
        this.game = game;
        tilted = false;
        tiltWarningCount = 0;
    }

    /// <summary>
    /// Modes that run a scripted sequence (store, video mode, mystery, ...) suppress tilt warnings
    /// while it runs.
    /// </summary>
    public void setTiltSuppress(bool suppress)
    {
        tiltSuppress = suppress;
    }

    public bool getTiltSuppressStatus()
    {
        return tiltSuppress;
    }

    /// <summary>
    /// Only a ball in play counts (launched, trough.canDrain): a ball tilted before its launch
    /// would be fired by myTiltMode and never be taken as drained.
    /// </summary>
    public bool sw_tilt_active()
    {
        if (!game.gameStarted || tilted || game.menuActive || !game.scoring_enabled || !game.trough.canDrain)
        {
            return true;
        }
        if (tiltSuppress || diverterMask || coolingDown)
        {
            return true;
        }
        tiltWarningCount++;
        int cooldown = game.gameplay_settings.tilt_cooldown.value;
        if (cooldown > 0)
        {
            coolingDown = true;
            delaySystem.delay("tiltCooldown", Name, cooldown, delegate () { coolingDown = false; });
        }
        // With 3 warnings allowed, hits 1 to 3 warn (the 3rd reads 3/3 DANGER!) and hit 4 tilts.
        if (tiltWarningCount > game.tilt_warnings)
        {
            tilt();
        }
        else
        {
            Debug.Log("TILT WARNING " + tiltWarningCount + "/" + game.tilt_warnings);
            game.callEvent("tilt_warning");
        }
        return true;
    }

    public void tilt()
    {
        Debug.Log("TILTED");
        tilted = true;
        game.scoring_enabled = false;
        game.flippermode.disable_flippers();
        game.slingmode.disable();
        game.ballsavemode.disable_save();
        game.ballsavemode.disableMBsave();
        game.callEvent("tilt");
    }

    /// <summary>
    /// Warnings count per ball; a tilt lasts until the next ball starts.
    /// </summary>
    public bool evt_ball_starting()
    {
        tilted = false;
        tiltWarningCount = 0;
        coolingDown = false;
        delaySystem.cancel_delayed("tiltCooldown", Name);
        return true;
    }

    public override void reset()
    {
        tiltSuppress = false;
        diverterMask = false;
        evt_ball_starting();
    }
}
