/*
 * Runs the end-of-game match sequence. evt_match_started clears the per-match lists and stops
 * other events, audio and scoring. It then picks the match number, draws each player's score with
 * the tens digit split off, and schedules match_Reveal. The reveal draws the scores again, this
 * time keeping the tens-digit objects, and checkForMatchNumber later compares each player's tens
 * digit with the number, blinks the matches and adds credits. Every timer is scheduled under this
 * mode's name, so match_finished or a start-button matchSkip cancels whatever is still pending
 * before calling game.match_global_finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.Video;
using TMPro;
using System;
using System.Text;
using time.awards;

using KMparser = KeyMe.KeyMeParser;


public class matchMode : Mode
{

    pinballController game; 
    public bool modeStarted;
    public bool leftIn;
    public bool rightIn;
    public bool terminateOverlay;
    /// <summary>
    /// Tens digit plus "0" for each player, in player order, appended on every drawMatchScore call.
    /// </summary>
    List<string> playerNumbers = new List<string>();
    /// <summary>
    /// Tens-digit text objects from the reveal draw only. checkForMatchNumber indexes this by
    /// player, so it must be filled before that check runs.
    /// </summary>
    List<GameObject> blinkTens = new List<GameObject>();
    /// <summary>
    /// Two-character string such as "40", also used to build the reveal video name.
    /// </summary>
    string winningMatchNumber = "00";

    public matchMode(pinballController game) : base(game, 99999, "matchmode", "system")
    {
        this.game = game;
        modeStarted = false;
        leftIn = false;
        rightIn = false;
    }

    /// <summary>
    /// Timers run from this call: splash stop at 0.4 s when requested, shaker at 1.0 s, reveal at
    /// 1.9 s. The number is chosen before the first draw and stays fixed for the whole match.
    /// </summary>
    public bool evt_match_started() {
        playerNumbers.Clear();
        blinkTens.Clear();
        game.removeAllEvents();
        modeStarted = true;
        audioHelper.stopSFX(9);
        audioHelper.stopMusic(0f);
        game.scoring_enabled = false;
        this.winningMatchNumber = get_false_number();
        game.display.videoBase("matchStart");
        audioHelper.playSFX("match_start", -1, false, 1f, 0.5f, 1f);
        // false keeps no references, so blinkTens is filled by the reveal draw alone.
        drawMatchPlayerScores(false);
        // terminateOverlay acts once per setting, since it is cleared as the splash stop is
        // scheduled.
        if (terminateOverlay) {
            terminateOverlay = false;
            delaySystem.delay("matchA", Name, 0.4, () => {game.display.stopSplashVideo();});
        }
        delaySystem.delay("matchB", Name, 1.9, () => {match_Reveal();});
        delaySystem.delay("matchC", Name, 1.0, () => {
            game.knockershakermode.shakeItBaby(1000, 16);
        });
        // evt_start_button_pressed sets this back to true when a press cuts the match short.
        game.machinemode.restarted_during_match = false;
        return true;
    }

    /// <summary>
    /// Runs 1.9 s after the start, so the check lands at 3.1 s and the finish at 7.4 s from the
    /// start. With "40" the video played is "match40".
    /// </summary>
    public void match_Reveal() {
        StringBuilder vidBuilder = new StringBuilder("match");
        vidBuilder.Append(this.winningMatchNumber);
        game.display.videoBase(vidBuilder.ToString());
        // This second draw appends another round of tens digits to playerNumbers.
        drawMatchPlayerScores(true);
        audioHelper.playSFX("match_number", -1, false, 1f, 0.5f, 1f);
        delaySystem.delay("matchZZZ", Name, 0.2, () => {
            lights.deadbarFlash(game.arrowWhite, 0.3);
            lights.apronFlash(game.arrowWhite, 0.5);
        });
        delaySystem.delay("matchD", Name, 1.2, () => {
            checkForMatchNumber();
        });
        delaySystem.delay("matchE", Name, 5.5, () => {
            game.display.baseVideoControl("pause", VideoPlaybackBehavior.IgnorePlaylists);
            game.display.baseVideoReleasePause();
            match_finished();
        });
    }
    /// <summary>
    /// After two draws playerNumbers holds two rounds, and the loop reads the first playerCount
    /// entries, from the draw at match start, index for index with blinkTens. With tens "40" and
    /// number "40" the digit keeps blinking at speed 1 in off-white; non-matching digits are turned
    /// on steady.
    /// </summary>
    public void checkForMatchNumber() {
        int matchCount = 0;
        int playerCount = game.getPlayerCount();
        for (int i=0; i<playerCount; i++) {
            appendTextX tempAppendX = blinkTens[i].GetComponent<appendTextX>();
            if (playerNumbers[i].Contains(this.winningMatchNumber)) {
                matchCount++;
                tempAppendX.blink_speed = 1;
                tempAppendX.set_color(game.TCMoffwhite);
            }
            else {
                tempAppendX.textOn();
                tempAppendX.blink_speed = 0;
                tempAppendX.isBlinking = false;
            }
        }
        if (matchCount > 0) {
            game.knockershakermode.knockerCounts(matchCount, -1, 0.8, false);
        }
        // On free play nothing is added; otherwise each matching player adds one credit, so two
        // matches give two credits after two knocks.
        if (!game.freeplay) {
            game.coindropmode.credits += matchCount;
            matchCount = 0;
        }
    }
    public void matchSkip() {
        this.modeStarted = false;
        delaySystem.cancel_delayed_mode(this.Name);
        game.match_global_finished();
    }

    /// <summary>
    /// Picks one of two speech sets at even odds, since Random.Range with int bounds returns 0 or
    /// 1.
    /// </summary>
    public void match_finished() {
        this.modeStarted = false;
        if ((UnityEngine.Random.Range(0,2) == 0)) {
            audioHelper.speechRange("gameOverH_", 10, false, false, false);
        }
        else {
            audioHelper.speechRange("gameOverN_", 9, false, false, false);
        }
        delaySystem.cancel_delayed_mode(this.Name);
        game.match_global_finished();

    }

    /// <summary>
    /// Builds the ten candidates "00", "10" … "90" and returns one chosen by rnd.Next over whatever
    /// remains in the list after the player loop.
    /// </summary>
    public string get_false_number() {
        System.Random rnd = new System.Random();
        bool returnPlayerDigit = false;
        int playerCount = game.getPlayerCount();
        int chanceOfZeroBoost = (int)game.machine_pricing.match_boost.value / 10;
        bool matchIsZero = false;
        if (rnd.Next(0,9) >= chanceOfZeroBoost) {
            chanceOfZeroBoost = (int)game.machine_pricing.match_boost.value / 10;
            if (rnd.Next(0,9) >= chanceOfZeroBoost) {
                matchIsZero = false;
            }
        }
        ArrayList availableFalseScores = new ArrayList();
        for (int i=0;i<10;i++) {
            availableFalseScores.Add(i.ToString() + "0");
        }
        for (int i=0;i<playerCount;i++)  {
            long temp = game.getPlayerScore(i+1);
            string convertedTemp;
            if (temp == 0) {
                convertedTemp = "00";
            }
            else {
                convertedTemp = temp.ToString();
            }
            string compareValue = convertedTemp[convertedTemp.Length - 2].ToString();
            if (returnPlayerDigit) {
                return compareValue;
            }
            if (matchIsZero && availableFalseScores.Contains(compareValue)) {
                availableFalseScores.Remove(compareValue);
            }
        }
        int randomNumber = rnd.Next(0, availableFalseScores.Count);
        return availableFalseScores[randomNumber].ToString();
    }
    public void drawMatchPlayerScores(bool getReference) {
        int playerCount = game.getPlayerCount();
        // Slots for up to four players, slot i for player i+1: x is 100 on the left and 720 on the
        // right, y is 550 for the first row and 635 for the second.
        int[,] playerXandY = new int [4,2] {{100,550},{720,550},{100,635},{720,635}};
        for (int i=0; i<playerCount; i++) {
            drawMatchScore(i+1, playerXandY[i,0], playerXandY[i,1], getReference);
        }
    }
    /// <summary>
    /// Splits the formatted score so the tens digit is drawn on its own with a "0" after it. For a
    /// formatted string "12340", dotPlace is 5 and dropping the last character gives "1234".
    /// tensDigit becomes "40", and removing index 3 leaves "123", drawn right-aligned at x+428 with
    /// "40" at x+500.
    /// </summary>
    public void drawMatchScore(int playerNumber, int x, int y, bool getReference) 
    {
        StringBuilder nameBuilder = new StringBuilder("P");
        nameBuilder.Append(playerNumber.ToString());
        game.display.baseTextChunky(nameBuilder.ToString(), game.TCMyellow, game.TCMblack, -5, 0f, 7, nameBuilder.ToString(), x, y, 0, "TCM_1", "center", 0f);
        nameBuilder.Append("_score");
        // A zero score is drawn as "00", as get_false_number reads it, so it has a tens digit to split off.
        long score = game.getPlayerScore(playerNumber);
        StringBuilder scoreBuilder = new StringBuilder(score == 0 ? "00" : game.convertScore(score));
        int dotPlace = scoreBuilder.Length;
        // The ones digit is not shown; the "0" appended to tensDigit takes its place.
        scoreBuilder.Remove(dotPlace-1, 1);
        StringBuilder tensDigit = new StringBuilder("");
        tensDigit.Append(scoreBuilder[dotPlace-2]);
        tensDigit.Append("0");  // making up for removed 0's
        playerNumbers.Add(tensDigit.ToString());
        scoreBuilder.Remove(dotPlace-2, 1);
        game.display.baseTextChunky(nameBuilder.ToString(), game.TCMyellow, game.TCMblack, -5, 0f, 7, scoreBuilder.ToString(), x + 428, y, 0, "TCM_1", "right", 0f);
        nameBuilder.Append("_digits");
        // Only this object is returned for blinking; for player 1 it is named "P1_score_digits".
        GameObject temp = game.display.baseTextChunky(nameBuilder.ToString(), game.TCMyellow, game.TCMblack, -5, 0f, 7, tensDigit.ToString(), x + 500, y, 5, "TCM_1", "right", 0f);
        if (getReference) {
            blinkTens.Add(temp);
        }
    }
    /// <summary>
    /// Acts only during a running match with the menu closed. On free play, or with at least one
    /// credit, the match is cut short; otherwise the press changes nothing.
    /// </summary>
    public bool evt_start_button_pressed() {
        if (!this.modeStarted) { return true; }
        if (game.menuActive) { return true; } //quick exit if in menu system
        if (game.coindropmode.freeplay) {
            game.machinemode.restarted_during_match = true;
            matchSkip();
        }
        else if (game.coindropmode.credits > 0) {
            game.machinemode.restarted_during_match = true;
            matchSkip();
        }
        return true;
    }
}
