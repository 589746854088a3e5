/*
 * Shows tilt and tilt-warning feedback. On a tilt it stops all audio and shows a TILT splash with
 * sound and speech, unless runAudioVideo was cleared beforehand. It then keeps kicking any ball
 * out of the shooter lane. On a warning it shows the warning count against the limit, and at the
 * final warning it adds a DANGER banner.
 */
using System.Text;
using UnityEngine;


public class myTiltMode : Mode {

    public pinballController game;
    /// <summary>
    /// Clear it to skip the audio and video for one tilt; evt_tilt sets it back to true every time.
    /// </summary>
    public bool runAudioVideo;
    public myTiltMode(pinballController game) : base(game, 100, "myTiltMode", "game") {
        this.game = game;
        this.runAudioVideo = true;
    }

    public bool evt_tilt() {
        this.game.display.Text("-------------------evt_tilt( Run A/V: " + this.runAudioVideo.ToString() + " )");
        if (this.runAudioVideo) {
            audioHelper.stopMusic(0);
            audioHelper.stopAmbience(0);
            audioHelper.stopAllSFX();
            this.game.display.videoSplash("tilted");
            // TILT is centred on a 1280 by 720 frame, at 640, 360.
            this.game.display.splashTextChunky("tilt_ed_kilt", this.game.TCMoffwhite, this.game.TCMblack, 0, 24, "TILT", 1280/2, 720/2, 0);
            audioHelper.playSFX("tilted", -1, false, 1, 0.5f, 1);
            delaySystem.delay("tiltedSpeech", this.Name, 1, delegate {
                audioHelper.speechRange("tilt_", 4);
            });
        }
        this.runAudioVideo = true;
        // Runs even when the audio and video were skipped, so a ball left on the shooter is still
        // launched.
        this.check_shooter();
        return true;
    }

    /// <summary>
    /// Repeats every 2 seconds while the shooter switch stays closed, pulsing autofire and
    /// disabling ball save each time. It stops rescheduling once the switch opens.
    /// </summary>
    public void check_shooter() {
        if (this.game.getSwitchState("shooter") == 1) {
            coilControl.coils["autofire"].pulse();
            this.game.ballsavemode.disable_save();
            delaySystem.delay("check_shooter", this.Name, 2f, delegate {
                this.check_shooter();
            });
        }
    }

    public bool evt_tilt_warning() {
        // Play a video
        this.game.display.videoSplash("tiltWarning", 100, 0, false, true);
        // Play a sound
        audioHelper.playSFX("tiltWarning");
        // Speak a random voice clip
        delaySystem.delay("tilt_warning_", this.Name, 1, delegate {
            audioHelper.speechRange("tilt_warning_", 9);
        });
        // Builds count/limit text; for example, 2 warnings with tilt_warnings of 3 gives 2/3.
        StringBuilder tiltWarningCount = new StringBuilder(this.game.tiltmode.tiltWarningCount.ToString());
        tiltWarningCount.Append("/");
        tiltWarningCount.Append(this.game.tilt_warnings.ToString());
        // One more than the current count, passed as both the start and end value of the shake
        // animation.
        int animatedNumberFrom = this.game.tiltmode.tiltWarningCount+1;
        this.game.display.splashTextChunky("tilt_warningA", this.game.TCMoffwhite, this.game.TCMblack, 
                                        0, 8, "TILT WARNING", 933, 111, 4);
        this.game.display.splashTextChunky("tilt_warningB", this.game.TCMoffwhite, this.game.TCMblack, 
                                        0, 18, tiltWarningCount.ToString(), 933, 280, 0);
        this.game.display.addAnimatedText(new textAnimate(this.game, "tilt_warningB", "chunky", 933, 280, animatedNumberFrom, animatedNumberFrom, "shake"), "splash");
        // DANGER appears only when the count equals the limit; its y of 460 is 920/2.
        if (this.game.tiltmode.tiltWarningCount == this.game.tilt_warnings) {
            this.game.display.splashTextChunky("tilt_warningC", this.game.TCMoffwhite, this.game.TCMblack, 
                                            0, 6, "DANGER!", 933, 920/2, 4);
            this.game.display.addAnimatedText(new textAnimate(this.game, "tilt_warningC", "chunky", 933, 460, 2, 2, "shake"), "splash");
        }
        this.update_lamps();
        return true;
    }

    /// <summary>
    /// Sets no lamps and reports true.
    /// </summary>
    public override bool update_lamps() {
        return true;
    }
}
