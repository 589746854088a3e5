/*
 * Runs a timed in-game shop that pauses normal play while the ball is held in the front scoop,
 * letting the player spend cash on five upgrade slots plus an exit slot. The constructor suspends
 * tilt, ball search, seconds counting and base display updates, then after a two-second delay
 * draws the shop and starts a countdown driven by mode_tick. Flipper switches move a selector over
 * the six slots, and the select, action and launch buttons either buy the highlighted item or
 * leave. Leaving, by choice or when the countdown runs out, goes through endStoreMode, which
 * restores what the constructor suspended and queues the mode for termination.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class storeMode : Mode
{
    private pinballController game;
    public bool modestarted;
    private bool timerActive;
    private int secondsTick;
    private int secondsStart;
    private int secondsCounter;
    private int dir = 1;
    private int animate;
    /// <summary>
    /// Left x positions of the six slots, 206 pixels apart; icons, price labels, owned overlays and
    /// the selector all use these.
    /// </summary>
    private int[] itemLoc = { 30, 236, 442, 648, 854, 1060 };
    /// <summary>
    /// Per-slot availability for this visit: 0 means purchasable, 99 means at its cap or already
    /// bought. The constructor and update_display leave slot 5 at 0.
    /// </summary>
    private int[] sold = new int[6];
    private int purchaseCount;
    /// <summary>
    /// Prices are compared against and subtracted from logicMode.cashMoney; slot 5 is the exit and
    /// costs nothing.
    /// </summary>
    private double[] itemPrice = { 3.00, 4.00, 5.00, 2.00, 15.00, 0.00 };
    /// <summary>
    /// Upgrade level at which a slot counts as maxed, e.g. the combo extender is unavailable once
    /// modComboWindow reaches 2.
    /// </summary>
    private int[] maxAllowed = { 2, 3, 3, 3, 1, 0 };
    private string[] itemName = { "COMBO EXTENDER", "CLOCK TIMER", "SUPER CHAINSAW", "BALL SAVER", "SPEED BOOSTER", "EXIT STORE" };
    private string[] itemDesc = { "Extends combo collect windows", "Extends timed modes", "More points for kills", 
                                  "Extends multiball save time", "Catch & chase with fewer shots", " " };
    private int selectorIndex;
    /// <summary>
    /// Voice clips played in shuffled order on purchases; purchaseSpeechIndex walks through them
    /// and the list is reshuffled after all five have played.
    /// </summary>
    private List<string> purchaseSpeech = new List<string>()
        { "purchase_0", "purchase_1", "purchase_2", "purchase_3", "purchase_4" };
    private int purchaseSpeechIndex;

    public storeMode(pinballController game) : base(game, 100, "storeMode", "game")
    {
        game.tiltmode.setTiltSuppress(true);
        game.basegamemode.suppressBaseUpdate = true;
        this.game = game;
        modestarted = true;
        game.logicMode.frontScoopHoldState(true);
        game.countSeconds = false;
        game.ballsearch.disableSearch();
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        game.logicMode.actionCashInEnable = false;

        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        game.logicMode.scoopSelectionPaused = true;
        game.logicMode.update_lamps();
        pinAPI.led_color("shop_light", game.arrowColorModeActive);
        game.rolloverMode.repaintSuppressed = true;
        lights.deadbarFadeBetween(game.arrowOrange, game.arrowLightBlue, 3);
        lights.apronFadeBetween(game.arrowLightBlue, game.arrowOrange, 3);
        game.display.videoSplash("storeModeStart", 100, 0.3);
        for (int i = 0; i < 6; i++)
        {
            // A slot starts unavailable when its upgrade is already at the cap; the exit slot (i
            // == 5) always starts available.
            sold[i] = (i < 5 && upgradeLevel(i) >= maxAllowed[i]) ? 99 : 0;
        }

        // The shop graphics and countdown appear only after two seconds; until then the timer does
        // not run.
        delaySystem.delay("storeOpen", this.Name, 2.0, delegate ()
        {
            update_display();
            timerActive = true;
        });
        // secondsTick starts at -50, so the first decrement comes 100 ticks after the timer starts
        // and later ones every 50 ticks; the shown count runs 15 down to 0 and the shop closes on
        // the decrement to -1.
        secondsCounter = 15;
        secondsTick = -50;
        purchaseSpeech.Shuffle();
        purchaseSpeechIndex = 0;

        audioHelper.playSFX("store_enter");
        delaySystem.delay("storeOpen2", this.Name, 0.75, delegate ()
        {
            audioHelper.speechRange("store_enter_", 4);
        });
        audioHelper.playMusicChannel("store_radio", 1f, 0.5f, true);
    }

    public override void mode_tick()
    {
        if (timerActive)
        {
            secondsTick++;
            if (secondsTick == 50)
            {
                secondsTick = 0;

                secondsCounter--;
                if (secondsCounter == -1)
                {
                    endStoreMode();
                }
                else
                {
                    updateTimerText();
                }
            }
        }

        // animate bounces between 0 and 9: it climbs until it passes 8, then falls until it drops
        // below 1, and updateArrows offsets the three arrows by it each tick.
        if (dir == 1) //animate first item moving right
        {
            animate++;
            if (animate > 8)
            {
                dir = 0;
            }
        }
        else
        {
            animate--;
            if (animate < 1)
            {
                dir = 1;
            }
        }
        updateArrows();
    }

    public void buyItem(int whichItem)
    {
        // A slot marked 99 is either at its cap or already bought during this visit, so each slot
        // can be bought at most once per visit.
        if (sold[whichItem] != 0)
        {
            //NOT SOLD
            audioHelper.playSFX("buzzer");
            return;
        }
        // The check uses the double prices directly; e.g. 4.50 cash buys the 4.00 clock timer and
        // leaves 0.50, shown as "0.50".
        if (game.logicMode.cashMoney < itemPrice[whichItem])
        {
            //OUT OF CASH
            audioHelper.playSFX("buzzer");
            return;
        }
        purchaseCount++;
        // Marking the slot before anything else stops a second press from buying it again during
        // the same visit.
        sold[whichItem] = 99;
        game.logicMode.cashMoney -= itemPrice[whichItem];
        game.display.update_flat_text("yourCash$", game.logicMode.cashMoney.ToString("0.00"));
        audioHelper.playSFX("cash_register");

        // The clip at the current index plays, then the index advances; once it reaches 5 the list
        // is reshuffled so every clip plays once per round.
        audioHelper.playVoice(purchaseSpeech[purchaseSpeechIndex++], false);
        if (purchaseSpeechIndex > 4)
        {
            purchaseSpeech.Shuffle();
            purchaseSpeechIndex = 0;
        }

        // Slot numbers map one to one onto the logicMode upgrade counters. The same mapping
        // appears in upgradeLevel and update_display and must be kept in step.
        switch (whichItem)
        {
            case 0:
                game.logicMode.modComboWindow++;
                break;
            case 1:
                game.logicMode.modClockTimer++;
                break;
            case 2:
                game.logicMode.modSuperChainsaw++;
                break;
            case 3:
                game.logicMode.modBallSaver++;
                break;
            case 4:
                game.logicMode.modSpeedBooster++;
                break;
        }
        // The overlay and SOLD OUT text are drawn at once because the selector still rests on this
        // slot.
        drawSolidOut(whichItem);
        game.display.update_flat_text("item_name", "SOLD OUT");
        game.display.update_flat_text("item_desc", "Come back later for new stock");
    }

    /// <summary>
    /// Returns the current logicMode counter for a slot; any other slot, including the exit at 5,
    /// reads as 0.
    /// </summary>
    private int upgradeLevel(int slot)
    {
        switch (slot)
        {
            case 0: return game.logicMode.modComboWindow;
            case 1: return game.logicMode.modClockTimer;
            case 2: return game.logicMode.modSuperChainsaw;
            case 3: return game.logicMode.modBallSaver;
            case 4: return game.logicMode.modSpeedBooster;
            default: return 0;
        }
    }

    public void drawSolidOut(int whichItem)
    {
        StringBuilder item = new StringBuilder("owned_");
        item.Append(whichItem);
        // Builds the name owned_N from the slot number, e.g. owned_2 for the chainsaw slot, and
        // draws it at that slot's x position.
        game.display.baseImage("itemSoldout", item.ToString(), itemLoc[whichItem], 30, -8);
    }

    public void updateArrows()
    {
        // The left arrow moves right and the right arrow moves left by animate, so they swing
        // toward the centre; the select arrow bobs downward.
        game.display.update_image("store_left", 30 + animate, 575);
        game.display.update_image("store_select", 586, 605 + animate);
        game.display.update_image("store_right", 1182 - animate, 575);
    }

    public void updateSelector(int direction)
    {
        // direction is -1, +1 or 0; 0 only redraws the current slot. Wrapping makes left from slot
        // 0 land on the exit slot 5 and right from 5 land on 0.
        selectorIndex += direction;
        if (selectorIndex < 0)
            selectorIndex = 5;
        if (selectorIndex > 5)
            selectorIndex = 0;

        game.display.update_image("item_selector", itemLoc[selectorIndex], 30);
        StringBuilder itemMods = new StringBuilder(itemName[selectorIndex]);
        int upgrade = upgradeLevel(selectorIndex);
        // Owned levels follow the name, e.g. "CLOCK TIMER +2".
        if (upgrade > 0)
        {
            itemMods.Append(" +" + upgrade);
        }

        // Unavailable slots replace both text lines, so the level suffix built above is not shown
        // for them.
        if (sold[selectorIndex] == 99)
        {
            game.display.update_flat_text("item_name", "SOLD OUT");
            game.display.update_flat_text("item_desc", "Come back later for new stock");
            return;
        }
        game.display.update_flat_text("item_name", itemMods.ToString());
        game.display.update_flat_text("item_desc", itemDesc[selectorIndex]);
    }

    public void drawSmallIcons()
    {
        for (int i = 0; i < 6; i++)
        {
            StringBuilder imgName = new StringBuilder("item_");
            imgName.Append(i);
            game.display.baseImage(imgName.ToString(), itemLoc[i], 30, -5);

            if (i < 5)
            {
                StringBuilder txtName = new StringBuilder("price_");
                txtName.Append(i);

                // Prices sit to the right of the icon at x + 95 with two decimals, e.g. 15 as
                // "15.00"; the exit slot gets no price label.
                game.display.baseTextFlat(txtName.ToString(), game.TCMoffwhite, -9, 0.0f, 7f, itemPrice[i].ToString("0.00"), itemLoc[i] + 95, 245, 0, 0, 1999);
            }
        }
    }

    public void updateTimerText()
    {
        // Both side labels show the same count; they are created by update_display, so this only
        // changes existing text.
        game.display.update_flat_text("storeTimerL", secondsCounter.ToString());
        game.display.update_flat_text("storeTimerR", secondsCounter.ToString());
    }

    public void endStoreMode()
    {
        // Pending delays of this mode are cancelled first, so a storeOpen that has not fired yet
        // will not redraw the shop; the exit delays below are scheduled afterwards under the same
        // name.
        delaySystem.cancel_delayed_mode(this.Name);
        game.logicMode.scoopSelectionPaused = false;
        pinAPI.led_disable("shop_light");
        game.rolloverMode.repaintSuppressed = false;
        game.logicMode.actionCashInEnable = true;

        audioHelper.playSFX("store_enter");
        game.ballsearch.enableSearch();

        // The exit speech depends on whether anything was bought during this visit.
        if (purchaseCount > 0)
        {
            delaySystem.delay("storeExitVoice", this.Name, 1.0, delegate ()
            {
                audioHelper.speechRange("store_exit_", 4);
            });
        }
        else
        {
            delaySystem.delay("storeExitVoice", this.Name, 0.5, delegate ()
            {
                audioHelper.speechRange("store_exit_", 0);
            });
        }

        game.logicMode.frontScoopHoldState(false);
        game.logicMode.updateStoreItems();
        game.logicMode.setMode0music("zero_0", 0);
        game.logicMode.combo_settings(true, true);
        game.basegamemode.LCDstate = basegameMode.gameStates.standard;

        game.display.videoSplash("storeModeEnd", 100, 0.5);
        // Base display updates are allowed again here, and the full base redraw waits one second
        // behind the storeModeEnd splash.
        game.basegamemode.suppressBaseUpdate = false;
        delaySystem.delay("storeClosedA", this.Name, 1.0, delegate ()
        {
            game.basegamemode.evt_update_display();
        });

        // The scoop hold is released above before this eject with a two-second warning is
        // requested.
        game.logicMode.eject_front_scoop_warning(2.0);

        game.logicMode.storeIsLit = 0;
        game.countSeconds = true;
        game.tiltmode.setTiltSuppress(false);
        game.logicMode.progressEnableRGBonly();
        // With modestarted false the select, action and launch handlers ignore further presses
        // until the mode is terminated.
        modestarted = false;

        // Termination is requested last, after every suspended system has been restored.
        game.addToTerminateList(this.Name, this);
    }

    public bool sw_leftFlipper_active()
    {
        updateSelector(-1);
        audioHelper.playSFX("char_select_left");
        return true;
    }

    public bool sw_rightFlipper_active()
    {
        updateSelector(1);
        audioHelper.playSFX("char_select_right");
        return true;
    }

    public bool sw_right_select_active()
    {
        // The same guard is used by all three buttons: presses count only while the shop is open
        // and a game is in progress.
        if (this.modestarted &&
            this.game.gameStarted &&
            !this.game.machinemode.gameEnded)
        {
            pushButtonFrank();
        }
        return true;
    }

    public bool sw_actionButton_active()
    {
        if (this.modestarted &&
            this.game.gameStarted &&
            !this.game.machinemode.gameEnded)
        {
            pushButtonFrank();
        }
        return true;
    }
    public bool sw_launchbutton_active()
    {
        if (this.modestarted &&
            this.game.gameStarted &&
            !this.game.machinemode.gameEnded)
        {
            pushButtonFrank();
        }
        return true;
    }

    public void pushButtonFrank()
    {
        // Slot 5 is the exit; every other slot is a purchase attempt that buyItem may refuse with
        // a buzzer.
        if (selectorIndex == 5)
        {
            endStoreMode();
            return;
        }
        buyItem(selectorIndex);
    }

    public void update_display()
    {
        game.display.videoBase("storeBG", -1);
        drawSmallIcons();
        //check for items that are maxed out
        if (game.logicMode.modComboWindow >= maxAllowed[0])
        {
            // Same slot-to-counter mapping as upgradeLevel; the caps are rechecked on every
            // redraw, including a resume.
            sold[0] = 99;
            drawSolidOut(0);
        }

        if (game.logicMode.modClockTimer >= maxAllowed[1])
        {
            sold[1] = 99;
            drawSolidOut(1);
        }

        if (game.logicMode.modSuperChainsaw >= maxAllowed[2])
        {
            sold[2] = 99;
            drawSolidOut(2);
        }

        if (game.logicMode.modBallSaver >= maxAllowed[3])
        {
            sold[3] = 99;
            drawSolidOut(3);
        }

        if (game.logicMode.modSpeedBooster >= maxAllowed[4])
        {
            sold[4] = 99;
            drawSolidOut(4);
        }

        // The selector is first drawn at slot 0; updateSelector(0) below moves it to the current
        // slot and fills the blank name and description labels.
        game.display.baseImage("item_selector", itemLoc[0], 30, -6);
        game.display.baseTextFlat("storeTimerL", game.TCMblack, -5, 0.0f, 8f, secondsCounter.ToString(), 100, 504, 0, 0, 1999);
        game.display.baseTextFlat("storeTimerR", game.TCMblack, -5, 0.0f, 8f, secondsCounter.ToString(), 1180, 504, 0, 0, 1999);

        game.display.baseTextFlat("yourCash:", game.TCMblack, -5, 0.0f, 6f, "YOUR CASH: $", 568, 505, 0, 0, 1999);
        game.display.baseTextFlat("yourCash$", game.TCMblack, -5, 0.0f, 8f, game.logicMode.cashMoney.ToString("0.00"), 762, 504, 0, 0, 1999, "left");

        game.display.baseTextFlat("item_name", game.TCMblack, -5, 0.0f, 8f, " ", 640, 336, 0, 0, 1999, "center", "store_font");
        game.display.baseTextFlat("item_desc", game.TCMblack, -5, 0.0f, 6f, " ", 640, 410, 0, 0, 1999, "center", "store_font");
        updateSelector(0);

        game.display.baseImage("store_left", 30, 575, -7);
        game.display.baseImage("store_select", 586, 605, -7);
        game.display.baseImage("store_right", 1182, 575, -7);
    }

    public bool evt_resume_game()
    {
        // Redraws the whole shop when play resumes while the store is still open; otherwise
        // nothing happens.
        if (this.modestarted)
        {
            update_display();
        }
        return true;
    }
}
