/*
 * Drives the machine's attract cycle between games. evt_machine_state_3 clears the boot texts,
 * marks the machine ready and raises start_attract, whose handler goes ahead only once that flag
 * is set. evt_game_started stops the mode and cancels its voice timer. Each screen handler starts
 * a background video, lays out named text chunks from highscoreHandler data and refreshes the coin
 * display. The evt_attract_ variants repeat those layouts with other videos and trailing arguments
 * and add deadbar and apron light fades. Flipper handlers track held state while the mode runs,
 * and the diverter switch drives its coil directly.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Text;
using TMPro;

using KMParser = KeyMe.KeyMeParser;

public class myAttractMode : Mode 
{
    public pinballController game;
    public byte flash_count;
    public bool modeStarted;
    public bool rightIn, leftIn;
    public bool okToPlayVoice;
    public int checkWhich, checkTimer;
    /// <summary>
    /// Next entry for the mode top-score screens. Both variants share it, so each call carries on
    /// where the previous one stopped.
    /// </summary>
    int modeScoreIndex;
    /// <summary>
    /// Last valid mode index, fixed at construction from the count at that moment.
    /// </summary>
    int modeScoreTop;
    public int dialogChannel;
    /// <summary>
    /// Ten clip names that play_the_voice plays in passes.
    /// </summary>
    public List<string> attractvoice = new List<string>() { "attract_1", "attract_2", "attract_3", "attract_4", 
    "attract_5", "attract_6", "attract_7", "attract_8", "attract_9", "attract_10" };
    /// <summary>
    /// Position in attractvoice of the next clip; zero marks the start of a pass.
    /// </summary>
    public int attractvoice_index;

    public myAttractMode(pinballController game) : base(game, 1, "myattractmode", "system")
    {
        this.game = game;
        this.modeStarted = false;
        this.rightIn = false;
        this.leftIn = false;
        this.okToPlayVoice = true;
        // With no mode scores this is -1, and the wrap check in the mode screens then resets the
        // index to 0 after every step.
        this.modeScoreTop = highscoreHandler.getModeScoreCount() - 1;
        this.checkWhich = 0;
    }

    public void playAttractVoice() {
    }
    /// <summary>
    /// Closes the voice gate for 25 s through the attract_voice delay. The index walks 0 to Count-1
    /// and wraps, and Shuffle is called only when a pass begins at 0, so the order changes only at
    /// a pass boundary.
    /// </summary>
    public void play_the_voice() {
        this.okToPlayVoice = false;
        if (this.attractvoice_index == 0) {
            attractvoice.Shuffle();
        }
        audioHelper.playVoice_noduck(attractvoice[attractvoice_index], false, false);
        attractvoice_index++;
        if (attractvoice_index >= attractvoice.Count) {
            attractvoice_index = 0;
        }
        delaySystem.delay("attract_voice", this.Name, 25, () => {
            this.okToPlayVoice = true;
        });
    }
    /// <summary>
    /// Held flags change only while the mode runs. A press also needs the menu closed; a release
    /// does not.
    /// </summary>
    public bool sw_leftFlipper_active() {
        if (this.modeStarted && !game.menuActive) {
            if (this.okToPlayVoice) {
                playAttractVoice();
            }
            this.leftIn = true;
        }
        return true;
    }
    public bool sw_leftFlipper_inactive() {
        if (this.modeStarted) {
            this.leftIn = false;
        }
        return true;
    }
    public bool sw_rightFlipper_active() {
        if (this.modeStarted && !game.menuActive) {
            if (this.okToPlayVoice) {
                playAttractVoice();
            }
            this.rightIn = true;
        }
        return true;
    }
    public bool sw_rightFlipper_inactive() {
        if (this.modeStarted) {
            this.rightIn = false;
        }
        return true;
    }
    /// <summary>
    /// Cancelling the pending attract_voice delay keeps it from reopening the voice gate during
    /// play; evt_start_attract reopens it.
    /// </summary>
    public bool evt_game_started() {
        this.okToPlayVoice = false;
        this.modeStarted = false;
        delaySystem.cancel_delayed("attract_voice", this.Name);
        return true;
    }
    /// <summary>
    /// Without connected hardware this returns at once, so machine_ready stays unset and
    /// start_attract is not raised from here.
    /// </summary>
    public bool evt_machine_state_3() {
        if (!game.hardware_connected) {
            return true;
        }
        game.display.remove_text_by_name("boot_statusA");
        game.display.remove_text_by_name("boot_statusB");
        game.display.remove_text_by_name("boot_statusC");
        game.display.remove_text_by_name("boot_statusD");
        game.display.remove_text_by_name("boot_statusE");
        game.machine_ready = true;
        // Raised only after machine_ready is set, because evt_start_attract returns straight away
        // without it.
        game.callEvent("start_attract", 0, null);
        return true;
    }
    public bool evt_ball_starting() {
        // Cancels any pending delay named kill_coils under this mode.
        delaySystem.cancel_delayed("kill_coils", this.Name);
        return true;
    }
    public bool evt_start_attract() {
        if (!game.machine_ready) { return true; }
        game.display.Text("_______________Starting MYATTRACT MODE (TCM)");
		modeStarted = true;
        this.okToPlayVoice = true;
        // Unless a game update is running, all LEDs are set to zero twice, once with true and once
        // with false as the last argument.
        if (!game.machinemode.game_updating) {
            pinAPI.set_all_leds(0,0,0,true);
            pinAPI.set_all_leds(0,0,0, false);
        }
        return true;
    }
    /// <summary>
    /// The coil follows the switch: pulse(-1) when it closes, disable when it opens.
    /// </summary>
    public bool sw_diverter_inactive() {
        coilControl.coils["diverter"].disable();
        return true;
    }
    public bool sw_diverter_active() {
        coilControl.coils["diverter"].pulse(-1);
        return true;
    }


    public bool evt_last_scores_clear() {
        return true;
    }
    public bool evt_fangclub() {
        game.display.videoBase("fangclub");
        game.coindropmode.update_display();
        return true;
    }
    /// <summary>
    /// Rank 0 from highscoreHandler is shown as the champion, with the name and score centred below
    /// the title.
    /// </summary>
    public bool evt_grand_champion() {
        game.display.videoBase("attract_grand");
        game.display.baseTextChunkyAttract("grand_champ",game.TCMoffwhite,game.TCMblack,-5,0,14,"GRAND CHAMPION","center",640,160,0,0.5,6.5);
        (string name, long score) = highscoreHandler.getScore(0);
        // An empty name, or one made of one to three spaces, is replaced by a fixed default name.
        if (name == " " || name == "  " || name == "   " || name == "") { name = "DALTON"; }
        game.display.baseTextChunkyAttract("grand_champ_left",game.TCMoffwhite,game.TCMblack,-5,0,20,name,"center",640,340,0,0.5,6.5);
        // "#,##0" gives group separators and no decimals, e.g. 1234567 as "1,234,567" under an
        // English culture.
        game.display.baseTextChunkyAttract("grand_champ_right",game.TCMoffwhite,game.TCMblack,-5,0,14,Convert.ToDecimal(score).ToString("#,##0"),"center",640,530,0,0.5,6.5);
        game.coindropmode.update_display();
        return true;
    }
    /// <summary>
    /// Ranks 1 to 5 fill rows at y = 160 + i*80, so 240 through 560. Labels follow i (1ST to 5TH)
    /// while element names use i+1, so rank 1's label is "_last_place2".
    /// </summary>
    public bool evt_top5_scores() {
        game.display.videoBase("attract_top5");
        game.display.baseTextChunkyAttract("_top5_score",game.TCMoffwhite,game.TCMblack,-5,0,14,"TOP SCORES","center",640,105,0,0.5,8.5);
        for (int i=1; i<6; i++) {
            (string name, long score) = highscoreHandler.getScore(i);
            int place = i + 1;
            StringBuilder placeBuilder = new StringBuilder("_last_place");
            placeBuilder.Append(place.ToString());
            StringBuilder playerBuilder = new StringBuilder("_last_player");
            playerBuilder.Append(place.ToString());
            StringBuilder scoreBuilder = new StringBuilder("_last_p_score");
            scoreBuilder.Append(place.ToString());
            StringBuilder placeText = new StringBuilder("");
            switch (i) {
                case 1: placeText.Append("1ST"); break;
                case 2: placeText.Append("2ND"); break;
                case 3: placeText.Append("3RD"); break;
                case 4: placeText.Append("4TH"); break;
                case 5: placeText.Append("5TH"); break;
            }
            game.display.baseTextChunkyAttract(placeBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,7,placeText.ToString(),"right",190,160+(i*80),0,0.5,8.5);
            game.display.baseTextChunkyAttract(playerBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,7,name,"left",230,160+(i*80),0,0.5,8.5);
            game.display.baseTextChunkyAttract(scoreBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,7,Convert.ToDecimal(score).ToString("#,##0"),"right",1200,160+(i*80),0,0.5,8.5);
        }
        game.coindropmode.update_display();
        return true;
    }
    /// <summary>
    /// Shows three mode entries per call, headers at y 85, 265 and 445 with the player row 80 below
    /// each. The index moves three per call and wraps after modeScoreTop; with five mode scores,
    /// successive calls show 0,1,2 then 3,4,0 then 1,2,3.
    /// </summary>
    public bool evt_mode_top_scores() {
        game.display.videoBase("attract_top5");
        int offset = 85;
        for (int i=0; i<3; i++) {
            (string modeName, string playerName, long score) = highscoreHandler.getModeNamePlayerAndScore(modeScoreIndex);
            // Element names include the mode name, so the three entries get separate elements.
            game.display.baseTextChunkyAttract("modeText" + modeName,game.TCMoffwhite,game.TCMblack,-5,0,7,"TOP " + modeName,"center",640,offset,0,0.5,1999);
            game.display.baseTextChunkyAttract("modePlayer" + modeName,game.TCMoffwhite,game.TCMblack,-5,0,7,playerName,"left",80,offset+80,0,0.5,1999);
            game.display.baseTextChunkyAttract("modeScore" + modeName,game.TCMoffwhite,game.TCMblack,-5,0,7,game.convertScore(score),"right",1200,offset+80,0,0.5,1999);
            offset += 180;
            modeScoreIndex++;
            if (modeScoreIndex > modeScoreTop) {
                modeScoreIndex = 0;
            }
        }
        game.coindropmode.update_display();
        return true;
    }
    /// <summary>
    /// Only scores above zero are drawn. Rows keep their index at y = 260 + i*100, so a zero score
    /// leaves a gap instead of moving later rows up.
    /// </summary>
    public bool evt_last_scores_short() {
        game.display.videoBase("attract_lastgame_short");
        game.display.baseTextChunkyAttract("_last_scores",game.TCMoffwhite,game.TCMblack,-5,0,14,"LAST GAME","center",640,105,0,0.5,6.5);
        // Each drawn row is labelled "PLAYER n" with n = i+1, and its element names carry the same
        // n.
        for (int i=0; i<highscoreHandler.last_scores.Count; i++) {
            if (highscoreHandler.last_scores[i] > 0) {
                int place = i + 1;
                StringBuilder playerBuilder = new StringBuilder("_last_player");
                playerBuilder.Append(place.ToString());
                StringBuilder scoreBuilder = new StringBuilder("_last_p_score");
                scoreBuilder.Append(place.ToString());
                StringBuilder playerText = new StringBuilder("PLAYER ");
                playerText.Append(place.ToString());

                game.display.baseTextChunkyAttract(playerBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,8,playerText.ToString(),"left",120,260+(i*100),0,0.5,6.5);
                game.display.baseTextChunkyAttract(scoreBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,8,Convert.ToDecimal(highscoreHandler.last_scores[i]).ToString("#,##0"),"right",1200,260+(i*100),0,0.5,6.5);
            }
        }
        game.coindropmode.update_display();
        return true;
    }
    /// <summary>
    /// Same layout as the short version with its own video and 14.5 in place of 6.5 as the last
    /// argument.
    /// </summary>
    public bool evt_last_scores_long() {
        game.display.videoBase("attract_lastgame_long");
        game.display.baseTextChunkyAttract("_last_scores",game.TCMoffwhite,game.TCMblack,-5,0,14,"LAST GAME","center",640,105,0,0.5,14.5);
        for (int i=0; i<highscoreHandler.last_scores.Count; i++) {
            if (highscoreHandler.last_scores[i] > 0) {
                int place = i + 1;
                StringBuilder playerBuilder = new StringBuilder("_last_player");
                playerBuilder.Append(place.ToString());
                StringBuilder scoreBuilder = new StringBuilder("_last_p_score");
                scoreBuilder.Append(place.ToString());
                StringBuilder playerText = new StringBuilder("PLAYER ");
                playerText.Append(place.ToString());
                game.display.baseTextChunkyAttract(playerBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,8,playerText.ToString(),"left",120,260+(i*100),0,0.5,14.5);
                game.display.baseTextChunkyAttract(scoreBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,8,Convert.ToDecimal(highscoreHandler.last_scores[i]).ToString("#,##0"),"right",1200,260+(i*100),0,0.5,14.5);
            }
        }
        game.coindropmode.update_display();
        return true;
    }
    public bool evt_attract_fangclub() {
        game.display.videoBase("fangclub");
        game.coindropmode.update_display();
        lights.deadbarFadeBetweenCross(game.arrowBlue, game.arrowGreen, 0.5);
        lights.apronFadeBetween(game.arrowGreen, game.arrowBlue, 0.5);
        return true;
    }
    /// <summary>
    /// Same champion screen as evt_grand_champion with another video and 0 and 1999 as the last two
    /// arguments, plus black-gray fades on the deadbar and apron.
    /// </summary>
    public bool evt_attract_grand_champion() {
        game.display.videoBase("attract_swing");
        game.display.baseTextChunkyAttract("grand_champ",game.TCMoffwhite,game.TCMblack,-5,0,14,"GRAND CHAMPION","center",640,160,0,0,1999);
        (string name, long score) = highscoreHandler.getScore(0);
        if (name == " " || name == "  " || name == "   " || name == "") { name = "DALTON"; }
        game.display.baseTextChunkyAttract("grand_champ_left",game.TCMoffwhite,game.TCMblack,-5,0,20,name,"center",640,340,0,0,1999);
        game.display.baseTextChunkyAttract("grand_champ_right",game.TCMoffwhite,game.TCMblack,-5,0,14,Convert.ToDecimal(score).ToString("#,##0"),"center",640,530,0,0,1999);
        game.coindropmode.update_display();
        lights.deadbarFadeBetween(game.arrowBlack, game.arrowGray, 1);
        lights.apronFadeBetween(game.arrowGray, game.arrowBlack, 1);
        return true;
    }
    /// <summary>
    /// Repeats evt_top5_scores, including the i+1 element names, and adds yellow-black light fades.
    /// </summary>
    public bool evt_attract_top5_scores() {
        game.display.videoBase("attract_roadkill");
        game.display.baseTextChunkyAttract("_top5_score",game.TCMoffwhite,game.TCMblack,-5,0,14,"TOP SCORES","center",640,105,0,0,1999);
        for (int i=1; i<6; i++) {
            (string name, long score) = highscoreHandler.getScore(i);
            int place = i + 1;
            
            StringBuilder placeBuilder = new StringBuilder("_last_place");
            placeBuilder.Append(place.ToString());
            StringBuilder playerBuilder = new StringBuilder("_last_player");
            playerBuilder.Append(place.ToString());
            StringBuilder scoreBuilder = new StringBuilder("_last_p_score");
            scoreBuilder.Append(place.ToString());
            StringBuilder placeText = new StringBuilder("");
            switch (i) {
                case 1: placeText.Append("1ST"); break;
                case 2: placeText.Append("2ND"); break;
                case 3: placeText.Append("3RD"); break;
                case 4: placeText.Append("4TH"); break;
                case 5: placeText.Append("5TH"); break;
            }
            game.display.baseTextChunkyAttract(placeBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,7,placeText.ToString(),"right",190,160+(i*80),0,0,1999);
            game.display.baseTextChunkyAttract(playerBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,7,name,"left",230,160+(i*80),0,0,1999);
            game.display.baseTextChunkyAttract(scoreBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,7,Convert.ToDecimal(score).ToString("#,##0"),"right",1200,160+(i*80),0,0,1999);
        }
        game.coindropmode.update_display();
        lights.deadbarFadeBetween(game.arrowYellow, game.arrowBlack, 1);
        lights.apronFadeBetween(game.arrowBlack, game.arrowYellow, 1);

        return true;
    }
    /// <summary>
    /// Shares modeScoreIndex with evt_mode_top_scores, so using both screens still steps through
    /// the modes as one sequence.
    /// </summary>
    public bool evt_attract_mode_top_scores() {
        game.display.videoBase("attract_ford");
        int offset = 85;
        for (int i=0; i<3; i++) {
            (string modeName, string playerName, long score) = highscoreHandler.getModeNamePlayerAndScore(modeScoreIndex);
            game.display.baseTextChunkyAttract("modeText" + modeName,game.TCMoffwhite,game.TCMblack,-5,0,7,"TOP " + modeName,"center",640,offset,0,0,1999);
            game.display.baseTextChunkyAttract("modePlayer" + modeName,game.TCMoffwhite,game.TCMblack,-5,0,7,playerName,"left",80,offset+80,0,0,1999);
            game.display.baseTextChunkyAttract("modeScore" + modeName,game.TCMoffwhite,game.TCMblack,-5,0,7,game.convertScore(score),"right",1200,offset+80,0,0,1999);
            offset += 180;
            modeScoreIndex++;
            if (modeScoreIndex > modeScoreTop) {
                modeScoreIndex = 0;
            }
        }
        game.coindropmode.update_display();
        lights.deadbarFadeBetween(game.arrowGreen, game.arrowTeal, 0.5);
        lights.apronFadeBetween(game.arrowTeal, game.arrowGreen, 0.75);
        return true;
    }
    /// <summary>
    /// Differs from the long attract variant only in video and fade duration, 1 here and 2 there.
    /// </summary>
    public bool evt_attract_last_scores_short() {
        game.display.videoBase("attract_lastgame_short");
        game.display.baseTextChunkyAttract("_last_scores",game.TCMoffwhite,game.TCMblack,-5,0,14,"LAST GAME","center",640,105,0,0,1999);
        for (int i=0; i<highscoreHandler.last_scores.Count; i++) {
            if (highscoreHandler.last_scores[i] > 0) {
                int place = i + 1;
                StringBuilder playerBuilder = new StringBuilder("_last_player");
                playerBuilder.Append(place.ToString());
                StringBuilder scoreBuilder = new StringBuilder("_last_p_score");
                scoreBuilder.Append(place.ToString());
                StringBuilder playerText = new StringBuilder("PLAYER ");
                playerText.Append(place.ToString());
                game.display.baseTextChunkyAttract(playerBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,8,playerText.ToString(),"left",120,260+(i*100),0,0,1999);
                game.display.baseTextChunkyAttract(scoreBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,8,Convert.ToDecimal(highscoreHandler.last_scores[i]).ToString("#,##0"),"right",1200,260+(i*100),0,0,1999);
            }
        }
        game.coindropmode.update_display();
        lights.deadbarFadeBetween(game.arrowGreen, game.arrowVeryDarkGreen, 1);
        lights.apronFadeBetween(game.arrowVeryDarkGreen, game.arrowGreen, 1);
        return true;
    }
    public bool evt_attract_last_scores_long() {
        game.display.videoBase("attract_lastgame_long");
        game.display.baseTextChunkyAttract("_last_scores",game.TCMoffwhite,game.TCMblack,-5,0,14,"LAST GAME","center",640,105,0,0,1999);
        for (int i=0; i<highscoreHandler.last_scores.Count; i++) {
            if (highscoreHandler.last_scores[i] > 0) {
                int place = i + 1;
                StringBuilder playerBuilder = new StringBuilder("_last_player");
                playerBuilder.Append(place.ToString());
                StringBuilder scoreBuilder = new StringBuilder("_last_p_score");
                scoreBuilder.Append(place.ToString());
                StringBuilder playerText = new StringBuilder("PLAYER ");
                playerText.Append(place.ToString());
                game.display.baseTextChunkyAttract(playerBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,8,playerText.ToString(),"left",120,260+(i*100),0,0,1999);
                game.display.baseTextChunkyAttract(scoreBuilder.ToString(),game.TCMoffwhite,game.TCMblack,-5,0,8,Convert.ToDecimal(highscoreHandler.last_scores[i]).ToString("#,##0"),"right",1200,260+(i*100),0,0,1999);
            }
        }
        game.coindropmode.update_display();
        lights.deadbarFadeBetween(game.arrowGreen, game.arrowVeryDarkGreen, 2);
        lights.apronFadeBetween(game.arrowVeryDarkGreen, game.arrowGreen, 2);
        return true;
    }

    public bool evt_byte_read_error() {
        return true;
    }
    /// <summary>
    /// Sends the received text to game.Debug after a fixed prefix.
    /// </summary>
    public bool evt_error_msg(string s) {
        StringBuilder textBuilder = new StringBuilder("pinotar_error_msg_received__");
        textBuilder.Append(s);
        game.Debug(textBuilder.ToString());
        return true;
    }
}
