/*
 * Runs a three-phase timed mode as a Mode subclass. In phase 1 the player hunts for the one
 * correct shot among four lit arrows. In phase 2 a door knock leads to a magnet catch and a sling
 * that starts multiball. In phase 3 seven columns of lights are shot down as meat slices. The
 * constructor pauses other features and schedules the intro, and shot handlers, evt_ methods,
 * mode_tick and chained delaySystem callbacks then advance kirkPhase. Every award goes through
 * addModeScore, which applies the character multiplier and tracks the mode record, and both end
 * routes finish in endKirkMode, which cancels pending delays and restores what was paused.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class kirkMode : Mode
{
    /// <summary>
    /// The constructor counts the start, loads the stored mode record, marks the mode active and
    /// pauses combos, hook lock, progress and selection, all of which endKirkMode undoes. kirkPhase
    /// stays 0 until the 4-second "first_video" delay, so mode_tick counts nothing and
    /// update_display draws nothing while the intro splash plays.
    /// </summary>
    public kirkMode(pinballController game) : base(game, 100, "kirkMode", "game")
    {
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer();
        // modeTopName and modeTopScore start as the stored record; addModeScore overwrites them
        // once this player passes it.
        modeScoreObject = highscoreHandler.getModeScoreObject("KIRK");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.kirkWins;
        // kirkActive is 1 while the mode runs, is raised to 2 by meatSliceVideo on the first
        // finished slab, and is reset to 0 in endKirkMode.
        game.logicMode.kirkActive = 1;

        this.game = game;
        modestarted = true;
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        audioHelper.fadeStop();
        game.logicMode.combo_settings(false, false);
        game.hookLockMode.hookLockPause(true);
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        // Search slots 0..3 run left to right, as the generator sound is panned.
        searchLoc = new int[] { 0, 1, 2, 3 };
        // Per-slot search state read by kirkShotCheck and dis_kirkSearch_A: 0 is a wrong slot not
        // yet hit, 1 a wrong slot already hit, 99 the correct slot and 50 a slot locked while the
        // next path is being set up.
        searchSpot = new int[4];
        // Screen x positions of the four slot arrows drawn by dis_kirkSearch_A, one per entry of
        // searchSpot.
        searchArrowXpos = new int[] { 190, 490, 790, 1090 };
        // A shuffled deck of the four slots; startGeneratorPathSearch deals the correct path from
        // it in order and reshuffles after all four are used.
        correctPaths = new List<int> { 0, 1, 2, 3 };
        correctPaths.Shuffle();
        // Entry 0 is empty so the list can be indexed directly by the player number that also goes
        // into player_name.
        playerText = new List<string> { "", "ONE", "TWO", "THREE", "FOUR" };
        meatColumn = new List<List<byte>>();
        fillMeat();
        meatColumnTop = new int[7];
        meatColumnState = new int[7];
        // Maps each meat column 0..6 to the playfield arrow that slices it; for example column 2
        // is sliced through arrow 9 and column 6 through arrow 3.
        meatColumnArrowIndex = new int[] { 0, 1, 9, 10, 11, 2, 3 };

        // pathShots == 1 is the last path, so with no booster 3 paths are found, one more per win.
        pathShots = 3 + game.logicMode.kirkWins - game.logicMode.modSpeedBooster;
        // A large modSpeedBooster could push the count to zero or below; the floor of 1 keeps at
        // least one path to find.
        if (pathShots < 1)
        {
            pathShots = 1;
        }
        pathTimerSeconds = game.calculateSeconds(60, game.logicMode.kirkWins, 5, 30);
        // The speed bonus starts as the per-second drop times the timer, so it reaches zero in the
        // same second the timer does; with no wins and a 60-second timer it starts at 3,000,000
        // and drops by 50,000 a second.
        findSpeedDecPerSecond = 50000 * (game.logicMode.kirkWins + 1);
        findSpeedBonus = findSpeedDecPerSecond * pathTimerSeconds;
        // Length of the phase-2 window in which slice-value builds still count; it is copied into
        // secondsTimer when phase 2 starts.
        jackpotPhase2Seconds = game.calculateSeconds(20, game.logicMode.kirkWins, 5, 15);
        phase2jackpotBuildEnable = true;
        // Base value per sliced column, for example 100,000 with no wins or 200,000 after one;
        // kirkSliceBuild raises it during phases 1 and 2.
        meatSliceValue = 100000 * (game.logicMode.kirkWins + 1);
        // Generator loop volume and backglass light both start low and rise with each correct
        // path, as the player closes in on the generator.
        generatorVolume = 0.25f;
        generatorIncreasePer = 0.25f;
        lightTemp = 25;
        lightIncPer = 25;
        game.logicMode.backglassPercentage(lightTemp);
        // failReason is the status line sent with the totals when the mode ends without a win; it
        // is replaced as each phase begins.
        failReason = "WHITE SHOTS FIND GENERATOR";

        game.display.videoSplash("kirkModeStart", 100, 0.25, false, true);
        audioHelper.playSFX("kirkModeStart");

        leatherMux = 1f;
        if (game.logicMode.getCharacter() == "leatherface")
        {
            // Character bonus grows 10% per leatherface win: with none, mux is 0.1, leatherMux
            // becomes 1.1 and the splash shows +10%.
            float mux = 0.1f * (game.logicMode.leatherfaceWins + 1);
            leatherMux = 1f + mux;
            int muxInt = (int)(mux * 100);
            game.display.splashTextChunky("LFBonusA", game.TCMyellow, game.TCMblack, 0.0f, 8, "LEATHERFACE", 640, 540, 0, 3, 1999, "center", -5);
            game.display.splashTextChunky("LFBonusB", game.TCMyellow, game.TCMblack, 0.0f, 8, "CHARACTER BONUS: +" + muxInt + "%", 640, 630, 4, 3, 1999, "center", -5);
            game.basegamemode.changeScoreModifier("LEATHERFACE BONUS " + muxInt + "%");
        }

        audioHelper.playMusicChannel("kirk_env_m", 1f, 1f, true);
        // After 4 seconds the ambience ramp plays over the environment music; see musicRamp.
        delaySystem.delay("firstMusicRamp", Name, 4, delegate ()
        {
            musicRamp("kirk_ramp_1", 14);
        });

        game.doorMode.rearScoopTimer(4.5, true, true, true, true);
        // Phase 1 only begins here, after the intro splash: the first correct path is chosen, its
        // sound fades in and the search timer starts.
        delaySystem.delay("first_video", Name, 4, delegate ()
        {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            kirkPhase = 1;
            changePath(true);
            timerActive = true;
            update_display();
        });

        updateKirkInfoPhase1();
    }

    private pinballController game;
    private string player_name;
    private mode_score modeScoreObject;
    private string winStatusString;
    /// <summary>
    /// Set once the running mode total first passes the stored record; endKirkMode saves the new
    /// record only when it is set.
    /// </summary>
    private bool modeScoreBeatFlag;
    private string modeTopName;
    private long modeTopScore;
    private int modeTotalScore;

    public bool modestarted;
    private bool meatGone;
    /// <summary>
    /// 0 during the intro, 1 while searching for paths, 2 while waiting for the door, 3 during the
    /// meat multiball; most handlers check it before acting.
    /// </summary>
    private int kirkPhase;

    private int lightTemp;
    private int lightIncPer;

    private int totalPathShots; // total number of shots to find a path
    private int pathShots; // number that are left to find correct path to generator
    private int[] searchLoc;
    /// <summary>
    /// Indexed by slot 0..3, holding the codes described where it is created.
    /// </summary>
    private int[] searchSpot;
    /// <summary>
    /// Slot index 0..3 of the current correct shot, taken from correctPaths.
    /// </summary>
    private int correctPath;

    private List<string> playerText;

    private int[] searchArrowXpos;

    private int[] jackpotLoc;

    private int kirk_JackpotValue;
    /// <summary>
    /// True while phase-2 builds still raise meatSliceValue; cleared when the phase-2 timer runs
    /// out or the door is knocked.
    /// </summary>
    private bool phase2jackpotBuildEnable;

    /// <summary>
    /// Counts mode_tick calls; every 50 of them count as one second for both timers.
    /// </summary>
    private int subTimer;
    /// <summary>
    /// Phase-2 countdown shown on the display, starting at jackpotPhase2Seconds.
    /// </summary>
    private int secondsTimer;
    private int jackpotPhase2Seconds;

    private int jackpotTotalScore;

    /// <summary>
    /// Flips between 0 and 1 so successive jackpots alternate the clockwise and counter-clockwise
    /// chainsaw light shows.
    /// </summary>
    private int chainsawDir;

    private int pathSecondsStart;
    private int pathTimerSeconds;
    private bool timerActive;

    /// <summary>
    /// Counts shakes done by shakeIt; it is not reset within this class.
    /// </summary>
    private int shakesLeft;

    /// <summary>
    /// Remaining path-speed bonus, awarded by sendModeTotals when the mode ends.
    /// </summary>
    private int findSpeedBonus;
    private int findSpeedDecPerSecond;

    private float generatorVolume;
    private float generatorIncreasePer;

    //phase 3

    private List<List<byte>> meatColumn;
    /// <summary>
    /// Index into each column's list of the LED currently at the top; animateMeat walks it down to
    /// -1.
    /// </summary>
    private int[] meatColumnTop;
    /// <summary>
    /// Per-column state: 1 standing and shootable, 2 falling, 3 gone.
    /// </summary>
    private int[] meatColumnState;
    private int[] meatColumnArrowIndex;

    private int[] meatX;

    private int meatSliceValue;
    private int meatSlices;
    private int meatSlabsCompleted;
    private int meatSlabTotal;

    /// <summary>
    /// Frame counter for animateMeat; sliceMeatShotMade sets it negative to hold off the first
    /// step.
    /// </summary>
    private int meatAnimTimer;
    private bool meatAnimActive;

    /// <summary>
    /// Multiplier applied by addModeScore to every award; it stays 1 unless the leatherface
    /// character is playing.
    /// </summary>
    private float leatherMux;
    private string failReason;

    private List<int> correctPaths;
    /// <summary>
    /// Position of the next path to deal from correctPaths.
    /// </summary>
    private int correctPathIndex;

    


    /// <summary>
    /// Rebuilds the status screens for the search phase with the live mode score and record;
    /// evt_refresh_status_screen calls it again in phase 1.
    /// </summary>
    public void updateKirkInfoPhase1()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "WHITE SHOTS FIND GENERATOR", 2);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0);
        
    }

  
    /// <summary>
    /// The same status screens with the slicing prompt; used from the start of phase 3, since phase
    /// 2 clears the screens.
    /// </summary>
    public void updateKirkInfoPhase2()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "WHITE SHOTS SLICE MEAT", 2);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0);



    }

    /// <summary>
    /// Two clocks share this tick: a one-second clock drives the phase-1 speed bonus and the
    /// phase-2 build timer, and a six-tick clock steps the meat animation in phase 3.
    /// </summary>
    public override void mode_tick()
    {
        

        // Seconds advance only when the game is counting seconds and flippers are allowed, so the
        // timers stand still whenever either flag is off.
        if (game.countSeconds && game.flipperAllowCounter)
        {

            subTimer += 1;
            if (subTimer == 50)
            {
                subTimer = 0;
                // timerActive is set by the intro delay, and the pathTimerSeconds check stops the
                // bonus from being drained after the timer runs out.
                if (kirkPhase == 1 && timerActive && pathTimerSeconds > 0)
                {
                    pathTimerSeconds--;
                    findSpeedBonus -= findSpeedDecPerSecond;
                    // Guards against the bonus going below zero once the per-second drop no longer
                    // divides it evenly.
                    if (findSpeedBonus < 1)
                    {
                        findSpeedBonus = 0;
                    }
                    updateBonusPathText();


                }
                if (kirkPhase == 2)
                {

                    if (phase2jackpotBuildEnable)
                    {
                        secondsTimer -= 1;
                        // The countdown ends at -1 rather than 0, so "0" stays on screen for a
                        // full second before the builds close.
                        if (secondsTimer == -1)
                        {
                            phase2jackpotBuildEnable = false;
                            // Turning off arrows 8 and 22 stops further slice-value builds, and
                            // the redraw switches from the kirkEnterDoor_A page to
                            // kirkEnterDoor_C.
                            game.arrows[8].modeHandlerOff(true);
                            game.arrows[22].modeHandlerOff(true);
                            game.display.videoSplash("kirkJackpotPlusOver", 100);
                            update_display();
                        }
                        else
                        {
                            // Hurry-up plays once at half time with integer division: a 20-second
                            // window warns at 10 and a 15-second one at 7.
                            if (secondsTimer == jackpotPhase2Seconds / 2)
                            {
                                game.display.videoSplash("kirkJackpotPlusHurryUp", 100);
                            }
                            updateTimerText();

                        }

                    }

                }
            }


        }


        if (meatAnimActive)
        {

            meatAnimTimer += 1;
            // The animation steps on every sixth tick, when the counter passes 5 and is reset to
            // 0.
            if (meatAnimTimer > 5)
            {
                meatAnimTimer = 0;
                animateMeat();

            }
        }


    }

    /// <summary>
    /// Plays a ramp on the ambience channel while the music drops to half the mix level, and after
    /// howLong seconds fades the ambience out and brings the music back to 0.5. The delay is keyed
    /// by name, so a second ramp started within howLong is expected to replace the pending restore.
    /// </summary>
    public void musicRamp(string rampToWhat, double howLong)
    {
        audioHelper.playAmbienceChannel(rampToWhat, 1.0f, 1f);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel / 2.0f, 1f);
        delaySystem.delay("resumeKirkMusic", Name, howLong, delegate ()
        {
            audioHelper.fadeAmbienceChannelOut(1f);
            audioHelper.fadeMusicChannelTo(.5f, 1f);
        });



    }

    /// <summary>
    /// Sets up one round of the search: it deals the correct slot, lights its topper pixels, codes
    /// searchSpot and puts pulsing handlers on all four slot arrows, so a wrong and a right shot
    /// look the same on the playfield.
    /// </summary>
    public void changePath(bool firstTime)
    {
        startGeneratorPathSearch(firstTime);
        // Lights two groups of three topper pixels, the second group mirrored: for slot 0, temp is
        // 1 and pixels 1–3 and 25–27 light; for slot 3, temp is 10 and pixels 10–12 and 16–18
        // light.
        int temp = (correctPath * 3 + 1);
        rgbMode.setAll("topper", game.kitOff);

        rgbMode.setPixel("topper", (byte)temp, game.kitYellow);
        rgbMode.setPixel("topper", (byte)(temp + 1), game.kitYellow);
        rgbMode.setPixel("topper", (byte)(temp + 2), game.kitYellow);
        temp = 12 - temp;

        rgbMode.setPixel("topper", (byte)(temp + 14), game.kitYellow);
        rgbMode.setPixel("topper", (byte)(temp + 15), game.kitYellow);
        rgbMode.setPixel("topper", (byte)(temp + 16), game.kitYellow);

        for (int i = 0; i < 4; i++)
        {

            if (i == correctPath)
            {
                searchSpot[i] = 99; // 99 správna odpoveď, 0 = nesprávna odpoveď, 
            }
            else
            {
                searchSpot[i] = 0; // 99 správna odpoveď, 0 = nesprávna odpoveď,
            }


            // Each slot arrow is registered with its slot index i, and the lambda passes the
            // handler's first argument on to kirkShotCheck as the slot, discarding the other two.
            game.arrows[searchLoc[i]].modeHandler(game.arrowColorModeActive, "pulsing", 1, new arrowHandler((int shot, int unused1, int unused2) => kirkShotCheck(shot)), false, i, 0, 0);
        }

        // Arrows 8 and 22 stay on build duty through phases 1 and 2 and are only switched off by
        // the phase-2 timer, startKirkMB_A or endKirkMode.
        game.arrows[8].modeHandler(game.arrowColorBuild, "blinking", 4, new AnonDelayedHandler(kirkSliceBuild), false);
        game.arrows[22].modeHandler(game.arrowColorBuild, "blinking", 4, new AnonDelayedHandler(kirkSliceBuild), false);

        update_lamps();
    }

    /// <summary>
    /// Deals the next correct slot and restarts the generator loop on SFX channel 7, panned toward
    /// that slot so the sound hints where to shoot.
    /// </summary>
    public void startGeneratorPathSearch(bool firstTime)
    {

        correctPath = correctPaths[correctPathIndex];
        correctPathIndex += 1;
        // After all four slots have been dealt, the deck is reshuffled; if the new first card
        // equals the path just used it is skipped, so the same slot does not come up twice in a
        // row.
        if (correctPathIndex > 3)
        {
            correctPathIndex = 0;
            correctPaths.Shuffle();
            if (correctPaths[correctPathIndex] == correctPath)
            {
                correctPathIndex += 1;
            }

        }
        
        game.display.Text("-----------NEW KIRK random path = " + correctPath);
        // On the first path the loop starts silent and fades up to generatorVolume over 3 seconds;
        // on later paths it starts at once at the volume already raised by correctPathChosen.
        if (firstTime)
        {
            audioHelper.playSFX("generator", 7, true, 0f);
        }
        else
        {
            audioHelper.playSFX("generator", 7, true, generatorVolume);

        }
        switch (correctPath)
        {
            case 0:
                audioHelper.panSFXChannelSet(7, -1.0f);
                break;
            case 1:
                audioHelper.panSFXChannelSet(7, -0.5f);
                break;
            case 2:
                audioHelper.panSFXChannelSet(7, 0.5f);
                break;
            case 3:
                audioHelper.panSFXChannelSet(7, 1.0f);
                break;


        }


        if (firstTime)
        {
            audioHelper.fadeSFXChannelTo(7, generatorVolume, 3f);
        }


    }




    /// <summary>
    /// Handles a shot at a search slot, looked up by searchSpot. A slot in state 50, during the
    /// pause between paths, matches no case and is ignored.
    /// </summary>
    public void kirkShotCheck(int whichShot)
    {

        switch (searchSpot[whichShot])
        {
            // The first hit on a wrong slot scores 75,000, greys its arrow and marks it 1, so
            // dis_kirkSearch_A stops drawing it after the one-second redraw.
            case 0:
                game.display.videoSplash("wrongPath", 100);
                audioHelper.playSFX("wrong_path");
                game.arrows[searchLoc[whichShot]].modeHandlerOff(true);
                game.arrows[searchLoc[whichShot]].modeSet(this, new Color32(20, 20, 20, 255), "solid", 4, false, true);
                searchSpot[whichShot] = 1;
                
                addModeScore(75000, 0.3);
                delaySystem.delay("changeArrowsBG", Name, 1, delegate()
                {
                    update_display();

                });
                rgbMode.setFade("speakers", 15, false, game.kitRed, game.kitOff);
                break;

            case 1:
                // Each repeat hit on a greyed wrong slot scores only 15,000.
                addModeScore(15000);
                break;
            case 99:
               
               rgbMode.setFlash("speakers", 1, 30, game.kitWhite);
                // correctPathChosen returns false on the last path, in which case kirkStartPhase2A
                // sets the speaker colours itself instead of this yellow and white fade.
                if (correctPathChosen()) {
                    delaySystem.delay("revert_speakers", Name, 1, delegate ()
                    {
                        rgbMode.setFade("speakers", 60, true, game.kitYellow, game.kitWhite);
                    });

                }
                break;






        }



    }

    /// <summary>
    /// Awards kirk_JackpotValue with a randomly chosen chopped-jackpot video and alternates the
    /// chainsaw light show direction on each call.
    /// </summary>
    public void collectKirkJackpot()
    {

        float[] tempArray = new float[3] {2.8f, 3.5f, 3.5f};





    audioHelper.playSFX("flash");
        StringBuilder sb = new StringBuilder("kirkChoppedJackpot");
        // Random.Range on ints excludes the upper bound, so choice is 1, 2 or 3; it picks both the
        // video suffix and its length in tempArray, and the redraw comes 0.3 seconds before that
        // length ends.
        int choice = Random.Range(1, 4);
        if (choice > 3) choice = 3;

        if (chainsawDir == 0)
        {
            chainsawDir = 1;
            game.lightShows.chain_cw.play(2);
        }
        else
        {
            chainsawDir = 0;

            game.lightShows.chain_ccw.play(2);
        }
        sb.Append(choice);

        game.toggleRot();
        game.display.videoSplash(sb.ToString(), 100);
        game.display.splashTextChunky("jackpotA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 15, "JACKPOT!", 640, 220, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("jackpotB", game.TCMoffwhite, game.TCMred, game.rotationToggle, 15, game.convertScore(kirk_JackpotValue), 640, 500, 2, 0, 1999, "center", -5);

        addModeScore(kirk_JackpotValue, 0.3);
        jackpotTotalScore += kirk_JackpotValue;
        delaySystem.delay("resetBase", Name, tempArray[choice - 1] - 0.3f, delegate ()
        {
            update_display();
        });


    }

    /// <summary>
    /// Called from arrows 8 and 22. In phase 1 each hit adds 25,000 × (kirkWins + 1) to the slice
    /// value; in phase 2 it adds 50,000 × (kirkWins + 1) while the build window is open. With no
    /// wins the 100,000 base reaches 150,000 after two phase-1 builds.
    /// </summary>
    public void kirkSliceBuild()
    {
        bool proceed = true;
        string videoName = "kirk_JP_build";
        int jackpotVal = 0;
        double theDelay = 0;

        switch (kirkPhase)
        {
            case 1:
                videoName = "kirk_JP_build";
                meatSliceValue += (25000 * (game.logicMode.kirkWins + 1));

                jackpotVal = 25000;
                break;
            case 2:
                videoName = "kirkChainsawStart";

                if (phase2jackpotBuildEnable)
                {
                    meatSliceValue += (50000 * (game.logicMode.kirkWins + 1));
                }
                else
                {
                    // Once the phase-2 window has closed, the shot still scores but shows no video
                    // and no new value.
                    proceed = false;
                }
                jackpotVal = 50000;
                break;

        }

        if (proceed)
        {

            game.display.videoSplash(videoName, 100);
            audioHelper.playSFX("jackpot_build_SFX");
            game.display.splashTextChunky("NewJackpotA", game.TCMoffwhite, game.TCMred, 0.0f, 12, "NEW SLICE VALUE", 640, 220, 0, 0, 1999, "center", -5);
            game.display.splashTextChunky("NewJackpotB", game.TCMoffwhite, game.TCMred, 0.0f, 15, game.convertScore(meatSliceValue), 640, 500, 2, 0, 1999, "center", -5);
            delaySystem.delay("resetBaseA", Name, 0.25, delegate ()
            {
                update_display();
            });

            theDelay = 0.3;
        }

        // The flat 25,000 or 50,000 is scored either way; it has no delay when there was no splash
        // to wait for.
        addModeScore(jackpotVal, theDelay);

    }



    /// <summary>
    /// Marks the found slot and turns off every slot handler, so no further search shot counts. It
    /// then raises the generator volume and backglass level and either starts phase 2 (returning
    /// false) or awards the path and schedules the next one (returning true).
    /// </summary>
    public bool correctPathChosen()
    {

        // The award grows with wins: 250,000 with none, 500,000 after one, before leatherMux.
        int score = 250000 * (game.logicMode.kirkWins + 1);

        for (int i = 0; i < 4; i++)
        {

            if (searchSpot[i] == 99)
            {
                
                game.arrows[searchLoc[i]].modeHandlerOff(true);
                game.arrows[searchLoc[i]].modeSet(this, Color.white, "solid", 4, false, true);
                game.arrows[searchLoc[i]].modeTemp(255, 255, 255, "blinking", 1, 15);

            }
            else
            {
                game.arrows[searchLoc[i]].modeHandlerOff(true);

            }

        }

        // From 0.25 the volume goes 0.5, 0.75, then 1 and stays capped, so later paths in long
        // searches sound no louder.
        generatorVolume += generatorIncreasePer;
        if (generatorVolume > 1) generatorVolume = 1;
        game.display.Text(" Generator volume = " + generatorVolume);
        lightTemp += lightIncPer;
        // The backglass percentage rises 25 per path but never above the game's configured
        // brightness.
        if (lightTemp >game.backglassBrightness) lightTemp = game.backglassBrightness;
        game.logicMode.backglassPercentage(lightTemp);
        

        lights.deadbarBlink(game.arrowYellow);
        lights.apronBlink(game.arrowYellow);

        // pathShots counts down, so 1 means this was the last path to find.
        if (pathShots == 1)
        {
            kirkStartPhase2A();
            return false;

        }
        else
        {
            

            // The video name uses the count before it is lowered below, so with 3 paths left
            // "correctPath3" plays.
            StringBuilder sb = new StringBuilder("correctPath");
            sb.Append(pathShots);
            game.display.videoSplash(sb.ToString(), 100);
            audioHelper.playSFX("correct_path");

            addModeScore(score, 0.3);

            game.display.splashTextChunky("correct", game.TCMoffwhite, game.TCMblack, 0.0f, 12, "CORRECT PATH!", 640, 145, 4, 0, 1999, "center", -5);
            game.display.splashTextChunky("theValue", game.TCMred, game.TCMblack, 0.0f, 15, game.convertScore(score), 640, 575, 4, 0, 1999, "center", -5);
            delaySystem.delay("correctVideoWaitA", Name, 3, delegate ()

            {
                update_display();
            });

            pathShots -= 1;
            // After half a second all slots are locked, and a second later changePath deals the
            // next path, giving the splash time to play before new arrows light.
            delaySystem.delay("correctVideoWaitB", Name, 0.5, delegate ()
            {
                correctPathChosenB();
            });
            
            return true;
        }



    }

    /// <summary>
    /// Sets every slot to 50 so kirkShotCheck ignores all of them, then waits one second before
    /// calling changePath(false) to deal the next round.
    /// </summary>
    public void correctPathChosenB()
    {
        for (int i = 0; i < 4; i++)
        {
            game.arrows[searchLoc[i]].modeHandlerOff(true);
            searchSpot[i] = 50;

        }
        delaySystem.delay("lightNextPaths", Name, 1, delegate ()
        {
            changePath(false);

        });
    }


    /// <summary>
    /// The generator has been found: the found video plays now, the cabinet colours fade to red
    /// after 1 second, and phase 2 itself starts at 2.5 seconds.
    /// </summary>
    public void kirkStartPhase2A()
    {

        delaySystem.delay("revert_speakers_SPACEX", Name, 1, delegate ()
        {
            rgbMode.setFade("topper", 2, false, game.kitWhite, game.kitRed);
            rgbMode.setFade("speakers", 2, false, game.kitWhite, game.kitRed);
            lights.deadbarFadeTo(game.arrowVeryDarkRed, 2);
            lights.apronFadeTo(game.arrowLightYellow, 2);
        });


        game.display.videoSplash("generatorFound", 100);
        audioHelper.playSFX("generator_found");

        delaySystem.delay("musicCrossFade", Name, 2.5, delegate ()
        {

            kirkStartPhase2B();
        });


        // Phase 2 keeps the info screens empty, because evt_refresh_status_screen has no case for
        // kirkPhase 2.
        game.statusmode.clearInfoScreens();

    }


    /// <summary>
    /// Fades out the generator loop and ambience, closes the door and releases the slot arrows with
    /// modeOff. It then sets kirkPhase to 2, which enables the door events, and starts the
    /// slice-build countdown that mode_tick runs.
    /// </summary>
    public void kirkStartPhase2B()
    {

        audioHelper.fadeSFXChannelTo(7, 0, 2f);
        audioHelper.fadeAmbienceChannelOut(2.0f);
        audioHelper.playMusicChannel("doorSuspense", 2.0f, 1.0f, true);
        game.doorMode.changeDoor("closed", true);

        delaySystem.delay("generatorFound", Name, 0.5, delegate ()
        {

            update_display();
        });

        for (int i = 0; i < 4; i++)
        {
            game.arrows[searchLoc[i]].modeOff();
        }

        

        kirkPhase = 2;
        game.doorMode.doorScoopAutoKick = true;
        update_lamps();

        // Arrow 10 only blinks here with no handler attached; phase 2 moves on through the door
        // events, not through a shot handler.
        game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 2, false, false);
        // The countdown is loaded here, as phase 2 begins, not in the constructor.
        secondsTimer = jackpotPhase2Seconds;

        audioHelper.speechRange("kirk_phase2_");

        failReason = "DOOR STARTS MULTIBALL";
    }

    /// <summary>
    /// In phase 2 a door knock closes the slice-build window and tries a magnet capture; in other
    /// phases it is ignored. Arrows 8 and 22 stay lit, but their shots then only score the flat
    /// 50,000.
    /// </summary>
    public bool evt_doorKnocked()
    {
        if ( kirkPhase != 2) return true;
        game.display.Text("KIRK MODE: Door catch for sling");
        // No redraw follows, so the door page keeps its build-window layout until the next
        // update_display.
        phase2jackpotBuildEnable = false;
        game.doorMode.attemptMagnetCapture();


        return true;
    }

    public bool evt_magnetCaptureFAIL()
    {

        return true;

    }

    /// <summary>
    /// After a successful capture the door opens, the cabinet goes dark and after 5 seconds
    /// whackLights brings the lights back.
    /// </summary>
    public bool evt_magnetCaptureOK()
    {

        game.doorMode.changeDoor("open", true);
        game.display.videoSplash("kirkMBstart", 100);
        audioHelper.playSFX("kirkMBstart");
        lights.fadeTo(game.arrowOff, 0.5);
        game.logicMode.backglass(false);
        game.logicMode.apronGI(false);


        delaySystem.delay("whackLight", Name, 5, delegate ()
        {
            whackLights();
        });
        return true;
    }

    /// <summary>
    /// Fires the door sling in phase 2 and, once the configured hold time plus 1.5 seconds has
    /// passed, closes the door and starts the multiball phase.
    /// </summary>
    public bool evt_mistTimeOut()
    {

        if (kirkPhase != 2) return true;




        game.doorMode.magnaDoorSling();

        // For example, a hold time of 3 gives a 4.5-second wait before startKirkMB_A.
        double tempTime = (double)game.gameplay_settings.door_sling_hold_time.value + 1.5;

        delaySystem.delay("ballThroughDoor", Name, tempTime, delegate ()
        {
            game.doorMode.changeDoor("closed", true);
            startKirkMB_A();
        });




        return true;
    }

    /// <summary>
    /// Each call shakes the cabinet, plays the gas chase show indexed shakesLeft + 5 and re-arms
    /// itself after 1.5 seconds; from a count of 0 it plays shows 5 to 8 and stops after the fourth
    /// call.
    /// </summary>
    public void shakeIt()
    {

        
        game.knockershakermode.shakeItBaby(250, 25);

        game.lightShows.gasChaseShows[shakesLeft + 5].play(2);

        game.doorMode.leatherfaceShowTurn(50);

        shakesLeft += 1;

        if (shakesLeft < 4)
        {
            delaySystem.delay("gasShakeItX", Name, 1.5, delegate ()
            {
                shakeIt();

            });

        }





    }

    /// <summary>
    /// Turns the backglass and GI back on and blinks the deadbar, then 0.1 seconds later the apron,
    /// so the two blink slightly apart.
    /// </summary>
    public void whackLights()
    {

        game.logicMode.backglass(true);
        game.logicMode.giBinaryControl(true);
        lights.deadbarBlink(game.arrowWhite, 0.5f);

        delaySystem.delay("delayStation5", Name, 0.10, delegate ()
        {
            game.logicMode.apronGI(true);
            lights.apronBlink(game.arrowWhite, 0.5f);
        });

    }

    /// <summary>
    /// Enters phase 3. It switches the insert layers and light shows for the meat display, turns
    /// off the phase-2 arrows, draws all seven columns, awards the start bonus, launches two more
    /// balls after 1 second and enables the grinder.
    /// </summary>
    public void startKirkMB_A()
    {
        kirkPhase = 3;
        audioHelper.playMusicChannel("mb_4", 2.0f, 1.0f, true);
        update_display();
        rgbMode.setFlash("topper", 0, 40, game.kitMagenta);
        rgbMode.setFlash("speakers", 0, 40, game.kitMagenta);

        delaySystem.delay("cabColorResume", Name, 2, delegate ()
        {
            meatStockCabColor();

        });

        pinAPI.swapInsertLayers = true;
        pinAPI.lightShowEnable = false;
        game.logicMode.checkComboBarPaintButtons();
        game.arrows[8].modeHandlerOff(true);
        game.arrows[22].modeHandlerOff(true);
        game.arrows[10].modeOff();
        

        update_lamps();

        drawCompleteMeat();


        game.knockershakermode.shake_1_sec();


        delaySystem.delay("tiltRevert", Name, 2, delegate ()
        {
            game.tiltmode.setTiltSuppress(false);

        });

        // Each point of modSuperChainsaw adds 1,000,000; with no wins and two points the start
        // award is 1,000,000 + 2,000,000 = 3,000,000.
        int theTotalBonus = game.logicMode.modSuperChainsaw * 1000000;

        if (theTotalBonus > 0)
        {
            StringBuilder sb = new StringBuilder("SUPER CHAINSAW BONUS: ");
            sb.Append(game.convertScore(theTotalBonus));
            game.display.splashTextChunky("chainsawValue", game.TCMyellow, game.TCMblack, 0.0f, 7, sb.ToString(), 640, 620, 4, 0, 1999, "center", -5);
        }


        addModeScore(1000000 * (game.logicMode.kirkWins + 1)+ theTotalBonus, 0.3);

        // The door closes now and reopens at 3 seconds with the phase-3 speech, while the
        // multiball launch falls at 1 second in between.
        delaySystem.delay("pamWaitVoice", Name, 3, delegate ()
        {
            game.doorMode.changeDoor("open", true);
            audioHelper.speechRange("kirk_phase3_");


        });

        delaySystem.delay("killMBWaitA", Name, 1, delegate ()
        {

            launchKirkMB();
        });

        game.doorMode.changeDoor("closed", true);

        failReason = "CLEAR ALL MEAT SHOTS";
        // Grinder ticks feed evt_grinder_tick, which scores only while kirkPhase is 3.
        game.logicMode.grinderEnableTicks(20);
        game.logicMode.grinderEnable(5, true, true, true, new Color32(255, 255, 0, 255), true);


        updateKirkInfoPhase2();
    }

    /// <summary>
    /// The meat animation only starts running from here, together with the two added balls and the
    /// ball-save window.
    /// </summary>
    public void launchKirkMB()
    {
        game.ballsavemode.startMBsave(game.standard_MBsave_time); // go into save cycle
        game.trough.addMultiballs(2);
        meatAnimActive = true;
    }

    /// <summary>
    /// Rebuilds the seven columns of LED ids, ordered so that the last entry of each list is its
    /// top. Clearing first keeps a repeat call from appending a second set; the columns hold 8, 5,
    /// 7, 4, 10, 12 and 8 LEDs.
    /// </summary>
    public void fillMeat()
    {

        

        meatColumn.Clear();

        meatColumn.Add(new List<byte>() { 15, 13, 12, 9, 8, 7, 6, 5 });
        meatColumn.Add(new List<byte>() { 14, 29, 30, 31, 32 });
        meatColumn.Add(new List<byte>() { 28, 33, 54, 55,57, 58, 70 });
        meatColumn.Add(new List<byte>() { 59, 72, 73, 69});
        meatColumn.Add(new List<byte>() { 27, 34, 36, 53, 52, 51, 50, 49, 60, 74 });
        meatColumn.Add(new List<byte>() { 17, 18, 26, 25, 35, 24, 38, 37, 40, 42, 43, 48});
        meatColumn.Add(new List<byte>() { 22, 23, 39, 41, 44, 45, 46, 47});


        
    }

    /// <summary>
    /// Resets every column to standing, lights it, stores its top index and gives its arrow a
    /// handler passing the column number. meatGone is cleared so the prompt pages draw the meat
    /// images again.
    /// </summary>
    public void drawCompleteMeat()
    {

        for (int i = 0; i < 7; i++)
        {
            // drawMeatColumn returns the list length, so the stored top index is the last entry;
            // for column 3 it returns 4 and the top becomes 3.
            meatColumnTop[i] = drawMeatColumn(i) - 1;
            meatColumnState[i] = 1;
            game.arrows[meatColumnArrowIndex[i]].modeHandler(game.arrowColorModeActive, "blinking", 2, new arrowHandler((int column, int unused1, int unused2) => sliceMeatShotMade(column)), true, i, 0, 0);





        }

        // Stops logicMode from painting inserts over the meat LEDs until endKirkMode clears the
        // flag.
        game.logicMode.disableInsertPaint = true;

        game.bbqMode.redrawCollectedBBQletters();

        meatGone = false;

    }

    /// <summary>
    /// Pulses the LEDs at indexes 0 to Count - 2 of the column and returns Count; evt_BBQ_paintover
    /// also uses it to repaint column 2.
    /// </summary>
    public int drawMeatColumn(int column)
    {

        for (int i = 0; i < meatColumn[column].Count -1; i++)
        {

			pinAPI.pulseLight(meatColumn[column][i], game.arrowColorJackpot, 1, 1, false);

		}

        return meatColumn[column].Count;
    }
    /// <summary>
    /// For every falling column it switches off the LED at the current top, moves the top down one
    /// and lights the new top in the active colour, so a column empties from its last list entry
    /// toward its first. A column whose top passes below 0 becomes gone, and once all seven are
    /// gone the full meat is redrawn after 2.3 seconds.
    /// </summary>
    public void animateMeat()
    {

        for (int i = 0; i < 7; i++)
        {

            if (meatColumnState[i] == 2)
            {
				pinAPI.led_disable(meatColumn[i][meatColumnTop[i]], 1, false);
				meatColumnTop[i] -= 1;
                if (meatColumnTop[i] > -1)
                {
					pinAPI.led_color(meatColumn[i][meatColumnTop[i]], game.arrowColorModeActive, 1, false);
				}
                else
                {
                    meatColumnState[i] = 3;// it's done

                    // Gone columns are recounted across all seven each time one finishes, so the
                    // redraw is scheduled only by the column that completes the set.
                    int doneColumns = 0;

                    for (int j = 0; j < 7; j++)
                    {
                        if (meatColumnState[j] == 3)
                        {
                            doneColumns++;

                        }
                    }

                    if (doneColumns == 7)
                    {
                        meatGone = true;
                        delaySystem.delay("redrawMeatX", Name, 2.3, delegate ()
                        {
                            drawCompleteMeat();
                            audioHelper.playSFX("new_meat");
                            // update_display(1) passes 1 on to runDisplayList in phase 3, where
                            // other calls pass the default -1.
                            update_display(1);
                        });
                    }
                        
                }

                // Column 2 is redrawn around the BBQ letters, both here after each of its steps
                // and in evt_BBQ_paintover.
                if (i == 2)
                {
                    game.bbqMode.redrawCollectedBBQletters();
                }
            }



        }



    }






    /// <summary>
    /// Slices the shot column and makes the standing columns on its less crowded side fall with it,
    /// so a slab clears in a few shots. Only the last standing column of a slab gives the "done"
    /// slice with its multiplier.
    /// </summary>
    public void sliceMeatShotMade(int meatLastSliced)
    {
        
        game.logicMode.apronFlash(1);
        // Columns 0 to 2 blink the cross one way round and columns 3 to 6 the other.
        if (meatLastSliced < 3)
        {
            lights.blinkCross(game.arrowWhite, game.arrowRed);
        }
        else
        {
            lights.blinkCross(game.arrowRed, game.arrowWhite);
        }

        int leftIndex = 0;
        int rightIndex = 0;

        List<int> leftIndexArray = new List<int>();
        List<int> rightIndexArray = new List<int>();

        game.doorMode.leatherfaceSpin(1, (Random.Range(0, 10) > 5));
        delaySystem.delay("knockers", Name, 0.25, delegate ()
        {
            coilControl.coils["knocker"].pulse(4);
        });



        // A shot on a column that is already falling or gone changes nothing beyond the lights and
        // knocker above.
        if (meatColumnState[meatLastSliced] == 1)
        {
            // Starting the counter at -11 holds the first animation step for 17 ticks instead of
            // 6, so the slice video starts before the lights drop.
            meatAnimTimer = -11;

            meatSlices += 1;
			meatColumnState[meatLastSliced] = 2;
            game.arrows[meatColumnArrowIndex[meatLastSliced]].modeHandlerOff(true);





            // Counts the standing columns to the right and, below, to the left of the hit column,
            // remembering which they are.
            for (int i = meatLastSliced+1; i<7; i+=1)
            {
                if(meatColumnState[i] == 1) 
                { 
                    rightIndex += 1;
                    rightIndexArray.Add(i);
                }
            }

            for (int i = meatLastSliced - 1; i > -1; i -= 1)
            {

                if (meatColumnState[i] == 1) 
                {
                    leftIndex += 1; 
                    leftIndexArray.Add(i);
                }
            }


            // The side with fewer standing columns falls. For example, hitting column 2 with all
            // standing leaves 2 to the left and 4 to the right, so columns 0 and 1 fall with it
            // and the "left" slice plays.
            if (leftIndex > rightIndex)
            {


                foreach (int item in rightIndexArray)
                {
                    meatColumnState[item] = 2;
                    game.arrows[meatColumnArrowIndex[item]].modeHandlerOff(true);
                }



                meatSliceVideo("right");
                game.logicMode.backglassFlash(0.5f);


            }
            else
            {
                if (rightIndex > leftIndex)
                {

                    foreach (int item in leftIndexArray)
                    {
                        meatColumnState[item] = 2;
                        game.arrows[meatColumnArrowIndex[item]].modeHandlerOff(true);
                    }



                    meatSliceVideo("left");
                    game.logicMode.backglassFlash(0.5f);
                }

                else
                {
                    // No standing column on either side means this shot finished the slab.
                    if (rightIndex == 0 && leftIndex == 0)
                    {
                        meatSliceVideo("done");
                        game.logicMode.backglassBlink();
                    }
                    else
                    {
                        // On a tie, such as hitting column 3 with all seven standing (3 each
                        // side), a coin flip picks the side that falls.
                        if (Random.Range(0, 2) == 0)
                        {

                            foreach (int item in rightIndexArray)
                            {
                                meatColumnState[item] = 2;
                                game.arrows[meatColumnArrowIndex[item]].modeHandlerOff(true);
                            }


                            meatSliceVideo("right");
                        }
                        else
                        {
                            foreach (int item in leftIndexArray)
                            {
                                meatColumnState[item] = 2;
                                game.arrows[meatColumnArrowIndex[item]].modeHandlerOff(true);
                            }
                            meatSliceVideo("left");
                        }

                    }
                    

                }
            }

        }





    }

    /// <summary>
    /// Scores one slice at meatSliceValue, multiplied only for a finished slab, and shows it on the
    /// side it fell toward.
    /// </summary>
    public void meatSliceVideo(string direction = "done")
    {

        int multi = 1;

        rgbMode.setFlash("topper", 1, 30, game.kitWhite);

        // Finishing slabs raises the multiplier: the first "done" scores ×2, the second ×3, and so
        // on, while "left" and "right" slices always score ×1.
        if (direction == "done")
        {
            meatSlabsCompleted += 1;

            // The first finished slab moves kirkActive from 1 to 2 and refreshes the lamps; later
            // slabs leave it at 2.
            if (game.logicMode.kirkActive == 1)
            {
                game.logicMode.kirkActive = 2;
                game.logicMode.update_lamps();
            }

            multi = 1 + meatSlabsCompleted;
        }

        int score = meatSliceValue * multi;
        meatSlabTotal += score;

        switch (direction)
        {

            case "left":
                rgbMode.runShow(32, false, true, true, true, true);
				game.display.videoSplash("kirk_slice_left", 100);
                audioHelper.playSFX("meat_slice_left");

				game.display.splashTextChunky("sliceValue", game.TCMred, game.TCMblack, 0.0f, 12, game.convertScore(score), 345, 580, 2, 0.6f, 1999, "center", -5);


                game.display.addAnimatedText(new textAnimate(game, "sliceValue", "chunky", 345, 580, 4, 4, "shake", "single"), "splash");
                break;

            case "right":
                rgbMode.runShow(34, false, true, true, true, true);
				game.display.videoSplash("kirk_slice_right", 100);
                audioHelper.playSFX("meat_slice_right");
                game.display.splashTextChunky("sliceValue", game.TCMred, game.TCMblack, 0.0f, 12, game.convertScore(score), 935, 580, 2, 0.6f, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "sliceValue", "chunky", 935, 580, 4, 4, "shake", "single"), "splash");
                break;

            case "done":
                rgbMode.runShow(33, false, true, true, true, true);
				game.display.videoSplash("kirk_slice_done", 100);
                audioHelper.playSFX("meat_slice_done");
                game.display.splashTextChunky("sliceValue", game.TCMred, game.TCMblack, 0.0f, 15, game.convertScore(score), 640, 580, 2, 0.6f, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "sliceValue", "chunky", 640, 580, 4, 4, "shake", "single"), "splash");
                break;
        }

        // The base pages are redrawn after 1.75 seconds and the cabinet colours reset after 1.25,
        // both timed to the slice splash.
        delaySystem.delay("meatBalls", Name, 1.75, delegate ()
        {
            update_display();

        });

        delaySystem.delay("meatCab", Name, 1.25, delegate ()
        {
            meatStockCabColor();
        });


        addModeScore(score, 0.3);
    }

    /// <summary>
    /// Sets the phase-3 cabinet look of magenta topper and speaker fades with red and blue crossing
    /// on the deadbar and apron; it is used at multiball start and after each slice.
    /// </summary>
    public void meatStockCabColor()
    {
        rgbMode.setFade("topper", 10, true, game.kitMagenta, game.kitOff);
        rgbMode.setFade("speakers", 10, true, game.kitOff, game.kitMagenta);

        lights.deadbarFadeBetweenCross(game.arrowRed, game.arrowVeryDarkBlue);
        lights.apronFadeBetweenCross(game.arrowLightBlue, game.arrowLightRed);
	}



    /// <summary>
    /// Repaints column 2 only while it is still standing, so a fallen or falling column is not lit
    /// again.
    /// </summary>
    public bool evt_BBQ_paintover()
    {
        if (meatColumnState[2] == 1)
        {
            drawMeatColumn(2);
        }
        return true;
    }

    public bool evt_combo_paintover()
    {
        return true;
    }

    /// <summary>
    /// In phase 3 each grinder tick plays one of three crunch sounds and scores 3,200, which can
    /// trigger the record splash.
    /// </summary>
    public bool evt_grinder_tick()
    {

        if (kirkPhase == 3)
        {
            int crunchIndex = Random.Range(0, 3);
            audioHelper.playSFX("crunch_" + crunchIndex);
            game.logicMode.apronFlash(0.2f);
            lights.apronLeft.flash(game.arrowYellow, 0.2f);
            addModeScore(3200, 0, true);
        }




        return true;
    }
    /// <summary>
    /// Counts the win, which also lengthens later runs through pathShots, the per-win values and
    /// calculateSeconds, and removes the mode from the door's start list.
    /// </summary>
    public void setWinState()
    {
        game.doorMode.removeModeStart("subS_kirk");
        game.logicMode.kirkWins += 1;
        game.logicMode.checkForWizardModes();

    }

    public void setRestartState()
    {


    }


    /// <summary>
    /// The remaining path-speed bonus is paid here, as the mode ends, with the record splash
    /// suppressed, and then the four total lines are queued under the given status.
    /// </summary>
    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        addModeScore(findSpeedBonus, 0.3, false);

        game.showTotalsMode.addModeTotal("KIRK", "PATH SPEED BONUS", game.convertScore(findSpeedBonus), modeStatus);
        game.showTotalsMode.addModeTotal("KIRK", "MEAT SLICED", meatSlices.ToString(), modeStatus);
        game.showTotalsMode.addModeTotal("KIRK", "MEAT SLAB TOTAL", game.convertScore(meatSlabTotal), modeStatus);
        game.showTotalsMode.addModeTotal("KIRK", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);


    }


    /// <summary>
    /// Saves the record if it was beaten, cancels every pending delay keyed to this mode so no
    /// chained callback fires afterward, and then restores the lights, arrows, grinder and the game
    /// features the constructor paused. Last, the mode is handed to the terminate list.
    /// </summary>
    public void endKirkMode()
    {
        if (modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);

        }

        game.logicMode.kirkActive = 0;
        delaySystem.cancel_delayed_mode(Name);
        game.logicMode.backglass(true);
        




        // The generator loop on channel 7 is faded out and, further down, re-centred, since
        // startGeneratorPathSearch left it panned.
        audioHelper.fadeSFXChannelTo(7, 0, 0.5f);

        pinAPI.led_disable(0, 0x4c, true);
        pinAPI.led_disable(0, 0x4c, false);
       


        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();






        game.display.Text("----------------------------------------KIRK MODE END");
	
        audioHelper.panSFXChannelSet(7, 0);




        audioHelper.playMusicChannel("kirk_ramp_4");

        pinAPI.swapInsertLayers = false;
        pinAPI.lightShowEnable = true;

        // Arrows 0 to 13 cover every slot and meat arrow this mode used; 8 and 22 are turned off
        // separately.
        for (int i = 0; i < 14; i++)
        {
            game.arrows[i].modeHandlerOff(true);
        }
        game.arrows[8].modeHandlerOff(true);
        game.arrows[22].modeHandlerOff(true);
        game.doorMode.doorScoopAutoKick = true;


        game.logicMode.grinderDisableTicks();

        // A ball held on the grinder is dumped rather than trapped when the mode ends.
        if (game.logicMode.isGrinding)
        {
            game.display.Text("Ball on grinder, dumping...");
            game.logicMode.dumpGrinder(true);

        }
        else
        {
            game.logicMode.grinderDisable(true);
        }
        game.logicMode.grinderDisable(true);




        pinAPI.led_disable("door_kill_square", 1, true);
        pinAPI.led_disable("door_mode_square", 1, true);

        game.logicMode.combo_settings(true, true);


        // The LCD is moved to the ending state only when not tilted.
        if (!game.tiltmode.tilted) game.basegamemode.LCDstate = basegameMode.gameStates.ending;



        game.logicMode.unpauseSelection();
        pinAPI.led_disable(0, 0x4C);

        game.hookLockMode.hookLockPause(false);


        game.logicMode.disableInsertPaint = false;

		game.logicMode.progressEnable();
        modestarted = false;

        game.addToTerminateList(Name, this);

    }

    /// <summary>
    /// The mode counts as won once at least one full slab has been sliced, unless the game is
    /// tilted.
    /// </summary>
    public bool modeWasWon()
    {
        if (game.tiltmode.tilted)
        {
            return false;
        }

        bool modeCompleted = false;

        if (meatSlabsCompleted > 0)
        {
            modeCompleted = true;
            game.logicMode.modeCompletedCheck(true);
        }

        return modeCompleted;
    }

    /// <summary>
    /// Sends the totals under "MODE COMPLETE" or failReason and shows them, then always ends the
    /// mode. When tilted nothing is shown, and the path-speed bonus is not paid.
    /// </summary>
    public void checkWinCondition()
    {
        if (modeWasWon())
        {
            setWinState();
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals(false);

        }
        else
        {
            setRestartState();

            if (!game.tiltmode.tilted)
            {
                sendModeTotals(failReason);
                game.showTotalsMode.runModeTotals(false);

            }

        }

        endKirkMode();
    }

    /// <summary>
    /// Only the end of the phase-3 multiball settles the mode; a multiball ending in other phases
    /// is ignored.
    /// </summary>
    public bool evt_MBover()
    {

        if (kirkPhase != 3)  return true;

        checkWinCondition();
        return true;
    }

    /// <summary>
    /// Unlike checkWinCondition, this always queues totals, even when tilted, and does not run the
    /// totals screen itself.
    /// </summary>
    public bool evt_ball_ending()
    {
        if (modeWasWon())
        {
            sendModeTotals("MODE COMPLETE");

            setWinState();

        }
        else
        {
            setRestartState();

            sendModeTotals(failReason);
        }

        endKirkMode();

        return true;

    }

    public bool evt_tilt()
    {
        checkWinCondition();
        return true;

    }

    /// <summary>
    /// Redraws after a short delay so the new player count shows on the mode's pages.
    /// </summary>
    public bool evt_player_added()

    {
		delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, delegate ()
		{
			update_display();
		});
		return true;
    }


    /// <summary>
    /// The door insert is solid in phases 1 and 3 and blinks in phase 2, when the door is the goal;
    /// in phase 0 it is left alone before logicMode refreshes the rest.
    /// </summary>
    public override bool update_lamps()
    {


        switch (kirkPhase)
        {
            case 1:
                pinAPI.led_color("door_mode_square", game.arrowColorModeActive, 1);
                break;
            case 2:
                pinAPI.blinkLight("door_mode_square", game.arrowColorModeActive, 2, 1);
                break;
            case 3:
                pinAPI.led_color("door_mode_square", game.arrowColorModeActive, 1);
                break;
        }


        game.logicMode.update_lamps();



        return true;


    }




    /// <summary>
    /// Changes only the two timer texts, so mode_tick can update them each second without
    /// rebuilding the display list.
    /// </summary>
    public void updateTimerText()
    {
        game.display.update_chunky_text("timer_left", secondsTimer.ToString());
        game.display.update_chunky_text("timer_right", secondsTimer.ToString());
    }

    /// <summary>
    /// Same in-place update for the speed bonus and paths-left texts during phase 1.
    /// </summary>
    public void updateBonusPathText()
    {
        StringBuilder sb = new StringBuilder("BONUS: ");
        sb.Append(game.convertScore(findSpeedBonus));
        game.display.update_chunky_text("speedBonusText_1", sb.ToString());
        game.display.update_chunky_text("speedBonusText_2", sb.ToString());

        sb = new StringBuilder("PATHS LEFT: ");
        sb.Append(pathShots);

        game.display.update_chunky_text("pathText_1", sb.ToString());
        game.display.update_chunky_text("pathText_2", sb.ToString());



    }


    /// <summary>
    /// The search page draws an arrow only for slots still worth shooting, 0 or 99, so greyed wrong
    /// slots and locked slots vanish. The outer slots 0 and 3 sit lower on screen and the angle
    /// tilts from 15 to -15 across the four.
    /// </summary>
    public bool dis_kirkSearch_A()
    {
        int xPos = 190;
        float angle = 15;
        
        if (game.logicMode.modSpeedBooster>0)
        {
            
            game.display.baseTextChunky("JERRY_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 5, "SPEED BOOST ACTIVE", 640, 80, 4, "TCM_1");
        }
        



        for (int i = 0; i < 4; i++)
        {
            

            int yPos = 120;

            if (i == 0|| i==3)
            {
                yPos = 200;
            }


            if (searchSpot[i] == 0 || searchSpot[i] == 99)
            {
                game.display.arrowLCD("whiteArrow", searchArrowXpos[i], yPos, angle, 6, 0);
            }

            xPos += 300;
            angle -= 10;
        }

        game.display.baseTextChunky("yellow shotsA", game.TCMoffwhite, game.TCMblack, -10, 0, 9, "WHITE SHOTS", 640, 290, 6, "TCM_1");
        game.display.baseTextChunky("yellow shotsB", game.TCMred, game.TCMblack, -10, 0, 10, "FIND GENERATOR", 640, 395, 0, "TCM_1");

        game.display.addAnimatedText(new textAnimate(game, "yellow shotsB", "chunky", 640, 395, 630, 650, "hori", "single"), "base");


        StringBuilder sb = new StringBuilder("BONUS: ");
        sb.Append(game.convertScore(findSpeedBonus));
        game.display.baseTextChunky("speedBonusText_1", game.TCMyellow, game.TCMblack, -10, 0, 6, sb.ToString(), 50,  495, 0, "TCM_1", "left");
        sb = new StringBuilder("PATHS LEFT: ");
        sb.Append(pathShots);
        game.display.baseTextChunky("pathX_1", game.TCMyellow, game.TCMblack, -10, 0, 6, sb.ToString(), 1230, 495, 0, "TCM_1", "right");




        game.basegamemode.draw_base_scores();
        return true;

    }

    /// <summary>
    /// Second search page with the same bonus and path texts but no arrows.
    /// </summary>
    public bool dis_kirkSearch_B()
    {

        if (game.logicMode.modSpeedBooster > 0)
        {
            game.display.baseTextChunky("JERRY_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 5, "SPEED BOOST ACTIVE", 640, 70, 4, "TCM_1");
        }
        



        StringBuilder sb = new StringBuilder("BONUS: ");
        sb.Append(game.convertScore(findSpeedBonus));
        game.display.baseTextChunky("speedBonusText_1", game.TCMyellow, game.TCMblack, -10, 0, 7, sb.ToString(), 50, 490, 0, "TCM_1", "left");
        sb = new StringBuilder("PATHS LEFT: ");
        sb.Append(pathShots);
        game.display.baseTextChunky("pathX_1", game.TCMyellow, game.TCMblack, -10, 0, 7, sb.ToString(), 1230, 490, 0, "TCM_1", "right");

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Door page shown while the build window is open, with the slice value and the two countdown
    /// texts that updateTimerText later changes.
    /// </summary>
    public bool dis_kirkEnterDoor_A()
    {


        StringBuilder sb = new StringBuilder("SLICE VALUE: ");
        sb.Append(game.convertScore(meatSliceValue));
        game.display.baseTextChunky("jackpot_1A", game.TCMred, game.TCMblack, -10, 0, 7, sb.ToString(), 640, 475, 4, "TCM_1");


        game.display.addAnimatedText(new textAnimate(game, "jackpot_1A", "chunky", 640, 475, 470, 480, "vert", "single"), "base");

        if (phase2jackpotBuildEnable)
        {

            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsTimer.ToString(), 85, 100, 0, "TCM_1");
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsTimer.ToString(), 1195, 100, 0, "TCM_1");
        }
        game.basegamemode.draw_base_scores();

        return true;
    }

    /// <summary>
    /// The countdown texts appear here only while builds still count; the door prompt is drawn on
    /// every phase-2 redraw.
    /// </summary>
    public bool dis_kirkEnterDoor_B()
    {

        if (phase2jackpotBuildEnable)
        {

            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsTimer.ToString(), 85, 70, 0, "TCM_1");
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsTimer.ToString(), 1195, 70, 0, "TCM_1");
        }



        game.display.arrowLCD("yellowArrow", 470, 292, 0, 4, 0);
        game.display.baseTextChunky("enter_prompt", game.TCMyellow, game.TCMblack, -10, 0, 13, "ENTER DOOR", 470, 459, 0, "TCM_1");
        game.display.addAnimatedText(new textAnimate(game, "enter_prompt", "chunky", 485, 459, 4, 4, "shake", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;

    }

    /// <summary>
    /// Replaces kirkEnterDoor_A once the build window has closed: slice value only, without the
    /// timers.
    /// </summary>
    public bool dis_kirkEnterDoor_C()
    {


        StringBuilder sb = new StringBuilder("SLICE VALUE: ");
        sb.Append(game.convertScore(meatSliceValue));
        game.display.baseTextChunky("jackpot_1B", game.TCMred, game.TCMblack, -10, 0, 7, sb.ToString(), 640, 490, 0, "TCM_1");


        game.basegamemode.draw_base_scores();

        return true;
    }






    /// <summary>
    /// While a fresh slab is pending (meatGone), this page shows the ready text for the current
    /// player instead of the meat and the shot prompt.
    /// </summary>
    public bool dis_kirk_MB_prompt_A()
    {
        drawMeat("A");
        if (meatGone)
        {
            game.display.baseTextChunky("whiteShotsSteakXX", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "READY", 340, 180, 4, "TCM_1");

            StringBuilder sb = new StringBuilder("SLICER ");
            sb.Append(playerText[game.getCurrentPlayer()]);

            game.display.baseTextChunky("whiteShotsSteakYY", game.TCMoffwhite, game.TCMblack, -10, 0, 10, sb.ToString(), 340, 300, 4, "TCM_1");

        }
        else
        {
            game.display.baseTextChunky("whiteShotsSteakAA", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "WHITE SHOTS", 340, 410, 0, "TCM_1");
            game.display.addAnimatedText(new textAnimate(game, "whiteShotsSteakAA", "chunky", 340, 410, 3, 3, "shake", "single"), "base");
            game.display.baseTextChunky("whiteShotsSteakBA", game.TCMred, game.TCMblack, -10, 0, 7, "SLICE UP STEAK", 340, 490, 4, "TCM_1");
            game.display.addAnimatedText(new textAnimate(game, "whiteShotsSteakBA", "chunky", 340, 490, 485, 495, "vert", "single"), "base");
        }



        game.basegamemode.draw_base_scores();
        return true;
    }



    public bool dis_kirk_MB_prompt_B()
    {
        drawMeat("B");
        game.display.baseTextChunky("whiteShotsSteakAB", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "WHITE SHOTS", 340, 400, 0, "TCM_1");
        game.display.addAnimatedText(new textAnimate(game, "whiteShotsSteakAB", "chunky", 340, 400, 3, 3, "shake", "single"), "base");
        game.display.baseTextChunky("whiteShotsSteakBB", game.TCMred, game.TCMblack, -10, 0, 7, "SLICE UP STEAK", 340, 480, 4, "TCM_1");
        game.display.addAnimatedText(new textAnimate(game, "whiteShotsSteakBB", "chunky", 340, 480, 475, 485, "vert", "single"), "base");



        game.basegamemode.draw_base_scores();
        return true;
    }




    /// <summary>
    /// Draws one image per standing column over a background, choosing the A or B image set; fallen
    /// columns are left out, and nothing is drawn between a finished slab and its redraw.
    /// </summary>
    public void drawMeat(string c)
    {
        if (meatGone) return;

        for (int i = 0; i < 7; i++)
        {
            if (meatColumnState[i] == 1)
            {
                
                game.display.baseImage("meat_slice_" + i, "meat_" + i + c, 340, 181, -5);
            }

        }
        game.display.baseImage("meat_BG", "meat_BG", 340, 181, -1);


    }






    /// <summary>
    /// Clears the display list and queues the pages for the current phase; the page names match the
    /// dis_ methods above. Phase 0 falls to the default case and leaves the screen cleared.
    /// </summary>
    public void update_display(int which = -1)
    {

        

        game.displayUpdateTimeCheck();
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();
        switch (kirkPhase)
        {
            default:
                break;
            case 1:
                game.displaylist.addDisplayList("kirkSearch_A");
                game.displaylist.addDisplayList("kirkSearch_B");
                game.displaylist.runDisplayList();

                break;
            case 2:

                if(phase2jackpotBuildEnable)
                {
                    game.displaylist.addDisplayList("kirkEnterDoor_A");
                }
                else
                {
                    game.displaylist.addDisplayList("kirkEnterDoor_C");
                }
                game.displaylist.addDisplayList("kirkEnterDoor_B");
                game.displaylist.runDisplayList();

                

                break;
            case 3:
                game.displaylist.addDisplayList("kirk_MB_prompt_A");
                game.displaylist.addDisplayList("kirk_MB_prompt_B");
                game.displaylist.runDisplayList( which);

                break;

        }



    }

    /// <summary>
    /// Every award in this mode goes through here: points are scaled by leatherMux and truncated to
    /// int (100,000 at 1.2 gives 120,000), added to the mode total and game score, and returned.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
    {

        int realPoints = (int)((float)points * leatherMux);

        modeTotalScore += realPoints;

        if (modeTotalScore > modeTopScore)
        {

            // The record splash fires only on the first pass, and later calls keep modeTopScore
            // equal to the running total, so the info screen's top line follows this player.
            if (!modeScoreBeatFlag )
            {
                if (canShowRecord)
                {
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                }

                modeScoreBeatFlag = true;
                modeTopName = "YOU"; // this player becomes the new top scorer

            }
            modeTopScore = modeTotalScore;
        }

        game.addScore(realPoints, theDelay);

        return realPoints;

    }





    /// <summary>
    /// Only redraws while the mode has started, so a late event after endKirkMode draws nothing.
    /// </summary>
    public bool evt_resume_game()
    {
        if (modestarted)
        {
            update_display();
        }
        
        return true;
    }


    public bool evt_update_all_displays()
    {
        if (modestarted)
        {
            update_display();
        }
        
        return true;
    }

    /// <summary>
    /// Phase 2 has no case, so the screens cleared by kirkStartPhase2A stay empty; phase 3 uses the
    /// slicing screens.
    /// </summary>
    public bool evt_refresh_status_screen()
    {
        switch (kirkPhase)
        {
            case 1:
                updateKirkInfoPhase1();
                break;
            case 3:
                updateKirkInfoPhase2();
                break;
            
        }
        

        return true;
    }



}
