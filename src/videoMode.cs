/*
 * Runs a timed side-scrolling minigame on a separate video camera while the ball is held in the
 * front scoop. The constructor reads time and miss limits from settings, finds scene objects and
 * after one second flies the camera in; when the move ends, startGame begins scrolling. From then
 * on mode_tick scrolls the background, and once dangers start it turns a time needle, spawns and
 * moves obstacles that the player jumps with the action button, and raises difficulty at fixed
 * tick intervals. Hits move a chasing figure closer; running out of misses ends in
 * endVideoModeFail and a full needle turn in endVideoModeWin. Both lead through delayed stages A,
 * B and C, which show the score, restore the main camera and, unless run as an attract test, add
 * the multiplied score and restore normal play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class videoMode : Mode
{
    private pinballController game;
    public bool modestarted;
    private GameObject videoModeCameraGO;
    private Vector3 startPos;
    private Vector3 currentPos;
    private Vector3 targetPos;
    private float lerpAmount;
    private float lerpPerFrame;
    public bool cameraMoving;
    private Material scrollerMat;
    private float scrollX;
    private float paperGearRotateYperFrame;
    private float obstacleXmovePerFrame;
    private bool scrolling;
    private mechPlayer face;
    private mechPlayer sally;
    private GameObject timeNeedle;
    private float needleRotYperFrame;
    private bool dangerStarted;
    private GameObject cabParent;
    private GameObject obstaclePF;
    private bool updateObstacleSpeed;
    private int nextObstacleSpawnTick;
    private int tickPointsPerSecond;
    private int tickCounter;
    private float faceMoveDelta;
    private float faceMovePerMiss;
    private int missIndex;
    private bool playerCaught;
    private int videoModeScore;
    private bool invincible;
    private int misses;
    private bool attractTest;
    private reel reelThousands;
    private reel reelHundreds;
    private reel reelTens;
    private reel reelOnes;
    /// <summary>
    /// The camera starts far back and low, then flies forward to cameraEnd over three seconds
    /// before play begins.
    /// </summary>
    private Vector3 cameraStart = new Vector3(0f, -3.5f, -75f);
    private Vector3 cameraEnd = new Vector3(0f, 0f, -17f);
    /// <summary>
    /// Seconds for the background to scroll one panel, a quarter of the texture; lowered in 0.5
    /// steps down to 2 as play gets harder.
    /// </summary>
    private float scrollSpeedSecondsPerPanel = 4f;
    private float scrollXperFrame = 0.01f;
    private List<GameObject> paperGears = new List<GameObject>();
    private Vector3 paperGearRotateY = new Vector3(0f, 0f, 0f);
    private Vector3 needleRotY = new Vector3(180f, 0f, 0f);
    /// <summary>
    /// Overwritten from settings; 30, 60 and 90 also choose tickCounterHarder, and any other value
    /// keeps 500.
    /// </summary>
    private double modeSeconds = 60;
    private List<obstacle> obstacles = new List<obstacle>();
    private int nextObstacleSpawnTickMin = 60;
    /// <summary>
    /// The width of the random range added to the minimum. The spawn gap is
    /// Random.Range(min, min + range), for example 60..109 ticks at the start.
    /// </summary>
    private int nextObstacleSpawnTickRange = 50;
    /// <summary>
    /// The chaser's x; each miss moves it toward faceXkill. With 3 allowed misses the step is (-2.4
    /// - -7.5) / 3 = 1.7.
    /// </summary>
    private float faceX = -7.5f;
    private float faceXkill = -2.4f;
    private List<GameObject> missLights = new List<GameObject>();
    private int pointsPerJump = 30;
    private int pointsPerSecond = 1;
    /// <summary>
    /// Multiplier applied to videoModeScore only when the result is shown and added to the game
    /// score.
    /// </summary>
    private int pointMux = 10000;
    /// <summary>
    /// Scrolling ticks between difficulty steps.
    /// </summary>
    private int tickCounterHarder = 500;
    private float jumpLerpPerFrameAdjust = 0.01f;

    public videoMode(pinballController game, bool test = false) : base(game, 100, "videoMode", "game")
    {
        this.game = game;
        attractTest = test;

        // videoModeActive stays true until endVideoModeB clears it.
        game.logicMode.videoModeActive = true;
        game.tiltmode.setTiltSuppress(true);
        game.basegamemode.suppressBaseUpdate = true;
        game.logicMode.frontScoopHoldState(true);
        game.countSeconds = false;
        game.ballsearch.disableSearch();

        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        faceMoveDelta = faceXkill - faceX;
        // Six miss lights are found below; startGame lights the first misses of them.
        misses = (int)game.AV_settings.video_mode_misses.value;
        faceMovePerMiss = faceMoveDelta / misses;

        cabParent = GameObject.Find("videoModeBox");
        obstaclePF = Resources.Load<GameObject>("videoMode/obstacle_pf");

        reelThousands = new reel("reel_3");
        reelHundreds = new reel("reel_2");
        // Carry chain: ones carries into tens, tens into hundreds, hundreds into thousands.
        reelHundreds.setCarryReel(reelThousands);
        reelTens = new reel("reel_1");
        reelTens.setCarryReel(reelHundreds);
        reelOnes = new reel("reel_0");
        reelOnes.setCarryReel(reelTens);

        modeSeconds = (double)game.AV_settings.video_mode_seconds.value;
        if (modeSeconds == 30)
        {
            tickCounterHarder = 350;
        }
        else if (modeSeconds == 60)
        {
            tickCounterHarder = 500;
        }
        else if (modeSeconds == 90)
        {
            tickCounterHarder = 650;
        }
        // Starting halfway brings the first difficulty step early, e.g. after 251 scrolling ticks
        // when the interval is 500.
        tickCounter = tickCounterHarder / 2;

        game.videoCabLight.SetActive(false);
        // The camera object must be fetched before resetVideoMode, which moves it.
        videoModeCameraGO = game.display.getVideoCameraGO();
        GameObject scroller = GameObject.Find("scroller");
        scrollerMat = scroller.GetComponent<Renderer>().material;
        timeNeedle = GameObject.Find("needle_time");
        timeNeedle.transform.localEulerAngles = needleRotY;
        // Degrees per tick so the needle makes a full turn in modeSeconds * 50 ticks, e.g. 360 /
        // 3000 = 0.12 for 60 seconds.
        needleRotYperFrame = (float)(360.0 / (modeSeconds * 50.0));

        resetVideoMode();
        game.display.switchToVideoCamera();

        face = new mechPlayer("leather_mech", -6.8f, false, 3f);
        face.placeXat(faceX);
        sally = new mechPlayer("sally_mech", 0f, true, 6f);

        for (int i = 0; i < 4; i++)
        {
            GameObject gear = GameObject.Find("paper_gear_" + i);
            paperGears.Add(gear);
        }
        for (int i = 0; i < 6; i++)
        {
            GameObject missLight = GameObject.Find("miss_" + i);
            missLights.Add(missLight);
            missLight.SetActive(false);
        }

        // nextObstacleSpawnTick only counts down after dangers start.
        nextObstacleSpawnTick = 100;
        audioHelper.playMusicChannel("store_radio", 1f, 0.2f, true);
        audioHelper.playSFX("lights_on");

        delaySystem.delay("delay_start", this.Name, 1.0, delegate ()
        {
            oneSecondDelay();
        });
        // If the player has not jumped within ten seconds, dangers start anyway and the first
        // obstacle spawns on the next danger tick instead of after 100.
        delaySystem.delay("force_danger_start", this.Name, 10.0, delegate ()
        {
            if (!dangerStarted)
            {
                dangerStarted = true;
                startDangers();
                nextObstacleSpawnTick = 1;
            }
        });
    }

    public void oneSecondDelay()
    {
        startCameraMove(cameraStart, cameraEnd, 3f);
    }

    public override void mode_tick()
    {
        if (cameraMoving)
        {
            // The lerp uses the current amount and the step is added afterwards, so the last frame
            // lands exactly on targetPos and startGame runs once when the amount reaches 1.
            currentPos = Vector3.Lerp(startPos, targetPos, lerpAmount);
            videoModeCameraGO.transform.localPosition = currentPos;
            if (lerpAmount >= 1f)
            {
                lerpAmount = 1f;
                videoModeCameraGO.transform.localPosition = targetPos;
                cameraMoving = false;
                startGame();
            }
            lerpAmount += lerpPerFrame;
        }

        if (scrolling)
        {
            scrollX += scrollXperFrame;
            // Subtracting 1 keeps the texture offset in [0, 1) while the tiled texture repeats.
            if (scrollX >= 1f)
            {
                scrollX--;
            }
            scrollerMat.SetTextureOffset("_MainTex", new Vector2(scrollX, 0f));

            for (int i = 0; i < paperGears.Count; i++)
            {
                paperGearRotateY.y += paperGearRotateYperFrame;
                paperGears[i].transform.localEulerAngles = paperGearRotateY;
            }

            face.update();
            sally.update();

            if (dangerStarted)
            {
                // The needle turns only while dangers are active, so the time limit starts at the
                // first jump or the forced start; reaching -360 is a win.
                needleRotY.y -= needleRotYperFrame;
                timeNeedle.transform.localEulerAngles = needleRotY;
                if (needleRotY.y <= -360f)
                {
                    endVideoModeWin();
                }

                obstacleLogic();

                tickPointsPerSecond++;
                // A point is added every 51 ticks, since the counter resets to 0 only after
                // passing 50; the ones reel is stepped by the same amount.
                if (tickPointsPerSecond > 50)
                {
                    tickPointsPerSecond = 0;
                    addPoints(pointsPerSecond);
                    reelOnes.incReel(pointsPerSecond);
                }

                nextObstacleSpawnTick--;
                if (nextObstacleSpawnTick == 0)
                {
                    nextObstacleSpawnTick = UnityEngine.Random.Range(nextObstacleSpawnTickMin, nextObstacleSpawnTickMin + nextObstacleSpawnTickRange);
                    spawnObstacle();
                }
            }

            tickCounter++;
            // Each step lowers the scroll time 4, 3.5, 3, 2.5 to a floor of 2 seconds per panel,
            // the spawn minimum by 10 and the range by 5 to floors of 25, and speeds up the jump.
            if (tickCounter > tickCounterHarder)
            {
                tickCounter = 0;
                scrollSpeedSecondsPerPanel -= 0.5f;
                if (scrollSpeedSecondsPerPanel < 2f)
                {
                    scrollSpeedSecondsPerPanel = 2f;
                }
                nextObstacleSpawnTickMin -= 10;
                if (nextObstacleSpawnTickMin < 25)
                {
                    nextObstacleSpawnTickMin = 25;
                }
                nextObstacleSpawnTickRange -= 5;
                if (nextObstacleSpawnTickRange < 25)
                {
                    nextObstacleSpawnTickRange = 25;
                }
                sally.jumpLerpPerFrame += jumpLerpPerFrameAdjust;
                updateScrollSpeed();
                // Existing obstacles pick up the new speed on the next obstacleLogic pass, which
                // clears the flag.
                updateObstacleSpeed = true;
            }

            reelThousands.update();
            reelHundreds.update();
            reelTens.update();
            reelOnes.update();
        }
    }

    public void obstacleLogic()
    {
        // Returning early leaves updateObstacleSpeed set until a pass with obstacles; new
        // obstacles already take the current speed.
        if (obstacles.Count == 0)
        {
            return;
        }

        // Walks backwards so RemoveAt on a finished obstacle does not skip the next one.
        for (int i = obstacles.Count - 1; i >= 0; i--)
        {
            if (obstacles[i].getCollisionWindow())
            {
                // A hit needs the player on the ground and outside the one-second grace after a
                // previous hit.
                if (!sally.jumpActive && !invincible)
                {
                    if (!obstacles[i].collisionWithPlayer)
                    {
                        // Setting scoredOn too stops the same obstacle from later scoring as a
                        // jump.
                        obstacles[i].collisionWithPlayer = true;
                        obstacles[i].scoredOn = true;
                        if (!playerCaught)
                        {
                            audioHelper.playSFX("buzzer");
                            // missIndex 0 is the last lit light, so this hit is the catch: the
                            // chaser moves to -1.15 and endVideoModeFail runs when it arrives.
                            if (missIndex == 0)
                            {
                                playerCaught = true;
                                faceX = -1.15f;
                                face.moveXto(faceX, endVideoModeFail);
                            }
                            else
                            {
                                faceX += faceMovePerMiss;
                                face.moveXto(faceX, null);
                            }
                            if (missIndex < 0)
                            {
                                missIndex = 0;
                            }
                            // Lights go out from the highest index down; with 3 misses they turn
                            // off at 2, 1, then 0.
                            missLights[missIndex].SetActive(false);
                            missIndex--;
                            invincible = true;
                            delaySystem.delay("delay_invincible", this.Name, 1.0, delegate ()
                            {
                                invincible = false;
                            });
                        }
                    }
                }
                else if (!obstacles[i].scoredOn && !playerCaught)
                {
                    // Jumping, or passing during the grace period, scores 30 once per obstacle,
                    // shown as 3 on the tens reel.
                    obstacles[i].collisionWithPlayer = true;
                    audioHelper.playSFX("chime");
                    addPoints(pointsPerJump);
                    reelTens.incReel(pointsPerJump / 10);
                    obstacles[i].scoredOn = true;
                }
            }

            if (updateObstacleSpeed)
            {
                obstacles[i].setXmoveSpeed(scrollSpeedSecondsPerPanel);
            }

            // When update returns true the obstacle has finished and is destroyed and removed
            // here.
            if (obstacles[i].update())
            {
                obstacles[i].destroy();
                obstacles.RemoveAt(i);
            }
        }
        updateObstacleSpeed = false;
    }

    public void spawnObstacle()
    {
        obstacle newObstacle = new obstacle(cabParent, obstaclePF, scrollSpeedSecondsPerPanel);
        obstacles.Add(newObstacle);
    }

    public bool sw_actionButton_active()
    {
        // Presses are refused before scrolling starts, after the mode ends and once the player is
        // caught; the first accepted press also starts dangers.
        if (!scrolling || playerCaught)
        {
            return false;
        }
        if (!dangerStarted)
        {
            dangerStarted = true;
            startDangers();
        }
        sally.jump();
        return true;
    }

    public override void simActionButton()
    {
        // Simulated presses go through the same checks as the real button.
        sw_actionButton_active();
    }

    public void startGame()
    {
        startScrolling(4f);
        sally.startAnimation();
        game.videoCabLight.SetActive(true);
        audioHelper.playSFX("game_motor", 9, true);
        // Lights the first misses lights and points missIndex at the highest lit one.
        for (int i = 0; i < misses; i++)
        {
            missLights[i].SetActive(true);
        }
        missIndex = misses - 1;
    }

    public void startDangers()
    {
        face.startAnimation();
        face.setLight(true);
        // The first obstacle comes 100 danger ticks after dangers start; the forced start
        // overrides this to 1.
        nextObstacleSpawnTick = 100;
    }

    public void endVideoModeFail()
    {
        // Clearing scrolling and dangerStarted freezes the scroll, needle and obstacles in
        // mode_tick and makes the action button refuse presses.
        scrolling = false;
        dangerStarted = false;
        // Stops the looping motor sound started on channel 9 in startGame.
        audioHelper.stopSFX(9);
        audioHelper.playSFX("buzzer_fail");
        face.stopAnimation(false);
        sally.stopAnimation(true);
        delaySystem.delay("delay_end", this.Name, 3.0, delegate ()
        {
            endVideoModeA();
        });
    }

    public void endVideoModeWin()
    {
        // Reached when the needle completes its turn; the stopAnimation flags are the reverse of
        // the fail case.
        scrolling = false;
        dangerStarted = false;
        audioHelper.stopSFX(9);
        audioHelper.playSFX("chime_3");
        face.stopAnimation(true);
        sally.stopAnimation(false);
        delaySystem.delay("delay_end", this.Name, 3.0, delegate ()
        {
            endVideoModeA();
        });
    }

    public void endVideoModeA()
    {
        audioHelper.stopSFX(8);
        // e.g. 85 collected points give a total of 850000.
        int totalScore = videoModeScore * pointMux;
        Debug.Log("------------------- VIDEO MODE END, score: " + totalScore);
        game.display.videoSplash("mode_total", 100, 0);
        game.display.splashTextChunky("v1", game.arrowWhite, game.TCMblack, 0f, 12, "VIDEO MODE COMPLETE", 640, 112, 0, 0, 1999, "center", -5);
        game.display.splashTextFlat("v2", game.TCMblack, 0f, 12, game.convertScore(videoModeScore) + " X " + game.convertScore(pointMux), 640, 364, 0, 0, 1999, "center");
        game.display.splashTextFlat("v3", game.TCMblack, 0f, 20, game.convertScore(totalScore), 640, 563, 4, 0, 1999, "center");
        delaySystem.delay("delay_end", this.Name, 1.0, delegate ()
        {
            endVideoModeB();
        });
    }

    public void endVideoModeB()
    {
        game.logicMode.videoModeActive = false;
        game.display.switchToMainCamera();
        game.videoCabLight.SetActive(false);
        sally.resetCleanup();
        face.resetCleanup();
        scrollX = 0f;
        scrollerMat.SetTextureOffset("_MainTex", new Vector2(scrollX, 0f));
        // Miss lights are switched back on so all of them show before the next run.
        foreach (GameObject missLight in missLights)
        {
            missLight.SetActive(true);
        }
        foreach (obstacle existing in obstacles)
        {
            existing.destroy();
        }
        delaySystem.delay("delay_end", this.Name, 4.5, delegate ()
        {
            endVideoModeC();
        });
    }

    public void endVideoModeC()
    {
        game.display.stopSplashVideo();
        // In the attract test only the music fades: no score is added, and ball search, scoop hold
        // and the display state are left as the constructor set them.
        if (attractTest)
        {
            audioHelper.fadeMusicChannelOut(2f);
            return;
        }
        // Recomputed from the same fields as in endVideoModeA.
        int totalScore = videoModeScore * pointMux;
        game.addScore(totalScore);
        game.ballsearch.enableSearch();
        game.basegamemode.LCDstate = basegameMode.gameStates.standard;
        game.basegamemode.evt_update_display();
        game.basegamemode.suppressBaseUpdate = false;
        game.countSeconds = true;
        game.tiltmode.setTiltSuppress(false);
        game.logicMode.setMode0music("zero_0", 0);
        // Cancels any delays still pending for this mode, such as the invincibility timer, before
        // termination.
        delaySystem.cancel_delayed_mode(this.Name);
        modestarted = false;
        game.addToTerminateList(this.Name, this);
        game.logicMode.frontScoopHoldState(false);
        game.logicMode.eject_front_scoop_warning(1.5);
    }

    public void resetVideoMode()
    {
        placeAt(cameraStart);
    }

    public void startScrolling(float secondsPerPanel)
    {
        scrollX = 0f;
        scrollSpeedSecondsPerPanel = secondsPerPanel;
        // A panel is 0.25 of the texture: at 4 seconds, 0.25 / 200 = 0.00125 per tick; the gears
        // turn 30 degrees per panel.
        scrollXperFrame = 0.25f / (scrollSpeedSecondsPerPanel * 50f);
        paperGearRotateYperFrame = 30f / (scrollSpeedSecondsPerPanel * 50f);
        scrolling = true;
    }

    public void updateScrollSpeed()
    {
        // Same formulas as startScrolling without resetting the offset, so the background speeds
        // up without jumping.
        scrollXperFrame = 0.25f / (scrollSpeedSecondsPerPanel * 50f);
        paperGearRotateYperFrame = 30f / (scrollSpeedSecondsPerPanel * 50f);
    }

    public void startCameraMove(Vector3 startPos_, Vector3 targetPos_, float moveTime_)
    {
        startPos = startPos_;
        targetPos = targetPos_;
        lerpAmount = 0f;
        // e.g. 3 seconds gives 1/150, so the move takes 150 ticks.
        lerpPerFrame = 1f / (moveTime_ * 50f);
        cameraMoving = true;
    }

    public void placeAt(Vector3 pos)
    {
        videoModeCameraGO.transform.localPosition = pos;
    }

    public void addPoints(int points)
    {
        // Only the raw count changes; callers step the reels separately, so both must be updated
        // together to keep the display and the score in line.
        videoModeScore += points;
    }
}
