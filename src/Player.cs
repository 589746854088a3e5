/*
 * Holds one player's game state: score, per-mode progress and win counters, lock and bonus values,
 * and lists of next-mode display data. All of it sits in public fields and auto-properties with no
 * logic of their own. The constructor sets the name, a zero score and shootagain, and a scoreSize
 * of 12. Every other number or flag starts at 0 or false unless it has an initializer, and string
 * properties such as leftRampLitWas start null. The lists, arrays and dictionary are created at
 * construction, so callers can add to them without null checks.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player
{
    public string name { get; set; }

    /// <summary>
    /// score is a long, so totals past the int range (about 2.1 billion) still fit.
    /// </summary>
    public long score { get; set; }

    public int scoreSize { get; set; }

    /// <summary>
    /// scoreSize2 has no initializer and stays 0f even though the constructor sets scoreSize.
    /// </summary>
    public float scoreSize2 { get; set; }

    public int sizeMatrixX { get; set; }

    public int sizeMatrixY { get; set; }

    public int xPos { get; set; }

    public int yPos { get; set; }

    public int shootagain { get; set; }

    public bool holdBonusMultiplier { get; set; }

    public int heldMultiplier { get; set; }

    public int holdMultiplierCount { get; set; }

    public int modesCompleted { get; set; }

    public int modComboWindow { get; set; }

    public int modClockTimer { get; set; }

    public int modSuperChainsaw { get; set; }

    public int modBallSaver { get; set; }

    public int modSpeedBooster { get; set; }

    public bool fastAdvanceOneShot { get; set; }

    public bool modBallSaverOneShot { get; set; }

    public int videoModeEntryCount = 0;

    public bool videoModeStarted = false;

    /// <summary>
    /// Nothing here keeps nextModeName and the other next* lists the same length, so code that uses
    /// a position from one list to index another must add to all of them together.
    /// </summary>
    public List<string> nextModeName = new List<string>();

    public List<int> nextModeTextSize = new List<int>();

    public List<string> nextModeText = new List<string>();

    public List<string> nextModeImage = new List<string>();

    public List<string> nextLitVideo = new List<string>();

    public List<string> nextLitVoice = new List<string>();

    public List<int> nextLitVoiceRange = new List<int>();

    public int doorFrenzyBaseValue { get; set; }

    public bool doorFrenzyAdvanceEnablePlayer { get; set; }

    public int doorFrenzyProgress { get; set; }

    public int doorFrenzyProgressTarget { get; set; }

    public int doorFrenzyWins { get; set; }

    public int doorFrenzyWinMux { get; set; }

    public int doorFrenzyMultipler { get; set; }

    public int doorState { get; set; }

    public int BBQcount { get; set; }

    public bool characterSelectLit { get; set; }

    public int whichCharacter { get; set; }

    public int storeIsLit { get; set; }

    public bool hitchhikerEnable { get; set; }

    public int hitchhikerProgress { get; set; }

    public int hitchhikerWins { get; set; }

    public int leatherfaceKills { get; set; }

    public bool theCookEnable { get; set; }

    public int theCookProgress { get; set; }

    public int theCookWins { get; set; }

    public int theCookMeats { get; set; }

    public bool grandpaEnable { get; set; }

    public int grandpaProgress { get; set; }

    public int grandpaWins { get; set; }

    public bool grandpaGotSuck { get; set; }

    public int grandpaStartingBloodLevel { get; set; }

    public bool gasStationEnable { get; set; }

    public int gasStationProgress { get; set; }

    public int gasStationWins { get; set; }

    /// <summary>
    /// gasStationMoney is a double, unlike the int counters around it, so it can hold fractional
    /// amounts.
    /// </summary>
    public double gasStationMoney { get; set; }

    public bool gasPaused { get; set; }

    public bool gasChaseEnable { get; set; }

    public int gasChaseProgress { get; set; }

    public int gasChaseWins { get; set; }

    public bool leatherfaceEnable { get; set; }

    public int leatherfaceProgress { get; set; }

    public int leatherfaceWins { get; set; }

    public bool familyEnable { get; set; }

    public int familyProgress { get; set; }

    public int familyWins { get; set; }

    public int killCountPlayer { get; set; }

    public int killCountNeededPlayer { get; set; }

    public bool killCountContinuedPlayer { get; set; }

    public bool graveEnable { get; set; }

    public int graveProgress { get; set; }

    public int graveWins { get; set; }

    public bool woodsChaseEnable { get; set; }

    public int woodsChaseProgress { get; set; }

    public int woodsChaseWins { get; set; }

    public int victimsInHouse { get; set; }

    public int dinnerWins { get; set; }

    public bool pamEnable { get; set; }

    public int pamProgress { get; set; }

    public int pamWins { get; set; }

    public int kirkWins { get; set; }

    public int jerryWins { get; set; }

    public int franklinWins { get; set; }

    public int sallyWins { get; set; }

    public int theFamilyWins { get; set; }

    public int pamSwitchIncrease { get; set; }

    public int extra_balls_counter { get; set; }

    public int extra_balls { get; set; }

    public int extra_ball_lit { get; set; }

    /// <summary>
    /// The four meatRollover values are bytes, so arithmetic on them gives an int that must be cast
    /// back, and an unchecked cast wraps past 255 to 0.
    /// </summary>
    public byte meatRollover0 { get; set; }

    public byte meatRollover1 { get; set; }

    public byte meatRollover2 { get; set; }

    public byte meatRollover3 { get; set; }

    public int rollPointer { get; set; }

    public int rollCount { get; set; }

    public bool mysteryLit { get; set; }

    public int comboMeterPointer { get; set; }

    public int baseMBvalue { get; set; }

    public int nextHookLockValue { get; set; }

    public int hookLockSpotPlayer { get; set; }

    public int hookLockProgress { get; set; }

    public int hookMBwins { get; set; }

    /// <summary>
    /// Fixed at 4 entries, all false at start, so only indexes 0 to 3 are valid; any other index
    /// throws IndexOutOfRangeException.
    /// </summary>
    public bool[] hideShotArrowsPlayer = new bool[4];

    public int skillShotSuperBaseValue { get; set; }

    public int skillShotBaseValue { get; set; }

    public int sallyValue { get; set; }

    /// <summary>
    /// These Franklin values are set again for each new Player, so changing them during play
    /// affects only that player's instance.
    /// </summary>
    public int franklinJackpotBase = 500000;

    public int franklinBonus = 5000000;

    public int franklinProgress = 0;

    public bool franklinStoryComplete = false;

    public bool franklinOneShot = false;

    public int skillShotSupergets = 0;

    /// <summary>
    /// killerCombosValue has 18 and meterMuxLevel has 5 entries, all zero at start, and neither
    /// array can grow.
    /// </summary>
    public int[] killerCombosValue = new int[18];

    public int[] meterMuxLevel = new int[5];

    public string leftRampLitWas { get; set; }

    public bool hookQuickStartOneShot = false;

    public int hurryUpMuxCount = 0;

    public int hurryUpMuxTargetForBonusBall = 99;

    public bool hurryUpBonusBallEnabled = false;

    public bool playfieldModifierLit { get; set; }

    public int playfieldModifierTimeStarted { get; set; }

    /// <summary>
    /// Starts empty, so reading a mode name that was never stored through the indexer throws
    /// KeyNotFoundException; set the entry first or use TryGetValue.
    /// </summary>
    public Dictionary<string, long> modeScores = new Dictionary<string, long>();

    /// <summary>
    /// Only name, score, shootagain and scoreSize are set here; all other state comes from defaults
    /// and field initializers.
    /// </summary>
    public Player(string Name)
    {
        this.name = Name;
        this.score = 0L;
        this.shootagain = 0;
        this.scoreSize = 12;
    }
}
