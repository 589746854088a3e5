// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class pinballController // SKELETON
{
    public pinballController(params object[] a) { } // SKELETON
    public pinballController() { } // SKELETON
    public dynamic AV_settings; // SKELETON
    public dynamic Bash(params object[] a) => null; // SKELETON
    public dynamic Debug(params object[] a) => null; // SKELETON
    public dynamic MBshortDivider; // SKELETON
    public Color32 TCMblack; // SKELETON
    public Color32 TCMdarkRed; // SKELETON
    public Color32 TCMgreen; // SKELETON
    public Color32 TCMlightBlue; // SKELETON
    public Color32 TCMmagenta; // SKELETON
    public Color32 TCMoffwhite; // SKELETON
    public Color32 TCMorange; // SKELETON
    public Color32 TCMred; // SKELETON
    public Color32 TCMwhite; // SKELETON
    public Color32 TCMyellow; // SKELETON
    public dynamic addPlayer(params object[] a) => null; // SKELETON
    public dynamic addScore(params object[] a) => null; // SKELETON
    public dynamic addToTerminateList(params object[] a) => null; // SKELETON
    public dynamic adult_mode; // SKELETON
    public dynamic advancePlayer(params object[] a) => null; // SKELETON
    public dynamic advancePlayerBonusBall(params object[] a) => null; // SKELETON
    public dynamic allowGameStartWith1BallMissing; // SKELETON
    public dynamic apronBrightness; // SKELETON
    public dynamic apronRGBbrightness; // SKELETON
    public Color32 arrowBBQ; // SKELETON
    public Color32 arrowBlack; // SKELETON
    public Color32 arrowBlue; // SKELETON
    public Color32 arrowColorBlue; // SKELETON
    public Color32 arrowColorBuild; // SKELETON
    public Color32 arrowColorCombo; // SKELETON
    public Color32 arrowColorJackpot; // SKELETON
    public Color32 arrowColorLightBlue; // SKELETON
    public Color32 arrowColorLock; // SKELETON
    public Color32 arrowColorModeActive; // SKELETON
    public Color32 arrowColorProgress1; // SKELETON
    public Color32 arrowColorProgress2; // SKELETON
    public Color32 arrowColorRed; // SKELETON
    public Color32 arrowColorSuper; // SKELETON
    public Color32 arrowDarkBlue; // SKELETON
    public Color32 arrowDarkYellow; // SKELETON
    public Color32 arrowGray; // SKELETON
    public Color32 arrowGreen; // SKELETON
    public Color32 arrowLightBlue; // SKELETON
    public Color32 arrowLightGreen; // SKELETON
    public Color32 arrowLightMagenta; // SKELETON
    public Color32 arrowLightRed; // SKELETON
    public Color32 arrowLightYellow; // SKELETON
    public Color32 arrowLowBlue; // SKELETON
    public Color32 arrowMBsaveTimer; // SKELETON
    public Color32 arrowMagenta; // SKELETON
    public Color32 arrowOff; // SKELETON
    public Color32 arrowOrange; // SKELETON
    public Color32 arrowRed; // SKELETON
    public Color32 arrowSaveTimer; // SKELETON
    public Color32 arrowTeal; // SKELETON
    public Color32 arrowVeryDarkBlue; // SKELETON
    public Color32 arrowVeryDarkGreen; // SKELETON
    public Color32 arrowVeryDarkRed; // SKELETON
    public Color32 arrowVeryDarkYellow; // SKELETON
    public Color32 arrowWhite; // SKELETON
    public Color32 arrowYellow; // SKELETON
    public arrow[] arrows; // SKELETON
    public dynamic attractmode; // SKELETON
    public dynamic backglassBlinkOff; // SKELETON
    public dynamic backglassBlinkOn; // SKELETON
    public dynamic backglassBlinkToPWM; // SKELETON
    public dynamic backglassBrightness; // SKELETON
    public dynamic badMessageFlagThreads(params object[] a) => null; // SKELETON
    public dynamic badMessageFlagWarden(params object[] a) => null; // SKELETON
    public dynamic ball; // SKELETON
    public dynamic ballLaunchTimeoutSeconds; // SKELETON
    public dynamic ball_launch_SS_holdTime; // SKELETON
    public dynamic ballsMissing; // SKELETON
    public dynamic balls_missing(params object[] a) => null; // SKELETON
    public dynamic balls_per_game; // SKELETON
    public dynamic ballsavemode; // SKELETON
    public dynamic ballsearch; // SKELETON
    public dynamic basegamemode; // SKELETON
    public dynamic bbqMode; // SKELETON
    public dynamic bonusMultiplier; // SKELETON
    public dynamic calculateSeconds(params object[] a) => null; // SKELETON
    public dynamic callEvent(params object[] a) => null; // SKELETON
    public dynamic chaseBall; // SKELETON
    public dynamic chaseDrainCheck; // SKELETON
    public dynamic chaseDrainTimer; // SKELETON
    public dynamic checkForUSBMediaMounted(params object[] a) => null; // SKELETON
    public dynamic coil_settings; // SKELETON
    public coindropMode coindropmode; // SKELETON
    public dynamic comboChainTimerStart; // SKELETON
    public dynamic comboSingleTimerStart; // SKELETON
    public dynamic combomode; // SKELETON
    public comboObject[] combos; // SKELETON
    public dynamic contextControls(params object[] a) => null; // SKELETON
    public dynamic convertScore(params object[] a) => null; // SKELETON
    public dynamic cookModeUnits; // SKELETON
    public dynamic countSeconds; // SKELETON
    public dynamic countdownVoiceEnable; // SKELETON
    public dynamic creditDotFlag; // SKELETON
    public dynamic criticalErrorLogger(params object[] a) => null; // SKELETON
    public dynamic currentVersion; // SKELETON
    public dynamic current_player_number; // SKELETON
    public dynamic deadbarBrightness; // SKELETON
    public dynamic deadbarBrightnessAttract; // SKELETON
    public dynamic debugKeyTests(params object[] a) => null; // SKELETON
    public dynamic debugmode; // SKELETON
    public dynamic disable48VonError; // SKELETON
    public displayAPI display; // SKELETON
    public dynamic displaySwitchBallFound; // SKELETON
    public dynamic displayUpdateTimeCheck(params object[] a) => null; // SKELETON
    public displayList displaylist; // SKELETON
    public dynamic doesAnotherPlayerHaveBonusBall(params object[] a) => null; // SKELETON
    public dynamic doorMode; // SKELETON
    public dynamic doorServoPositionsStored; // SKELETON
    public dynamic door_magnaSling_delta; // SKELETON
    public dynamic drawItem(params object[] a) => null; // SKELETON
    public dynamic drawItemLight(params object[] a) => null; // SKELETON
    public dynamic drawTimer(params object[] a) => null; // SKELETON
    public dynamic eobmode; // SKELETON
    public dynamic errorLogger(params object[] a) => null; // SKELETON
    public dynamic extra_balls_enabled; // SKELETON
    public dynamic flipperAllowCounter; // SKELETON
    public dynamic flipperHighMaxTimeMS; // SKELETON
    public dynamic flippermode; // SKELETON
    public dynamic forceModeLit; // SKELETON
    public dynamic freeplay; // SKELETON
    public dynamic freezerMode; // SKELETON
    public dynamic freezerPamClosed; // SKELETON
    public dynamic freezerPamOpen; // SKELETON
    public dynamic gameJustEnded; // SKELETON
    public dynamic gameLogClose(params object[] a) => null; // SKELETON
    public dynamic gameLogGetRecent(params object[] a) => null; // SKELETON
    public dynamic gameLogStart(params object[] a) => null; // SKELETON
    public dynamic gameLoop(params object[] a) => null; // SKELETON
    public dynamic gameStarted; // SKELETON
    public dynamic gameSwitchValid; // SKELETON
    public dynamic game_audits; // SKELETON
    public dynamic gameplay_settings; // SKELETON
    public dynamic gameupdated; // SKELETON
    public dynamic getBonusBallStatus(params object[] a) => null; // SKELETON
    public dynamic getBonusMuxAsString(params object[] a) => null; // SKELETON
    public dynamic getCurrentBall(params object[] a) => null; // SKELETON
    public dynamic getCurrentPlayer(params object[] a) => null; // SKELETON
    public dynamic getCurrentPlayerIndex(params object[] a) => null; // SKELETON
    public dynamic getDimmedColor(params object[] a) => null; // SKELETON
    public dynamic getPlayerBonusBall(params object[] a) => null; // SKELETON
    public dynamic getPlayerCount(params object[] a) => null; // SKELETON
    public dynamic getPlayerScore(params object[] a) => null; // SKELETON
    public dynamic getPlayfieldMuxAsString(params object[] a) => null; // SKELETON
    public dynamic getSwitchNumber(params object[] a) => null; // SKELETON
    public dynamic getSwitchState(params object[] a) => null; // SKELETON
    public double grinderMaxGrindTimeSetting; // SKELETON
    public dynamic grinderMoveMinStored; // SKELETON
    public dynamic grinderStoppedStored; // SKELETON
    public dynamic handleEvents(params object[] a) => null; // SKELETON
    public dynamic hardware_connected; // SKELETON
    public highscoreMode highscoremode; // SKELETON
    public dynamic hookLockMode; // SKELETON
    public dynamic hookLockSpotted; // SKELETON
    public dynamic howManyLoopCombosToHoldMultiplier; // SKELETON
    public dynamic ignoreExcessSwitches; // SKELETON
    public dynamic indexDegreesStored; // SKELETON
    public dynamic key2Switch(params object[] a) => null; // SKELETON
    public dynamic killAllZeModes; // SKELETON
    public dynamic killOverlayAfterBallStarted; // SKELETON
    public Color32 kitBlue; // SKELETON
    public Color32 kitGreen; // SKELETON
    public Color32 kitLightBlue; // SKELETON
    public Color32 kitMagenta; // SKELETON
    public Color32 kitOff; // SKELETON
    public Color32 kitOrange; // SKELETON
    public Color32 kitRed; // SKELETON
    public Color32 kitWhite; // SKELETON
    public Color32 kitYellow; // SKELETON
    public dynamic knockershakermode; // SKELETON
    public dynamic leatherfaceMoveMinCCWStored; // SKELETON
    public dynamic leatherfaceMoveMinCWStored; // SKELETON
    public dynamic letterVerticalOffset(params object[] a) => null; // SKELETON
    public dynamic lightGapGrace; // SKELETON
    public dynamic lightShows; // SKELETON
    public dynamic logScript; // SKELETON
    public dynamic logicMode; // SKELETON
    public dynamic machine_pricing; // SKELETON
    public dynamic machine_ready; // SKELETON
    public dynamic machinemode; // SKELETON
    public dynamic match_global_finished(params object[] a) => null; // SKELETON
    public dynamic menuActive; // SKELETON
    public dynamic menuCategoryIndex; // SKELETON
    public dynamic modeEndSpeechOverride; // SKELETON
    public dynamic modeToggler; // SKELETON
    public dynamic modesCompletedThisGame; // SKELETON
    public dynamic modesStartedThisGame; // SKELETON
    public dynamic modesToLightExtraBall; // SKELETON
    public dynamic musicMixLevel; // SKELETON
    public dynamic myballsearch; // SKELETON
    public dynamic num_balls_total; // SKELETON
    public dynamic pamShotsToStart; // SKELETON
    public dynamic parseCurrentPlayer(params object[] a) => null; // SKELETON
    public dynamic pingWatchDoge(params object[] a) => null; // SKELETON
    public List<Player> players; // SKELETON
    public dynamic playfieldMultiplier; // SKELETON
    public dynamic playfieldMultiplierActive; // SKELETON
    public dynamic playfieldMultiplierTimer; // SKELETON
    public dynamic playfieldMultiplierTimerStart; // SKELETON
    public dynamic reconnectScan(params object[] a) => null; // SKELETON
    public dynamic removeAllEvents(params object[] a) => null; // SKELETON
    public dynamic removePlayer(params object[] a) => null; // SKELETON
    public dynamic reset(params object[] a) => null; // SKELETON
    public dynamic riskyBallSaveEnabled; // SKELETON
    public dynamic riskyCaptiveBounceEnabled; // SKELETON
    public dynamic riskyDoorBounceEnabled; // SKELETON
    public dynamic riskyDoorEjectEnabled; // SKELETON
    public dynamic riskyLeftScoopEnabled; // SKELETON
    public dynamic rolloverMode; // SKELETON
    public dynamic rotationToggle; // SKELETON
    public dynamic sallyWaitFor5thBall; // SKELETON
    public dynamic scoreBase; // SKELETON
    public dynamic scoring_enabled; // SKELETON
    public dynamic secondsPerGame; // SKELETON
    public dynamic servo_settings; // SKELETON
    public dynamic setCurrentPlayerHaveBonusBall(params object[] a) => null; // SKELETON
    public dynamic setVolume(params object[] a) => null; // SKELETON
    public dynamic shootAgain(params object[] a) => null; // SKELETON
    public dynamic shotPromptsTarget; // SKELETON
    public dynamic showConnect; // SKELETON
    public dynamic showDisconnect; // SKELETON
    public dynamic showErrorLogGUI; // SKELETON
    public showTotalsMode showTotalsMode; // SKELETON
    public slingMode slingmode; // SKELETON
    public dynamic speakNswitchEnable; // SKELETON
    public dynamic standardBallSearchStartAfter; // SKELETON
    public dynamic standard_MBsave_time; // SKELETON
    public dynamic standard_ballsave_time; // SKELETON
    public dynamic standard_riskysave_time; // SKELETON
    public dynamic startStopWatch(params object[] a) => null; // SKELETON
    public statusMode statusmode; // SKELETON
    public dynamic stopStopWatch(params object[] a) => null; // SKELETON
    public dynamic stuckBall; // SKELETON
    public dynamic switchStatusCreatesEdges; // SKELETON
    public dynamic tickerSoundPFmux; // SKELETON
    public dynamic tilt_warnings; // SKELETON
    public tiltMode tiltmode; // SKELETON
    public dynamic toggleRot(params object[] a) => null; // SKELETON
    public dynamic totalExtraMuxPoints; // SKELETON
    public dynamic tournamentMode; // SKELETON
    public dynamic trough; // SKELETON
    public dynamic updateCamera(params object[] a) => null; // SKELETON
    public dynamic updateSettings(params object[] a) => null; // SKELETON
    public dynamic updatemode; // SKELETON
    public dynamic videoCabLight; // SKELETON
    public dynamic volume; // SKELETON
    public dynamic watchDogeResponse(params object[] a) => null; // SKELETON
    public void add_mode(Mode m, bool clearModes = false) { } // SKELETON
}
