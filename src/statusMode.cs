using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The status pages held up by a flipper during play. The modes keep their own pages here
/// (clearInfoScreens, addInfoScreen, addInfoDetail). Holding a lower flipper for FLIP HOLD PAUSES
/// TIMERS AFTER seconds stops the mode timers (game.flipperAllowCounter); holding it for FLIP HOLD
/// FOR STATUS seconds raises refresh_status_screen, so the modes rebuild their pages, and shows the
/// player's page and then each mode page for STATUS TIME PER SCREEN seconds in turn. Letting go
/// clears the pages, restarts the timers and raises resume_game, so the modes redraw their displays.
/// </summary>
public class statusMode : Mode
{
    public pinballController game;

    class infoScreen
    {
        public string title;
        public string subtitle;
        public string[] labels = new string[5];
        public string[] values = new string[5];
        public int[] styles = new int[5];
        public int[] blinks = new int[5];
    }

    List<infoScreen> screens = new List<infoScreen>();
    List<infoScreen> shown = new List<infoScreen>();
    int holdTicks;
    int screenTicks;
    int screenIndex;
    public bool statusShowing;

    public statusMode(pinballController game) : base(game, 9999, "statusmode", "system")
    {
        this.game = game;
        game.flipperAllowCounter = true;
    }

    public void clearInfoScreens()
    {
        screens.Clear();
    }

    public void addInfoScreen(string title, string subtitle)
    {
        infoScreen screen = new infoScreen();
        screen.title = title;
        screen.subtitle = subtitle;
        screens.Add(screen);
    }

    /// <summary>
    /// A line of text on the last page added; style 0 is the largest and 2 the smallest.
    /// </summary>
    public void addInfoDetail(int line, string text, int style = 2, int blink = 0)
    {
        if (screens.Count == 0 || line < 0 || line > 4) return;
        infoScreen screen = screens[screens.Count - 1];
        screen.labels[line] = text;
        screen.values[line] = null;
        screen.styles[line] = style;
        screen.blinks[line] = blink;
    }

    /// <summary>
    /// A label on the left of the line and its value on the right.
    /// </summary>
    public void addInfoDetail(int line, string label, string value, int style = 0, int blink = 0)
    {
        addInfoDetail(line, label, 2, blink);
        if (screens.Count == 0 || line < 0 || line > 4) return;
        screens[screens.Count - 1].values[line] = value;
    }

    public override void mode_tick()
    {
        bool held = game.getSwitchState("leftFlipper") == 1 || game.getSwitchState("rightFlipper") == 1;
        // The skill shot screen, which the left flipper steers, is not covered.
        bool inPlay = game.gameStarted && game.scoring_enabled && !game.bbqMode.skillShotActive && !game.menuActive && !game.tiltmode.tilted;
        if (!held || !inPlay)
        {
            // A page taken down because the ball ended resumes nothing.
            if (holdTicks > 0) released(inPlay);
            return;
        }
        holdTicks++;
        int pauseAfter = game.gameplay_settings.flipperDisableTimer.value;
        if (pauseAfter > 0 && holdTicks == pauseAfter * 50)
        {
            game.flipperAllowCounter = false;
        }
        int statusAfter = game.gameplay_settings.flipperStatusAfter.value;
        if (holdTicks == statusAfter * 50)
        {
            showStatus();
        }
        else if (statusShowing && ++screenTicks >= game.gameplay_settings.flipperStatusPerScreen.value * 50)
        {
            screenIndex = (screenIndex + 1) % shown.Count;
            drawScreen(shown[screenIndex]);
        }
    }

    void showStatus()
    {
        game.callEvent("refresh_status_screen");
        game.handleEvents();
        shown.Clear();
        shown.Add(playerScreen());
        shown.AddRange(screens);
        statusShowing = true;
        screenIndex = 0;
        game.basegamemode.suppressBaseUpdate = true;
        game.display.videoSplash("statusBG", 100, 0, true, true);
        drawScreen(shown[0]);
    }

    infoScreen playerScreen()
    {
        Player p = game.players[game.getCurrentPlayerIndex()];
        infoScreen screen = new infoScreen();
        screen.title = "PLAYER " + game.getCurrentPlayer();
        screen.subtitle = "BALL " + game.ball + " OF " + game.balls_per_game;
        screen.labels[0] = "SCORE:";
        screen.values[0] = game.convertScore(p.score);
        screen.labels[1] = "EXTRA BALLS:";
        screen.values[1] = p.extra_balls.ToString();
        screen.labels[2] = "BONUS MULTIPLIER:";
        screen.values[2] = game.getBonusMuxAsString();
        screen.labels[3] = "PLAYFIELD MULTIPLIER:";
        screen.values[3] = game.getPlayfieldMuxAsString();
        return screen;
    }

    void drawScreen(infoScreen screen)
    {
        screenTicks = 0;
        removeText();
        game.display.splashTextFlat("status_title", game.TCMoffwhite, 0f, 12, screen.title, 640, 88, 0, 0, 1999, "center");
        game.display.splashTextFlat("status_subtitle", game.TCMblack, 0f, 8, screen.subtitle ?? " ", 640, 185, 0, 0, 1999, "center");
        for (int i = 0; i < 5; i++)
        {
            if (screen.labels[i] == null) continue;
            int y = 270 + i * 90;
            if (screen.values[i] == null)
            {
                game.display.splashTextFlat("status_line" + i, game.TCMblack, 0f, screen.styles[i] == 0 ? 10 : screen.styles[i] == 1 ? 9 : 8, screen.labels[i], 640, y, screen.blinks[i], 0, 1999, "center");
            }
            else
            {
                game.display.splashTextFlat("status_line" + i, game.TCMblack, 0f, 8, screen.labels[i], 80, y, screen.blinks[i], 0, 1999, "left");
                game.display.splashTextFlat("status_value" + i, game.TCMblack, 0f, 8, screen.values[i], 1200, y, screen.blinks[i], 0, 1999, "right");
            }
        }
    }

    void removeText()
    {
        game.display.remove_flat_text_by_name("status_title");
        game.display.remove_flat_text_by_name("status_subtitle");
        for (int i = 0; i < 5; i++)
        {
            game.display.remove_flat_text_by_name("status_line" + i);
            game.display.remove_flat_text_by_name("status_value" + i);
        }
    }

    void released(bool resume)
    {
        holdTicks = 0;
        game.flipperAllowCounter = true;
        if (!statusShowing) return;
        statusShowing = false;
        removeText();
        if (game.display.video_splash_get_current_name() == "statusBG")
        {
            game.display.stopSplashVideo();
        }
        game.basegamemode.suppressBaseUpdate = false;
        if (resume) game.callEvent("resume_game");
    }

    public override void reset()
    {
        released(false);
        clearInfoScreens();
    }
}
