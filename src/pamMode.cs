/*
 * Runs the PAM mode as a sequence of stages held in pamPhase. Phase 1 scores each qualifying
 * switch or spinner hit and fills a progress bar, phase 5 waits for the door scoop once the bar is
 * full, and phases 10, 20, 21 and 22 run a two-ball multiball with jackpot arrows and temporary
 * ball locks. Switch and game events arrive through sw_any and the evt_ methods, many of which
 * check pamPhase or modestarted first, while mode_tick drives the per-second bonus drain, the
 * double-scoring countdown and the door close delay. Every award goes through addModeScore, which
 * doubles it while two or more locks are held, applies the character multiplier and tracks the
 * mode's top score. The mode ends in endPamMode, reached from ball end, tilt or multiball end, and
 * it counts as won once any jackpot has been scored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Newtonsoft.Json;
using Text = UnityEngine.UI.Text;

/* -----------------------------------------------------------------------------------------------------
    Functional notes

	This is where Taunting Leatherface is handled.  It is a ball restart mode - when the ball drains, 
    this mode ends.

    In Phase 1, we get hits to spin target.  Get all hits and you jump to Phase 2
    Phase 2 is a MB, started from the door.
    Jackpot build rewards, plus super jackpot and double scoring potential from Grinder, 
    Freezer and Side Hooks

------------------------------------------------------------------------------------------------------ */

public class pamMode : Mode
{
    /// <summary>
    /// Sets up phase 1 but holds it for four seconds: anySwitchTrigger stays false until the
    /// first_video delay fires, so hits during the start video are ignored. Difficulty scales with
    /// the stored pamWins, so each earlier win raises the hits needed, the switch value, the bonus
    /// drain, the double-lock bonus and the jackpot value.
    /// </summary>
    public pamMode(pinballController game) : base(game, 100, "pamMode", "game")
    {
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer();
        modeScoreObject = highscoreHandler.getModeScoreObject("PAM");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.pamWins;
        // pamActive is 1 while the mode runs without a jackpot, becomes 2 when pamScoreJackpot
        // scores the first one, and is set to 0 by endPamMode.
        game.logicMode.pamActive = 1;

        this.game = game;
        // modestarted gates the switch and redraw handlers and is cleared near the end of
        // endPamMode.
        modestarted = true;
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        audioHelper.fadeStop();
        game.logicMode.combo_settings(false, false);
        // Hook lock, captive-ball advance, progress and selection are paused here and restored in
        // endPamMode, so a change to one side needs the matching change on the other.
        game.hookLockMode.hookLockPause(true);
        game.hookLockMode.captiveBallHookAdvance(false);
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        game.doorMode.changeDoor("closed", true);

        // Every switch torments PAM in phase 1, so the switches' own shows stay quiet until
        // startPamPhase3.
        game.rolloverMode.rolloverShowVideo = false;
        game.rolloverMode.anySwitchSuppress = true;
        game.slingmode.anySwitchSuppress = true;
        game.logicMode.standupMaskSwitch = true;

        // pamPhase values in use: 1 tormenting, 5 door prompt, 10 multiball, 20 grinder lock, 21
        // hook lock, 22 freezer lock; update_display and the event handlers switch on these.
        pamPhase = 1;
        // Cabinet buttons, flipper EOS, trough and mechanism switches are not playfield hits; the
        // spinner torments through evt_spinAdvanced.
        invalidSwitches = new List<string> { "rightFlipper", "actionButton", "rightUpperFlipper", "leftUpperFlipper", "tilt",
            "launchbutton", "leftFlipper", "startButton", "coin", "menuButton", "volumeUp", "volumeDown", "backButton",
            "right_select", "right_eos", "left_eos", "upper_left_eos", "upper_right_eos", "trough1", "trough2", "trough3",
            "trough4", "trough5", "trough6", "trough7", "troughjam", "shooter", "left_spinner", "leatherface_home", "diverter_down" };
        // The harder shots count more, as grandpaMode weighs them for its red switches.
        extraValueSwitches = new Dictionary<string, int> { { "left_outlane", 2 }, { "right_outlane", 2 }, { "left_front_scoop", 2 },
            { "freeze_target_bottom", 2 }, { "right_trap_ball", 3 }, { "freeze_target_top", 3 }, { "freeze_target_middle", 2 },
            { "left_middle_scoop_entry", 2 }, { "left_sneakback", 4 }, { "left_orbit", 2 }, { "left_loop", 3 },
            { "back_left_standup", 2 }, { "left_ramp_1", 2 }, { "back_right_standup", 2 }, { "right_ramp_1", 2 },
            { "right_loop", 3 }, { "right_ramp_2", 2 }, { "right_orbit", 2 } };
        // Nine clip names, pam_bone_0 to pam_bone_8, are shuffled here; tormentPam plays them in
        // order through boneCount and reshuffles after the ninth, so no clip repeats within a
        // round of nine.
        boneClip = new List<string>();
        for (int i = 0; i < 9; i++)
        {
            boneClip.Add("pam_bone_" + i);
        }
        boneClip.Shuffle();
        // Arrows 1 and 3 are left out: the grinder and hook supers take them over and switch them off.
        jackpotLoc = new int[] { 0, 9, 10, 11, 2 };

        // Each earlier win adds five hits and each speed booster level removes five: 0 wins and no
        // booster need 15, 2 wins need 25, and 0 wins with 3 booster levels would give 0 and is
        // raised to the floor of 5.
        chunksNeeded = 15 + (5 * game.logicMode.pamWins) - (5 * game.logicMode.modSpeedBooster);
        if (chunksNeeded < 5)
        {
            chunksNeeded = 5;
        }
        // The bar snaps full one step early, so chunksNeeded + 1 steps fill it in chunksNeeded hits.
        barSizeMax = 1.0f;
        // With 15 needed each step is 1/16 = 0.0625; fifteen single hits reach 0.9375, which
        // equals barSizeMax - progPerSwitch, so tormentPam snaps the bar to 1 on the fifteenth.
        progPerSwitch = barSizeMax / (chunksNeeded + 1);
        // Base points for the next hit; tormentPam adds this same step after every hit, so the
        // value climbs by a fixed amount through the phase.
        switchValue = game.freezerMode.getPamSwitchIncrease() * (game.logicMode.pamWins + 1);
        secondsCounter = game.calculateSeconds(60, game.logicMode.pamWins, 5, 30);
        // The bonus starts at lossPerSecond times the counted seconds and mode_tick drains one
        // lossPerSecond each second: with 0 wins and 60 seconds from calculateSeconds it starts at
        // 600,000 and reaches 0 after 60 seconds.
        lossPerSecond = 10000 * (game.logicMode.pamWins + 1);
        bonusValue = lossPerSecond * secondsCounter;
        // The backglass pulse interval starts at 2.0 and tormentPam takes 0.1 off per hit down to
        // 0.2, so it reaches its fastest after 18 hits.
        backglassSpeed = 2.0;
        backglassDecPer = 0.1;
        pamStaggerOn = 50;
        pamStaggerOff = 50;
        // Both scale with wins + 1: with one earlier win the double-lock bonus is 100,000 and the
        // starting jackpot 1,000,000.
        doubleUpBonus = 50000 * (game.logicMode.pamWins + 1);
        pam_JackpotValue = 500000 * (game.logicMode.pamWins + 1);
        // failReason is the status text shown on the totals screen when the ball ends without a
        // win; pamDoorPrompt replaces it once the door is lit.
        failReason = "TORMENT PAM";

        game.display.videoSplash("pamModeStart", 100, 0.25, false, true);
        audioHelper.playSFX("pamModeStart");

        // leatherMux multiplies every award in addModeScore; with the leatherface character and 0
        // leatherface wins it is 1.1, shown as a 10% bonus.
        leatherMux = 1.0f;
        if (game.logicMode.getCharacter() == "leatherface")
        {
            float mux = 0.1f * (game.logicMode.leatherfaceWins + 1);
            leatherMux = 1.0f + mux;
            int muxInt = (int)(mux * 100);
            game.display.splashTextChunky("LFBonusA", game.TCMyellow, game.TCMblack, 0, 8, "LEATHERFACE", 640, 540, 0, 3, 1999, "center");
            game.display.splashTextChunky("LFBonusB", game.TCMyellow, game.TCMblack, 0, 8, "CHARACTER BONUS: +" + muxInt + "%", 640, 630, 4, 3, 1999, "center");
            game.basegamemode.changeScoreModifier("LEATHERFACE BONUS " + muxInt + "%");
        }

        audioHelper.playMusicChannel("pam_env_m", 1.0f, 1.0f, true);
        // musicRamp lays pam_ramp_1 over the music for 14 seconds, starting as the 4-second start
        // window ends.
        delaySystem.delay("firstMusicRamp", Name, 4.0f, () =>
        {
            musicRamp("pam_ramp_1", 14);
        });

        game.doorMode.rearScoopTimer(4.5f, true, true, true, true);
        // The start window ends here: torment scoring is armed, the bonus drain in mode_tick
        // begins and the phase 1 screen is drawn.
        delaySystem.delay("first_video", Name, 4.0f, () =>
        {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            startPamAnySwitch();
            timerActive = true;
            update_display();
        });

        update_lamps();
        updatePamInfoPhase1();
    }


    // *********************************************************************************
    // **  Class Variables
    // *********************************************************************************
    private pinballController game;
    public bool modestarted;

    //mode score management
    string player_name;
    mode_score modeScoreObject;
    string winStatusString;
    bool modeScoreBeatFlag;
    string modeTopName;
    long modeTopScore;
    int modeTotalScore;

    /// <summary>
    /// timerActive gates all of mode_tick's per-second work; secondsTick counts ticks toward the
    /// next second.
    /// </summary>
    bool timerActive;
    int secondsTick;
    int secondsStart;
    int secondsCounter;
    bool doubleScoringVideoEndTrigger;
    bool doubleScoringTimerActive;

    /// <summary>
    /// Current stage of the mode; see the phase values set in the constructor.
    /// </summary>
    int pamPhase;
    bool pamDoorPromptFlag;

    public float pamProgress = 0;
    public float progPerSwitch;
    public float barSizeMax;

    bool anySwitchTrigger;

    double backglassSpeed;
    double backglassDecPer;

    List<string> invalidSwitches;
    int[] jackpotLoc;
    int pam_JackpotValue;

    /// <summary>
    /// jackpotsActive counts the lit jackpot arrows left in the current round, jackpotClearCount
    /// the rounds already finished.
    /// </summary>
    int jackpotsActive;
    int jackpotClearCount;

    bool consideredWin;

    List<string> boneClip;
    int boneCount;
    byte wailCount;

    int switchValue;

    int textIndex;
    Dictionary <string, int> extraValueSwitches;

    int bonusValue;
    int bonusTimeStart;

    int lossPerSecond;

    /// <summary>
    /// One flag per lock type; checkDoubleScoring counts them, and two or more double every award.
    /// </summary>
    bool grinderLockDouble;
    bool hookLockDouble;
    bool freezerLockDouble;

    int doubleUpBonus;
    int doubleUpTotal;
    int tormentTotal; 

    /// <summary>
    /// Seconds left on the double-scoring countdown, shown through updateTimerText.
    /// </summary>
    int doubleTimer;

    /// <summary>
    /// endMBstate is set to 0 or 1 by the ending events and read by endPamMode; endViaMB is true
    /// only after phase 3 has added its ball.
    /// </summary>
    int endMBstate;
    bool endViaMB;

    int pamStaggerOn;
    int pamStaggerOff;

    /// <summary>
    /// Set by the first hook lock of the mode so its 5,000 bonus is paid once.
    /// </summary>
    bool deyDrewFirstBlood;
    float leatherMux;
    int doorTimer;
    int shakesLeft;
    int chunksGot;
    int chunksNeeded;
    GameObject theGraph;
    string failReason;

    /// <summary>
    /// Called every tick; 50 counted ticks make one second, and ticks only count while
    /// game.countSeconds and game.flipperAllowCounter both hold, so all timers pause when either is
    /// off.
    /// </summary>
    public override void mode_tick()
    {
        //fast tick
        //-------------
        if (timerActive)
        {
            if (game.countSeconds && game.flipperAllowCounter)
            {
                if (++secondsTick == 50)
                {
                    secondsTick = 0;
                    if (doubleScoringTimerActive)
                    {
                        // doubleTimer is checked after the decrement, so a 20-second timer shows
                        // 19 down to 0 and expires on the 21st second. Expiry also sets
                        // timerActive false, which stops this whole block until
                        // evt_splashVideoEnded sets it again.
                        if (--doubleTimer < 0)
                        {
                            audioHelper.speechRange("timesUpH_", 4, false, false, false);
                            doubleScoringTimerActive = false;
                            timerActive = false;
                            if (hookLockDouble)
                            {
                                hookLockDouble = false;
                                // Expiry frees whatever the timer covered: hook balls are dumped
                                // and a frozen ball popped out, both with resetBG true so the
                                // phase returns to 10.
                                pamReleaseHookMB(true);
                            }
                            if (freezerLockDouble)
                            {
                                pamBigFreezerPop();
                                freezerLockDouble = false;
                                pamReleaseFreezerMB(true, true);
                            }
                        }
                        else
                        {
                            updateTimerText();
                            // tickerSoundPFmux alternates tick and tock each second;
                            // evt_splashVideoEnded resets it to 0 so each countdown starts on
                            // tick.
                            if (game.tickerSoundPFmux == 0)
                            {
                                audioHelper.playSFX("tick");
                                game.tickerSoundPFmux = 1;
                            }
                            else
                            {
                                audioHelper.playSFX("tock");
                                game.tickerSoundPFmux = 0;
                            }
                        }
                    }

                    // The bonus stops at 0 once it falls below 1,000 or once secondsCounter passes
                    // 0, whichever comes first; its text is refreshed each second while it was
                    // above zero.
                    if (bonusValue > 0)
                    {
                        bonusValue -= lossPerSecond;
                        if (bonusValue < 1000)
                        {
                            bonusValue = 0;
                        }

                        if (--secondsCounter == -1)
                        { 
                            bonusValue = 0;
                        }

                        var newString = new StringBuilder("BONUS: ");
                        newString.Append(game.convertScore(bonusValue));
                        game.display.update_chunky_text("bonus_value_base", newString.ToString());

                    }
                }
            }
        }

        // tormentPam reloads doorTimer to 25 on each hit, so the partly opened door closes 25
        // ticks after the last hit; a full bar sets it to 0, so the door opened for the prompt is
        // not closed here.
        if (doorTimer > 0)
        {
            if (--doorTimer == 0)
            {
                game.doorMode.changeDoor("closed");
            }
        }

    }

    /// <summary>
    /// Plays the ramp track on the ambience channel, pulls the music down to game.musicMixLevel,
    /// and after howLong seconds fades the ambience out and the music back to full.
    /// </summary>
    public void musicRamp(string rampToWhat, double howLong)
    {
        audioHelper.playAmbienceChannel(rampToWhat, 1.0f);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1.0f);
        delaySystem.delay("resumeGrandpaMusic", Name, howLong, () =>
        {
            audioHelper.fadeAmbienceChannelOut(1.0f);
            audioHelper.fadeMusicChannelTo(1.0f, 1.0f);
        });
    }

    /// <summary>
    /// Arms sw_any and evt_spinAdvanced through anySwitchTrigger; the spinner's own sound is muted
    /// and setSpinnerAdvance gets 3 plus the win count, both of which endPamMode restores.
    /// </summary>
    public void startPamAnySwitch()
    {
        anySwitchTrigger = true;
        game.lightShows.torment_simple.play(2);
        game.logicMode.spinnerSoundEnable = false;
        game.logicMode.setSpinnerAdvance(true, 3 + game.logicMode.pamWins);
    }

    //call on first update display and each time it updates, so we respond to flipping back from a mode showing something else
    public void updatePamInfoPhase1()
    {
        // Rebuilds the status screen from scratch so the hit counts match chunksGot and
        // chunksNeeded after every torment.
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("PAM", winStatusString);
        game.statusmode.addInfoDetail(0, "SWITCH HITS", chunksGot.ToString());
        game.statusmode.addInfoDetail(1, "SWITCH HITS NEEDED", chunksNeeded.ToString());
        game.statusmode.addInfoDetail(2, "PAM TARGET BONUS", game.freezerMode.getPamSwitchIncrease().ToString());
        game.statusmode.addInfoDetail(3, " ", "PER SWITCH");
        game.statusmode.addInfoDetail(4, "LEATHERFACE BONUS APPLIED", " ", 1, 0);
    }

    /// <summary>
    /// Filters raw switch events down to torment hits: only presses with nonzero state while
    /// started, armed and in phase 1 count, and names in invalidSwitches are dropped. Weighted
    /// names pass their extraValueSwitches weight, so left_sneakback counts as 4 hits at 4 times
    /// the switch value, and all others count as 1.
    /// </summary>
    public void sw_any(int sw, string name, int state)
    {
        // Determines what is ANY Switch and then hands off to tormentPam

        if (!modestarted)
        {
            return;
        }

        if (!anySwitchTrigger)
        {
            return;
        }

        if (state == 0)
        {
            return;
        }

        if (pamPhase != 1)
        {
            return;
        }

        foreach (var iSwitch in invalidSwitches)
        {
            if (name == iSwitch)
            {
                return;
            }
        }

        float mux = 1.0f;

        if (extraValueSwitches.ContainsKey(name))
        {
            mux = extraValueSwitches[name];
        }

        tormentPam(mux);
    }

    /// <summary>
    /// Spinner counterpart to sw_any with the same started, armed and phase 1 checks and a weight
    /// of 1; returns true only when the spin was scored as a torment.
    /// </summary>
    public bool evt_spinAdvanced()
    {
        if (!modestarted)
        {
            return false;
        }

        if (!anySwitchTrigger)
        {
            return false;
        }

        if (pamPhase != 1)
        {
            return false;
        }

        tormentPam();

        return true;
    }

    /// <summary>
    /// Scores one weighted hit: points are switchValue times the weight, the bar and chunksGot grow
    /// by the weight, and the switch value then grows for the next hit. Either the bar fills and
    /// the door prompt starts, or the door twitches, a bone clip plays and the points float up with
    /// the bar splash.
    /// </summary>
    public void tormentPam(float mux = 1.0f)
    {
        // Called by the any switch

        game.logicMode.apronFlash(0.3f);
        lights.deadbarBlink(game.arrowVeryDarkYellow);

        backglassSpeed -= backglassDecPer;
        if (backglassSpeed < 0.2)
        {
            backglassSpeed = 0.2;
        }
        // Example: with switchValue at 20,000 a right_trap_ball hit (weight 3) gives 60,000;
        // addModeScore then applies leatherMux, while tormentTotal keeps the plain 60,000.
        int pointValue = switchValue * (int)mux;

        addModeScore(pointValue, 0.3f);
        tormentTotal+=pointValue;
        pamProgress += progPerSwitch * mux;
        chunksGot += (int)mux;

        bool readyForDoor = false;

        rgbMode.setFlash("topper", 1, 20, game.kitWhite);
        rgbMode.setFlash("speakers", 1, 20, game.kitWhite);

        // Weighted hits can carry the bar past the threshold, so it is clamped to barSizeMax here;
        // update_barGraph makes the same check.
        if (pamProgress >= barSizeMax - progPerSwitch)
        {
            pamProgress = barSizeMax;
            readyForDoor = true;
        }
        else
        {
            game.doorMode.doorPartialOpen(0.3);
            doorTimer = 25;

            game.logicMode.backglassPulse(backglassSpeed);
            game.display.videoSplash(boneClip[boneCount], 100, 0, false, true);

            var textName = new StringBuilder("switch_value_");
            textName.Append(textIndex++);
            // Random.Range with float bounds can return either bound, so the popup tilt lies
            // between -5 and 6 degrees; textIndex gives each popup its own text name.
            float randomTilt = UnityEngine.Random.Range(-5.0f, 6.0f);

            game.display.splashTextChunky(textName.ToString(), game.TCMoffwhite, game.TCMred, randomTilt, 20, game.convertScore(pointValue), 640, 360, 2);
            game.display.addAnimatedText(new textAnimate(game, textName.ToString(), "chunky", 640, 360, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f);
            game.display.addAnimatedText(new textAnimate(game, textName.ToString(), "chunky", 640, 360, 5, 5, "shake", "chainEnd"), "splash");

            // The splash bar is scaled on x by pamProgress, so progress 0.5 draws it at half
            // width.
            game.display.splashImage("pam_graph_BG", 66, 75, -4, 0.0f, 0, 65535).transform.localScale = new Vector3(pamProgress, 1.0f, 1.0f);
            game.display.splashImage("pam_graph_FG", 640, 75, -5, 0.0f, 0, 65535);

            var newMuxString = new StringBuilder("SWITCH ");
            newMuxString.Append(mux.ToString());
            newMuxString.Append("X VALUE");

            // Shake amplitude is twice the weight, so a weight-3 hit shakes by 6.
            int ms = (int)mux;
            ms *= 2;

            game.display.splashTextChunky("switch_mux", game.TCMyellow, game.TCMblack, 0, 9, newMuxString.ToString(), 640, 620, 0);
            game.display.addAnimatedText(new textAnimate(game, "switch_mux", "chunky", 640, 620, ms, ms, "shake", "single"), "splash");

        }

        // The step is added after scoring and does not depend on the weight, so a weight-4 hit
        // raises the next value by the same amount as a weight-1 hit; the NEXT SWITCH text follows
        // 0.3 seconds later.
        switchValue += game.freezerMode.getPamSwitchIncrease() * (game.logicMode.pamWins + 1);
        delaySystem.delay("updateBaseSwitchValue", Name, 0.3f, () => { updateBaseSwitchValue(); });

        // boneCount runs 0 to 8; after the ninth clip the list is reshuffled and play restarts
        // from index 0.
        if (++boneCount > 8)
        {
            boneCount = 0;
            boneClip.Shuffle();
        }

        // Update the bargraph
        int GraphLevel = Mathf.FloorToInt(pamProgress * 3.0f); // 3 different wails - 0, 1, 2
        // Progress 0.4 gives level 1 and a full bar gives 3, clamped to 2, so the wail names run
        // torment_0 to torment_2.
        if (GraphLevel > 2)
        {
            GraphLevel = 2;
        }

        update_barGraph();

        // Play Audio - switch level + clip 1 or 2, keep track for which clip has played so we alternate.

        if (readyForDoor)
        {
            doorTimer = 0;
            pamDoorPrompt();
        }
        else
        {
            var wailString = new StringBuilder("torment_");
            wailString.Append(GraphLevel + "_");
            // The low bit of wailCount alternates the two clips of each level; the byte wrapping
            // at 256 keeps the alternation because 256 is even.
            wailString.Append((wailCount++) & 0x01);
            audioHelper.playSFX(wailString.ToString());
        }

        updatePamInfoPhase1();
        // The freezer door is set 20 short of its PAM open position and then moved back to it on
        // every hit.
        game.freezerMode.freezerDoorSet(game.freezerPamOpen - 20);
        game.freezerMode.freezerDoorMove(game.freezerPamOpen, 4, -10, false);
    }

    public void updateBaseSwitchValue()
    {
        StringBuilder newString = new StringBuilder("NEXT SWITCH: ");
        newString.Append(game.convertScore(switchValue));
        game.display.update_chunky_text("next_switch_value_base", newString.ToString());
    }

    //50/50 blink till they hit it
    public void pamDoorPrompt()
    {
        // Moves to phase 5: clearing anySwitchTrigger stops further torments, the door opens with
        // scoop auto-kick off, arrow 10 and the door square blink, and the torment award is paid.
        lightShowManager.stop_all();

        game.logicMode.backglass(true);

        game.lightShows.doorPrompt.play(2);
        audioHelper.playSFX("torment_complete");

        delaySystem.delay("newBGdoorA", Name, 2.0f, () =>
        {
            audioHelper.speechRange("pam_phase2_", 2);
        });

        pamPhase = 5;
        pamDoorPromptFlag = true;
        delaySystem.delay("newBGdoorB", Name, 1.0f, () =>
        {
            update_display();
            rgbMode.sendCommand("topper", "killall");
            rgbMode.sendCommand("speakers", "killall");
            rgbMode.setFade("topper", 5, false, game.kitWhite, game.kitYellow);
            rgbMode.setFade("speakers", 5, false, game.kitWhite, game.kitYellow);
        });

        game.doorMode.changeDoor("open");
        game.doorMode.doorScoopAutoKick = false;
        game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 2, false, false);
        pinAPI.blinkLight("door_kill_square", game.TCMred, (byte)2, (byte)1);
        game.display.videoSplash("pamTormented", 100, 0, false, true);
        // The award is (wins + 1) million plus whatever bonus has not drained: with 0 wins and
        // 350,000 left it pays 1,350,000 before addModeScore applies leatherMux.
        int finalShowValue = (game.logicMode.pamWins + 1) * 1000000;
        finalShowValue += bonusValue;
        game.display.splashTextChunky("tormentvalue",game.TCMred, game.TCMblack, 0, 18, game.convertScore(finalShowValue), 640, 520);
        game.display.addAnimatedText(new textAnimate(game, "tormentvalue", "chunky", 640, 500, 10, 100, "zoom", "chainStart"), "base").setScaleTime(1.0f);

        addModeScore(finalShowValue, 0.3F);

        anySwitchTrigger = false;
        failReason = "DOOR STARTS MULTIBALL";
        game.freezerMode.freezerDoorSet(game.freezerPamOpen);
    }

    //called when scoop is kicked up to start MB
    public bool evt_mode_door_scoop()
    {
        // Acts only in phase 5 with the prompt flag set, and clears the flag first so a repeated
        // scoop event cannot start the shutdown twice. The shutdown then carries on through
        // evt_shutdown_3 and evt_shutdown_complete, which act while pamPhase is still 5. Returns
        // true in every case.
        if (pamPhase != 5 || !pamDoorPromptFlag)
        {
            return true;
        }

        pamDoorPromptFlag = false;
        update_lamps();

        lightShowManager.stop_all();

        game.logicMode.shutdown_start("pamShutdownWait");
        return true;
    }

    public bool evt_shutdown_3()
    {
        // Closes the freezer door during the shutdown, but only on the way into multiball (phase
        // 5).
        if (pamPhase == 5)
        {
            game.freezerMode.freezerDoorSet(game.freezerPamClosed);
        }
        return true;
    }

    public bool evt_shutdown_complete()
    {
        // Shutdown finished: phase 5 goes on to the multiball start show; other phases ignore the
        // event.
        if (pamPhase != 5)
        {
            return true;
        }

        pamMBbigShowA();
        return true;
    }

    public void pamMBbigShowA()
    {
        // Plays the multiball start show: timerActive goes false, which stops the bonus drain in
        // mode_tick, the door prompt lights go out, three shakes run from 0.4 seconds and phase 3
        // starts at 4.6 seconds.
        game.doorMode.changeDoor("closed");
        timerActive = false;

        pinAPI.led_disable("door_kill_square", (byte)1);
        game.arrows[10].modeOff();

        game.display.videoSplash("pamMBstartX", 100, 0, false, true);
        audioHelper.playSFX("pamMBstartX");

        // shakeIt uses shakesLeft both as a counter and to pick the light show: it plays
        // gasChaseShows 6, 7 and 8 at 0.4, 1.9 and 3.4 seconds and stops once shakesLeft reaches
        // 4.
        shakesLeft = 1;

        delaySystem.delay("gasShakeItsloth", Name, 0.4f, () => { shakeIt(); });

        delaySystem.delay("gasShakeItY", Name, 4.6f, () =>
        {
            startPamPhase3();
        });

        // Auto-kick was turned off in pamDoorPrompt and is restored here for the rest of the mode.
        game.doorMode.doorScoopAutoKick = true;
    }

    public void shakeIt()
    {        
        game.knockershakermode.shakeItBaby(250, 25);
        game.freezerMode.freezerDoorSet(game.freezerPamClosed + 10);
        game.freezerMode.freezerDoorMove(game.freezerPamClosed, 1, -10, false);
        game.doorMode.leatherfaceShowTurn(50);
        game.lightShows.gasChaseShows[shakesLeft + 5].play(2);

        if (++shakesLeft < 4)
        {
            delaySystem.delay("shakeItOff", Name, 1.5f, () => { shakeIt(); });
        }


    }

    //mb part of mode
    public void startPamPhase3()
    {
        // Every later delay of this mode must be scheduled after this cancel, or it would be
        // thrown away with the old ones.
        delaySystem.cancel_delayed_mode(Name); // it tosses any pending delays (for video updates)
        // The switch suppression set in the constructor ends here, so rollovers, slings and
        // standups react normally during multiball.
        game.logicMode.standupMaskSwitch = false;
        game.rolloverMode.anySwitchSuppress = false;
        game.slingmode.anySwitchSuppress = false;

        // Phase 10 is the base multiball state that releaseAll, evt_grindExit and the release
        // methods return to.
        pamPhase = 10;
        game.logicMode.giFlash(2, 255, 2.5f, 255);
        game.logicMode.backglass(true); // backglass showing new scoop images

        game.logicMode.backglassBlink(2.0);    //start slow blinking
        rgbMode.setFlash("topper", 0, 60, game.kitYellow);
        rgbMode.setFlash("speakers", 0, 60, game.kitYellow);

        lights.apronOn(game.arrowYellow);
        lights.deadbarOn(game.arrowYellow);
        lights.blink(game.arrowWhite, 2);

        //clear up mode and put up big freezer image
        game.freezerMode.freezerDoorSet(game.freezerPamOpen);

        delaySystem.delay("cabColorResumeXXX", Name, 2.2f, () =>
        {
            pamMBStockCabColor();
            game.logicMode.setModeColor(game.arrowYellow, true);
            game.logicMode.apronGI(true);
            game.logicMode.giFade(5, 255, -1, 255);
            //put the freezer back
            game.freezerMode.freezerDoorSet(game.freezerPamClosed);
        });

        game.logicMode.checkComboBarPaintButtons();
        game.knockershakermode.shake_1p5_sec();

        delaySystem.delay("tiltRevert", Name, 3.0f, () =>
        {
            game.tiltmode.setTiltSuppress(false);
        });


        lightShowManager.stop_all();
        update_display();

        game.logicMode.spinnerSoundEnable = true;

        // Grinder, hook and freezer locks are armed for this mode, and their lock events are
        // handled below. handleDoubleBalls and freezerRespondToMBover are turned off here and
        // turned back on in endPamMode.
        game.logicMode.grinderEnableStagger(5, pamStaggerOn, pamStaggerOff, true, game.arrowColorLock);

        grinderLockDouble = false;
        hookLockDouble = false;
        game.hookLockMode.setHookLockType("pam3", default(Color32), 4, true);

        game.freezerMode.enable_freezer_lock(game.arrowColorLock);
        game.freezerMode.freezerRespondToMBover = false;
        freezerLockDouble = false;
        game.freezerMode.handleDoubleBalls = false;

        audioHelper.playMusicChannel("pam_ramp_2", 0.5f, 1.0f, true);
        delaySystem.delay("startPamMBmusic", Name, 3.0f, () => { 
            audioHelper.playMusicChannel("mb_3", 2.0f,1.0f,true);
            game.doorMode.doorScoopAutoKick = true;
        });

        game.doorMode.rearScoopTimer(2.5f, true, false, true, true); // open  Scoop for a bit

        // One extra ball is added a second in, with a ball save of half the standard time;
        // endViaMB is set only here, so endPamMode settles held balls only once this has run.
        delaySystem.delay("startPamPhase3A", Name, 1f, () =>
        {
            game.ballsavemode.startMBsave(game.standard_MBsave_time / 2);
            game.trough.addMultiballs(1);
            endViaMB = true;
        });
        game.rolloverMode.rolloverShowVideo = true;
        // Jackpot arrows light 2.5 seconds in, after the second ball has been added.
        delaySystem.delay("startJackpots", Name, 2.5f, () =>
        {
            startJackpots();
        });

        audioHelper.countdownVoiceSelect("hitchhiker");

        // Two info screens are built: one about temporary locks and double scoring, one about red
        // jackpot and magenta super jackpot arrows.
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("PAM", winStatusString);
		game.statusmode.addInfoDetail(1, "TEMP LOCK BALL IN", 1);
        game.statusmode.addInfoDetail(2, "GRINDER, FREEZER OR HOOKS", 2);
        game.statusmode.addInfoDetail(4, "DOUBLE LOCKS SCORES BONUS", 1);
        game.statusmode.addInfoScreen("PAM", winStatusString);
        game.statusmode.addInfoDetail(0, "RED SCORES:");
        game.statusmode.addInfoDetail(1, "STANDARD JACKPOTS", 2);
        game.statusmode.addInfoDetail(3, "MAGENTA SCORES:");
        game.statusmode.addInfoDetail(4, "SUPER JACKPOTS", 2);
    }

    /// <summary>
    /// Arrows 8 and 22 become build shots, each hit raising the jackpot value through
    /// pamJackpotBuild, then the five jackpot arrows are lit.
    /// </summary>
    public void startJackpots()
    {
        
        game.arrows[8].modeHandler(game.arrowColorBuild, "blinking", 2, new AnonDelayedHandler(() => { pamJackpotBuild(); }));
        game.arrows[22].modeHandler(game.arrowColorBuild, "blinking", 2, new AnonDelayedHandler(() => { pamJackpotBuild(); }));
        
        pamSpawnJackpots();
    }

    //an admittedly cheap but effective fix for when the new PAM colors bleed over into the speakers
    public void pamMBStockCabColor()
    {
        // Fades the topper and speakers back to the mode's yellow and white after the multiball
        // start flash.
        rgbMode.setFade("topper", 40, true, game.kitYellow, game.kitWhite);
        rgbMode.setFade("speakers", 40, true, game.kitOff, game.kitYellow);
    }

    /// <summary>
    /// Lights the five arrows in jackpotLoc as jackpots and sets jackpotsActive to 5;
    /// pamScoreJackpot counts it down and pamAllJackpots calls this again for the next round.
    /// </summary>
    public void pamSpawnJackpots()
    {
        //bring jackpot arrows
        
        jackpotsActive = 0;
        bool straightforward = true;



        for(int i = 0; i < 5; i++)
        {
            // The loop index is passed along to modeHandler and the lambda forwards its first
            // parameter to pamScoreJackpot, which does not use it.
            game.arrows[jackpotLoc[i]].modeHandler(game.arrowColorJackpot, "blinking", 2, 
                (p0, p1, p2) => { pamScoreJackpot(p0); }, 
                straightforward, i, 0, 0);
        }
        jackpotsActive = 5;
    }

    /// <summary>
    /// Scores one jackpot at the current pam_JackpotValue. The first jackpot sets consideredWin,
    /// which is all modeWasWon needs, and moves pamActive from 1 to 2. When this was the last lit
    /// arrow of the round, pamAllJackpots runs 1.8 seconds later.
    /// </summary>
    public void pamScoreJackpot(int whichOne)
    {
        consideredWin = true;

        if (game.logicMode.pamActive == 1)
        {
            game.logicMode.pamActive = 2;
            game.logicMode.update_lamps();
        }
        byte flashLength = 30;
        // Flashes last twice as long while double scoring, the same condition under which
        // addModeScore doubles the award.
        if (checkDoubleScoring())
        {
            flashLength = 60;
        }
        rgbMode.setFlash("topper", 2, flashLength, game.kitWhite);
        rgbMode.setFlash("speakers", 0, flashLength, game.kitWhite);

        game.logicMode.backglassBlink(1.0f);   //add jackpot picture
        game.display.videoSplash("pamJackpot", 100, 0, false, true);
        audioHelper.playSFX("jackpot_SFX");
        game.slingmode.jackpotSpeech(false, 0.5f);
        lights.blink(game.arrowRed, 1);
        game.toggleRot(); //  ^= 0x1;

        game.display.splashTextChunky("jackpotValueA",game.TCMred, game.TCMblack, game.rotationToggle, 18, "JACKPOT!", 640, 320);
        game.display.addAnimatedText(new textAnimate(game, "jackpotValueA", "chunky", 640, 320, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.2f);
        game.display.addAnimatedText(new textAnimate(game, "jackpotValueA", "chunky", 640, 320, 4, 4, "shake", "chainEnd"), "splash");

        game.display.splashTextChunky("jackpotValueB", game.TCMred, game.TCMblack, game.rotationToggle, 18, game.convertScore(pam_JackpotValue), 640, 510);
        game.display.addAnimatedText(new textAnimate(game, "jackpotValueB", "chunky", 640, 510, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f);
        game.display.addAnimatedText(new textAnimate(game, "jackpotValueB", "chunky", 640, 510, 6, 6, "shake", "chainEnd"), "splash");

        addModeScore(pam_JackpotValue, 0.3f);
        if (--jackpotsActive == 0)
        {
            delaySystem.delay("newJackpots", Name, 1.8f, () => { pamAllJackpots(); });
            game.doorMode.leatherfaceSpin(2, (UnityEngine.Random.Range(0, 10) > 5));
        }
        else
        {
            game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));
        }
        
        game.freezerMode.freezerDoorSet(game.freezerPamClosed + 20);
        game.freezerMode.freezerDoorMove(game.freezerPamClosed, 1, -10, false);

    }

    //doesn't have to be called in sequence, used for grinder locks and hook locks
    public void pamScoreSuperJackpot(int mux)
    {
        // The super value is three times the jackpot times mux: with a 600,000 jackpot the
        // grinder's mux 1 gives 1,800,000 and the hook's mux 2 gives 3,600,000, before
        // addModeScore's doubling and leatherMux.
        int score = pam_JackpotValue * mux;
        score *= 3;

        game.display.videoSplash("pamJackpot", 100, 0, false, true);
        audioHelper.playSFX("jackpot_super_SFX");
        game.slingmode.jackpotSpeech(true, 0.5f);

        game.logicMode.backglassBlink(2.0f);    //add jackpot picture
        game.toggleRot(); //  ^= 0x1;

        lights.blink(game.arrowMagenta, 2);

        game.display.splashTextChunky("superjackpotValueA",game.TCMmagenta, game.TCMblack, game.rotationToggle, 14, "SUPER JACKPOT!", 640, 220);
        game.display.addAnimatedText(new textAnimate(game, "superjackpotValueA", "chunky", 640, 220, 10, 100, "zoom"), "splash").setScaleTime(0.2f);
        game.display.splashTextChunky("superjackpotValueB", game.TCMmagenta, game.TCMblack, game.rotationToggle, 20, game.convertScore(score), 640, 500);
        game.display.addAnimatedText(new textAnimate(game, "superjackpotValueB", "chunky", 640, 500, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f);
        game.display.addAnimatedText(new textAnimate(game, "superjackpotValueB", "chunky", 640, 500, 8, 8, "shake", "chainEnd"), "splash");


        addModeScore(score, 0.3f);

        pamBigFreezerPop();
        game.doorMode.leatherfaceSpin(2, (UnityEngine.Random.Range(0, 10) > 5));

    }

    public void pamBigFreezerPop()
    {
        // Snaps the freezer door to its open position and moves it back to closed.
        game.freezerMode.freezerDoorSet(game.freezerPamOpen);
        game.freezerMode.freezerDoorMove(game.freezerPamClosed, 1, -20, false);
    }

    public void pamJackpotBuild()
    {
        // Each build shot adds 100,000 for all later jackpots and supers; the screen is redrawn
        // half a second later so NEXT JACKPOT shows the new value.
        pam_JackpotValue += 100000;
        game.display.videoSplash("pamBuild", 100, 0, false, true);
        audioHelper.playSFX("jackpot_build_SFX");

        rgbMode.setFlash("speakers", 1, 30, game.kitYellow);
        lights.apronFlash(game.arrowLightYellow);

        game.display.splashTextChunky("jackpotValueAX", game.TCMoffwhite, game.TCMblack, 0, 12, "NEW JACKPOT VALUE", 640, 220, 0);
        game.display.splashTextChunky("jackpotValueBX", game.TCMyellow, game.TCMblack, 0, 18, game.convertScore(pam_JackpotValue), 640, 500, 0);

        delaySystem.delay("updateValue", Name, 0.5f, () =>
        {
            update_display();
        });
    }

    public void pamAllJackpots()
    {
        // The round award is the number of finished rounds times the current jackpot: round 2 at
        // 700,000 pays 1,400,000. A new set of five is lit one second later.
        jackpotClearCount++;
        int theJackpots = jackpotClearCount * pam_JackpotValue;

        game.display.videoSplash("pamJackpotGotAll", 100, 0, false, true);

        StringBuilder newString = new StringBuilder("ALL JACKPOTS ROUND ");
        newString.Append(jackpotClearCount);
        game.display.splashTextChunky("jackpotValueA1", game.TCMoffwhite, game.TCMblack, 0, 11, newString.ToString(), 640, 280, 0);
        game.display.splashTextChunky("jackpotValueB", game.TCMred, game.TCMblack, 0, 18, game.convertScore(theJackpots), 640, 440);
        game.display.addAnimatedText(new textAnimate(game, "jackpotValueB", "chunky", 640, 440, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.2f);
        game.display.addAnimatedText(new textAnimate(game, "jackpotValueB", "chunky", 640, 440, 5, 5, "shake", "chainEnd"), "splash");

        addModeScore(theJackpots, 0.3f);

        delaySystem.delay("newJackpotsXXX", Name, 1.0f, () =>
        {
            pamSpawnJackpots();
        });
    }

    //******************************************************************************
    //*** Double Handling
    //******************************************************************************

    //bar grinder lock
    public bool evt_back_right_VUK_loaded()
    {
        // Accepts the event and does nothing else.
        return true;
    }

    public bool evt_grindDiverted()
    {
        // The grinder flag is set before lockCheckForDouble so checkDoubleScoring counts this
        // lock. If a hook or freezer lock is already held, the double-lock path pays and schedules
        // releaseAll; otherwise the plain bonus is paid and phase 20 shows the grind prompt.
        // Either way arrow 1 becomes a super jackpot that scores with mux 1 and dumps the grinder.
        grinderLockDouble = true;
        // Example: with 0 wins and a hook already held, lockCheckForDouble pays 50,000 times 2,
        // and addModeScore doubles that again to 200,000 because two locks are held.
        if (lockCheckForDouble("pamGrinderLoad", "pamGrinderLoad", "GRINDER LOCKED!", doubleUpBonus, 2, false))
        {
            game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));
        } 
        else
        {
            addModeScore(doubleUpBonus, 0.3f);
            pamPhase = 20;
            delaySystem.delay("grind2display", Name, 0.5f, () => { update_display(); });
        }

        game.arrows[1].modeHandler(game.arrowColorSuper, "blinking", 2, new AnonDelayedHandler(() => { pamScoreSuperJackpot(1); game.logicMode.dumpGrinder(false); }), true);

        return true;
    }

    public bool evt_pamPhase3HookLocked()
    {
        // Both hook lock events share genericHookLock.
        genericHookLock();
        return true;
    }

    public bool evt_pamPhase3HookLockedFull()
    {
        genericHookLock();
        return true;
    }

    public void genericHookLock()
    {
        // The hook bonus is doubleUpBonus plus a one-time 5,000, times the balls on the hooks:
        // with 0 wins, a first lock with one ball pays 55,000 and a later lock with two balls
        // 100,000. Without another lock held it arms a 20-second double-scoring timer, sets phase
        // 21 and lights arrow 3 as a super jackpot with mux 2.
        hookLockDouble = true;

        //add bonus for double hooks!
        int doubleBall = game.hookLockMode.countHookBalls();

        int firstBloodBonus = 0;
        if (!deyDrewFirstBlood)
        {
            deyDrewFirstBlood = true;
            firstBloodBonus = 5000;
        }

        int points = doubleUpBonus + firstBloodBonus;
        points *= doubleBall;

        // On the double path the points are multiplied by 2 inside lockCheckForDouble and arrow 3
        // is not lit.
        if (lockCheckForDouble("hook_ball_locked", "hook_ball_locked", "HOOK LOCKED!", points, 2, false))
        {
            game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));
        }
        else
        {
            // The countdown is only armed here; evt_splashVideoEnded starts it when the next
            // splash video ends.
            enableDoubleScoringTimer(20);
            addModeScore(points, 0.3f);

            pamPhase = 21;
            delaySystem.delay("hookdisplay", Name, 0.5f, () =>
            {
                update_display();
            });
            game.arrows[3].modeHandler(game.arrowColorSuper, "blinking", 2, new AnonDelayedHandler(() => { pamScoreSuperJackpot(2); }), true);
        }

        if (firstBloodBonus > 0)
        {
            var chainsawString = new StringBuilder("SUPER CHAINSAW BONUS: ");
            chainsawString.Append(game.convertScore(firstBloodBonus));
            game.display.splashTextChunky("chainsawValue", game.TCMyellow, game.TCMblack, 0, 7, chainsawString.ToString(), 640, 320, 4);
        }

        if (game.hookLockMode.countHookBalls() > 1)
        {
            var hookBallString = new StringBuilder(doubleBall.ToString());
            hookBallString.Append("X HOOK BALL BONUS");
            game.display.splashTextChunky("doubleHookValue", game.TCMyellow, game.TCMblack, 0, 7, hookBallString.ToString(), 640, 400, 4);
        }
    }


    //called when freezer comes back in playfield release combination
    public bool evt_freezeBallLocked()
    {
        // The freezer door pops, then either the double-lock bonus is paid at mux 3, or the plain
        // bonus is paid and added to doubleUpTotal, a 20-second timer armed, phase 22 set and
        // targetAltControl turned on until pamReleaseFreezerMB turns it off.
        freezerLockDouble = true;

        pamBigFreezerPop();

        if (lockCheckForDouble("pamFreezerLocked", "pamFreezerLocked", "FREEZER LOCKED!", doubleUpBonus, 3, false))
        {
            game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));
        }
        else
        {
            addModeScore(doubleUpBonus, 0.3f);
            doubleUpTotal += doubleUpBonus;

            enableDoubleScoringTimer(20);

            pamPhase = 22;
            delaySystem.delay("pam2display", Name, 0.5f, () =>
            {
                update_display();
            });

            game.freezerMode.targetAltControl(true);
        }

        return true;
    }

    //Freezer target hit - decide whether it is super or not
    public bool evt_targetAltModePaint()
    {
        // In phase 22 with the freezer holding a ball, the three right targets blink in the super
        // colour; any other phase does nothing.
        if (pamPhase != 22)
        {
            return true;
        }

        if (freezerLockDouble)
        {
            pinAPI.blinkLight("right_target_1", game.arrowColorSuper, (byte)2, (byte)1);
            pinAPI.blinkLight("right_target_2", game.arrowColorSuper, (byte)2, (byte)1);
            pinAPI.blinkLight("right_target_3", game.arrowColorSuper, (byte)2, (byte)1);
        }


        return true;
    }

    public void unloadAllDoubles()
    {
        // Waits 2 seconds, then calls releaseAll, which frees only freezer and hook balls. The
        // grinder flag is read now, not at release, and picks whether the phase returns to 20 or
        // 10.
        if (grinderLockDouble)
        {
            delaySystem.delay("releaseAllX", Name, 2.0f, () => { releaseAll(true); });
        }
        else
        {
            delaySystem.delay("releaseAllY", Name, 2.0f, () => { releaseAll(false); });
        }
    }

    public bool evt_grindExit()
    {
        // Grinder finished: back to phase 10, arrow 1's super jackpot off, SFX channel 7 faded out
        // and the grinder lock re-armed with the same stagger as at multiball start.
        grinderLockDouble = false;
        pamPhase = 10;
        update_display();
        game.arrows[1].modeHandlerOff();

        audioHelper.fadeSFXChannelTo(7, 0.0f, 0.5f);

        game.logicMode.grinderEnableStagger(5, pamStaggerOn, pamStaggerOff, true, game.arrowColorLock);

        return true;
    }

    public void pamReleaseHookMB(bool resetBG = true)
    {
        // Stops the double timer and dumps the hook balls; with resetBG false, as from releaseAll,
        // the caller sets the phase. The hook lock is re-armed 2 seconds later and arrow 3's super
        // is turned off.
        doubleScoringTimerActive = false;
        if (game.hookLockMode.dumpBallsGeneric(true, "PAM", 1) >1)
        {
            game.display.Text("HOOK STACKED MB TO PAM");
        }
        hookLockDouble = false;
        if (resetBG)
        {
            pamPhase = 10;
            update_display();
        }
        delaySystem.delay("reenableHook", Name, 2.0f, () =>
        {
            game.hookLockMode.setHookLockType("pam3", default(Color32), 4, true);
            hookLockDouble = false;
        });
        game.arrows[3].modeHandlerOff();
        game.logicMode.leftOrbitSuppress = true;    //freeze leftorbit for couple of seconds after releasing MB balls from hooks
        delaySystem.delay("reenableOrbit", Name, 4.0f, () => { game.logicMode.leftOrbitSuppress = false; });
    }

    public void pamReleaseFreezerMB(bool resetBG = true, bool showAV = true)
    {
        // Frees the frozen ball, stops the double timer and the target alternate control,
        // optionally plays the release clip, and re-arms the freezer lock. freezerRespondToMBover
        // stays off so the freezer stays with this mode's handling until endPamMode.
        doubleScoringTimerActive = false;

        game.freezerMode.releaseFrozenBall();
        game.freezerMode.targetAltControl(false);

        freezerLockDouble = false;
        if (showAV)
        {
            game.display.videoSplash("pam_freezer_release", 100, 0, false, true);
            audioHelper.playSFX("pam_freezer_release");
        }
        if (resetBG)
        {
            pamPhase = 10;
            update_display();
        }
        //back to single balls
        game.freezerMode.enable_freezer_lock(game.arrowColorLock);
        game.freezerMode.freezerRespondToMBover = false;
        freezerLockDouble = false;
    }

    //releases all locked balls, resets PAM to standard state
    public void releaseAll(bool exceptGrinder)
    {
        // exceptGrinder only picks phase 20 when the grinder still holds a ball; the grinder
        // itself is left as it is. Both release calls pass resetBG false so the phase is set once,
        // below.
        doubleScoringTimerActive = false;
        if (freezerLockDouble)
        {
            pamReleaseFreezerMB(false, true);
        }
        if (hookLockDouble)
        {
            pamReleaseHookMB(false);
        }

        if (exceptGrinder)
        {
            pamPhase = 20;
        }
        else
        {
            pamPhase = 10;
        }
        update_display();
    }

    //Freezer tgarget hit - score jackpot
    public void freezerTargetRelease()
    {
        // The freezer super is three times the jackpot, four times more with shatz: a 500,000
        // jackpot pays 1,500,000, or 6,000,000 with shatz, before addModeScore. shatz is cleared
        // only when freezerMode.lastSwitch is 3, and the ball is then released with the background
        // reset and no release clip.
        game.lightShows.hookMBfreezerReleased.play(2);
        game.display.videoSplash("jerryFreezerJackpot", 100, 0, false, true);
        audioHelper.playSFX("hookMBfreezerReleased");

        int score = pam_JackpotValue * 3;

        if (game.freezerMode.shatz)
        {
            game.display.splashTextChunky("SHATZSHOW",game.TCMyellow, game.TCMred, 0, 8, "4X SHATZ BONUS!", 640, 640);
            score *= 4;
            
        }

        audioHelper.playSFX("jackpot_super_SFX");
        game.slingmode.jackpotSpeech(true, 0.5f);

        game.toggleRot(); //  ^= 0x1;

        game.display.splashTextChunky("superjackpotValueA", game.TCMmagenta, game.TCMblack, game.rotationToggle, 14, "SUPER JACKPOT!", 640, 220);
        game.display.addAnimatedText(new textAnimate(game, "superjackpotValueA", "chunky", 640, 220, 10, 100, "zoom"), "splash").setScaleTime(0.2f);
        game.display.splashTextChunky("superjackpotValueB", game.TCMmagenta, game.TCMblack, game.rotationToggle, 20, game.convertScore(score), 640, 500);
        game.display.addAnimatedText(new textAnimate(game, "superjackpotValueB", "chunky", 640, 500, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f);
        game.display.addAnimatedText(new textAnimate(game, "superjackpotValueB", "chunky", 640, 500, 8, 8, "shake", "chainEnd"), "splash");
        addModeScore(score, 0.3f);

        if (game.freezerMode.lastSwitch == 3)
        {
            game.freezerMode.shatz = false;
        }

        pamReleaseFreezerMB(true, false);

    }

    //When a ball is locked, put the "double" value on the video clip and display the appropriate amount
    public bool evt_freezerDoubleLoaded()
    {
        // forceDouble makes this always take the double-lock path at mux 4, paying doubleUpBonus
        // times 4 and scheduling unloadAllDoubles.
        lockCheckForDouble("pamFreezerLocked", "pamFreezerLocked", "FREEZER LOCKED!", doubleUpBonus, 4, true);
        return true;
    }

    //make sure we don't score on close target
    //dif between orbit shot and the close target shot.
    public bool evt_anyFreezerSwitch()
    {
        // Any freezer switch while a ball is frozen scores freezerTargetRelease. lastSwitch is
        // cleared only afterwards, so freezerTargetRelease still sees the value set before this
        // event.
        if (!modestarted)
        {
            return true;
        }

        if (game.freezerMode.frozenBall)
        {
            freezerTargetRelease();
        }

        game.freezerMode.lastSwitch = 0;
        return true;
    }

    //******************************************************************************
    //*** END END END Double Handling
    //******************************************************************************

    //announce, mux, return true if second or subsequent lock (double active)
    public bool lockCheckForDouble(string whatVideo, string whatSFX, string lockTitle, int baseValue, int mux=1, bool forceDouble=false)
    {
        // Returns true on the double path, taken when two or more locks are held or forceDouble is
        // set; that path pays baseValue times mux itself and schedules unloadAllDoubles. On false
        // only the lock title is shown and the caller pays. The red value text shows baseValue
        // either way: multiplied on the double path, but before addModeScore's doubling and
        // leatherMux.
        bool ret = checkDoubleScoring();
        if (forceDouble)
        {
            ret = true;
        }

        if (ret)
        {
            game.display.videoSplash("pamDoubleBonus", 100, 0, false, true);
            audioHelper.playSFX("pamDoubleBonus");

            game.display.splashTextChunky("doubleTextA", game.TCMgreen,game.TCMblack, 0, 12, "DOUBLE LOCK BONUS!", 640, 125, 0);
            game.display.addAnimatedText(new textAnimate(game, "doubleTextA", "chunky", 640, 125, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.25f);
            game.display.addAnimatedText(new textAnimate(game, "doubleTextA", "chunky", 640, 125, 5, 5, "shake", "chainEnd"), "splash");
            game.knockershakermode.shakeItBaby(300, 20);
            baseValue *= mux;
            addModeScore(baseValue, 0.3f);
            unloadAllDoubles();
        }
        else
        {
            game.display.videoSplash(whatVideo, 100, 0, false, true);
            audioHelper.playSFX(whatSFX);
            game.display.splashTextChunky("doubleTextA",game.TCMoffwhite, game.TCMblack, 0, 12, lockTitle, 640, 125);
            game.display.addAnimatedText(new textAnimate(game, "doubleTextA", "chunky", 640, 125, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.7f);
            game.display.addAnimatedText(new textAnimate(game, "doubleTextA", "chunky", 640, 125, 3, 3, "shake", "chainEnd"), "splash");
        }

        game.display.splashTextChunky("doubleTextB",game.TCMred, game.TCMblack, 0, 20, game.convertScore(baseValue), 640, 575);
        game.display.addAnimatedText(new textAnimate(game, "doubleTextB", "chunky", 640, 550, 5, 5, "shake", "single"), "splash");

        return ret;

    }

    public void setWinState()
    {
        // Raising pamWins makes the next start harder and richer, since the constructor scales
        // hits needed, switch value, drain, bonuses and jackpot by it.
        UnityEngine.Debug.Log("------------------------------PAM MODE WIN!");

        game.logicMode.pamWins++;
        game.logicMode.pamProgressEnable = true;
        game.logicMode.pamProgress = 0;

        game.doorMode.removeModeStart("subT_pam");
        game.logicMode.checkForWizardModes();
    }

    /// <summary>
    /// Both loss paths call this; it changes no state.
    /// </summary>
    public void setRestartState()
    {
    }

    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        // Queues three lines for the totals screen: tormentTotal holds the plain switch points,
        // doubleUpTotal only the freezer's plain lock bonuses, and modeTotalScore everything after
        // multipliers.
        game.showTotalsMode.addModeTotal("PAM", "TORMENT VALUE", game.convertScore(tormentTotal), modeStatus);
        game.showTotalsMode.addModeTotal("PAM", "DOUBLE LOCKS", game.convertScore(doubleUpTotal), modeStatus);
        game.showTotalsMode.addModeTotal("PAM", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    // ******
    // ** Start and End Mode
    // ******


    public bool endPamMode()
    {
        // Undoes the changes made at start and at multiball, settles held balls, clears all 23
        // arrows and puts the mode on the terminate list. A beaten top score is saved first.
        if(modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }

        game.logicMode.standupMaskSwitch = false;

        game.freezerMode.freezerDoorSet(game.freezerPamClosed);

        game.logicMode.pamActive = 0;
        game.rolloverMode.anySwitchSuppress = false;
        game.slingmode.anySwitchSuppress = false;

        game.logicMode.spinnerSoundEnable = true;
        game.logicMode.setSpinnerAdvance(false, 3);

        // Unsuppress giBinary Control
        game.logicMode.giBinaryControl(true);

        game.logicMode.backglass(true);

        UnityEngine.Debug.Log("--------------------------------------------PAM MODE END");

        game.freezerMode.handleDoubleBalls = true;

        // Pending delays for this mode and the music group are cancelled so no queued show or
        // redraw runs after the mode ends.
        delaySystem.cancel_delayed_mode(Name);
        delaySystem.cancel_delayed_mode("music");

        lightShowManager.stop_all();

        audioHelper.playMusicChannel("pam_ramp_4", 0.25f);

        game.displaylist.clearDisplayList();
        
        game.rolloverMode.rolloverShowVideo = true; // Turn Video back on

        for (int i = 0; i < 23; i++)
        {
            game.arrows[i].modeHandlerOff();
        }

        pinAPI.led_disable("door_mode_square", (byte)1);
        
        pinAPI.led_disable("door_kill_square", (byte)1);
        game.freezerMode.targetAltControl(false);

        game.freezerMode.freezerRespondToMBover = true;

        // evt_ball_ending clears endViaMB, so held balls are settled here only on multiball end or
        // tilt. With endMBstate 0 a frozen ball is released; otherwise one locked ball is
        // replaced, or drained if tilted. endMBstate 1 leaves the balls where they are.
        if (endViaMB)
        {
            switch (endMBstate)
            {
                case 0:
                    if (freezerLockDouble)
                    {
                        pamReleaseFreezerMB(false, false);
                        game.freezerMode.freezerRespondToMBover = true;
                    }
                    else
                    {

                        if (!game.tiltmode.tilted)
                        {
                            game.trough.replaceLockedBalls(1);
                        }
                        else
                        {
                            game.trough.down_the_drain();
                        }
                    }
                    break;
                    
                case 1:
                    //don't do anything on tilt, assume all balls will be on floor.
                    break;
            }

            game.freezerMode.disable_freezer_lock();
        }

        // A ball still in the grinder is dumped; otherwise the grinder is disabled.
        if (!grinderLockDouble)
        {
            game.logicMode.grinderDisable(true);
        }
        else
        {
            game.logicMode.dumpGrinder(true);
        }

        game.hookLockMode.captiveBallHookAdvance(true);
        game.hookLockMode.resetHookLock(false, true);
        game.hookLockMode.hookLockPause(false);
        game.hookLockMode.update_lamps();


        game.logicMode.combo_settings(true,true);

        if (!game.tiltmode.tilted)
        {
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }

        game.logicMode.unpauseSelection();		//allow player to get into MM
        game.logicMode.progressEnable();        //restart MM Progress
        modestarted = false;

        game.addToTerminateList(Name,this);
        return true;
    }



    public bool modeWasWon()
    {
        // A tilt never wins; otherwise any jackpot scored makes it a win. Each time it returns
        // true it also calls modeCompletedCheck(true).
        if (game.tiltmode.tilted)
        {
            return false;
        }

        bool ret = false;

        if (consideredWin)
        {
            ret = true;
            game.logicMode.modeCompletedCheck(true);
        }

        return ret;
    }

    public void checkWinCondition()
    {
        // Multiball and tilt ending path: a win records the win, queues and runs totals and ends
        // the mode; a loss runs totals with the jackpot hint unless tilted, then ends the mode.
        if (modeWasWon())
        {
            setWinState();
            // Send message TO MODES for the totals award
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals();
            endPamMode();
        }
        else
        {
            setRestartState();
            // Send message for Modes for the totals award (temporary )
            if (!game.tiltmode.tilted)
            {
                sendModeTotals("MAKE JACKPOT SHOTS");
                game.showTotalsMode.runModeTotals();
            }
            endPamMode();
        }
    }

    public bool evt_MBzero()
    {
        // All balls gone and multiball over differ only in endMBstate, which tells endPamMode
        // whether to replace or release a held ball.
        endMBstate = 0;
        checkWinCondition();
        return true;
    }

    public bool evt_MBover()
    {
        // State 1 leaves any locked balls in place when endPamMode runs.
        endMBstate = 1;
        checkWinCondition();
        return true;
    }

    public bool evt_ball_ending()
    { 
        // endViaMB is cleared first so endPamMode leaves held balls alone. Totals are queued but
        // runModeTotals is not called here. On a loss Random.Range(0, 100) gives 0 to 99, so 89 in
        // 100 endings show failReason and the other 11 show TORMENT BETTER!.
        game.display.Text("BALL ENDING PAM");
        endViaMB = false;

        if (modeWasWon())
        {
            sendModeTotals("MODE COMPLETE");
            setWinState();
        }
        else
        {
            setRestartState();

            if (!game.tiltmode.tilted)
            {
                if (UnityEngine.Random.Range(0, 100) > 10)
                {
                    sendModeTotals(failReason);
                }
                else
                {
                    sendModeTotals("TORMENT BETTER!");
                }
            }
            
        }

        endPamMode();

        return true;
    }

    public bool evt_tilt()
    {

        // A frozen ball is released first, then activeBalls picks endMBstate: balls still in play
        // give 1, which leaves them, none gives 0, which drains a held ball in endPamMode.
        if (freezerLockDouble)
        {
            pamReleaseFreezerMB(false, false);
        }

        if (game.trough.activeBalls > 0)
        {
            endMBstate = 1;
        }
        else
        {
            endMBstate = 0;
        }


        checkWinCondition();
        return true;
    }

    public bool evt_player_added()
    {

        // Redraws the screen shortly after a player is added.
        delaySystem.delay("switchVideoPlayerAdd", Name, 0.75f, () =>
        {
            update_display();
        });

        return true;
    }

    public override bool update_lamps()
    {
        // Lights the door mode square red and lets logicMode refresh its lamps.
        pinAPI.led_color("door_mode_square", 0xff, 0x00, 0x00, 1);
        game.logicMode.update_lamps();

        return true;
    }

    public bool update_barGraph()
    {
        // Updates the Bargraph for PAM Mode
        bool ret = false;
        // Same full check as tormentPam, then scales the phase 1 bar image stored by
        // update_display; theGraph stays null until phase 1 has been drawn, so the scale is
        // skipped before that. Returns true once full.
        if (pamProgress >= barSizeMax - progPerSwitch)
        {
            pamProgress = barSizeMax;
            ret = true;
        }
        if (theGraph != null)
        {
            theGraph.transform.localScale = new Vector3(pamProgress, 1.0f, 1.0f);
        }

        // provide a return value just in case we end this mode
        return ret;
    }

    public void updateTimerText()
    {
        // Shows doubleTimer, not secondsCounter, in the timer_left text.
        game.display.update_chunky_text("timer_left", doubleTimer.ToString());
    }


    

    public bool dis_pamMBprompt_A()
    {
        // First of the two phase 10 screens that update_display queues as pamMBprompt_A and
        // pamMBprompt_B: the next jackpot value and the green locks hint.
        var value = new StringBuilder("NEXT JACKPOT: ");
        value.Append(game.convertScore(pam_JackpotValue));
        
        game.display.baseTextChunky("jackpotValueX1", game.TCMyellow, game.TCMred, -10, 0,8,value.ToString(),640, 80);

        game.display.baseTextChunky("doubleA", game.TCMgreen, game.TCMblack, -10, 0,10 ,"GREEN LOCKS",640, 355);
        game.display.addAnimatedText(new textAnimate(game, "doubleA", "chunky", 640, 355, 630, 650, "hori", "single"), "base");
        game.display.baseTextChunky("doubleB", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "ENABLE DOUBLE SCORING", 640, 470);
        game.display.addAnimatedText(new textAnimate(game, "doubleB", "chunky", 640, 470, 4, 4, "shake", "single"), "base");
        game.basegamemode.draw_base_scores();

        return true;
    }

    public bool dis_pamMBprompt_B()
    {
        // Second phase 10 screen: the next jackpot value and the red arrows hint.
        var value = new StringBuilder("NEXT JACKPOT: ");
        value.Append(game.convertScore(pam_JackpotValue));

        game.display.baseTextChunky("jackpotValueX2", game.TCMyellow, game.TCMred, -10, 0, 8, value.ToString(), 640, 80);
         
        game.display.baseTextChunky("doubleAX", game.TCMred, game.TCMblack, -10, 0, 10, "RED ARROWS SCORE", 640, 355);
        game.display.addAnimatedText(new textAnimate(game, "doubleAX", "chunky", 640, 355, 630, 650, "hori", "single"), "base");
        game.display.baseTextChunky("doubleBX", game.TCMred, game.TCMblack, -10, 0, 12, "JACKPOTS", 640, 470);
        game.display.addAnimatedText(new textAnimate(game, "doubleBX", "chunky", 640, 470, 3, 3, "shake", "single"), "base");
        game.basegamemode.draw_base_scores();

        return true;
    }

    public void update_display()
    {
        //shouldn't matter because we never get a scoop hit with active single modeball, but we check to be safe
        game.displayUpdateTimeCheck();


    	// Redraws the base screen for the current pamPhase. Phase 10 hands over to the display
    	// list and returns early, since each prompt draws the base scores itself; the other phases
    	// end at draw_base_scores. Phase 1 also stores the bar image in theGraph for
    	// update_barGraph.
    	game.displaylist.clearDisplayList();
        switch (pamPhase)
        {
            case 1:
                game.display.videoBase("pamTormentSwitches");

                //Next Switch Score
                var newString = new StringBuilder("NEXT SWITCH: ");
                newString.Append(game.convertScore(switchValue));

                game.display.baseTextChunky("next_switch_value_base", game.TCMyellow, game.TCMred, -10, 0, 6, newString.ToString(), 1230, 150, 0, "TCM_1", "right");

                var newStringB = new StringBuilder("BONUS: ");
                newStringB.Append(game.convertScore(bonusValue));
                game.display.baseTextChunky("bonus_value_base", game.TCMyellow, game.TCMred, -10, 0,6, newStringB.ToString(), 50, 150, 0, "TCM_1", "left");

                if (game.logicMode.modSpeedBooster > 0)
                {
                    game.display.baseTextChunky("PAM_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 5, "SPEED BOOST ACTIVE", 640, 400, 4);
                }

                game.display.baseTextChunky("all_switches1", game.TCMyellow, game.TCMred, -10, 0, 8, "ALL SWITCHES", 370, 480);
                game.display.addAnimatedText(new textAnimate(game, "all_switches1", "chunky", 370, 480, 360, 380, "hori", "single"), "base");
                game.display.baseTextChunky("all_switches2", game.TCMoffwhite, game.TCMred, -10, 0,8,"TORMENT PAM",910, 480);
                game.display.addAnimatedText(new textAnimate(game, "all_switches2", "chunky", 910, 480, 4, 4, "shake", "single"), "base");

                theGraph = game.display.baseImage("pam_graph_BG", 66, 75, -4, 0.0f, 0, 65535);
                update_barGraph();
                game.display.baseImage("pam_graph_FG", 640, 75, -5, 0.0f, 0, 65535);
                break;

                

            case 5:
                
                game.display.videoBase("pamDoorPrompt");
                game.display.arrowLCD("whiteArrow", 640, 335, 0.0f, 2, 0f, 100f, "blackArrow");
                game.display.baseTextChunky("shot_prompt_door", game.TCMred, game.TCMblack, -10, 0, 8, "DOOR STARTS MULTIBALL", 640, 475);
                game.display.addAnimatedText(new textAnimate(game, "shot_prompt_door", "chunky", 640, 475, 465, 485, "vert", "single"), "base");
                break;

            //update the double locks section
            case 10:
                game.displaylist.addDisplayList("pamMBprompt_A", false, true);
                game.displaylist.addDisplayList("pamMBprompt_B", false, true);

                game.displaylist.runDisplayList();
                return;

            //grinder
            case 20:
                //video update
                game.display.videoBase("pamDoublePrompt");

                var newStringC = new StringBuilder("NEXT DOUBLE: ");
                newStringC.Append(game.convertScore(doubleUpBonus));

                game.display.baseTextChunky("jackpotValue20", game.TCMyellow, game.TCMred, -10, 0, 8, newStringC.ToString(), 640, 80);

                game.display.baseTextChunky("doubleP20", game.TCMgreen, game.TCMblack, -10, 0, 8, "DOUBLE SCORING DURING GRIND", 640, 480);
                game.display.addAnimatedText(new textAnimate(game, "doubleP20", "chunky", 640, 480, 3, 3, "shake", "single"), "base");
                break;

            case 21:
                //video update
                game.display.videoBase("pamDoublePrompt");

                var newStringD = new StringBuilder("NEXT DOUBLE: ");
                newStringD.Append(game.convertScore(doubleUpBonus));

                game.display.baseTextChunky("jackpotValue20", game.TCMyellow, game.TCMred, -10, 0, 8, newStringD.ToString(), 640, 80);
                
                game.display.baseTextChunky("doubleP21", game.TCMgreen, game.TCMblack, -10, 0, 8, "DOUBLE SCORING DURING HOOK", 640, 480);
                game.display.addAnimatedText(new textAnimate(game, "doubleP21", "chunky", 640, 480, 3, 3, "shake", "single"), "base");

                // timer_left is created with secondsCounter and then overwritten by
                // updateTimerText with doubleTimer.
                game.display.baseTextChunky("timer_left", game.TCMgreen, game.TCMblack, -10, 0, 14, secondsCounter.ToString(), 140, 210);
                game.display.addAnimatedText(new textAnimate(game, "timer_left", "chunky", 140, 210, 4, 4, "shake","single"), "base");


                updateTimerText();
                break;

            //freezer
            case 22:
                //video update
                game.display.videoBase("pamDoublePrompt");

                var newStringE = new StringBuilder("NEXT DOUBLE: ");
                newStringE.Append(game.convertScore(doubleUpBonus));

                game.display.baseTextChunky("jackpotValue20", game.TCMyellow, game.TCMred, -10, 0,  8, newStringE.ToString(), 640, 80);

                game.display.baseTextChunky("doubleP22", game.TCMgreen, game.TCMblack, -10, 0,8, "DOUBLE SCORING DURING FREEZE", 640, 480);
                game.display.addAnimatedText(new textAnimate(game, "doubleP22", "chunky", 640, 480, 3, 3, "shake", "single"), "base");

                game.display.baseTextChunky("timer_left", game.TCMgreen, game.TCMblack, -10, 0, 14, secondsCounter.ToString(), 1145, 350);
                game.display.addAnimatedText(new textAnimate(game, "timer_left", "chunky", 1145, 350, 4, 4, "shake", "single"), "base");

                updateTimerText();
                break;
        }
    game.basegamemode.draw_base_scores();
    return;
}

    public int addModeScore(int points, double theDelay = 0.0d, bool canShowRecord = true)		//this also adds mode to known total score, returns mux * base
	{
        // Every award passes through here: doubled while two or more locks are held, then
        // multiplied by leatherMux and truncated. Example: a 500,000 jackpot with two locks and
        // leatherMux 1.1 gives 1,100,000. The first time the mode total passes the top score the
        // beat is announced unless canShowRecord is false and the top name becomes YOU; from then
        // on the top score follows the total.
        if (checkDoubleScoring())
        {
            points *= 2;
        }

        int finalScore = (int)(points * leatherMux);

        modeTotalScore += finalScore;

		if (modeTotalScore > modeTopScore)
		{
			if (!modeScoreBeatFlag)
			{
                if (canShowRecord)      //cheap trick to not show a beat when we have a final video
                {
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                }
				modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
			modeTopScore = modeTotalScore;
        }
        game.addScore(finalScore,theDelay);
		return finalScore;
	}



    public void enableDoubleScoringTimer(int time)
    {
        // Arms the countdown only; doubleTimer starts falling when evt_splashVideoEnded sees the
        // trigger.
        doubleScoringVideoEndTrigger = true;
        doubleTimer = time;
    }


    public bool checkDoubleScoring()
    {
        // True when at least two of the grinder, hook and freezer flags are set.
        int locksActive = 0;

        if (grinderLockDouble)
        {
            locksActive++;
        }

        if (hookLockDouble)
        {
            locksActive++;
        }

        if (freezerLockDouble)
        {
            locksActive++;
        }

        //two or more ball locks are active
        if (locksActive > 1)
        {
            return true;
        }

        return false;
    }

    public bool evt_splashVideoEnded()
    {
        // Any splash video ending starts an armed countdown, not only the lock clip; the second
        // count and tick/tock restart from zero.
        if (doubleScoringVideoEndTrigger)
        {
            game.display.Text("PAM: Start double scoring timer");
            timerActive = true;
            doubleScoringVideoEndTrigger = false;
            doubleScoringTimerActive = true;
            secondsTick = 0;
            game.tickerSoundPFmux = 0;
        }
        return true;
    }

    public bool evt_resume_game()
    {
        // Redraws only while the mode is running.
        if (modestarted)
        {
            update_display();
        }

        return true;
    }

    public bool evt_update_all_displays()
    {
        // Redraws only while the mode is running.
        if(modestarted)
        {
            update_display();
        }
        
        return true;
    }

    public bool evt_refresh_status_screen()
    {
        // Accepts the event with no action.
        return true;
    }
}
