using System.Text;
using UnityEngine;

/// <summary>
/// Credits. Every edge of the coin switch is counted by the PRICING/REPLAY settings: with CREDIT
/// TYPE "PULSE COUNT" an edge is PULSES PER EDGE pulses and PULSES PER CREDIT of them make a credit;
/// with "COIN COUNT" an edge is one coin and COINS PER CREDIT of them make a credit. pulseCount holds
/// the part of a credit already paid. Also owns the credit line of the attract screens, the info
/// slice, the start button lamp, and raises start_button_pressed for matchMode.
/// </summary>
public class coindropMode : Mode
{
    public pinballController game;
    public int credits;
    public int pulseCount;
    private bool coinDisplayEnabled = true;

    public coindropMode(pinballController game) : base(game, 9999, "coindropmode", "system")
    {
        this.game = game;
        credits = 0;
        pulseCount = 0;
    }

    public bool freeplay
    {
        get { return game.machine_pricing.free_play.value; }
    }

    public bool sw_coin_active()
    {
        game.game_audits.coins_inserted.which++;
        bool pulseType = game.machine_pricing.credit_type.value == "PULSE COUNT";
        int perCredit;
        if (pulseType)
        {
            pulseCount += (int)game.machine_pricing.pulses_per_coin.value;
            perCredit = game.machine_pricing.pulses_per_credit.value;
        }
        else
        {
            pulseCount++;
            perCredit = game.machine_pricing.coins_per_credit.value;
        }
        bool creditAdded = false;
        while (pulseCount >= perCredit)
        {
            pulseCount -= perCredit;
            credits++;
            creditAdded = true;
        }
        if (creditAdded || game.machine_pricing.sound_FX_per_pulse_group.value)
        {
            audioHelper.playSFX("cash_register");
        }
        if (!game.menuActive)
        {
            game.machinemode.infoSlice(showCredits(), 2.0);
            update_display();
        }
        startLightUpdate();
        return true;
    }

    /// <summary>
    /// matchMode skips the match draw on this event when a new game can be paid for.
    /// </summary>
    public bool sw_startButton_active()
    {
        game.callEvent("start_button_pressed");
        return true;
    }

    /// <summary>
    /// The text of the credit line, e.g. "FREE PLAY", "CREDITS 2" or "CREDITS 1 1/2".
    /// </summary>
    public string showCredits()
    {
        if (freeplay)
        {
            return "FREE PLAY";
        }
        StringBuilder sb = new StringBuilder("CREDITS ");
        sb.Append(credits.ToString());
        if (pulseCount > 0)
        {
            int perCredit = game.machine_pricing.credit_type.value == "PULSE COUNT" ? game.machine_pricing.pulses_per_credit.value : game.machine_pricing.coins_per_credit.value;
            sb.Append(" ");
            sb.Append(pulseCount.ToString());
            sb.Append("/");
            sb.Append(perCredit.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Draws the credit line at the foot of an attract screen.
    /// </summary>
    public void update_display()
    {
        if (!coinDisplayEnabled || game.gameStarted)
        {
            return;
        }
        string line = showCredits();
        if (!freeplay && credits > 0)
        {
            line += " - PRESS START";
        }
        else if (!freeplay)
        {
            line += " - INSERT COINS";
        }
        game.display.baseTextChunkyCredits("credit_line", 6, line, 640, 680, 0);
    }

    public void enable_coin_display()
    {
        coinDisplayEnabled = true;
        update_display();
    }

    public bool evt_menusystem_started()
    {
        coinDisplayEnabled = false;
        game.display.remove_chunky_text_by_name("credit_line");
        return true;
    }

    public bool evt_start_attract()
    {
        startLightUpdate();
        return true;
    }

    public bool evt_game_started()
    {
        game.display.remove_chunky_text_by_name("credit_line");
        return true;
    }

    /// <summary>
    /// Removes the info slice (volume, credits, player added or removed, ball search found).
    /// </summary>
    public void clearInfoSplashes()
    {
        game.machinemode.clearVolumeInfo();
    }

    /// <summary>
    /// The start button lamp is lit while pressing start would start a game or add a player.
    /// </summary>
    public void startLightUpdate()
    {
        bool canStart = freeplay || credits > 0;
        if (game.gameStarted && (game.ball != 1 || game.players.Count >= 4))
        {
            canStart = false;
        }
        Warden.set_start_light(canStart);
    }

    public void startLightOff()
    {
        Warden.set_start_light(false);
    }

    /// <summary>
    /// The service button gives a credit that no coin paid for.
    /// </summary>
    public void serviceCredit()
    {
        credits++;
        audioHelper.playSFX("cash_register");
        game.machinemode.infoSlice(showCredits(), 2.0);
        update_display();
        startLightUpdate();
    }

    public void noMoneyNoStartBuddy()
    {
        audioHelper.playSFX("buzzer");
        game.machinemode.infoSlice("INSERT COINS", 2.0);
    }

    /// <summary>
    /// A game has just been paid for.
    /// </summary>
    public void init_game()
    {
        startLightUpdate();
    }
}
