using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Runs at the end of a game (machineMode.evt_game_ending). The last game's scores are kept for
/// attract; then each player who reached the high score table or set a new mode record enters three
/// initials: the flippers choose a letter, start takes it ("&lt;" takes one back). With no press for
/// HIGHSCORE ENTRY TIME OUT seconds the letters so far are taken. When everyone is done the table is
/// saved and highscore_ended is raised, which starts the match.
/// </summary>
public class highscoreMode : Mode
{
    public pinballController game;
    public bool modeStarted;
    const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 <";
    const int initialsLength = 3;
    static string[] placeNames = { "GRAND CHAMPION", "1ST PLACE", "2ND PLACE", "3RD PLACE", "4TH PLACE", "5TH PLACE" };
    List<long> scores = new List<long>();
    List<string> names = new List<string>();
    int[] places;
    List<int> toEnter = new List<int>();
    int entryIndex;
    int letterIndex;
    StringBuilder initials = new StringBuilder();

    public highscoreMode(pinballController game) : base(game, 99999, "highscoremode", "system")
    {
        this.game = game;
        modeStarted = false;
    }

    public void start_highscore_mode()
    {
        scores.Clear();
        names.Clear();
        toEnter.Clear();
        for (int i = 0; i < game.getPlayerCount(); i++)
        {
            scores.Add(game.getPlayerScore(i + 1));
            names.Add("");
        }
        highscoreHandler.last_scores.Clear();
        highscoreHandler.last_scores.AddRange(scores);
        places = highscoreHandler.placesFor(scores);
        for (int i = 0; i < scores.Count; i++)
        {
            if (places[i] > -1 || highscoreHandler.pendingModeRecords.ContainsValue(i))
            {
                toEnter.Add(i);
            }
        }
        if (toEnter.Count == 0)
        {
            finish();
            return;
        }
        modeStarted = true;
        entryIndex = 0;
        game.display.videoBase("attract_top5", -1);
        startEntry();
    }

    void startEntry()
    {
        int p = toEnter[entryIndex];
        initials.Clear();
        letterIndex = 0;
        string award;
        if (places[p] > -1)
        {
            award = placeNames[places[p]];
            awardCredit();
        }
        else
        {
            award = "TOP " + firstModeRecord(p);
        }
        Debug.Log("HIGH SCORE ENTRY: PLAYER " + (p + 1) + " " + award);
        switch (places[p])
        {
            case 0: game.basegamemode.grandchamp.play(); break;
            case 1: game.basegamemode.highscore1.play(); break;
            case 2: game.basegamemode.highscore2.play(); break;
            case 3: game.basegamemode.highscore3.play(); break;
            default: game.basegamemode.highscore.play(); break;
        }
        drawText("hs_player", "PLAYER " + (p + 1), 640, 100, 10, 0);
        drawText("hs_award", award, 640, 220, 12, 0);
        drawText("hs_score", game.convertScore(scores[p]), 640, 340, 10, 0);
        drawText("hs_prompt", "ENTER INITIALS", 640, 450, 8, 0);
        drawInitials();
    }

    string firstModeRecord(int p)
    {
        foreach (KeyValuePair<mode_score, int> pending in highscoreHandler.pendingModeRecords)
        {
            if (pending.Value == p) return pending.Key.modeName;
        }
        return "";
    }

    /// <summary>
    /// With CREDIT FOR HIGH SCORE on (and not on free play), a place in the table pays a credit.
    /// </summary>
    void awardCredit()
    {
        if (!game.machine_pricing.bonus_highscore.value || game.coindropmode.freeplay) return;
        game.coindropmode.credits++;
        game.game_audits.highscore_credits_awards.which++;
        game.knockershakermode.knockerCounts(1);
    }

    void drawText(string name, string text, int x, int y, float size, int blink)
    {
        game.display.remove_chunky_text_by_name(name);
        game.display.baseTextChunky(name, game.TCMoffwhite, game.TCMblack, -5, 0f, size, text, x, y, blink, "TCM_1", "center", 0f);
    }

    void drawInitials()
    {
        for (int i = 0; i < initialsLength; i++)
        {
            if (i < initials.Length)
            {
                drawText("hs_slot" + i, initials[i].ToString(), 560 + i * 80, 580, 14, 0);
            }
            else if (i == initials.Length)
            {
                drawText("hs_slot" + i, letters[letterIndex].ToString(), 560 + i * 80, 580, 14, 2);
            }
            else
            {
                drawText("hs_slot" + i, "_", 560 + i * 80, 580, 14, 0);
            }
        }
        int timeout = game.gameplay_settings.highScoreTimeout.value;
        delaySystem.delay("hsTimeout", Name, timeout, delegate () { endEntry(); });
    }

    public bool sw_leftFlipper_active()
    {
        if (!modeStarted) return true;
        audioHelper.playSFX("clickLeft");
        letterIndex--;
        if (letterIndex < 0) letterIndex = letters.Length - 1;
        drawInitials();
        return false;
    }

    public bool sw_rightFlipper_active()
    {
        if (!modeStarted) return true;
        audioHelper.playSFX("clickRight");
        letterIndex++;
        if (letterIndex >= letters.Length) letterIndex = 0;
        drawInitials();
        return false;
    }

    public bool sw_startButton_active()
    {
        if (!modeStarted) return true;
        audioHelper.playSFX("selectForward");
        char c = letters[letterIndex];
        if (c == '<')
        {
            if (initials.Length > 0) initials.Remove(initials.Length - 1, 1);
        }
        else
        {
            initials.Append(c);
        }
        if (initials.Length == initialsLength)
        {
            endEntry();
            return false;
        }
        drawInitials();
        return false;
    }

    void endEntry()
    {
        delaySystem.cancel_delayed("hsTimeout", Name);
        names[toEnter[entryIndex]] = initials.ToString().TrimEnd();
        entryIndex++;
        if (entryIndex < toEnter.Count)
        {
            startEntry();
            return;
        }
        finish();
    }

    void finish()
    {
        modeStarted = false;
        highscoreHandler.enterScores(scores, names);
        foreach (string name in new string[] { "hs_player", "hs_award", "hs_score", "hs_prompt", "hs_slot0", "hs_slot1", "hs_slot2" })
        {
            game.display.remove_chunky_text_by_name(name);
        }
        game.callEvent("highscore_ended");
    }

    /// <summary>
    /// Mode records left unclaimed by a game that never reached its end keep "PLAYER n".
    /// </summary>
    public bool evt_game_started()
    {
        highscoreHandler.pendingModeRecords.Clear();
        return true;
    }

    /// <summary>
    /// A game ended from the menu or restarted during the entry ends it without the match.
    /// </summary>
    public override void reset()
    {
        modeStarted = false;
        delaySystem.cancel_delayed("hsTimeout", Name);
    }
}
