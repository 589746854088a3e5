/*
 * Collects bonus points during a ball and awards them at end of ball through the totals screen.
 * addModeProgressBonus and addComboBonus each raise their own counter and totalBonus together, and
 * evt_ball_started clears all three. endOfBall starts the blood light show and then takes one of
 * two paths. If a totals screen is running and cannot take new lines, it awards the bonus directly
 * and ends the ball. Otherwise it queues tally lines, awards the bonus and starts the totals
 * screen, unless an existing one is already taking lines.
 */
using UnityEngine;

#pragma warning disable 0649, 0162

public class eobMode : Mode
{
  public pinballController game;

  public bool modeStarted;
  public bool leftIn;
  public bool rightIn;
  public long total_bonus;
  public long targets_smashed;
  public long orbits;

  /// <summary>
  /// totalBonus equals modeProgressBonus plus comboBonus, because both adders update it in the same
  /// call.
  /// </summary>
  private int modeProgressBonus;
  private int comboBonus;
  private int totalBonus;

  private bool startTotalsFromHere;

  public eobMode(pinballController game) : base(game, priority: 100, name: "eobmode", modeType: "game")
  {
    this.game = game;

    modeStarted = false;
    leftIn = false;
    rightIn = false;
    total_bonus = 0;
    targets_smashed = 0;
    orbits = 0;
  }

  public void endOfBall()
  {
    startTotalsFromHere = true;

    modeStarted = true;

    leftIn = false;
    rightIn = false;

    game.lightShows.eob_blood_start.play(2);
    // After 0.5 s, the delayed step ends the light show, turns combos off and disables the RGB
    // inserts.
    delaySystem.delay("eob_blood", Name, 0.5, () =>
    {
      game.lightShows.eob_blood_end.play();
      game.logicMode.comboOff();
      pinAPI.led_disable(0, LightConfig.inserts_in_RGB_lampshow);
    }
     );
    if (game.showTotalsMode.modestarted)
    {
      game.showTotalsMode.endOfBallFlag = true;
      game.display.video_splash_priority_override(200);
      if (!game.showTotalsMode.canUpdate)
      {
        // When another totals screen is running and can't take new lines, the bonus (unless tilted
        // or in a bonus ball) is awarded directly with no tally lines, and the ball ends here
        // without calling runModeTotals.
        if (!game.machinemode.bonusBallActive && !game.tiltmode.tilted)
        {
          // bonusMultiplier is a percentage with integer division: 10000 bonus at 50 gives 10000 +
          // 500000/100 = 15000.
          var runnablePoints = totalBonus + totalBonus * game.bonusMultiplier / 100;
          game.addScore(runnablePoints);
        }
        audioHelper.fadeAmbienceChannelOut();
        audioHelper.fadeMusicChannelOut();
        game.callEvent("ball_ended");
        return;
      }
      else
      {
        // The running screen accepts these lines, so it is not restarted below.
        startTotalsFromHere = false;
      }
    }

    if (!game.machinemode.bonusBallActive)
    {
      if (game.tiltmode.tilted)
      {
        // A tilt awards no bonus and only queues a TILT line.
        game.showTotalsMode.addModeTotal("END OF BALL", "TILT", " ", " ");
      }
      else
      {
        if (modeProgressBonus > 0)
        {
          game.showTotalsMode.addModeTotal("END OF BALL", "MODE PROGRESS", game.convertScore(modeProgressBonus));
        }

        if (comboBonus > 0)
        {
          game.showTotalsMode.addModeTotal("END OF BALL", "COMBO BONUS", game.convertScore(comboBonus));
        }

        if (totalBonus > 0)
        {
          if (game.bonusMultiplier > 0)
          {
            game.showTotalsMode.addModeTotal("END OF BALL", "TOTAL BONUS +" + game.getBonusMuxAsString(), game.convertScore(totalBonus));
          }
          else
          {
            game.showTotalsMode.addModeTotal("END OF BALL", "TOTAL BONUS", game.convertScore(totalBonus));
          }
          var runnablePoints = totalBonus + totalBonus * game.bonusMultiplier / 100;
          game.addScore(runnablePoints);
        }
        else if (game.showTotalsMode.total_itemName.Count == 0)
        {
          game.showTotalsMode.addModeTotal("END OF BALL", "NO BONUS", game.convertScore(0L));
        }
      }
    }

    if (startTotalsFromHere)
    {
      game.showTotalsMode.runModeTotals(true);
    }
  }

  public void clearBonuses()
  {
    modeProgressBonus = 0;
    comboBonus = 0;
    totalBonus = 0;
  }

  public int addModeProgressBonus(int mux = 1)
  {
    // The bonus grows with the ball number: scoreBase 1000 on ball 3 with mux 1 adds 6000.
    var extra = game.scoreBase * 2 * game.ball * mux;
    modeProgressBonus += extra;
    totalBonus += extra;
    return extra;
  }

  public int addComboBonus(int howMuch)
  {
    comboBonus += howMuch;
    totalBonus += howMuch;
    return howMuch;
  }


  /**
   * The callbacks called by the pinballmachine for the various events
   */
  public new bool evt_ball_ended()
  {
    modeStarted = false;
    return true;
  }

  public new bool evt_ball_started()
  {
    // Clearing here keeps the previous ball's bonus from carrying into the next ball.
    clearBonuses();
    return true;
  }

}
