/*
 * Runs the Woods Chase mode. After an intro, pulsing blue combo arrows start a chase for the
 * current victim, and each combo made adds to that victim's value. The opened door scoop then
 * banks the value. Once enough victims are trapped, a moving strip of lights (the worm) must be
 * hit to collect the running total of every combo value. Work is driven by mode_tick, the evt_
 * handlers and named delays that endWoodsChaseWood cancels through cancel_delayed_mode. woodsPhase
 * (0 intro, 1 chase, 5 final) decides which events act and which screens update_display builds.
 * All points pass through addModeScore, and both ending paths finish in endWoodsChaseWood.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class woodsChaseMode : Mode {
  private pinballController game;
  private string player_name;
  private string winStatusString;
  private mode_score modeScoreObject;
  /// <summary>
  /// Set the first time modeTotalScore passes the loaded record; endWoodsChaseWood only stores a
  /// new mode record when it is set.
  /// </summary>
  private bool modeScoreBeatFlag;
  private string modeTopName;
  /// <summary>
  /// Starts as the stored record, but once passed it is kept equal to modeTotalScore so the status
  /// screen shows the live leader.
  /// </summary>
  private long modeTopScore;
  private int modeTotalScore;
  /// <summary>
  /// Only feeds the findTarget sum in the constructor.
  /// </summary>
  private int modeCycles = 1;
  public bool modestarted;
  /// <summary>
  /// Counts mode_tick calls; every 50 of them take one from secondsCounter.
  /// </summary>
  private int secondsTick;
  /// <summary>
  /// Value the countdown is reset to after each trapped victim; it drops by 5 per trap, never below
  /// 20.
  /// </summary>
  private int secondsStart;
  /// <summary>
  /// Seconds shown on the display; when it passes 0 and reaches -1 the mode ends through
  /// checkWinCondition.
  /// </summary>
  private int secondsCounter;
  private bool timerActive;
  /// <summary>
  /// 0 during the intro, 1 while chasing victims, 5 in the worm finale; combo events and
  /// update_display ignore the other phases.
  /// </summary>
  public int woodsPhase;
  /// <summary>
  /// Combo timeouts are only acted on after a combo became ready or was made; a door capture clears
  /// it again.
  /// </summary>
  private bool timeOutEnabled;
  private int findTarget;
  /// <summary>
  /// The nine game.arrows numbers that can start a chase, also used to index arrowVictimList.
  /// </summary>
  private int[] comboArrowIndex = new int[]{0,1,5,7,9,11,12,2,3};
  /// <summary>
  /// Only read by drawNextComboValue for its text.
  /// </summary>
  private int woodsComboValue = 100000;
  /// <summary>
  /// True after evt_combo_ready in phase 1; update_display then shows the live chase screen instead
  /// of the prompt rotation.
  /// </summary>
  private bool combosReady;
  /// <summary>
  /// Becomes true after the first combo made, so later combos are labelled as chained; cleared by
  /// timeout or capture.
  /// </summary>
  private bool comboChainActive;
  private int victimsTrapped;
  /// <summary>
  /// Multiplier addModeScore applies to every award; stays 1 unless the player's character is
  /// leatherface.
  /// </summary>
  private float woodsMux = 1f;
  private int chaseCountTotal;
  private int doorCatchValue;
  /// <summary>
  /// Sum of leftover seconds times bonusPerSecond at each capture, paid out only in sendModeTotals.
  /// </summary>
  private int timeBonus;
  private int bonusPerSecond;
  private string failReason = "CHAIN BLUE SHOTS";
  /// <summary>
  /// -1 until a blue arrow starts a chase; then the arrow that is struck off arrowVictimList when
  /// the victim is trapped.
  /// </summary>
  private int comboChainStartingArrow = -1;
  /// <summary>
  /// 1-based number of the victim being chased.
  /// </summary>
  private int victimNumber = 1;
  /// <summary>
  /// Value of the current victim only; zero means nothing is banked yet, which the door scoop and
  /// prompts both check.
  /// </summary>
  private int victimValue;
  /// <summary>
  /// Running sum of every chase start and combo value across all victims, never reset here; the
  /// worm collect pays it.
  /// </summary>
  private int victimTotal;
  /// <summary>
  /// One flag per arrow number; arrows whose chase already trapped a victim are false and can't
  /// start another.
  /// </summary>
  public bool[] arrowVictimList = new bool[]{true,true,true,true,true,true,true,true,true,true,true,true,true};
  private bool wormDir = true;
  private bool wormActive;
  /// <summary>
  /// Ticks between worm steps; lower is faster.
  /// </summary>
  private int wormSpeed = 30;
  private int wormIndex;
  /// <summary>
  /// Count of worm entries; positions at or past it are skipped when drawing.
  /// </summary>
  private int wormLastIndex;
  /// <summary>
  /// Furthest start index the worm reaches before turning back.
  /// </summary>
  private int wormLastIndexEdge;
  private int wormTimer;
  /// <summary>
  /// Parallel to wormSwitches: entry i is the light drawn for a worm position, and the switch at i
  /// is the one that catches it there.
  /// </summary>
  private List<byte> wormLights = new List<byte>();
  private List<string> wormSwitches = new List<string>();
  /// <summary>
  /// Colour of each of the five drawn positions, dark at both ends and white in the middle.
  /// </summary>
  private Color32[] wormColor = new Color32[]{new Color32(0,0,0,255),new Color32(75,75,75,255),new Color32(255,255,255,255),new Color32(75,75,75,255),new Color32(0,0,0,255)};
  /// <summary>
  /// Counts chase starts so the chain prompt voice plays only on every second one.
  /// </summary>
  private int chainToggle;

  /// <summary>
  /// Setup runs in order: shut down competing features, then read difficulty from woodsChaseWins
  /// and schedule the intro. The light show starts at 3.25 s. Arrows light and phase 1 begins at
  /// 3.5 s. The music ramp follows at 6 s, and the countdown at 6.75 s.
  /// </summary>
  public woodsChaseMode(pinballController game) : base(game, 100, "woodsChaseMode", "game")
  {
    game.modesStartedThisGame++;
    player_name = ("PLAYER " + game.getCurrentPlayer());
    modeScoreObject = highscoreHandler.getModeScoreObject("WOODS CHASE");
    (string,long) modeTopInfo = highscoreHandler.getRecordsFromMode(modeScoreObject);
    modeTopName = modeTopInfo.Item1;
    modeTopScore = modeTopInfo.Item2;
    winStatusString = "TOTAL WINS: " + game.logicMode.woodsChaseWins;
    this.game = game;
    modestarted = true;
    victimNumber = 1;
    modeTotalScore = 0;
    game.showTotalsMode.resetNextLit();
    game.combomode.endSlice(false);
    game.logicMode.progressDisable();
    game.logicMode.pauseSelection();
    audioHelper.fadeStop();
    game.logicMode.killAllCombos();
    // Clears the handlers of arrows 0–13 so nothing is lit until lightComboArrows runs in the
    // delayed first spawn.
    for (int arrowIndex = 0; arrowIndex < 14; arrowIndex++) {
      this.game.arrows[arrowIndex].modeHandlerOff();
    }
    victimValue = 0;
    this.game.doorMode.changeDoor("close", true);
    game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
    this.game.logicMode.update_lamps();
    this.update_lamps();
    winStatusString = "TOTAL WINS: " + game.logicMode.woodsChaseWins;
    // Starting seconds depend on past wins; the value is copied into secondsCounter further down.
    secondsStart = game.calculateSeconds(60, game.logicMode.woodsChaseWins, 10,30);
    // Example: no previous wins gives 10,000 points per leftover second at each capture, and two
    // wins give 30,000.
    bonusPerSecond = (game.logicMode.woodsChaseWins+1)*10000;
    // Example: 0 wins gives 20 ticks per worm step, 1 win gives 15, and 2 or more wins hit the
    // floor of 10.
    wormSpeed = 20-game.logicMode.woodsChaseWins*5;
    if (wormSpeed < 10) wormSpeed = 10;
    game.doorMode.leatherfaceFindHome();
    woodsPhase = 0;
    timerActive = false;
    this.game.display.videoSplash("woodsModeStart", 100, 0.25, false, true);
    audioHelper.playSFX("woodsModeStart");
    audioHelper.speechRange("another_victim_",2,false,false,false);
    // Example: with no previous wins, bonus is 0.1, woodsMux becomes 1.1 and the splash reads
    // "+10%".
    if (game.logicMode.getCharacter() == "leatherface") {
      float bonus = (game.logicMode.woodsChaseWins+1)*0.1f;
      woodsMux = 1f+bonus;
      int percent = (int)(bonus*100);
      game.display.splashTextChunky ("LFBonusA", game.TCMyellow, game.TCMblack, 0f, 8, "LEATHERFACE",640, 540, 0, 3, 1999, "center", -5);
      StringBuilder LFtext = new StringBuilder (percent.ToString());
      LFtext.Append("%");
      game.display.splashTextChunky ("LFBonusB", game.TCMyellow, game.TCMblack, 0f, 8, "CHARACTER BONUS: +"+LFtext.ToString(),640, 630, 4, 3, 1999, "center", -5);
      game.basegamemode.changeScoreModifier("LEATHERFACE BONUS "+LFtext.ToString());
    }
    // The countdown stays frozen through the intro splash and only runs once this delay fires.
    delaySystem.delay("timerActive", this.Name, 6.75f, delegate {
      timerActive = true;
    });
    this.game.doorMode.rearScoopTimer(3.5f, true, true, true, true);
    delaySystem.delay("startSplashWaitZ", this.Name, 3.25f, delegate {
      game.lightShows.woodsLaunch.play(2);
    });
    this.game.doorMode.changeDoor("closed", true);
    // Example: with no wins, modeCycles 1 and no speed booster, findTarget is 2 and doorCatchValue
    // is 1,000,000; the sum is clamped to 1–9.
    findTarget = (game.logicMode.woodsChaseWins+1)+modeCycles-game.logicMode.modSpeedBooster;
    if (findTarget<1) findTarget = 1;
    if (findTarget>9) findTarget = 9;
    doorCatchValue = 500000*findTarget;
    secondsTick = 0;
    secondsCounter = secondsStart;
    foreach(arrow iarrow in game.arrows) {
      iarrow.enableCombo();
    }
    // Until this fires woodsPhase is 0, so the combo events return without acting and
    // update_display draws nothing.
    delaySystem.delay ("firstArrowSpawn", this.Name, 3.5f, delegate {
      game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
      woodsPhase = 1;
      update_display(-1);
      lightComboArrows();
    });
    audioHelper.playMusicChannel("woods_env_m", 1f, 1f, true);
    delaySystem.delay("woodsRamp1", this.Name, 6f, delegate {
      musicRamp("woods_ramp_1", 14);
    });
    // Doubles the usual combo window for the mode; endWoodsChaseWood puts the defaults back.
    game.logicMode.setComboTimerDefault((game.comboSingleTimerStart+game.logicMode.modComboWindow)*2);
    rgbMode.setFade("topper", 10, true, game.kitBlue, game.kitOff);
    rgbMode.runShow(41, true, false, true, true, true);
    game.logicMode.setModeColor(game.arrowVeryDarkBlue, false);
    game.logicMode.apronGI(true);
    lights.apronFadeTo(game.arrowOff, 2);
    lights.deadbarFadeTo(game.arrowOff, 2);
    updateWoodsInfoPhase1();
    game.logicMode.backglassPercentage(20);
  }

  /// <summary>
  /// Fills the status screen with the mode's rules, the current mode score and the record holder;
  /// evt_refresh_status_screen calls it in phase 1.
  /// </summary>
  public void updateWoodsInfoPhase1()
  {
    game.statusmode.clearInfoScreens();
    game.statusmode.addInfoScreen("WOODS CHASE", winStatusString);
    game.statusmode.addInfoDetail(0, "HOUSE CAPTURES BUILD");
    game.statusmode.addInfoDetail(1, "LEATHERFACE MULTIPLIER");
    game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
    game.statusmode.addInfoDetail(4, "TOP: "+game.parseCurrentPlayer(player_name,modeTopName), game.convertScore(modeTopScore));
  }

  /// <summary>
  /// Status screen used in phase 5; it lists the same lines as the phase 1 version.
  /// </summary>
  public void updateWoodsInfoPhase2()
  {
    game.statusmode.clearInfoScreens();
    game.statusmode.addInfoScreen("WOODS CHASE", winStatusString);
    game.statusmode.addInfoDetail(0, "HOUSE CAPTURES BUILD");
    game.statusmode.addInfoDetail(1, "LEATHERFACE MULTIPLIER");
    game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
    game.statusmode.addInfoDetail(4, "TOP: "+game.parseCurrentPlayer(player_name,modeTopName), game.convertScore(modeTopScore));
  }

  /// <summary>
  /// Runs the countdown and the worm. The countdown only advances while timerActive is set and the
  /// game allows counting and flipping, so captures and splashes pause it.
  /// </summary>
  public override void mode_tick()
  {
    if (timerActive && game.countSeconds && game.flipperAllowCounter) {
      secondsTick++;
      if (secondsTick == 50) {
        secondsTick = 0;
        secondsCounter--;
        // Reaching -1 rather than 0 lets "0" stay on screen for a full second before the mode is
        // judged.
        if (secondsCounter == -1) {
          checkWinCondition();
        } else {
          audioHelper.countdown(secondsCounter,10,true);
          this.updateTimerText();
        }
      }
    }
    // The worm is drawn first, then its index moves, so each step shows the position chosen on the
    // previous step.
    if (wormActive) {
      wormTimer--;
      if (wormTimer==0) {
        wormTimer = wormSpeed;
        drawWorm();
        // The worm bounces between 0 and wormLastIndexEdge, and the turn-around step leaves the
        // index unchanged for one step.
        if (wormDir) {
          if (wormIndex==wormLastIndexEdge) {
            wormDir=false;
          } else {
            wormIndex++;
          }
        } else {
          if (wormIndex==0) {
            wormDir=true;
          } else {
            wormIndex--;
          }
        }
      }
    }
  }

  /// <summary>
  /// Defines the 39 worm positions as pairs: a light number and the playfield switch that catches
  /// the worm there. Calls append rather than replace, so each call adds another 39 entries.
  /// </summary>
  public void buildWorm() {
    // worm light sequence
    wormLights.Add(13);
    wormSwitches.Add("left_front_scoop");
    wormLights.Add(12);
    wormSwitches.Add("left_front_scoop");
    wormLights.Add(9);
    wormSwitches.Add("left_front_scoop");
    wormLights.Add(8);
    wormSwitches.Add("left_orbit");
    wormLights.Add(7);
    wormSwitches.Add("left_orbit");
    wormLights.Add(6);
    wormSwitches.Add("left_orbit");
    wormLights.Add(5);
    wormSwitches.Add("left_orbit");
    wormLights.Add(29);
    wormSwitches.Add("left_ramp_2");
    wormLights.Add(30);
    wormSwitches.Add("left_ramp_2");
    wormLights.Add(31);
    wormSwitches.Add("left_ramp_2");
    wormLights.Add(32);
    wormSwitches.Add("left_ramp_2");
    wormLights.Add(54);
    wormSwitches.Add("standup_Q");
    wormLights.Add(55);
    wormSwitches.Add("drop_target");
    wormLights.Add(57);
    wormSwitches.Add("standup_B");
    wormLights.Add(58);
    wormSwitches.Add("left_sneakback");
    wormLights.Add(4);
    wormSwitches.Add("left_loop");
    wormLights.Add(3);
    wormSwitches.Add("left_loop");
    wormLights.Add(2);
    wormSwitches.Add("left_loop");
    wormLights.Add(70);
    wormSwitches.Add("left_ramp_1");
    wormLights.Add(72);
    wormSwitches.Add("door_opto");
    wormLights.Add(73);
    wormSwitches.Add("door_opto");
    wormLights.Add(69);
    wormSwitches.Add("door_opto");
    wormLights.Add(74);
    wormSwitches.Add("right_ramp_1");
    wormLights.Add(59);
    wormSwitches.Add("right_loop");
    wormLights.Add(60);
    wormSwitches.Add("right_loop");
    wormLights.Add(61);
    wormSwitches.Add("right_loop");
    wormLights.Add(49);
    wormSwitches.Add("captive_ball_rollover");
    wormLights.Add(50);
    wormSwitches.Add("captive_ball_rollover");
    wormLights.Add(51);
    wormSwitches.Add("captive_ball_rollover");
    wormLights.Add(52);
    wormSwitches.Add("captive_ball_rollover");
    wormLights.Add(53);
    wormSwitches.Add("captive_ball_rollover");
    wormLights.Add(40);
    wormSwitches.Add("right_ramp_2");
    wormLights.Add(42);
    wormSwitches.Add("right_ramp_2");
    wormLights.Add(43);
    wormSwitches.Add("right_ramp_2");
    wormLights.Add(48);
    wormSwitches.Add("right_ramp_2");
    wormLights.Add(44);
    wormSwitches.Add("right_orbit");
    wormLights.Add(45);
    wormSwitches.Add("right_orbit");
    wormLights.Add(46);
    wormSwitches.Add("right_orbit");
    wormLights.Add(47);
    wormSwitches.Add("right_orbit");
  }

  /// <summary>
  /// Example with 39 entries: the edge is 35, wormLastIndex is 39, and the integer Random.Range
  /// picks a start from 5 to 32 (the upper bound is exclusive).
  /// </summary>
  public void enableWorm() {
    wormLastIndexEdge = wormLights.Count-4;
    wormLastIndex = wormLights.Count;
    wormIndex = UnityEngine.Random.Range(5,wormLastIndex-6);
    wormDir = UnityEngine.Random.Range(0,2)==0 ? true : false;  // false = reverse, true = forward
    wormActive = true;
    // Loading wormSpeed means the first step is drawn one full interval after enabling.
    wormTimer = wormSpeed;

    lights.backstripFadeBetweenCross(game.arrowVeryDarkBlue, game.arrowOff, 0.5f);
    lights.apronFadeBetweenCross(game.arrowOff, game.arrowVeryDarkBlue, 0.5f);
    audioHelper.playSFX("woodsRunning", 8, true);
  }

  /// <summary>
  /// Paints five consecutive worm lights from wormIndex with wormColor; positions at or beyond
  /// wormLastIndex are skipped near the far edge.
  /// </summary>
  public void drawWorm() {
    game.logicMode.update_lamps();
    int wormPos = wormIndex;
    for (int i = 0; i<5; i++) {
      if (wormPos<wormLastIndex) {
        pinAPI.led_color(wormLights[wormPos],wormColor[i],1,true);
      }
      wormPos++;
    }
  }

  /// <summary>
  /// Turns off four worm lights from wormIndex, wrapping the index back to 0 once it passes
  /// wormLastIndex.
  /// </summary>
  public void eraseWorm() {
    int tempIndex = wormIndex;
    for (int i = 0; i<4; i++) {
      pinAPI.led_disable(wormLights[tempIndex],1);
      tempIndex++;
      if (tempIndex>wormLastIndex) tempIndex = 0;
    }
  }

  /// <summary>
  /// Called for every switch event. While the worm runs, a hit on any of the four switches listed
  /// from wormIndex onward collects it. Several positions share a switch name, so one shot can
  /// match more than one of them.
  /// </summary>
  public void sw_any(int sw, string name, int state) {
    if (wormActive) {
      int tempIndex = wormIndex;
      bool isInList = false;
      for (int i = 0; i<4; i++) {
        if (name == wormSwitches[tempIndex]) isInList = true;
        tempIndex++;
        if (tempIndex>wormLastIndex) tempIndex = 0;
      }
      if (isInList) collectWorm();
    }
  }

  /// <summary>
  /// Stops the countdown and the worm first, so mode_tick can neither end the mode nor move the
  /// worm during the 3.5 s payout. It then pays victimTotal, scaled by woodsMux, and judges the
  /// mode. Reached through the finale, at least one victim is already trapped, so the win path is
  /// taken unless the game is tilted.
  /// </summary>
  public void collectWorm() {
    timerActive = false;
    wormActive = false;
    audioHelper.stopSFX(8);
    game.logicMode.giFlash(2, 255, 2.5f);
    eraseWorm();
    game.logicMode.update_lamps();
    game.lightShows.woodsFinal.play(2);
    game.display.videoSplash("woodsPhaseTotals",100, 0f, false, true);
    game.display.splashTextChunky("trapped2", game.TCMoffwhite, game.TCMred, 0f, 10, "DOUBLE VICTIM VALUE", 640, 230, 0, 0.5f, 1999, "center");
    game.display.splashTextChunky("trappedValue", game.TCMyellow, game.TCMblack, 0f, 18, game.convertScore(victimTotal), 640, 385, 2, 0.5f, 1999, "center");
    game.display.addAnimatedText(new textAnimate(game,"trappedValue","chunky", 640, 385, 0, 100, "zoom", "chainStart"),"splash").setScaleTime(0.75f);
    game.display.addAnimatedText(new textAnimate(game,"trappedValue","chunky", 640, 385, 7, 7, "shake", "chainEnd"),"splash");
    game.display.splashTextChunky("trapped3", game.TCMoffwhite, game.TCMred, 0f, 10, "COLLECTED!", 650, 540, 0, 0.5f, 1999, "center");
    audioHelper.playSFX("enter_door");
    delaySystem.delay ("woodsPhaseTotals", this.Name, 0.5f, delegate {
      audioHelper.playSFX("frankChop1");
    });
    this.addModeScore (victimTotal,0.3f,true);
    lights.blink(game.arrowWhite,2);
    delaySystem.delay ("woodsPhaseTotals", this.Name, 3.5f, delegate {
      checkWinCondition();
    });
  }

  /// <summary>
  /// Plays a ramp track on the ambience channel and lowers music to the mix level; after howLong
  /// seconds it fades the ambience out and brings music back to full.
  /// </summary>
  public void musicRamp(string rampToWhat, double howLong)
  {
    audioHelper.playAmbienceChannel(rampToWhat, 1f, 1f, false);
    audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1f);
    delaySystem.delay ("resumeWoodsMusic", this.Name, howLong, delegate {
      audioHelper.fadeAmbienceChannelOut();
      audioHelper.fadeMusicChannelTo(1f, 1f);
    });
  }

  /// <summary>
  /// Lights each combo arrow whose victim flag is still set as a pulsing blue start arrow, with a
  /// handler that passes the struck arrow to victimComboChaseStarted. Arrows already used are
  /// turned off as starts and shown solid dim.
  /// </summary>
  public void lightComboArrows(bool speechPrompt = true)
  {
    for (int arrowBump = 0; arrowBump < 9; arrowBump++) {
      if(arrowVictimList[comboArrowIndex[arrowBump]]) {
        game.arrows[comboArrowIndex[arrowBump]].enableCombo();
        game.arrows[comboArrowIndex[arrowBump]].modeHandler(game.arrowColorLightBlue, "pulsing", 1, delegate(int hitArrow, int unusedA, int unusedB) {
          victimComboChaseStarted(hitArrow);
        }, true,comboArrowIndex[arrowBump],0,0);
      } else {
        game.arrows[comboArrowIndex[arrowBump]].disableCombo();
        game.arrows[comboArrowIndex[arrowBump]].modeHandlerOff();
        game.arrows[comboArrowIndex[arrowBump]].modeSet(this,game.logicMode.dimColor(game.arrowColorJackpot,5),"solid",1,false,true);
      }
    }
    if (speechPrompt) audioHelper.playVoice("start_combos");
    lights.apronFadeTo(game.arrowVeryDarkBlue, 1f);
    lights.deadbarFadeTo(game.arrowVeryDarkBlue, 1f);
  }

  /// <summary>
  /// Starts a chase from a blue arrow. All nine start handlers are turned off but their combos stay
  /// enabled, so the next shots count as combos. The victim is then credited with a time part plus
  /// a combo part.
  /// </summary>
  public void victimComboChaseStarted(int whichArrow)
  {
    game.logicMode.apronFlash(0.5f, true);
    rgbMode.setFlash("speakers", 1, 30, game.kitWhite);
    for (int i = 0; i < 9; i++) {
        game.arrows[comboArrowIndex[i]].enableCombo();
        game.arrows[comboArrowIndex[i]].modeHandlerOff();
    }
    comboChainStartingArrow = whichArrow;
    game.display.Text("WOODS: Combo chain started at arrow["+comboChainStartingArrow+"]");

    game.display.videoSplash("woods_combo_lit", 100, 0f, false, true);
    audioHelper.playSFX("comboAppear");
    game.display.splashTextChunky("vic20found", game.TCMyellow, game.TCMblack, 0f, 14, "VICTIM "+victimNumber+" FOUND!", 640, 100, 0, 0f, 1999, "center");
    game.display.addAnimatedText(new textAnimate(game,"vic20found","chunky", 640, 100, 5, 5, "shake", "single"),"splash");
    // Example: 40 seconds left and no previous wins gives 40 × 2000 × 1 = 80,000. If
    // comboLastBaseValue were 50,000 on victim 2, the combo part would be 100,000, so victimValue
    // and victimTotal would each grow by 180,000.
    int scoreBase1 = secondsCounter*(2000*(game.logicMode.woodsChaseWins+1));
    int scoreBase2 = game.logicMode.comboLastBaseValue*victimNumber;
    string preText = "";
    // A non-zero value means this victim was chased before and escaped on a timeout, so the text
    // shows the grown value instead of a start value.
    if (victimValue!=0) {
      preText = "NOW: ";
    } else {
      preText = "START: ";
    }
    int totalPoints = scoreBase1 + scoreBase2;
    this.victimValue += totalPoints;
    victimTotal += totalPoints;
    game.display.splashTextChunky("comboValue3", game.TCMyellow, game.TCMblack, 0f, 9, "VICTIM "+victimNumber+" VALUE "+preText, 640, 510, 0, 0f, 1999, "center");
    game.display.splashTextChunky("comboValue4", game.TCMyellow, game.TCMblack, 0f, 12, game.convertScore(victimValue), 640, 625, 5, 0f, 1999, "center");
    lightDoorForVictimCollect();
    lights.apronFadeBetween(game.arrowVeryDarkBlue, game.arrowDarkYellow, 1f);
    lights.deadbarFadeBetween(game.arrowVeryDarkYellow, game.arrowVeryDarkBlue, 1f);
    // The flat start award goes to the mode score straight away, separately from the banked victim
    // value.
    addModeScore(25000*(game.logicMode.woodsChaseWins+1),0.3f,true);

    // chain combos speech
    chainToggle++;
    // chainToggle goes 1, 2→0, 1, 2→0, so the chain voice and refresh run on every second chase
    // start.
    if (chainToggle>1) {
      chainToggle = 0;
      delaySystem.delay("chain_combos", this.Name, 0.5f, delegate {
        audioHelper.playVoice("chain_combos");
        update_display(-1);
      });

    }
  }

  /// <summary>
  /// Door capture of the current victim. It stops the countdown, banks the leftover time bonus,
  /// pays victimValue and clears it. The start arrow is struck off the list, and then either the
  /// next victim is set up or the finale begins.
  /// </summary>
  public void victimTrappedInHouse()
  {
    timerActive = false;
    // Example: 30 seconds left with bonusPerSecond at 10,000 adds 300,000 to timeBonus; it is paid
    // only in sendModeTotals.
    timeBonus+=secondsCounter*bonusPerSecond;
    game.logicMode.giFlash(2, 255, 2, -1);
    rgbMode.setFlash("speakers", 1, 60, game.kitWhite);
    lights.blink(game.arrowWhite,2);
    game.doorMode.changeDoor("closed", true);
    game.logicMode.killAllCombos();
    combosReady = false;
    combosReady = false;
    comboChainActive = false;
    game.display.videoSplash("woodsDoorCollect",100, 0f, false, true);
    game.display.splashTextChunky("trapped1", game.TCMoffwhite, game.TCMred, 2f, 14, "TRAPPED!", 640, 145, 0, 0f, 1999, "center");
    game.display.addAnimatedText(new textAnimate(game,"trapped1","chunky", 640, 140, 0, 100, "zoom", "chainStart"),"splash").setScaleTime(0.2f);
    game.display.addAnimatedText(new textAnimate(game,"trapped1","chunky", 640, 130, 5, 5, "shake", "chainEnd"),"splash");
    game.display.splashTextChunky("trapped2", game.TCMoffwhite, game.TCMred, 2f, 10, "VICTIM "+victimNumber+" VALUE:", 640, 290, 0, 0.3f, 1999, "center");
    game.display.splashTextChunky("trappedValue", game.TCMyellow, game.TCMblack, 2f, 18, game.convertScore(victimValue), 640, 445, 3, 0f, 1999, "center");
    game.display.addAnimatedText(new textAnimate(game,"trappedValue","chunky", 640, 445, 0, 100, "zoom", "chainStart"),"splash").setScaleTime(0.4f);
    game.display.addAnimatedText(new textAnimate(game,"trappedValue","chunky", 640, 445, 7, 7, "shake", "chainEnd"),"splash");
    game.display.splashTextChunky("trapped3", game.TCMoffwhite, game.TCMred, 2f, 10, "COLLECTED!", 650, 600, 0, 0.3f, 1999, "center");
    audioHelper.playSFX("enter_door");
    audioHelper.speechRange("trapped_house_",4,false,false,false);
    victimsTrapped++;
    addModeScore(victimValue,0.3f,true);
    victimValue = 0;
    // The arrow that started this chase can't start another one, so each of the nine arrows yields
    // at most one victim.
    if (comboChainStartingArrow!=-1) {
      game.display.Text("WOODS: Removing combo start from arrow["+comboChainStartingArrow+"]");
      arrowVictimList[comboChainStartingArrow] = false;
    }
    // turn off door arrow
    game.arrows[10].modeHandlerOff();
    // carve next victimNumber or go to total victim value
    int victimTotal = 3+game.logicMode.woodsChaseWins;
    if (victimTotal>9) victimTotal = 9;
    if (victimNumber<victimTotal) {
      victimNumber++;
      lightComboArrows();
      // Each later victim gets 5 seconds less: if secondsStart were 40 it becomes 35, and it never
      // drops below 20.
      secondsStart-=5;
      if (secondsStart<20) {
        secondsStart = 20;
      }
      secondsTick = 0;
      secondsCounter = secondsStart;
    } else {
      startTheFinalCountdownDaDaDaaaDum();
    }
    game.logicMode.backglassBlink(1);
    delaySystem.delay("newDisplayandTimerXXX",this.Name,1,delegate {
      update_display(-1);
      game.logicMode.backglassPercentage(20);
    });
    delaySystem.delay("womanScream", this.Name, 3f, delegate {
      audioHelper.playSFX("womanScream_0");
    });
    game.doorMode.rearScoopTimer(2.5f,true,false,true,true);
    // The countdown resumes 3 s after the capture, in both the next-victim and the finale case.
    delaySystem.delay("newDisplayandTimerXXXYYY",this.Name,3,delegate {
      timerActive = true;
    });
  }

  /// <summary>
  /// Enters the finale with a fixed 20-second countdown. The worm appears 4 s later, so about a
  /// second of the resumed countdown runs before it is visible.
  /// </summary>
  public void startTheFinalCountdownDaDaDaaaDum()
  {
    secondsTick = 0;
    secondsCounter = 20;
    woodsPhase = 5;

    buildWorm();
    delaySystem.delay("startWorm", this.Name, 4f, delegate {
      enableWorm();
      game.logicMode.backglassPulse(0.2f);
    });
    delaySystem.delay("newDisplayandTimerASK",this.Name,0.5f,delegate {
      update_display(-1);
    });
  }

  /// <summary>
  /// Only reacts in phase 1. It marks combos as ready, which switches update_display to the live
  /// chase screen, and allows later timeouts to count.
  /// </summary>
  public bool evt_combo_ready() {
    if (woodsPhase!=1) return true;
    timeOutEnabled = true;
    combosReady = true;
    rgbMode.setFlash("topper", 2, 30, game.kitBlue);
    rgbMode.setFlash("speakers", 2, 15, game.kitBlue);
    lights.apronFlash(game.arrowWhite,1);
    return true;
  }

  /// <summary>
  /// Adds a combo's worth to the current victim. It uses the same time and combo parts as a chase
  /// start, labels the first combo as made and later ones as chained, and pays a flat 75,000 ×
  /// (wins+1) at once.
  /// </summary>
  public bool evt_combo_made()
  {
    // Set before the phase check, so it changes even outside phase 1.
    timeOutEnabled = true;
    if (woodsPhase != 1) return true;
    rgbMode.setFlash("speakers", 1, 30, game.kitWhite);
    game.logicMode.apronFlash(0.5f, true);
    game.logicMode.backglassFlash(0.7f);
    rgbMode.setFlash("topper", 1, 60, game.kitWhite);
    rgbMode.setFlash("speakers", 1, 30, game.kitWhite);
    lights.deadbarBlink(game.arrowLightBlue,1.5f);
    // Maps the last combo arrow number to one of eight light shows; any other arrow number plays
    // no show.
    switch(game.logicMode.whichComboArrowLast) {
      case 0:
        game.lightShows.woodsChaseArrows[0].play(2);
        break;
      case 1:
        game.lightShows.woodsChaseArrows[1].play(2);
        break;
      case 2:
        game.lightShows.woodsChaseArrows[2].play(2);
        break;
      case 3:
        game.lightShows.woodsChaseArrows[3].play(2);
        break;
      case 8:
        game.lightShows.woodsChaseArrows[4].play(2);
        break;
      case 9:
        game.lightShows.woodsChaseArrows[5].play(2);
        break;
      case 11:
        game.lightShows.woodsChaseArrows[6].play(2);
        break;
      case 12:
        game.lightShows.woodsChaseArrows[7].play(2);
        break;
    }
    int scoreBase1 = secondsCounter*(2000*(game.logicMode.woodsChaseWins+1));
    int scoreBase2 = game.logicMode.comboLastBaseValue*victimNumber;
    game.display.videoSplash("woods_combo_made",100, 0f, false, true);
    delaySystem.delay("pathScreamA", this.Name, 0.5f, delegate {
      audioHelper.playSFX("woods_scream");
    });
    StringBuilder comboLit = new StringBuilder();
    // comboChainActive is still false on the first combo after a start or a timeout, and is set
    // true below for the following ones.
    if (comboChainActive) {
      comboLit.Append("COMBO CHAINED: ");
    } else {
      comboLit.Append("COMBO MADE: ");
    }
    comboLit.Append(game.convertScore(scoreBase2));
    comboLit.Append("  TIME BONUS: ");
    comboLit.Append(game.convertScore(scoreBase1));
    game.display.splashTextChunky ("comboValue2", game.TCMoffwhite, game.TCMblack, 0f, 6, comboLit.ToString(),640, 80, 0, 0f, 1999, "center", -5);
    int scoreTotal = scoreBase2+scoreBase1;
    this.victimValue+=scoreTotal;
    victimTotal+=scoreTotal;
    game.display.splashTextChunky("comboValue3", game.TCMyellow, game.TCMblack, 0f, 10, "VICTIM "+victimNumber+" VALUE NOW:", 640, 510, 0, 0f, 1999, "center");
    game.display.splashTextChunky("comboValue4", game.TCMyellow, game.TCMblack, 0f, 12, game.convertScore(victimValue), 640, 625, 4, 0f, 1999, "center");
    comboChainActive = true;
    lightDoorForVictimCollect();
    addModeScore(75000*(game.logicMode.woodsChaseWins+1),0.3f,true);
    delaySystem.delay ("pathWaitX2X", this.Name, 0.5f, delegate {
      update_display(-1);
    });
    return true;
  }

  /// <summary>
  /// Opens the door and turns off its auto kick, which lets evt_mode_door_scoop treat the next
  /// scoop entry as a capture. Arrow 10 blinks as the target.
  /// </summary>
  public void lightDoorForVictimCollect()
  {
    game.doorMode.changeDoor("open", true);
    game.doorMode.doorScoopAutoKick=false;
    game.arrows[10].modeSet(this,game.arrowColorSuper,"blinking",1,false,false);
  }

  /// <summary>
  /// A timeout in phase 1 ends the chain but keeps victimValue, so the victim can be re-acquired
  /// from a blue arrow. The arrows are relit after 0.7 s.
  /// </summary>
  public bool evt_combo_timeout()
  {
    if (woodsPhase != 1 || !timeOutEnabled) return true;
    game.display.Text("----------------WOODS COMBO TIMEOUT");
    combosReady = false;
    comboChainActive = false;
    delaySystem.delay("relightComboArrowsXXY", this.Name, 0.7f, delegate {
      lightComboArrows();
    });
    game.display.videoSplash("woods_combo_timeout",100, 0f, false, true);
    game.display.splashTextChunky("comboValue1", game.TCMoffwhite, game.TCMblack, 0f, 12, "COMBO TIMEOUT", 630, 450, 0, 0f, 1999, "center");
    game.display.addAnimatedText(new textAnimate(game,"comboValue1","chunky", 620, 450, 660, 450,"move", "single"),"splash").setMoveSpeed(0.3f);
    game.display.splashTextChunky("comboValue2", game.TCMyellow, game.TCMblack, 0f, 12, "VICTIM FLEEING", 650, 580, 4, 0f, 1999, "center");
    game.display.addAnimatedText(new textAnimate(game,"comboValue2","chunky", 660, 580, 620, 580,"move", "single"),"splash").setMoveSpeed(0.3f);
    audioHelper.playSFX("wrong_path");
    delaySystem.delay ("pathWaitXTwitter", this.Name, 0.5f, delegate {
      update_display(-1);
    });
    return true;
  }

  public bool evt_mode_door_scoop()
  {
    // Ignored when the door still auto-kicks, meaning no chase has opened it, or when the current
    // victim has no banked value.
    if (game.doorMode.doorScoopAutoKick || victimValue==0) return true;
    timeOutEnabled = false;
    victimTrappedInHouse();
    return true;
  }

  /// <summary>
  /// Records the win, turns the mode off with its progress reset, and removes its start from the
  /// door.
  /// </summary>
  public void setWinState()
  {
    game.logicMode.woodsChaseWins++;
    game.logicMode.woodsChaseEnable = false;
    game.logicMode.woodsChaseProgress = 0;
    game.doorMode.removeModeStart("subC_woods");
    game.logicMode.checkForWizardModes();
  }

  /// <summary>
  /// Re-enables the mode with its progress set to 99.
  /// </summary>
  public void setRestartState()
  {
    game.logicMode.woodsChaseEnable = true;
    game.logicMode.woodsChaseProgress = 99;
  }

  /// <summary>
  /// Pays the time bonus through addModeScore before writing the totals, so it is scaled by
  /// woodsMux and counted in the MODE TOTAL line.
  /// </summary>
  public void sendModeTotals(string modeStatus="MODE COMPLETE") {
    addModeScore(timeBonus,0.5f,false);
    game.showTotalsMode.addModeTotal("WOODS CHASE","TIME BONUSES",game.convertScore(timeBonus),modeStatus);
    game.showTotalsMode.addModeTotal("WOODS CHASE","HOUSE CAPTURES",victimsTrapped.ToString(),modeStatus);
    game.showTotalsMode.addModeTotal("WOODS CHASE","MODE TOTAL",game.convertScore(modeTotalScore),modeStatus);
  }

  /// <summary>
  /// Common shutdown for every ending. It saves a beaten mode record, restores combo timers and
  /// arrows, cancels all of this mode's delays, and queues the mode for termination. Ending music
  /// and the LCD state change only when progress can be re-enabled and the game isn't tilted.
  /// </summary>
  public void endWoodsChaseWood()
  {
    if (modeScoreBeatFlag) {
      highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
    }
    audioHelper.fadeSFXChannelTo(8, 0f, 0.5f);
    game.logicMode.setComboTimerDefault(-1);
    game.logicMode.defaultComboTimers();
    audioHelper.stopSFX(8);
    foreach(arrow iarrow in game.arrows) {
      iarrow.enableCombo();
    }
    game.display.clearArrowsLCD();
    game.displaylist.clearDisplayList();
    pinAPI.led_disable("door_mode_square", 1);
    pinAPI.led_disable("door_kill_square", 1);
    // Clears handlers on arrows 0–22, more than the 0–13 the constructor cleared.
    for (int i = 0; i<23; i++) {
      game.arrows[i].modeHandlerOff();
    }
    lightShowManager.stop_all();
    game.logicMode.backglass(true);
    delaySystem.cancel_delayed_mode(this.Name);
    audioHelper.fadeAmbienceChannelOut();
    game.arrows[10].modeOff();
    game.doorMode.doorScoopAutoKick = true;
    game.logicMode.unpauseSelection();
    if (game.logicMode.progressEnable() && !game.tiltmode.tilted) {
      audioHelper.playMusicChannel("woods_ramp_4",0.25f,1f,false);
      game.basegamemode.LCDstate = basegameMode.gameStates.ending;
    }
    game.logicMode.update_lamps();
    modestarted = false;
    game.addToTerminateList(this.Name,this);
  }

  /// <summary>
  /// Treats the mode as won when at least one victim was trapped and the game isn't tilted. Judging
  /// also has side effects: it adds the trapped victims to victimsInHouse, may light the franklin
  /// start, and enables grave robbing once. It should therefore be called once per ending.
  /// </summary>
  public bool modeWasWon()
  {
    if (game.tiltmode.tilted) return false;
    bool wasWon = false;
    if (victimsTrapped>0) {
      wasWon = true;
      game.basegamemode.setModeJustCompleted("WOODS CHASE");
      game.logicMode.victimsInHouse+=victimsTrapped;
      if (game.logicMode.leatherfaceWins > 0) {
        if(game.doorMode.addModeStart("subV_franklin")) {
          game.showTotalsMode.addNextLit("FRANKLIN","franklin_thumb","franklinModeStartPrompt");
        }
      }
      if(!game.logicMode.graveEnable) {
        game.logicMode.graveEnable = true;
        game.showTotalsMode.addNextLit("GRAVE ROBBING","grave_thumb","graveModeReady");
      }
      game.logicMode.modeCompletedCheck();
    }
    return wasWon;
  }

  /// <summary>
  /// Timer expiry, worm collect and tilt all end here. On a tilted loss the totals are skipped.
  /// </summary>
  public void checkWinCondition()
  {
    if (modeWasWon()) {
      this.setWinState();
      this.sendModeTotals("MODE COMPLETE");
      game.showTotalsMode.runModeTotals();
      endWoodsChaseWood();
    } else {
      // setRestartState is applied on any loss, including a tilt.
      this.setRestartState();
      if (!game.tiltmode.tilted) {
        this.sendModeTotals(failReason);
        game.showTotalsMode.runModeTotals();
      }
      endWoodsChaseWood();
    }
  }

  public bool evt_MBover() {
    return true;
  }

  /// <summary>
  /// Ending by ball drain queues the totals without running them; the win-state and totals order is
  /// the reverse of checkWinCondition's, and both call modeWasWon only once.
  /// </summary>
  public bool evt_ball_ending() {
    if (modeWasWon()) {
      this.sendModeTotals("MODE COMPLETE");
      this.setWinState();
    } else {
      this.setRestartState();
      this.sendModeTotals(failReason);
    }
    endWoodsChaseWood();
    return true;
  }

  /// <summary>
  /// Tilt is judged like a timeout; modeWasWon returns false when tilted, so the restart path runs
  /// without totals.
  /// </summary>
  public bool evt_tilt() {
    checkWinCondition();
    return true;
  }

  public bool evt_player_added() {
    delaySystem.delay("switchVideoPlayerAdd", this.Name, 0.75f, delegate {
      update_display(-1);
    });
    return true;
  }

  /// <summary>
  /// Writes the remaining seconds to both timer texts; mode_tick calls it on every second except
  /// the final -1 step.
  /// </summary>
  public void updateTimerText()
  {
    game.display.update_chunky_text("timer_left", secondsCounter.ToString());
    game.display.update_chunky_text("timer_right", secondsCounter.ToString());
  }

  /// <summary>
  /// Draws the woodsComboValue text as a base screen line.
  /// </summary>
  public void drawNextComboValue()
  {
    StringBuilder comboText = new StringBuilder("NEXT COMBO: ");
    comboText.Append(game.convertScore(woodsComboValue));
    game.display.baseTextChunky("nextCombo_D", game.TCMyellow, game.TCMblack, -10, 0f, 8, comboText.ToString(),640, 100, 0, "TCM_1", "center");
  }

  /// <summary>
  /// One of the two screens update_display rotates in phase 1 before combos are ready. The prompt
  /// reads "FIND" for a fresh victim and "RE-ACQUIRE" once value is banked.
  /// </summary>
  public bool dis_woods_combo_promptA()
  {
    game.drawTimer(secondsCounter,80);
    if (victimValue==0) {
      game.display.baseTextChunky("promptFINDTHEM", game.TCMyellow, game.TCMblack, -10, 0f, 9, "FIND VICTIM "+victimNumber,640, 80, 0, "TCM_1", "center");
    } else {
      game.display.baseTextChunky("promptFINDTHEM", game.TCMyellow, game.TCMblack, -10, 0f, 9, "RE-ACQUIRE VICTIM "+victimNumber,640, 80, 0, "TCM_1", "center");
    }
    game.display.addAnimatedText(new textAnimate(game,"promptFINDTHEM","chunky", 640, 80, 3, 3, "shake", "single"),"base");
    game.display.arrowLCD("blueArrow",75,425,10,4,0,100,"blackArrow");
    game.display.arrowLCD("blueArrow",1205,425,-10,4,0,100,"blackArrow");
    game.display.baseTextChunky("prompt1B", game.arrowColorLightBlue, game.TCMblack, -10, 0f, 7, "BLUE ARROWS START COMBOS",640, 490, 0, "TCM_1", "center");
    game.display.addAnimatedText(new textAnimate(game,"prompt1B","chunky", 640, 490, 3, 3, "shake", "single"),"base");
    game.basegamemode.draw_base_scores();
    return true;
  }

  /// <summary>
  /// The second rotating prompt. With nothing banked it points to the blue arrows; with value
  /// banked it points to the door for collection.
  /// </summary>
  public bool dis_woods_combo_promptB()
  {
    game.drawTimer(secondsCounter,80);
    if (victimValue==0) {
      game.display.baseTextChunky("promptFINDTHEM", game.TCMyellow, game.TCMblack, -10, 0f, 9, "FIND VICTIM "+victimNumber,640, 80, 0, "TCM_1", "center");
      game.display.arrowLCD("blueArrow",75,425,10,4,0,100,"blackArrow");
      game.display.arrowLCD("blueArrow",1205,425,-10,4,0,100,"blackArrow");
      game.display.baseTextChunky("prompt1B", game.arrowColorLightBlue, game.TCMblack, -10, 0f, 7, "BLUE ARROWS START COMBOS",640, 490, 0, "TCM_1", "center");
      game.display.addAnimatedText(new textAnimate(game,"prompt1B","chunky", 640, 490, 3, 3, "shake", "single"),"base");
    } else {
      game.display.baseTextChunky("promptFINDTHEM", game.TCMyellow, game.TCMblack, -10, 0f, 9, "RE-ACQUIRE VICTIM "+victimNumber,640, 80, 0, "TCM_1", "center");
      game.display.arrowLCD("magentaArrow",640,255,0,0,5,100,"blackArrow");
      game.display.baseTextChunky("prompt1A", game.TCMmagenta, game.TCMblack, -10, 0f, 7, "DOOR COLLECTS VICTIM VALUE",640, 390, 5, "TCM_1", "center");
      game.display.addAnimatedText(new textAnimate(game,"prompt1A","chunky", 640, 390, 380,400,"vert", "single"),"base");
    }

    game.display.addAnimatedText(new textAnimate(game,"promptFINDTHEM","chunky", 640, 80, 3, 3, "shake", "single"),"base");
    game.basegamemode.draw_base_scores();
    return true;
  }


  /// <summary>
  /// First of the two finale screens, showing victimTotal as the prize and telling the player to
  /// catch the worm.
  /// </summary>
  public bool dis_woods_final_A()
  {
    game.display.baseTextChunky("comboValueA", game.arrowColorBuild, game.TCMblack, -10, 0f, 7, "MEGA VALUE: "+game.convertScore(victimTotal),640, 80, 0, "TCM_1", "center");
    game.drawTimer(secondsCounter,80);
    game.display.baseTextChunky("doorCaptureX", game.TCMoffwhite, game.TCMblack, -10, 0f, 10, "CATCH WHITE LIGHTS",640, 480, 5, "TCM_1", "center");
    game.display.addAnimatedText(new textAnimate(game,"doorCaptureX","chunky", 640, 480, 630, 650,"hori", "single"),"base");
    game.basegamemode.draw_base_scores();
    return true;
  }

  /// <summary>
  /// Second finale screen: the same prize line with the jackpot prompt.
  /// </summary>
  public bool dis_woods_final_B()
  {
    game.display.baseTextChunky("comboValueB", game.arrowColorBuild, game.TCMblack, -10, 0f, 7, "MEGA VALUE: "+game.convertScore(victimTotal),640, 80, 0, "TCM_1", "center");
    game.drawTimer(secondsCounter,80);
    game.display.baseTextChunky("doorCaptureY", game.TCMmagenta, game.TCMblack, -10, 0f, 10, "SCORE MEGA JACKPOT",640, 480, 5, "TCM_1", "center");
    game.display.addAnimatedText(new textAnimate(game,"doorCaptureY","chunky", 640, 480, 630, 650,"hori", "single"),"base");
    game.basegamemode.draw_base_scores();
    return true;
  }

  /// <summary>
  /// Rebuilds the display for the current phase. Phase 1 with combos ready draws the live chase
  /// screen directly. Phase 1 otherwise, and phase 5, queue the two matching dis_ screens and run
  /// the display list from listStartAt. Phase 0 is only cleared.
  /// </summary>
  public void update_display(int listStartAt=-1)
  {
    game.displayUpdateTimeCheck();
    game.displaylist.clearDisplayList();
    game.display.clearArrowsLCD();
    switch (woodsPhase) {
      case 1:
        if (combosReady) {
          if (comboChainActive) {
            game.display.videoBase("woods_combo_chain_BG",-1);
            game.display.baseTextChunky("prompt1B", game.TCMoffwhite, game.TCMblack, -10, 0f, 7, "CHAIN COMBOS TO ADD VALUE",640, 490, 0, "TCM_1", "center");
            game.display.addAnimatedText(new textAnimate(game,"prompt1B","chunky", 640, 490, 4, 4, "shake", "single"),"base");
          } else {
            game.display.videoBase("woods_combo_active_BG",-1);
            game.display.baseTextChunky("prompt1B", game.TCMlightBlue, game.TCMblack, -10, 0f, 7, "MAKE COMBOS CHASE VICTIMS",640, 490, 0, "TCM_1", "center");
            game.display.addAnimatedText(new textAnimate(game,"prompt1B","chunky", 640, 490, 3, 3, "shake", "single"),"base");
          }
          game.display.baseTextChunky("comboValueB", game.TCMyellow, game.TCMblack, -10, 0f, 7, "VICTIM "+victimNumber+" VALUE: "+game.convertScore(victimValue),640, 80, 0, "TCM_1", "center");
          game.drawTimer(secondsCounter,80);
          game.display.arrowLCD("magentaArrow",640,255,0,0,5,100,"blackArrow");
          game.display.baseTextChunky("prompt1A", game.TCMmagenta, game.TCMblack, -10, 0f, 7, "DOOR COLLECTS VICTIM VALUE",640, 390, 5, "TCM_1", "center");
          game.display.addAnimatedText(new textAnimate(game,"prompt1A","chunky", 640, 390, 380,400,"vert", "single"),"base");
          if (game.logicMode.modSpeedBooster>0) {
            game.display.baseTextChunky("LF_speed_boost", game.TCMyellow, game.TCMblack, -10, 0f, 5, "SPEED BOOST ACTIVE",640, 140, 4, "TCM_1", "center");
          }
          game.basegamemode.draw_base_scores();
        } else {
          game.displaylist.addDisplayList("woods_combo_promptA");
          game.displaylist.addDisplayList("woods_combo_promptB");
          game.displaylist.runDisplayList(listStartAt);
        }
        break;

      case 5:
        game.displaylist.addDisplayList("woods_final_A");
        game.displaylist.addDisplayList("woods_final_B");
        game.displaylist.runDisplayList(listStartAt);
        break;
    }
  }

  /// <summary>
  /// Every award in the mode passes through here. Points are scaled by woodsMux and truncated to
  /// int. The result is added to modeTotalScore, the mode record is tracked, and the scaled amount
  /// is scored. Example: 25,000 with woodsMux 1.1 adds 27,500. The record announcement happens
  /// once, and only if canShowRecord is true on that call.
  /// </summary>
  public int addModeScore(int points, double theDelay = 0, bool canShowRecord=true)
  {
    int computerizedPoints = (int)(points*woodsMux);
    modeTotalScore += computerizedPoints;
    if (modeTotalScore > modeTopScore) {
      if (!modeScoreBeatFlag) {
        if (canShowRecord) game.logicMode.scoreModeBeat(modeScoreObject.modeName,modeTotalScore,modeTopName,modeTopScore);
        modeScoreBeatFlag = true;
        modeTopName = "YOU";
      }
      modeTopScore = modeTotalScore;
    }
    game.addScore(computerizedPoints, theDelay);
    return computerizedPoints;
  }

  public bool evt_resume_game()
  {
    if (modestarted) update_display(-1);
    return true;
  }

  public bool evt_update_all_displays()
  {
    if (modestarted) update_display(-1);
    return true;
  }

  /// <summary>
  /// Chooses the status screen for phase 1 or 5; in other phases the screen is left unchanged.
  /// </summary>
  public bool evt_refresh_status_screen() {
    switch (woodsPhase) {
      case 1: updateWoodsInfoPhase1(); break;
      case 5: updateWoodsInfoPhase2(); break;
    }
    return true;
  }

  /// <summary>
  /// Adds 23 seconds to the running counter only; secondsStart, used to reset the timer after each
  /// capture, is unchanged.
  /// </summary>
  public bool evt_addTimeToModes()
  {
    secondsCounter+=23;
    game.display.splashTextChunky("timerBonus", game.TCMyellow, game.TCMblack, 0f, 8, "20 SECONDS ADDED", 640, 80, 4, 0f, 1999, "center");
    return true;
  }
}
