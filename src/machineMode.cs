/*
 * Runs machine-level control for the pinball game: service buttons (volume, start, back, menu),
 * the boot count that gates play, and the event chain that carries a game from start to reset. A
 * start press charges a credit in coin mode, then checkStartConditions and startGameUp fire timed
 * game_starting, add_player, setup_trough and ball_starting events. A drain fires ball_ending and
 * ball_ending_EOB, and evt_ball_ended then picks an extra ball, the next ball, a bonus ball or
 * game_ending. game_ending leads through high score and match to game_ended, which saves data and
 * resets. Hold gestures rely on named delaySystem timers that the matching release handler
 * cancels, with the startheld and backHeld flags shared between them.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

// Mode for doing anything core machine operations
// Handles game state switches, modes, and ball searches
public class machineMode : Mode
{
    /// <summary>
    /// Controller that every handler reads and changes: switches, trough, display, players,
    /// settings and audits.
    /// </summary>
    public pinballController game;
    public double t0 = -1;
    public double time_const = 0.033;
    public bool startheld;
    /// <summary>
    /// Switch name passed to getSwitchState; a reading of 1 is treated as a ball sitting in the
    /// shooter lane.
    /// </summary>
    public string shooterswitch;
    public double last_time;
    public double next_time;
    public bool restarted_during_match = false;
    /// <summary>
    /// Set by machine_update_starting; while true, the start button and the start-hold check return
    /// at once.
    /// </summary>
    public bool game_updating;
    /// <summary>
    /// Cleared at the end of each ball and again in game_ended.
    /// </summary>
    public bool tilted = false;
    /// <summary>
    /// Number of evt_machine_ready calls needed before boot is complete; the start button is
    /// ignored until machine_boot_state equals this value.
    /// </summary>
    public int machine_boot_target = 3;
    public int machine_boot_state = 0;
    public bool gameActive = false; // IF THE GAME IS ACTIVE
    /// <summary>
    /// While true, evt_ball_ended hands control to bonusBallEnded instead of the normal player and
    /// ball advance.
    /// </summary>
    public bool bonusBallActive;
    public int random_number = 0;
    public bool out_of_menu = false;
    /// <summary>
    /// Holds the volume as it was just before the most recent volume button step.
    /// </summary>
    private int lastVolume;
    public bool delete_once = false;
    /// <summary>
    /// Set when a ball drains; while true, the start button no longer adds players.
    /// </summary>
    public bool playerAddSuppress;
    /// <summary>
    /// True when no game is running; set false when a game starts and true on every path that ends
    /// one.
    /// </summary>
    public bool gameended = true;
    /// <summary>
    /// Separate from gameended: cleared in evt_game_starting and set only in evt_game_ending.
    /// </summary>
    public bool gameEnded;
    /// <summary>
    /// True between a back button press and its release; backHoldCheck reads it to tell a 3 second
    /// hold from a tap.
    /// </summary>
    private bool backHeld;

    /// <summary>
    /// Registers with the base Mode as machineMode in the system group and keeps the shooter switch
    /// name for later lane checks.
    /// </summary>
    public machineMode(pinballController game, string shooterSwitch)
        : base(game, 99999, "machineMode", "system")
    {
        this.game = game;
        this.shooterswitch = shooterSwitch;
        tilted = false;
        machine_boot_state = 0;
        random_number = 0;
    }

    /// <summary>
    /// Ball number assigned in evt_game_started; with 1, every game begins on the first ball.
    /// </summary>
    private int startingBallNumberForTests = 1;

    // switch handlers
    public bool sw_volumeDown_active()
    {
        // While the menu is open, the volume buttons only log a message and leave the volume
        // unchanged.
        if (game.menuActive == true)
        {
            game.display.Text("VOLUME- SUPPRESS");
            return true;
        }
        // The setting object is the source of truth: it is stepped first, then copied into
        // game.volume and applied to the audio output.
        lastVolume = game.AV_settings.main_volume.value;
        game.AV_settings.main_volume.dec();
        game.volume = game.AV_settings.main_volume.value;
        game.setVolume(game.volume);
        // Saving is delayed 3 seconds, and both volume handlers use the same key volumePauseA.
        delaySystem.delay("volumePauseA", Name, 3.0, delegate () { saveVolume(); });

        // Outside a game, a short music clip plays so the new level can be heard, and it begins
        // fading out after 0.2 seconds.
        if (game.gameStarted == false)
        {
            audioHelper.playMusicChannel("windyDoom", 0.25f, 1);
            delaySystem.delay("vDownFade", Name, 0.2, delegate ()
            {
                audioHelper.fadeMusicChannelOut(2.0f);
            });
        }

        draw_volume();
        return true;
    }

    /// <summary>
    /// Mirror of the volume-down handler, stepping the setting up instead of down.
    /// </summary>
    public bool sw_volumeUp_active()
    {
        if (game.menuActive == true)
        {
            game.display.Text("VOLUME+ SUPPRESS");
            return true;
        }
        lastVolume = game.AV_settings.main_volume.value;
        game.AV_settings.main_volume.inc();
        game.volume = game.AV_settings.main_volume.value;
        game.setVolume(game.volume);
        delaySystem.delay("volumePauseA", Name, 3.0, delegate () { saveVolume(); });

        if (game.gameStarted == false)
        {
            audioHelper.playMusicChannel("windyDoom", 0.25f, 1);
            delaySystem.delay("vUpFade", Name, 0.2, delegate ()
            {
                audioHelper.fadeMusicChannelOut(2.0f);
            });
        }

        draw_volume();
        return true;
    }

    public void saveVolume()
    {
        // Persists the whole AV settings group, not only the volume, under game_settings.
        game.AV_settings.Save("", "game_settings");
    }

    /// <summary>
    /// Shows the level out of 20 on the info panel, so a value of 7 reads "VOLUME: 7/20". Earlier
    /// splashes are cleared first so only one panel is visible, and the panel clears itself after 2
    /// seconds.
    /// </summary>
    private void draw_volume()
    {
        game.coindropmode.clearInfoSplashes();
        StringBuilder sb = new StringBuilder("VOLUME: ");
        sb.Append(game.volume.ToString());
        sb.Append("/20");
        game.display.baseTextChunkyCredits("volume_level", 14, sb.ToString(), 640, 340, 0);
        game.display.baseImage("info_slice", "volume_info_slice", 640, 340, -50);
        delaySystem.delay("remove_volume_info", Name, 2.0, delegate ()
        {
            game.coindropmode.clearInfoSplashes();
        });
    }

    /// <summary>
    /// Shows any message on the same named text and image used by the volume panel, so it replaces
    /// a volume display. It is cleared after 2 seconds through the same remove_volume_info key.
    /// </summary>
    public void infoSlice(string message, double time)
    {
        game.coindropmode.clearInfoSplashes();
        game.display.baseTextChunkyCredits("volume_level", 14, message, 640, 340, 0);
        game.display.baseImage("info_slice", "volume_info_slice", 640, 340, -50);
        delaySystem.delay("remove_volume_info", Name, 2.0, delegate ()
        {
            game.coindropmode.clearInfoSplashes();
        });
    }

    /// <summary>
    /// Removes the panel's two named items directly instead of calling clearInfoSplashes.
    /// </summary>
    public void clearVolumeInfo()
    {
        game.display.remove_chunky_text_by_name("volume_level");
        game.display.remove_image_by_name("volume_info_slice");
    }

    public bool sw_shooter_active()
    {
        return true;
    }

    //
    // startButton button: 
    //  * Insert coin (if coin overide is disabled)
    //  * Add player to game (when game is started)
    //  * Start game (when credits are present)
    public bool sw_startButton_active()
    {
        // Guards run in order: update in progress, boot not finished, boot ball search running,
        // menu open. Any one of them swallows the press.
        if (game_updating)
        {
            return true;
        }
        if (machine_boot_state != machine_boot_target)
        {
            return true;
        }
        if (game.myballsearch.bootSearchActive == true)
        {
            return true;
        }
        if (game.menuActive == true)
        {
            return true;
        }

        // Check for hold to restart game - handled in low state
        if (game.gameStarted == true)
        {
            if (game.coindropmode.freeplay == true)
            {
                startheld = true;
                delaySystem.delay("check_for_hold", Name, 5.0, delegate () { check_for_start_hold(); });
            }
        }

        // NO MONEY BRO
        if (game.coindropmode.freeplay == false)
        {
            // In coin mode with no credits, the message appears only outside a game, and the press
            // is ignored either way.
            if (game.coindropmode.credits == 0)
            {
                if (game.gameStarted == false)
                {
                    game.coindropmode.noMoneyNoStartBuddy();
                }
                return true;
            }
        }

        // Game started
        if (Game.gameStarted == true)
        {
            // Player is on ball 1.
            if (Game.ball == 1)
            {
                // No more than four players
                if (game.players.Count == 4)
                {
                    return true;
                }
                // Becomes true at the first drain, so players can be added only before ball 1
                // drains.
                if (playerAddSuppress)
                {
                    return true;
                }
                // Each added player costs one credit in coin mode.
                if (game.coindropmode.freeplay == false)
                {
                    game.coindropmode.credits--;
                }
                game.coindropmode.pulseCount = 0;
                game.coindropmode.clearInfoSplashes();
                gameended = false;
                gameActive = true;
                // The splash number is the new player's position; with 2 players it plays
                // playerAdd_3.
                game.display.videoSplash("playerAdd_"+ (Game.players.Count + 1), 100, 0.0);
                audioHelper.playSFX("player_added", volume: 0.75f);
                // The player is added 0.5 seconds later, while the splash is showing.
                delaySystem.delay("addPlayerUnderSplash", "blah", 0.5, delegate () { evt_add_player(); });
                return true;
            }
            return true;
        }

        // A game starts only with every ball in the trough, or one short when
        // allowGameStartWith1BallMissing is set; with 4 balls, that means 3 in the trough.
        if (game.trough.countTroughBalls() == game.num_balls_total)
        {
            // Cleared before a full-trough start; the one-ball-missing path leaves returnBalls as
            // it is.
            game.ballsearch.returnBalls = false;
            checkStartConditions();
            return true;
        }
        else if (game.allowGameStartWith1BallMissing == true && game.trough.countTroughBalls() == game.num_balls_total - 1)
        {
            checkStartConditions();
            return true;
        }
        else
        {
            // With too few balls in the trough, no credit is charged and balls_missing handles the
            // shortfall.
            game.balls_missing();
        }
        return true;
    }

    /// <summary>
    /// Does no checking of its own: callers have already checked the trough. It charges one credit
    /// in coin mode, opens the game log and shows the player 1 splash. It hands off to startGameUp
    /// 0.2 seconds later, so ball_starting fires about 0.6 seconds after the press.
    /// </summary>
    public bool checkStartConditions()
    {
        if (game.coindropmode.freeplay == false)
        {
            game.coindropmode.credits--;
        }
        audioHelper.stopVoice();
        // Reset all game rules and stats such as this ball 1
        game.gameLogStart();
        game.coindropmode.pulseCount = 0;
        game.coindropmode.clearInfoSplashes();
        gameended = false;
        gameActive = true;
        audioHelper.playSFX("flash");
        game.display.videoSplash("playerAdd_1", 100, 0.0);
        delaySystem.delay("gameStartTransistion1", Name, 0.2, delegate () { startGameUp(); });
        return true;
    }

    /// <summary>
    /// Shared by a normal start and restartGame. game_starting, add_player and setup_trough fire
    /// together in that order after 0.2 seconds, and ball_starting follows after 0.4 seconds.
    /// </summary>
    public bool startGameUp()
    {
        gameended = false;
        gameActive = true;
        game.coindropmode.init_game();
        delaySystem.delay("gameStartTransistion2", Name, 0.2, delegate () { Game.callEvent("game_starting");
            Game.callEvent("add_player"); Game.callEvent("setup_trough"); });
        delaySystem.delay("gameStartTransistion3", Name, 0.4, delegate () { Game.callEvent("ball_starting");
            // The integer form of Random.Range excludes the upper bound, so this picks 0 or 1 and
            // each voice set is chosen about half the time.
            if (UnityEngine.Random.Range(0, 2) == 0)
                audioHelper.speechRange("game_started_", numOfSamples: 7, interrupt: true, nowait: true);
            else
                audioHelper.speechRange("game_started_h_", numOfSamples: 6, interrupt: true, nowait: true);
        });
        return true;
        
    }

    /// <summary>
    /// A release before the 5 second check fires cancels the pending hold action.
    /// </summary>
    public bool sw_startButton_inactive()
    {
        // Cancel putting the game in attract mode
        if (startheld)
        {
            startheld = false;
            delaySystem.cancel_delayed("check_for_hold", Name);
        }
        return true;
    }

    /// <summary>
    /// Runs after the start button has been held 5 seconds. It acts only while a ball sits in the
    /// shooter lane and the skill shot is active, before the ball is plunged.
    /// </summary>
    public void check_for_start_hold()
    {
        if (game_updating)
        {
            return;
        }
        // Stop game
        if (startheld)
        {
            if (game.getSwitchState(shooterswitch) == 1)
            {
                if (game.bbqMode.skillShotActive)
                {
                    // Kill game
                    if (game.getSwitchState("leftFlipper") == 1)
                    {
                        game.trough.activeBalls = 0;
                        gameended = true;
                        gameActive = false;
                        bonusBallActive = false;
                        game.trough.clearAllReplacementBalls();
                        game.bbqMode.endSkillShotManual();
                        game_ended(true);
                        return;
                    }

                    // You cant remove a player during the match
                    if (Game.ball > 1)
                    {
                        restartGame();
                        return;
                    }

                    // Remove player
                    if (Game.ball == 1)
                    {
                        int current_player = game.getCurrentPlayer();
                        // A return of 0 means no player was removed, and nothing else happens.
                        int player = game.removePlayer();
                        if (player == 0)
                        {
                            return;
                        }
                        // Removing the player who is currently up cannot continue that turn, so
                        // the game restarts.
                        if (player == current_player)
                        {
                            // Kill game
                            restartGame();
                            return;
                        }

                        audioHelper.playSFX("wrong_path");
                        // startheld is still true, so the check is re-armed, and every further 5
                        // seconds of holding removes another player.
                        delaySystem.delay("check_for_hold", Name, 5.0, delegate () { check_for_start_hold(); });
                        game.basegamemode.evt_update_display();
                        playerRemoveInfo(player);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Resets without returning to attract and goes straight to startGameUp after 0.2 seconds. It
    /// skips checkStartConditions, so no credit is charged and the game log is not reopened.
    /// </summary>
    public void restartGame()
    {
        game.display.Text("-----RESTARTING GAME----------------------------------");
        audioHelper.speechRange("restart_", 3);
        startheld = false;
        game.reset(false);
        game.coindropmode.clearInfoSplashes();
        game.display.baseTextChunkyCredits("volume_level", 12, "GAME RESTARTED", 640, 340, 0);
        game.display.baseImage("info_slice", "volume_info_slice", 640, 340, -50);
        delaySystem.delay("remove_player_info", Name, 2.0, delegate () { game.coindropmode.clearInfoSplashes(); });
        game.display.videoSplash("playerAdd_1", 100, 0.0);
        // Marks the lane as loaded before the new game starts, because a ball is already sitting
        // there when the restart hold fires.
        game.bbqMode.shooterIsLoaded = true;
        delaySystem.delay("gameStartTransistion1", Name, 0.2, delegate () { startGameUp(); });
    }

    /// <summary>
    /// Shows which player was removed on the shared info panel; 3 gives "PLAYER 3 REMOVED".
    /// </summary>
    private void playerRemoveInfo(int whichRemoved)
    {
        game.coindropmode.clearInfoSplashes();
        StringBuilder sb = new StringBuilder("PLAYER ");
        sb.Append(whichRemoved.ToString());
        sb.Append(" REMOVED");
        game.display.baseTextChunkyCredits("volume_level", 12, sb.ToString(), 640, 340, 0);
        game.display.baseImage("info_slice", "volume_info_slice", 640, 340, -50);
        delaySystem.delay("remove_player_info", Name, 2.0, delegate () { game.coindropmode.clearInfoSplashes(); });
    }

    // Start the update!
    public void machine_update_starting()
    {
        // Starts the update first, then sets the flag that blocks start button handling.
        game.updatemode.machine_start_update();
        game_updating = true;
    }

    // State 1 Setup the devices attached to the machine
    //
    //  Here we subscribe and then unsubscribe to switch events as
    //  needed.  This allows us to go from start up in any mode
    //  we like.  The reason we want to go to various modes on
    //  start up is because:
    //
    //  #1 the machine uses the buttons a lot for its start up
    //     and configuration menus
    //  #2 the numlock key needs to be manipulated in a very
    //     precise way and then left on.
    //
    public bool evt_machine_ready()
    {
        game.setVolume(game.volume);
        machine_boot_state += 1;

        if (machine_boot_state == machine_boot_target)
        {
            // Setup sw_ cfg_ a_ devices
            game.myballsearch.bootSearchStart();
            game.callEvent("machine_state_3");
            pinAPI.set_all_leds(0, 0, 0);
            pinAPI.set_all_leds(0, 0, 0, false);
            return true;
        }
        // Do something else
        else
        {
            return true;
        }
    }

    public bool sw_backButton_active()
    {
        // Holding volumeUp while pressing back toggles the log window, and holding back for 3
        // seconds toggles debug mode through backHoldCheck.
        backHeld = true;
        if(game.getSwitchState("volumeUp") == 1)
        {
            game.logScript.toggleLogWindow();
        }
        delaySystem.delay("backHoldCheck", Name, 3.0, delegate () { backHoldCheck(); });
        return true;
    }
    /// <summary>
    /// A release before 3 seconds cancels the debug toggle.
    /// </summary>
    public bool sw_backButton_inactive()
    {
        if (backHeld)
        {
            backHeld = false;
            delaySystem.cancel_delayed("backHoldCheck", Name);
        }
        return true;
    }

    // Switch event, if menu is already on, exit it
    public bool sw_menuButton_active()
    {
        // Opens the menu only when it is closed; a press while it is open does nothing here.
        if (game.menuActive == false)
        {
            game.display.murderOverlays();
            // A running game is torn down before the menu opens: balls, modes, audio, displays,
            // coils, LEDs, servos and ball saves. It then ends through game_ended(false), so the
            // game does not return to attract.
            if (game.gameStarted)
            {
                game.trough.activeBalls = 0;
                gameended = true;
                gameActive = false;
                bonusBallActive = false;
                game.bbqMode.endSkillShotManual();
                game.killAllZeModes = true;
                audioHelper.stopVoice();
                audioHelper.stopAmbience();
                audioHelper.stopMusic();
                audioHelper.stopAllSFX();
                game.showTotalsMode.killAllAndReset();
                game.displaylist.clearDisplayList();
                coilControl.turnOffAllCoilsAndHolds();
                game.doorMode.leatherfaceSentryStop();
                game.logicMode.grinderDisable(true);
                lightShowManager.stop_all();
                pinAPI.set_all_leds(0, 0, 0);
                pinAPI.set_all_leds(0, 0, 0, false);
                // Disables servo channels 0 through 5.
                for (byte c = 0; c < 6; c++)
                {
                    pinAPI.disableServo(c);
                }
                game.gameStarted = false;
                game.ballsavemode.disableMBsave();
                game.ballsavemode.disable_save();
                game.trough.clearAllReplacementBalls();
                game_ended(false);
            }
            // Lighting is restored after any teardown so the cabinet is lit while the menu is up.
            game.logicMode.giBinaryControl(true);
            game.logicMode.apronGI(true);
            rgbMode.setAll("buttons", game.TCMwhite);
            rgbMode.setAll("topper", game.TCMwhite);
            rgbMode.setAll("speakers", game.TCMwhite);
            game.add_mode(new menuSystem(game, "menu_base"), true);
        }
        return true;
    }

    // Menu is gone
    public bool evt_menusystem_ended()
    {
        // Clears the menu flag before the reset to attract, so the start button guard stops
        // blocking.
        game.menuActive = false;
        // Tell the machine to go to the next mode
        game.reset(true);
        return true;
    }

    // By default the game ends when the last ball drains, but a plunger hold and
    // menu option will allow you to switch to the mini game mode which will
    // have different rules on how to end
    public bool evt_game_starting()
    {

        pinAPI.enable_48Vcoil();
        gameEnded = false;
        restarted_during_match = false;

        // Kickoff to game started
        game.display.Text("CHANGE STATE > Game starting");
        pinAPI.setCountStatus(true);
        Game.callEvent("game_started");
        return true;
    }
    
    // Another mode has ended, you can now start watching for
    // specific game play hooks
    public bool evt_game_started()
    {
        // Ball and player numbering begins here, so it must run before ball_starting uses them.
        game.display.Text("_____________________GAME_STARTED_____________________");
        Game.gameStarted = true;
        game.gameSwitchValid = true;
        // Start on ball number
        game.ball = startingBallNumberForTests;
        game.current_player_number = 1;
        game.gameJustEnded = false;
        return true;
    }

    // Add player
    public bool evt_add_player()
    {
        // A null result means no player was created, and player_added is then not announced.
        if (game.addPlayer() == null)
        {
            return true;
        }
        game.callEvent("player_added");
        return true;
    }

    public bool evt_ball_locked()
    {
        return true;
    }

    // Ball is starting (Catch anything at game start or simple after ball save has happened)
    public bool evt_ball_starting()
    {
        // Clears chaseBall for the new ball; evt_ball_ended turns a chaseBall still set into
        // stuckBall.
        game.trough.checkStuckRelease();
        game.chaseBall = false;
        Game.callEvent("ball_started");
        return true;
    }

    // Ball is starting (Under default rules, so cant
    // tell here if we are ball save starting or a new ball)
    public bool evt_ball_started()
    {
        // Open the shooter lane
        if (game.getSwitchState(shooterswitch) == 0)
        {
            game.trough.load_shooter_lane();
            game.trough.ballDrained = false;
        }
        return true;
    }

    public bool evt_skillshot_started()
    {
        return true;
    }

    // a mb has started
    public bool evt_mb_started()
    {
        return true;
    }

    public bool evt_single_ball()
    {
        return true;
    }

    // One ball remaining in play
    public bool evt_one_ball_remaining()
    {
        return true;
    }

    // Ball drained into trough
    public bool evt_ball_drained()
    {
        game.display.Text("-----------BALL DRAINED---------");
        playerAddSuppress = true;
        game.stopStopWatch();
        game.trough.canDrain = false;
        game.trough.ballDrained = true;
        game.ballsearch.disableSearch();
        game.trough.activeBalls = 0;
        game.callEvent("ball_ending");
        game.display.Text("============================= Ball ending CALLED");
        game.callEvent("ball_ending_EOB");
        return true;
    }

    // Create the end of ball events, in the event that we need to leave the game stack during the ball end stage
    public bool evt_ball_ending_EOB()
    {
        game.eobmode.endOfBall();
        return true;
    }

    /// <summary>
    /// Does nothing unless extra balls are enabled. Players are indexed by getCurrentPlayer() - 1,
    /// so player 2 uses index 1.
    /// </summary>
    public void lightExtraBall(bool standalone = false)
    {
        if (game.extra_balls_enabled)
        {
            // Only a standalone award adds the "EXTRA BALL IS LIT" panel to the next-lit queue.
            if (standalone)
            {
                StringBuilder eb_nextLitThumb = new StringBuilder("EB_is_lit_");
                if(UnityEngine.Random.Range(0, 1) == 0)
                    eb_nextLitThumb.Append("H_");
                game.showTotalsMode.addNextLit("EXTRA BALL", "IS LIT", "EB_thumb", eb_nextLitThumb.ToString(), 5);
            }
            game.game_audits.extra_balls_lit.which++;
            game.players[game.getCurrentPlayer() - 1].extra_ball_lit++;
            game.logicMode.update_lamps();
        }
    }

    /// <summary>
    /// Turns one lit extra ball into an earned one, lowering the lit count and raising extra_balls.
    /// The voice line plays 1 second after the sound effect.
    /// </summary>
    public void getExtraBall(bool doVideo = true)
    {
        if (doVideo)
        {
            game.display.videoSplash("extra_ball_collected");
        }
        game.game_audits.extra_balls_awarded.which++;
        audioHelper.playSFX("extra_ball_SFX");
        delaySystem.delay("extraBallzVoice", Name, 1.0, delegate () {
            audioHelper.speechRange("EB_get_H_", 2);
        });
        game.lightShows.extra_ball_ls.play(2, false, null);
        game.players[game.getCurrentPlayer() - 1].extra_ball_lit--;
        game.players[game.getCurrentPlayer() - 1].extra_balls++;
        game.logicMode.update_lamps();
        game.ballsavemode.update_lamps();
    }

    // Ball has ended! Did not drain...  Started to trigger
    // for balls in bonus ball mode that lock into the kicker.
    // The solution is to use "end of ball" which cannot th
    // called until all the balls have settled in the trough!
    public bool evt_ball_ended()
    {
        // Ball was tilted, created tilt above so we have until this point to reset the machine for the next ball
        if (tilted)
        {
            tilted = false;
        }
        if (bonusBallActive)
        {
            bonusBallEnded();
            return true;
        }
        // Check for extra ball
        if (game.players[game.getCurrentPlayer() - 1].extra_balls > 0)
        {
            game.display.Text("SHOOT AGAIN");
            game.players[game.getCurrentPlayer() - 1].extra_balls--;
            game.shootAgain();
            game.callEvent("ball_starting");
            return true;
        }
        // Set up for the next player
        else
        {
            game.display.Text("Cycling to next ball");
            Game.advancePlayer();
            // If its past the last ball its game over
            if (Game.ball > Game.balls_per_game)
            {
                // A value of -1 means no player has a bonus ball; any other value is the
                // zero-based index of the first one.
                int nextPlayerIndex = game.getBonusBallStatus();
                if (nextPlayerIndex > -1)
                {
                    bonusBallStarted(nextPlayerIndex);
                    return true;
                }

                gameended = true;
                gameActive = false;
                bonusBallActive = false;
                Game.callEvent("game_ending");
                return true;
            }
            // A ball still being chased when its turn ends is recorded as stuck.
            if(game.chaseBall == true)
            {
                game.chaseBall = false;
                game.stuckBall = true;
            }
            // OFF TO THE RACES, NOT LAST BALL!
            Game.callEvent("ball_starting");
            return true;
        }
    }

    /// <summary>
    /// Takes a zero-based index, so index 2 makes player 3 current. Only players 1 to 4 get an
    /// announcement.
    /// </summary>
    public void bonusBallStarted(int startingIndex)
    {
        bonusBallActive = true;
        game.current_player_number = startingIndex + 1;
        game.display.Text("BONUS BALL STARTED at player index " + startingIndex);
        switch (game.current_player_number)
        {
            case 1:
                audioHelper.speechRange("player_1_is_up_");
                break;
            case 2:
                audioHelper.speechRange("player_2_is_up_");
                break;
            case 3:
                audioHelper.speechRange("player_3_is_up_");
                break;
            case 4:
                audioHelper.speechRange("player_4_is_up_");
                break;
        }
        Game.callEvent("ball_starting");
    }

    public void bonusBallEnded() {
        // Polls once a second until the trough holds every ball not locked by hookLockMode. With 4
        // balls and 1 locked hook ball, it waits for 3.
        if (game.trough.countTroughBalls() < game.num_balls_total - game.hookLockMode.lockedHookBalls) {
            game.display.Text("BONUS BALL WAITING FOR ALL BALLS TO RETURN TO TROUGH");
            delaySystem.delay("bonusBallEnded", Name, 1.0, delegate () { bonusBallEnded(); });
            return;
        }
        game.display.Text("BONUS BALL ENDED");
        // A true result means another player is due a bonus ball; false ends the game.
        if(game.advancePlayerBonusBall())
        {
            game.display.Text("Next player " + game.current_player_number + " has BONUS BALL");
            switch (game.current_player_number)
            {
                case 1:
                    audioHelper.speechRange("player_1_is_up_");
                    break;
                case 2:
                    audioHelper.speechRange("player_2_is_up_");
                    break;
                case 3:
                    audioHelper.speechRange("player_3_is_up_");
                    break;
                case 4:
                    audioHelper.speechRange("player_4_is_up_");
                    break;
            }
            Game.callEvent("ball_starting");
            return;
        }
        gameended = true;
        gameActive = false;
        bonusBallActive = false;
        game.display.Text("BONUS BALLS ALL DONE, GAME OVER");
        Game.callEvent("game_ending");
    }

    // The machine is ending
    // The point of this mode is to relay
    // the information on if the players
    // earned another game so the machine can update the
    // amount of money the players have.
    public bool evt_game_ending()
    {
        game.display.Text("Machine Mode Game Ending");
        if(game.stuckBall == true)
        {
            game.errorLogger("Game ended with stuck ball");
        }
        pinAPI.setCountStatus(false);
        SwitchConfig.updateCounts();

        gameEnded = true;

        // Save machine audits
        game.game_audits.games_played.which += game.getPlayerCount();
        game.game_audits.total_seconds_played.which += game.secondsPerGame;
        // The totals are updated before the averages, which use integer division. For example,
        // 3000 seconds over 10 games gives 300.
        game.game_audits.average_game_length.value = (int)game.game_audits.total_seconds_played.value / (int)game.game_audits.games_played.value;
        game.game_audits.total_modes_started.which += game.modesStartedThisGame;
        game.game_audits.average_modes_started.value = (int)game.game_audits.total_modes_started.value / (int)game.game_audits.games_played.value;
        game.game_audits.total_modes_completed.which += game.modesCompletedThisGame;
        game.game_audits.average_modes_completed.value = (int)game.game_audits.total_modes_completed.value / (int)game.game_audits.games_played.value;
        // The hook multiball averages divide running totals that this method does not add to.
        game.game_audits.average_hook_multiballs_started.value = (int)game.game_audits.total_hook_multiballs_started.value / (int)game.game_audits.games_played.value;
        game.game_audits.average_hook_multiballs_completed.value = (int)game.game_audits.total_hook_multiballs_completed.value / (int)game.game_audits.games_played.value;
        game.highscoremode.start_highscore_mode();

        return true;
    }

    /// <summary>
    /// Mirrors the flag into the stuck_ball setting as 1 or 0. Passing saveIt writes the settings
    /// to disk and reloads them.
    /// </summary>
    public void setStuckBallState(bool state, bool saveIt = true)
    {
        game.display.Text("Stuck ball state set to: " + state.ToString());
        game.stuckBall = state;
        if (state)
        {
            game.gameplay_settings.stuck_ball.value = 1;
        }
        else
        {
            game.gameplay_settings.stuck_ball.value = 0;
        }
        if (saveIt)
        {
            game.gameplay_settings.Save("", "game_settings");
            game.updateSettings();
        }
    }

    /// <summary>
    /// The high score step is followed by the match sequence.
    /// </summary>
    public bool evt_highscore_ended()
    {
        Game.callEvent("match_started");
        return true;
    }

    public bool evt_match_ended()
    {
        game_ended(true);
        return true;
    }

    // Someone pressed the start button during
    // the end of game mode so now we de-initialize
    // and start a new game.
    public bool game_ended(bool resetToAttract)
    {
        game.display.Text("__GAME_ENDED__");
        game.slingmode.disable();
        game.flippermode.disable_flippers();
        pinAPI.disable_48Vcoil();
        // End-of-game data is saved while the trough and player state are still in place, before
        // reset.
        saveEndOfGameData();
        game.gameJustEnded = true;
        tilted = false;
        game.trough.reset_lock_count();
        // Do a hard reset if balls fall out of play
        game.trough.num_balls_in_play = 0;
        game.gameLogClose();
        game.reset(resetToAttract);

        return true;
    }

    public void saveEndOfGameData()
    {
        // Writes audits, switch data, the stuck ball state and timer data in turn.
        game.game_audits.Save("", "audits");
        SwitchConfig.SaveSwitchData();
        setStuckBallState(game.stuckBall, true);
        SwitchConfig.SaveTimerData();
        // On Linux, the shell sync command flushes the written files to storage.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            game.Bash("sync");
        }
    }

    public void backHoldCheck()
    {
        // Acts only if the back button is still down when the 3 second delay ends.
        if (backHeld)
        {
            game.debugmode.toggleDebug();
        }
    }
}
