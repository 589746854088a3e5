/// <summary>
/// Runs the character-select screen. The constructor pauses other game systems and starts the sound
/// and lighting, and half a second later spawnIn draws the cards and starts a countdown. Each
/// mode_tick pulses the title text, counts the timer down and slides the cards, while the flipper
/// handlers start a slide to the previous or next card. A select button, through preSelect, or the
/// timer running out calls makeSelection, which stores the chosen card and schedules
/// nukeModeFromOrbit; that method reverses the constructor's suppressions and puts the mode on the
/// terminate list. Card numbers index both names and cardNames; spawnIn replaces a stored 0 with a
/// random card, and the flippers wrap within 1 to 4.
/// </summary>
public class characterSelectMode : Mode
{
    pinballController game;
    public bool modestarted;
    /// <summary>
    /// Indexed by card number; after a slide the spoken line is "say_" plus the entry for the new
    /// card.
    /// </summary>
    public string[] names = new string[] { "null", "leatherface", "hitchhiker", "cook", "grandpa" };
    /// <summary>
    /// Image names drawn by spawnIn and moved by updateCard, indexed the same way as names.
    /// </summary>
    public string[] cardNames = new string[] { "null", "leatherface_card", "hitchhiker_card", "cook_card", "grandpa_card" };
    public int whichCard;
    public bool moveActive;
    /// <summary>
    /// Direction of the title pulse in mode_tick: true grows zoomLevel, false shrinks it.
    /// </summary>
    bool zoomDir = true;

    /// <summary>
    /// lastCard, lastX and lastDir describe the card sliding off screen; lastDir 1 (right flipper)
    /// moves it left and 2 (left flipper) moves it right.
    /// </summary>
    public int lastCard;
    public int lastX;
    public int lastDir;
    /// <summary>
    /// The card on screen or sliding in; this number is what makeSelection stores as the character.
    /// </summary>
    public int currentCard;
    public int currentX;
    public int currentDir;
    public int nextCard;
    public int nextX;
    public int nextDir;
    bool timerActive;
    /// <summary>
    /// secondsTick counts ticks toward the next countdown step, and secondsCounter is the number
    /// shown on both timer texts.
    /// </summary>
    int secondsTick;
    int secondsCounter;
    int zoomTick;
    /// <summary>
    /// Scale passed to the title text every tick; mode_tick keeps it between 97 and 103.
    /// </summary>
    int zoomLevel = 100;
    /// <summary>
    /// Set by preSelect or makeSelection; once set, it blocks flipper slides and further selects.
    /// </summary>
    bool selectionMade;

    public characterSelectMode(pinballController game) :  base(game, 100, "characterSelectMode", "game")
    {
        // These suppressions and disabled features stay in force until nukeModeFromOrbit restores
        // them, so anything added here needs a matching undo there.
        game.tiltmode.setTiltSuppress(true);
        game.basegamemode.suppressBaseUpdate = true;
        this.game = game;
        modestarted = true;
        game.logicMode.frontScoopHoldState(true);
        game.countSeconds = false;
        game.showTotalsMode.resetNextLit();
        // Passing false lets a slice still showing raise sliceEnded and run the next queued slice
        // as it is cleared.
        game.combomode.endSlice(false);
        game.logicMode.actionCashInEnable = false;
        game.logicMode.scoopSelectionPaused = true;

        //Lamp setups
        game.logicMode.update_lamps();

        pinAPI.led_color("charSelect", game.arrowColorModeActive, 1, true);
        game.ballsearch.disableSearch();

        game.rolloverMode.repaintSuppressed = true;
        game.logicMode.actionCashInEnable = false;

        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        game.display.videoSplash("character_select_start", 100, 0.3, false);

        // spawnIn runs half a second later, and timerActive stays false until then.
        delaySystem.delay("characterStart", Name, 0.5f, () => { spawnIn(); });

        audioHelper.playSFX("char_select_start");
        // The looping beat on channel 7 starts silent and is faded up; makeSelection stops channel
        // 7.
        audioHelper.playSFX("chartbeat", 7, true, 0f);
        audioHelper.fadeSFXChannelTo(7, 1f, 1.5f);
        delaySystem.delay("choose_character", Name, 0.5f, () => { audioHelper.playVoice("choose_character"); });
        audioHelper.playMusicChannel("gasNight_env_m", 0.5f, 1f);
        rgbMode.sendCommand("speaker", "kill");
        rgbMode.setAll("speaker", game.TCMblack);
        rgbMode.setPixel("speaker", 0, game.TCMyellow);
        rgbMode.setPixel("speaker", 11, game.TCMyellow);
        rgbMode.setPixel("speaker", 5, game.TCMyellow);
        rgbMode.setPixel("speaker", 6, game.TCMyellow);
        rgbMode.setPixel("speaker", 12, game.TCMyellow);
        rgbMode.setPixel("speaker", 23, game.TCMyellow);
        rgbMode.setPixel("speaker", 17, game.TCMyellow);
        rgbMode.setPixel("speaker", 18, game.TCMyellow);
        game.logicMode.giFade(10,128,-1, 255, false);
    }
    public void spawnIn()
    {
        game.display.videoBase("charSelect_BG");
        game.display.baseImage("leatherface_card", -640, 413, -10);
        game.display.baseImage("hitchhiker_card", -640, 413, -10);
        game.display.baseImage("cook_card", -640, 413, -10);
        game.display.baseImage("grandpa_card", -640, 413, -10);
        game.display.baseTextFlat("chooseCharacter", game.TCMblack, -1, 0f, 10, "CHOOSE CHARACTER", 640, 190, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        // Starts on the previously stored character. 0 means none yet, and Random.Range with int
        // bounds excludes the upper bound, so the pick is 1 to 4.
        currentCard = game.logicMode.whichCharacter;
        if (currentCard == 0)
        {
            currentCard = UnityEngine.Random.Range(1, 5);
        }
        currentX = 640;
        moveActive = false;
        secondsCounter = 15;
        // Starting at -50 makes the first step take 100 ticks and later steps 50, so 15 stays on
        // screen longer than the other numbers.
        secondsTick = -50;
        showCards();
        game.display.baseTextFlat("characterTimerL", game.TCMblack, -1, 0f, 8, secondsCounter.ToString(), 100, 640, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseTextFlat("characterTimerR", game.TCMblack, -1, 0f, 8, secondsCounter.ToString(), 1180, 640, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        timerActive = true;
    }

    public override void mode_tick()
    {
        // Every third tick the scale moves by one. From 100 it rises to 103, where the >102 test
        // flips direction, then falls to 97, where the <98 test flips it back.
        if (++zoomTick == 3)//hardware
        {
            zoomTick = 0;
            if (zoomDir)
            {
                zoomLevel++;
                if (zoomLevel > 102)
                {
                    zoomDir = false;
                }
            }
            else
            {
                zoomLevel--;
                if (zoomLevel < 98)
                {
                    zoomDir = true;
                }
            }
        }
        game.display.update_flat_text_scale("chooseCharacter",zoomLevel);

        if (timerActive)
        {
            if (++secondsTick == 50)//hardware
            {
                secondsTick = 0;
                // The timer shows 15 down to 0; the step after 0 reaches -1 and selects whatever
                // card is current, including one still sliding in.
                if (--secondsCounter == -1)
                {
                    makeSelection();
                }
                else
                {
                    updateTimerText();
                }
            }
        }

        // Both cards are drawn before the end test, so the last frame (lastX at -640 or 1920,
        // currentX at 640) is shown before moveActive clears. Each tick moves 80 pixels, so 640 to
        // -640 is 1280 pixels, or 16 steps.
        if (moveActive)
        {
            updateCard(lastX, cardNames[lastCard]);
            updateCard(currentX, cardNames[currentCard]);
            if (lastDir == 1)
            {
                if (lastX == -640)
                {
                    moveActive = false;
                    audioHelper.playVoice("say_" + names[currentCard]);
                }
                else
                {
                    lastX = lastX - 80;
                    currentX = currentX - 80;
                }
            }
            else
            {
                if (lastX == 1920)
                {
                    moveActive = false;
                    audioHelper.playVoice("say_" + names[currentCard]);
                }
                else
                {
                    lastX = lastX + 80;
                    currentX = currentX + 80;
                }
            }
        }
    }

    public void updateCard(int x, string whichCard)
    {
        game.display.update_image(whichCard, x, 413);
    }

    public void showCards()
    {
        updateCard(currentX, cardNames[currentCard]);
    }
    /// <summary>
    /// Starts a slide to the previous card: the old card leaves 640 toward 1920 and the new one
    /// enters from -640. It is ignored while a slide runs or after a selection, and card 1 wraps to
    /// 4.
    /// </summary>
    public bool sw_leftFlipper_active()
    {
        if (moveActive)
        {
            return true;
        }
        if (selectionMade)
        {
            return true;
        }
        rgbMode.runShow(3, false, true, true, true);
        moveActive = true;
        lastCard = currentCard;
        lastX = 640;
        lastDir = 2;
        currentCard = currentCard - 1;
        currentX = -640;
        currentDir = 2;
        if (currentCard < 1)
        {
            currentCard = 4;
        }
        audioHelper.playSFX("char_select_left");
        return true;
    }
    /// <summary>
    /// Mirror of the left flipper: the old card leaves toward -640, the new one enters from 1920,
    /// and card 4 wraps to 1.
    /// </summary>
    public bool sw_rightFlipper_active()
    {
        if (moveActive)
        {
            return true;
        }
        if (selectionMade)
        {
            return true;
        }
        rgbMode.runShow(2, false, true, true, true);
        moveActive = true;
        lastCard = currentCard;
        lastX = 640;
        lastDir = 1;
        currentCard = currentCard + 1;
        currentX = 1920;
        currentDir = 1;
        if(currentCard > 4)
        {
            currentCard = 1;
        }
        audioHelper.playSFX("char_select_right");
        return true;
    }
    public bool sw_right_select_active()
    {
        // Both select switches share this guard, so a press before the cards are shown, a second
        // press or a press after the game ends does nothing.
        if (selectionMade || !timerActive || !modestarted || !game.gameStarted || game.machinemode.gameEnded)
        {
            return true;
        }
        preSelect();
        return true;
    }
    public bool sw_actionButton_active()
    {
        if (selectionMade || !timerActive || !modestarted || !game.gameStarted || game.machinemode.gameEnded)
        {
            return true;
        }
        preSelect();
        return true;
    }
    /// <summary>
    /// Locks the selection at once but delays makeSelection by 0.2 seconds, so the flash, sound and
    /// shake play first.
    /// </summary>
    public void preSelect()
    {
        selectionMade = true;
        game.logicMode.giFlash(2, 255, 1, 255, false);
        audioHelper.playSFX("char_selected", 0);
        game.knockershakermode.shakeItBaby(200, 15);
        delaySystem.delay("end_selectorFAB", Name, 0.2f, () => { makeSelection(); });
    }
    /// <summary>
    /// Reached from preSelect or directly from the countdown. It stores currentCard as the
    /// character, plays that card's splash and one of its selection lines, and times everything
    /// after that from the returned speech length.
    /// </summary>
    public void makeSelection()
    {
        selectionMade = true;
        timerActive = false;
        game.logicMode.scoopSelectionPaused = false;
        pinAPI.led_disable("charSelect", 1, true);
        game.rolloverMode.repaintSuppressed = false;
        game.logicMode.whichCharacter = currentCard;
        game.logicMode.characterSelectLit = false;
        audioHelper.stopSFX(7);
        string speechPrefix;
        int speechCount;
        switch (currentCard)
        {
            case 1:
                game.display.videoSplash("lf_select", 100, 0, false, true);
                speechPrefix = "select_leatherface_";
                speechCount = 3;
                break;
            case 2:
                game.display.videoSplash("hitch_select", 100, 0, false, true);
                speechPrefix = "select_hitch_";
                speechCount = 4;
                break;
            case 3:
                game.display.videoSplash("cook_select", 100, 0, false, true);
                speechPrefix = "select_cook_";
                speechCount = 2;
                break;
            // Card 4 and any other value take this branch.
            default:
                game.display.videoSplash("grandpa_select", 100, 0, false, true);
                speechPrefix = "select_grandpa_";
                speechCount = 4;
                break;
        }
        // speechCount is how many numbered lines share the prefix; the returned length drives the
        // delays below.
        float speechLength = audioHelper.speechRange(speechPrefix, speechCount, false, true, true);
        delaySystem.delay("end_selectorX", Name, 1f, () => { game.basegamemode.LCDstate = basegameMode.gameStates.standard; game.basegamemode.evt_update_display(); });
        game.logicMode.frontScoopHoldState(false);
        // With a 5-second line, the scoop warning comes at 3 seconds, and the mode ends and the
        // music changes at 4 seconds; the display returns to standard after 1 second in every
        // case.
        game.logicMode.eject_front_scoop_warning(speechLength - 2f);
        delaySystem.delay("end_selectorB", Name, speechLength - 1f, () => { nukeModeFromOrbit(); });
        game.logicMode.setMode0music("zero_0", speechLength - 1f);
    }
    public void updateTimerText()
    {
        game.display.update_flat_text("characterTimerL", secondsCounter.ToString());
        game.display.update_flat_text("characterTimerR", secondsCounter.ToString());
    }
    /// <summary>
    /// Undoes the constructor's suppressions and queues this mode for termination; setting
    /// modestarted to false also makes the select guard reject presses.
    /// </summary>
    public void nukeModeFromOrbit()
    {
        game.logicMode.characterSelectLit = false;
        game.logicMode.characterSelectActive = false;
        game.countSeconds = true;
        game.logicMode.actionCashInEnable = true;
        game.logicMode.rgbKitMode0();
        game.ballsearch.enableSearch();
        game.tiltmode.setTiltSuppress(false);
        game.basegamemode.suppressBaseUpdate = false;
        modestarted = false;
        game.addToTerminateList(Name, this);
    }
}
