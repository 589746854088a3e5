/*
 * Runs the gas station mode as a state machine on whatGasState. It waits for the front scoop (0),
 * then moves white roving arrows that lure a customer while a start bonus drains each second (1),
 * pauses briefly (5), and finally rotates soda, BBQ and souvenir offers across ten product arrows
 * while captive ball hits fill a gas tank (10). mode_tick drives the arrow movement, the
 * price-strip slide and the one-second countdown, and the end of the countdown calls
 * checkWinCondition. Each sale adds an inflation-scaled price to a dollar balance, and any balance
 * above zero wins. All points pass through addModeScore, which applies the cook multiplier and
 * tracks the mode record that endGasStationMode saves.
 */
using System;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;

public class gasStationMode : Mode
{

   private pinballController game;
   // starting flag...
   public bool modestarted;
   private string player_name;
   private mode_score modeScoreObject;
   private string winStatusString;
   private bool modeScoreBeatFlag;
   private string modeTopName;
   private long modeTopScore;
   private int modeTotalScore;
   /// <summary>
   /// State 0 is the value set by the constructor and means the scoop has not started the customer
   /// finder yet; update_display draws states 0 and 1 with the same lure screen.
   /// </summary>
   private int whatGasState; // 1 = find customers, 5 = turn on lights, 10 = sell item

   /// <summary>
   /// Dollar balance for this run. addMoney caps it at 99.99, the end paths add it to cashMoney,
   /// and modeWasWon counts any value above zero as a win.
   /// </summary>
   private double saleValue;
   /// <summary>
   /// Offset into productType for the product placed on the first product arrow; it moves one step
   /// each time the offers are relit, wrapping within 0..9.
   /// </summary>
   private int saleIndex;
   /// <summary>
   /// True steps saleIndex upward and false steps it downward; the constructor sets it to true when
   /// gasStationWins is odd.
   /// </summary>
   private bool saleIndexDir;
   /// <summary>
   /// Number of white arrows roving in state 1: 5 minus gasStationWins, but never fewer than 2.
   /// </summary>
   private int howManyCars;   
   private int howManyProducts;
   /// <summary>
   /// Tick counter compared against customerTarget to pace arrow moves; negative values delay the
   /// next step.
   /// </summary>
   private int customerTimer;
   /// <summary>
   /// Ticks between arrow changes. Each sale lowers it by 10, to a floor of 20, so the offers
   /// rotate faster as more items sell.
   /// </summary>
   private int customerTarget;
   private bool timerActive;
   /// <summary>
   /// secondsTick counts qualifying ticks, and each time it passes 50 it resets and secondsCounter
   /// drops by one, so a second takes 51 ticks from a reset.
   /// </summary>
   private int secondsTick, secondsCounter;
   private int sodaSold, bbqSold, souvenirSold, gasTankSold;
   /// <summary>
   /// Captive ball hits toward a full tank, 0..5. It only resets in the constructor, so GAS can
   /// sell at most once per run.
   /// </summary>
   private int gasFillProgress;

   private StringBuilder theBalanceText = new StringBuilder();
   /// <summary>
   /// X position of the balance amount. makeScoreText moves it from the 4-digit to the 5-digit
   /// value once the text is longer than four characters, and since the balance only grows it never
   /// moves back.
   /// </summary>
   private int balanceXpos;
   private int balanceXpos4digits = 1030;
   private int balanceXpos5digits = 1020;
   /// <summary>
   /// While true, mode_tick animates the sale strip from priceXpos toward priceXtarget.
   /// </summary>
   private bool slide;
   private int priceXpos;
   private int priceXtarget;
   /// <summary>
   /// Price of the latest sale; mode_tick uses it to pick the dollar-sign offset for prices above
   /// 9.99.
   /// </summary>
   private double theCurrentPrice;
   private int textXpos = 540;
   /// <summary>
   /// Maps the ten product slots to indices in game.arrows.
   /// </summary>
   private int[] productLoc = new int[10]{0, 1, 5, 8, 9, 10, 11, 12, 2, 3};
   /// <summary>
   /// Product type for each rotation position: 1 is SODA, 2 is BBQ and 3 is SOUVENIR, matching the
   /// switch in rovingSalesLogic.
   /// </summary>
   private int[] productType = new int[10]{1, 1, 3, 1, 2, 2, 1, 3, 1, 1};
   /// <summary>
   /// Positions into productLoc for the roving white arrows in state 1.
   /// </summary>
   private int[] rovingCars = new int[10];
   private string inflationRateText;
   /// <summary>
   /// Status text passed to sendModeTotals on a loss; startSaleMode changes it once a customer is
   /// lured.
   /// </summary>
   private string failMessage = "LURE IN CUSTOMERS";

   /// <summary>
   /// Bonus left for luring a customer. It loses modeDecPer each second in state 1, never goes
   /// below zero, and startSaleMode awards whatever is left.
   /// </summary>
   private int modeStartBonus;
   private int modeDecPer;   
   /// <summary>
   /// Multiplier applied by addModeScore to every award; it stays 1 unless the character is the
   /// cook.
   /// </summary>
   private float cookMux = 1f;
   /// <summary>
   /// Number of sales so far; hippieVoice plays a line only after the first and the fourth.
   /// </summary>
   private int itemsSoldVoice;

   /// <summary>
   /// When true, the next arrow clear in rovingSalesLogic skips the "gasMove" sound. It starts true
   /// and each sale sets it again, because sellItem schedules its own "spawnProduct" sound.
   /// </summary>
   private bool suppressSpawnSound = true;

   /// <summary>
   /// Sets up the run: it caches the mode record, pauses other features (grinder, progress,
   /// selection, hook lock), sets lights and music, and computes the inflation rate and the cook
   /// bonus from gasStationWins. The mode then waits in state 0 for the front scoop.
   /// </summary>
   public gasStationMode(pinballController game) : base(game, 100, "gasStationMode", "game")
   { // 1 get customers, 2 complete modeStartbonus, 3 get future bonuses
      game.modesStartedThisGame = game.modesStartedThisGame + 1;
      player_name = "PLAYER " + game.getCurrentPlayer();
      // The record name and score are kept in fields so that addModeScore can detect the first
      // time this run passes the record.
      modeScoreObject = highscoreHandler.getModeScoreObject("GAS STATION");
      (string modeTopName, long modeTopScore) topRecords = highscoreHandler.getRecordsFromMode(modeScoreObject);
      modeTopName = topRecords.modeTopName;
      modeTopScore = topRecords.modeTopScore;
      winStatusString = "TOTAL WINS: " + game.logicMode.gasStationWins;

      this.game = game;
      modestarted = true;
      audioHelper.fadeStop();
      game.showTotalsMode.resetNextLit();
      game.combomode.endSlice(false);
      game.doorMode.leatherfaceFindHome();
      game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
      game.logicMode.combo_settings(true, false);
      modeTotalScore = 0;
      game.logicMode.grinderDisable(true);
      game.logicMode.progressDisable();
      game.logicMode.pauseSelection();
      gasFillProgress = 0;
      game.hookLockMode.hookLockPause(true);
      game.logicMode.update_lamps();
      update_lamps();
      game.logicMode.setModeColor(game.arrowLightBlue, true);
      game.logicMode.apronGI(true);
      saleValue = 0.00;
      whatGasState = 0;
      balanceXpos = balanceXpos4digits;
      pinAPI.led_color("gas_station", 255, 255, 255, 1, true);
      game.display.videoSplash("gasStartLure", 100, 0.25);
      // Sale prices are multiplied by 1 plus 10% per earlier win. Example: 3 wins give 1.3, the
      // cook makes it 1.4, and the result is clamped to 1.9 below.
      game.logicMode.inflationRate = 1 + (game.logicMode.gasStationWins * 0.1);
      if(game.logicMode.getCharacter() == "cook")
      {
         // The cook bonus grows by 20% per earlier win plus one. Example: with 1 win, cookPercent
         // is 0.4, cookMux is 1.4 and the splash reads "+40%".
         float cookPercent = 0.2f * (game.logicMode.gasStationWins + 1);
         cookMux = 1 + cookPercent;
         int cookMoneyMux = (int)(cookPercent * 100);
         game.display.splashTextChunky("gasBonusA", game.TCMyellow, game.TCMblack, 0, 8, "THE COOK", 640, 80, 0, 3);
         StringBuilder cookBonusString = new StringBuilder(cookMoneyMux.ToString());
         cookBonusString.Append("%");
         game.display.splashTextChunky("gasBonusB", game.TCMyellow, game.TCMblack, 0, 8, "CHARACTER BONUS: +" + cookBonusString, 640, 180, 4, 3);
         game.basegamemode.changeScoreModifier("COOK BONUS " + cookBonusString);
         game.logicMode.inflationRate += 0.1;
      }
      if(game.logicMode.inflationRate > 1.9)
      {
         game.logicMode.inflationRate = 1.9;
      }
      // Waits one second before showing the record slice and drawing the lure screen.
      delaySystem.delay("gasStart", Name, 1.0,
         delegate ()
         {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            update_display();
         }
      );

      pinAPI.led_disable("door_arrow", 1, true);
      audioHelper.playMusicChannel("radio_1");
      slide = false;
      audioHelper.speechRange("gas_station_start_", 4);

      // Set for the whole run; checkWinCondition sets it back to false.
      game.modeEndSpeechOverride = true;
      // Shows the markup above 1 as a whole percent, e.g. 1.4 becomes "40%".
      double cabFadeATemp = game.logicMode.inflationRate - 1;
      inflationRateText = (cabFadeATemp * 100).ToString("0") + "%";
      // An odd win count sets saleIndexDir so the offers rotate upward; an even count keeps the
      // default downward rotation.
      if((game.logicMode.gasStationWins & 1) == 1)
      {
         saleIndexDir = true;
      }

      rgbMode.setAll("topper", game.kitBlue);
      rgbMode.setAll("speakers", game.kitBlue);
   }
   

   /// <summary>
   /// Advances per-state animation each tick, then runs the shared countdown. State 5 does nothing
   /// here because the delayed saleLightsOn moves the mode on.
   /// </summary>
   public override void mode_tick()
   {
      switch (whatGasState)
      {
         case 1:
            customerCarLogic();
            break;
         case 5:
         break;
         case 10:
            // countdown before next
            rovingSalesLogic();
            // The strip moves right 20 per tick until it is past the target, then back 1 per tick
            // until it lands on the target. Example: from -360 it reaches 0 after 18 ticks, then
            // steps back 10 ticks to -10, where slide turns off.
            if(slide)
            {
               if(priceXpos < priceXtarget)
               {
                  priceXpos+=20;
               }
               if(priceXpos > priceXtarget)
               {
                  priceXpos--;
                  if(priceXpos == priceXtarget)
                  {
                     priceXpos = priceXtarget;
                     slide = false;
                  }
               }

               // Two-digit dollar prices shift the amount 10 pixels left so they stay aligned with
               // the "$".
               int moneyOffset = 134;
               if(theCurrentPrice > 9.99)
               {
                  moneyOffset = 124;
               }
               game.display.update_image("sale_strip", priceXpos - 10, 339);
               game.display.update_base_text_pos("priceText", priceXpos + 200, 384);
               game.display.update_base_text_pos("moneySymbolPrice", priceXpos + moneyOffset - 3, 455);
               game.display.update_base_text_pos("moneyPrice", priceXpos + moneyOffset, 455);
            }
            break;
      }

      // The clock only advances while game.countSeconds and game.flipperAllowCounter are both
      // true, and timerActive is off between luring a customer and saleLightsOn.
      if(timerActive)
      {
         if(game.countSeconds && game.flipperAllowCounter)
         {
            secondsTick++;
            if(secondsTick > 50)
            {
               secondsTick = 0;
               secondsCounter--;
               // The mode ends on the tick after the counter shows 0, since it has to drop below
               // zero first.
               if(secondsCounter < 0)
               {
                  // THE END
                  checkWinCondition();
               }
               else
               {
                  // countdown ticks
                  if(whatGasState == 1)
                  {
                     // The start bonus only drains while customers are still being lured. Example:
                     // if modeDecPer is 75000 and 30 seconds remain, the bonus is 2,250,000 and it
                     // loses 75000 per second.
                     modeStartBonus = modeStartBonus - modeDecPer;
                     if(modeStartBonus < 0)
                     {
                        modeStartBonus = 0;
                     }
                     game.display.update_chunky_text("gas_start_bonus", "MODE START BONUS: " + game.convertScore(modeStartBonus));
                  }
                  
                  audioHelper.countdown(secondsCounter, 10);
                  // The warning voice plays at 18 seconds when countdown voices are on and at 8
                  // seconds when they are off, and only in the sale state.
                  if(game.countdownVoiceEnable)
                  {
                     if(whatGasState == 10 && secondsCounter == 18)
                     {
                        audioHelper.playVoice("gas_warning");
                     }
                  }
                  else
                  {
                     if(whatGasState == 10 && secondsCounter == 8)
                     {
                        audioHelper.playVoice("gas_warning");
                     }
                  }

                  updateTimerText();
               }
            }
         }
      }
   }

   /// <summary>
   /// Opens the door with the grind exit and returns true without checking the state.
   /// </summary>
   public bool evt_grindExit()
   {
      // use this to open the doors with blender if thats not possible...
      game.doorMode.changeDoor("open", true);
      return true;
   }

   public bool evt_mode_front_scoop_eject()
   {
      // use scoop for the customer
      if(whatGasState > 0)
      {
         // Once the finder has started, further scoop ejects are ignored.
         return true; // cannot start mode when in mode
      }
      else
      {
         startCustomerFinder();
         return true;
      }
   }

   /// <summary>
   /// Moves to state 1 and sizes the lure phase from gasStationWins and gasChaseWins, then starts
   /// the countdown.
   /// </summary>
   public void startCustomerFinder()
   {
      pinAPI.led_disable("grind_lamp", 1, true);
      whatGasState = 1;
      // Example: 0 wins give 5 cars and 4 or more wins give 2. The cars start on product slots 0
      // to howManyCars-1.
      howManyCars = 5 - game.logicMode.gasStationWins;
      if(howManyCars < 2)
      {
         howManyCars = 2;
      }
      for(int x = 0; x < howManyCars; x++)
      {
         rovingCars[x] = x;
      }

      // Ticks between car moves, 200 minus 10 per win with a floor of 100. Setting the timer to
      // one below the target makes the first move happen on the next tick.
      customerTarget = 200 - (game.logicMode.gasStationWins * 10);
      if(customerTarget < 100)
      {
         customerTarget = 100;
      }
      customerTimer = customerTarget - 1;
      secondsCounter = game.calculateSeconds(30, game.logicMode.gasStationWins, 5, 30);

      // The drain per second scales with gasChaseWins, and the starting bonus is that drain times
      // the full number of seconds.
      modeDecPer  = 75000 * (game.logicMode.gasChaseWins + 1);
      modeStartBonus = modeDecPer * secondsCounter;
      timerActive = true;
   }

   /// <summary>
   /// On each move it clears all ten product arrows, then advances every car one slot, wrapping 9
   /// back to 0, and lights its new arrow pulsing white with newCustomer as the hit handler. The
   /// cars keep their spacing because they all advance together.
   /// </summary>
   public void customerCarLogic()
   {
      // count down for the arrows	
      if(++customerTimer == customerTarget)
      {
         customerTimer = 0;
         for(int pl = 0; pl < 10; pl++)
         {
            game.arrows[productLoc[pl]].modeHandlerOff(true);
         }
         for(int i = 0; i < howManyCars; i++)
         {
            rovingCars[i]++;
            if(rovingCars[i] > 9)
            {
               rovingCars[i] = 0;
            }
            
            game.arrows[productLoc[rovingCars[i]]].modeHandler(255, 255, 255, "pulsing", 1, new AnonDelayedHandler(newCustomer), false);
         }
      }
   }

   /// <summary>
   /// Works in two steps: at customerTarget all product arrows go dark, and 25 ticks later all ten
   /// are relit with offers, after which the timer restarts from zero.
   /// </summary>
   public void rovingSalesLogic()
   {
      customerTimer++;
      if(customerTimer == customerTarget)
      {
         for(int x = 0; x < 10; x++)
         {
            game.arrows[productLoc[x]].modeHandlerOff(true);
         }
         // The first clear after the mode starts or after a sale is silent; later clears play
         // "gasMove".
         if(!suppressSpawnSound)
         {
            audioHelper.playSFX("gasMove");
         }
         else
         {
            suppressSpawnSound = false;
         }
      }
      if(customerTimer == (customerTarget + 25))
      {
         customerTimer = 0;           
         // Offers are laid out starting at saleIndex and wrap around the type table. Example: with
         // saleIndex 2, slot 0 gets type 3 (SOUVENIR) and slot 1 gets type 1 (SODA). Base prices
         // are 0.2, 1.2 and 2 before inflation, and each handler passes its first argument to
         // sellItem as the arrow index.
         int localSaleIndex = saleIndex;
         for(int x = 0; x < 10; x++)
         {
            game.arrows[productLoc[x]].modeHandlerOff(true);
            
            switch (productType[localSaleIndex])
            {
               case 1:
                  game.arrows[productLoc[x]].modeHandler(game.arrowColorJackpot, "blinking", 2, delegate(int i0, int i1, int i2) 
                  {
                      sellItem("SODA", 0.2, i0, game.arrowColorJackpot);
                  }, true, productLoc[x]);	
               break;
               case 2:
                  game.arrows[productLoc[x]].modeHandler(game.arrowColorSuper, "blinking", 2, delegate(int i0, int i1, int i2) 
                  {
                      sellItem("BBQ", 1.2, i0, game.arrowColorSuper);
                  }, true, productLoc[x]);	
               break;
               case 3:
                  game.arrows[productLoc[x]].modeHandler(game.arrowColorModeActive, "blinking", 2, delegate(int i0, int i1, int i2) 
                  {
                      sellItem("SOUVENIR", 2, i0, game.arrowColorModeActive);
                  }, true, productLoc[x]);	
               break;
            }	
            game.arrows[productLoc[x]].setHandlerFlash(game.arrowColorModeActive);	
            localSaleIndex++;
            if(localSaleIndex > 9)
            {
               localSaleIndex = 0;
            }           
         }
         // move to the next spot, how many when you win...
         if(saleIndexDir)
         {
            saleIndex++;
            if(saleIndex > 9)
            {
               saleIndex = 0;
            }
         }
         else
         {
            saleIndex--;
            if(saleIndex < 0)
            {
               saleIndex = 9;
            }
         }
      }

   }

   /// <summary>
   /// The bonus here is 500000 times gasStationWins, so a first run earns nothing from the hit
   /// itself.
   /// </summary>
   public void newCustomer()
   {
      addModeScore(500000 * game.logicMode.gasStationWins);
      startSaleMode();
   }

   /// <summary>
   /// Rebuilds the balance text, e.g. 12.5 becomes "12.50", whose five characters move the text to
   /// the 5-digit position.
   /// </summary>
   public void makeScoreText()
   {
      theBalanceText.Clear();
      theBalanceText.Append(saleValue.ToString("0.00"));
      if(theBalanceText.Length > 4)
      {
         balanceXpos = balanceXpos5digits;
      }
   }

   /// <summary>
   /// Moves to state 5: it stops the clock, awards the remaining start bonus, points the captive
   /// ball at "pump_gas" and clears all 14 arrows. saleLightsOn follows after 1.5 seconds and the
   /// sale screen is drawn after 3 seconds.
   /// </summary>
   public void startSaleMode()
   {
      game.doorMode.leatherfaceSpin(1, (Random.Range(0, 10) > 5));

      // The sale phase starts 50 ticks slower than the lure phase: 250 minus 10 per win, with a
      // floor of 100.
      customerTarget = 250 - (game.logicMode.gasStationWins * 10);
      if(customerTarget < 100)
      {
         customerTarget = 100;
      }
      failMessage = "SHOTS SELL ITEMS";

      timerActive = false;
      for(int x = 1; x < 6; x++)
      {
         pinAPI.led_disable(game.hookLockMode.gasLights[x], 1, true);
      }
      game.hookLockMode.captiveBallHookAdvance(false);
      game.hookLockMode.captiveBallAdvanceSet("pump_gas");
      game.logicMode.setModeColor(game.arrowLightGreen, true);
      game.logicMode.apronGI(true);
      game.logicMode.killAllCombos();
      for(int x = 0; x < 14; x++)
      {
         game.arrows[x].modeHandlerOff(true);
      }


      // A large negative value keeps rovingSalesLogic from acting if it runs before saleLightsOn
      // resets the timer.
      customerTimer = -500;
      game.display.videoSplash("customerLured");
      if(game.logicMode.gasStationWins > 0)
      {
         game.display.splashTextChunky("ratesA", game.TCMoffwhite, game.TCMblack, 0, 10, "SALE PRICE INFLATES", 640, 510, 0, 2.3);
         game.display.splashTextChunky("ratesB", game.TCMoffwhite, game.TCMblack, 0, 10, "ON EACH NEW VISIT", 640, 610, 0, 2.3);
      }
      // Only the bonus left after the per-second drain is awarded; at zero no splash is shown.
      if(modeStartBonus > 0)
      {
         game.display.splashTextChunky("bonus_pointz", game.TCMoffwhite, game.TCMblack, 0, 12, "BONUS: " + game.convertScore(modeStartBonus), 640, 600, 5, 2);
         addModeScore(modeStartBonus);
      }
      audioHelper.playSFX("pumpGas");
      delaySystem.delay("luredSpeech", Name, 0.7,
         delegate()
         {
            audioHelper.speechRange("customer_lured_", 3);
         }
      );
      game.bbqMode.targetUp();
      whatGasState = 5;

      howManyProducts = 9;
      delaySystem.delay("saleStart2", Name, 1.5,
         delegate()
         {
            saleLightsOn();
         }
      );

      delaySystem.delay("saleStartBG", Name, 3.0,
         delegate()
         {
            update_display();
         }
      );

      defaultCabColors();
   }

   /// <summary>
   /// Enters state 10 and starts the sale countdown. Setting the timer one below customerTarget
   /// makes the next tick clear the arrows, and the offers then appear 25 ticks later.
   /// </summary>
   public void saleLightsOn()
   {
      // decide how many of the lights get used here...
      for(int i = 0; i < howManyProducts; i++)
      {
         rovingCars[i] = i + 2;
      }
      customerTimer = customerTarget - 1;
      whatGasState = 10;
      // time limit...
      secondsTick = -50;
      // secondsTick starts at -50, so the first second lasts about 101 ticks instead of 51.
      secondsCounter  = game.calculateSeconds(40, game.logicMode.gasStationWins, 5, 20);
      timerActive = true;

      update_lamps();
   }

   /// <summary>
   /// Records one sale, ignored outside state 10. The price is the base price times inflationRate;
   /// for example, BBQ at 1.3 inflation is 1.56. It slides in a price strip, adds the money half a
   /// second later, delays the next rotation and flashes the cabinet.
   /// </summary>
   public void sellItem(string whichItem, double whichPrice, int whichProductSlot, Color32 apronFlashColor)
   {
      if(whatGasState != 10)
      {
         return;
      }
      // car rumble start ... stop...
      game.doorMode.leatherfaceSpin(1, (Random.Range(0, 10) > 5));

      game.display.Text("SOLD ITEM: " + whichItem);
      double thisSaleValue = 0;
      itemsSoldVoice++;
      if(whichItem != "GAS")
      {
         game.logicMode.backglassFlash(0.5);
      }
      // All product arrows are cleared first, then the sold one is set blinking in its colour.
      eraseProductArrows();

      switch(whichItem)
      {
      case "SODA":
         game.arrows[whichProductSlot].modeSet(this, game.arrowColorJackpot, "blinking", 1, true);
         game.display.videoSplash("sellSoda");
         audioHelper.playSFX("sellSoda");   
         thisSaleValue = whichPrice * game.logicMode.inflationRate;
         sodaSold++;    
         addModeScore(100000);   
         break;
      case "BBQ":
         game.arrows[whichProductSlot].modeSet(this, game.arrowColorSuper, "blinking", 1, true);
         game.display.videoSplash("sellBBQ");       
         audioHelper.playSFX("sellBBQ");     
         thisSaleValue = whichPrice * game.logicMode.inflationRate;    
         bbqSold++; 
         addModeScore(750000);
         break;
      case "SOUVENIR":
         game.arrows[whichProductSlot].modeSet(this, game.arrowColorModeActive, "blinking", 1, true);
         game.display.videoSplash("sellSouvenir");       
         audioHelper.playSFX("sellSouvenir");     
         thisSaleValue = whichPrice * game.logicMode.inflationRate;    
         souvenirSold++; 
         addModeScore(1000000);
         break;
      case "GAS":
         for(int x = 1; x < 6; x++)
         {
            pinAPI.blinkLight(game.hookLockMode.gasLights[x], game.arrowColorModeActive, 1, 1, true);
         }       
         game.display.videoSplash("sellTank");       
         audioHelper.playSFX("sellGas");    
         // GAS ignores whichPrice and uses 10.75 times inflation directly.
         thisSaleValue = 10.75 * game.logicMode.inflationRate;     
         gasTankSold++;  
         addModeScore(5000000);
         break;
      }      

      // Slot 99 marks a gas sale: product arrows are cleared again after 0.5 seconds, while for
      // gas the tank lights are redrawn by update_lamps after 1 second.
      if(whichProductSlot < 99)
      {
         delaySystem.delay("turnArrowsOff", Name, 0.5,
            delegate()
            {
               eraseProductArrows();
            }
         );
      }
      else
      {
         delaySystem.delay("turnGasLightsSolid", Name, 1.0,
            delegate()
            {
               update_lamps();
            }
         );
      }

      int moneyOffset = 114;
      if(thisSaleValue > 9.99)
      {
         moneyOffset = 104;
      }
      // The strip starts off screen at -360, and mode_tick slides it to -10.
      theCurrentPrice = thisSaleValue;
      priceXpos = -360;
      priceXtarget = -10;
      slide = true;
      game.display.splashImage("sale_strip", priceXpos - 20, 339, -2);
      game.display.splashTextFlat("priceText", game.TCMblack, 0, 6, whichItem, priceXpos + 180, 384);
      game.display.splashTextFlat("moneySymbolPrice", game.TCMblack, 0, 7, "$", priceXpos + moneyOffset - 3, 455, 0, 0, 1999, "right");
      game.display.splashTextFlat("moneyPrice", game.TCMblack, 0, 9, thisSaleValue.ToString("0.00"), priceXpos + moneyOffset, 455, 0, 0, 1999, "left");
      // zoom text from below

      game.display.splashTextChunky("itemSoldText", game.TCMoffwhite, game.TCMblack, 0, 12, "ITEM SOLD!", 640, 600, 2);
      game.display.addAnimatedText(new textAnimate(game, "itemSoldText", "chunky", 640, 600, 10, 100, "zoom", "single"), "splash").setScaleTime(0.3, true);

      // add to current balance
      makeScoreText();
      // The balance drawn here is still the old one, because addMoney runs 0.5 seconds later and
      // then updates this text.
      game.display.splashImage("balance_strip", 1280, 339, -2);
      game.display.splashTextFlat("balanceFG", game.TCMblack, 0, 6, "BALANCE", 1095, 384);
      game.display.splashTextFlat("moneySymbolFG", game.TCMblack, 0, 7, "$", balanceXpos - 3, 455, 0, 0, 1999, "right");
      game.display.splashTextFlat("moneyFG", game.TCMblack, 0, 9, theBalanceText.ToString(), balanceXpos, 455, 0, 0, 1999, "left");

      delaySystem.delay("addMoneyToTill", Name, 0.5,
         delegate()
         {
            addMoney(thisSaleValue);
         }
      );

      // refresh saleIndex so more items do not sell
      customerTarget -= 10;
      if(customerTarget < 20)
      {
         customerTarget = 20;
      }
      // Puts the timer 50 ticks before the next clear, so the offers return about 75 ticks after a
      // sale whatever the target is. Example: a target of 20 sets the timer to -30.
      customerTimer = customerTarget - 50;
      suppressSpawnSound = true;
      delaySystem.delay("spawnProductSFX", Name, 0.8,
         delegate()
         {
            audioHelper.playSFX("spawnProduct");
         }
      );

      // attract flourish
      rgbMode.setFlash("speakers", 2, 63, game.kitGreen);
      game.logicMode.apronFlash();

      // lights...
      lights.flash(apronFlashColor, 0.5);

      // set colors back
      delaySystem.delay("resumeColors", Name, 1.50,
         delegate()
         {
            defaultCabColors();
            hippieVoice();
         }
      );
      addModeScore(15000);
   }
   /// <summary>
   /// Switches off the ten product arrows; arrows outside productLoc are left alone.
   /// </summary>
   public void eraseProductArrows()
   {
      for(int x = 0; x < 10; x++)
      {
         game.arrows[productLoc[x]].modeHandlerOff(true);
      } 
   }

   /// <summary>
   /// Sets the topper and speakers to a white-to-grey fade.
   /// </summary>
   public void defaultCabColors()
   {
      rgbMode.setFade("topper", 5, true, new Color32(255,255,255,255), new Color32(150,150,150,255));
      rgbMode.setFade("speakers", 5, true, new Color32(255,255,255,255), new Color32(150,150,150,255));
   }

   public void hippieVoice()
   {
      if(itemsSoldVoice == 1)
      {
         audioHelper.playVoice("gas_station_ask_0");
      }
      if(itemsSoldVoice == 4)
      {
         audioHelper.playVoice("gas_station_ask_1");
      }
   }

   /// <summary>
   /// Adds the sale to the balance, capped at 99.99 (e.g. 98.50 plus 2.60 gives 99.99). It then
   /// moves and rewrites both the splash (FG) and the base-screen (BG) copies of the amount,
   /// because the width may have changed.
   /// </summary>
   public void addMoney(double howMuch)
   {
      saleValue += howMuch;
      if(saleValue > 99.99)
      {
         saleValue = 99.99;
      }
      makeScoreText();
      game.display.update_base_text_pos("moneySymbolFG", balanceXpos - 3, 455);
      game.display.update_base_text_pos("moneyFG", balanceXpos, 455);

      game.display.update_text("moneyFG", theBalanceText.ToString());      

      game.display.update_base_text_pos("moneySymbolBG", balanceXpos - 3, 455);
      game.display.update_base_text_pos("moneyBG", balanceXpos, 455);
      
      game.display.update_text("moneyBG", theBalanceText.ToString());

   }

   /// <summary>
   /// Counts captive ball hits toward the tank, but only in state 10. Hits 1 to 4 show progress and
   /// relight the tank lamps, hit 5 sells GAS, and later hits score 50000 each.
   /// </summary>
   public bool evt_pump_gas_captiveBall_hit()
   {
      if(whatGasState != 10)
      {
         return true;
      }
      if(gasFillProgress == 5)
      {
         addModeScore(50000);
         // having an issue here so dont hit the backglass...
      }
      else
      {
         // enter progress in gas station, then call it "sold"
         gasFillProgress++;
         if(gasFillProgress == 5)
         {
            sellItem("GAS", 10.75, 99, game.arrowYellow);
            game.logicMode.backglassBlink(2);  
         }
         else
         {
            // single image... animate in and out or just...
            game.display.videoSplash("gasProgressSell");
            StringBuilder progressText = new StringBuilder("PROGRESS: ");
            progressText.Append(gasFillProgress.ToString());
            progressText.Append("/5");
            game.display.splashTextChunky("fillProgress1", game.TCMoffwhite, game.TCMblack, 0, 12, "GAS TANK FILLING", 640, 460, 4);
            game.display.splashTextChunky("fillProgress2", game.TCMyellow, game.TCMblack, 0, 12, progressText.ToString(), 640, 600, 0);
            addModeScore(100000);
            audioHelper.playSFX("pumpGas");
            game.logicMode.backglassBlink(1);  
            update_lamps();
         }
      }
      return true;
   }

   /// <summary>
   /// Records a win. The higher gasStationWins makes the next run harder: fewer cars, faster arrows
   /// and more inflation.
   /// </summary>
   public void setWinState()
   {
      game.logicMode.gasStationWins++;
      game.logicMode.gasStationEnable = false;
      game.logicMode.gasStationProgress = 0;
      game.logicMode.checkForWizardModes();
   }
   
   /// <summary>
   /// Leaves the mode enabled at progress 2 after a loss.
   /// </summary>
   public void setRestartState()
   {
      game.logicMode.gasStationEnable = true;
      game.logicMode.gasStationProgress = 2;
   }

   /// <summary>
   /// Adds an items bonus of 50000 per item times (wins + 1), e.g. 6 items with 0 wins give 300000,
   /// then posts three total lines. The listed bonus is the amount before cookMux, and MODE TOTAL
   /// already includes the bonus because it is added first.
   /// </summary>
   public void sendModeTotals(string modeStatus)
   {
      int itemsTotal = sodaSold+bbqSold+souvenirSold+gasTankSold;
      itemsTotal = itemsTotal * 50000 * (game.logicMode.gasStationWins + 1);

      addModeScore(itemsTotal, 0.3, false);

      game.showTotalsMode.addModeTotal("GAS STATION", "ITEMS BONUS", game.convertScore(itemsTotal), modeStatus);
      // Overwrites the balance text with a "$" prefix for the totals screen.
      theBalanceText.Clear();
      theBalanceText.Append("$");
      theBalanceText.Append(saleValue.ToString("0.00"));
      game.showTotalsMode.addModeTotal("GAS STATION", "SALES TOTAL", theBalanceText.ToString(), modeStatus);  
      game.showTotalsMode.addModeTotal("GAS STATION", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
   }

   /// <summary>
   /// A tilt always loses; otherwise one sale is enough. A win also lights grandpa if it is off,
   /// adds the jerry start when grandpa has been won, and lights the store. These side effects run
   /// on each call, and each end path calls it once.
   /// </summary>
   public bool modeWasWon()
   {
      if(game.tiltmode.tilted)
      {
         return false;
      }
      bool localWinCondition = false;
      if (saleValue > 0)
      {        
         localWinCondition = true;
         
         // small bonus to all modes
         game.basegamemode.setModeJustCompleted("GAS STATION");
         // increase grandpa
         if(!game.logicMode.grandpaEnable)
         {
            // turn on grandpa and show it
            game.logicMode.grandpaEnable = true;
            game.showTotalsMode.addNextLit("FEED GRANDPA", "grandpa_thumb", "grandpaModeReady");
         }
         // increase jerry's
         if(game.logicMode.grandpaWins > 0)
         {
            if(game.doorMode.addModeStart("subU_jerry"))
            {
               // turn on jerry and show it
               game.showTotalsMode.addNextLit("JERRY SEARCH", "jerry_thumb", "jerryModeStartPrompt");
            }
         }
         // increase store
         game.logicMode.storeIsLit = 1;
         // store button is lit off of the scoop
         game.logicMode.addScoopFeature("STORE");
         game.showTotalsMode.addNextLit("THE STORE", "store_thumb", "storeModeReady");           
         game.logicMode.modeCompletedCheck(true);
      }

      return localWinCondition;
   }

   /// <summary>
   /// Ends the run: it saves the record only if this run beat it, cancels every pending delay under
   /// this mode's name so no late callbacks fire, and hands the captive ball and hook lock back to
   /// normal play. It then queues the mode for termination.
   /// </summary>
   public void endGasStationMode()
   {
      if(modeScoreBeatFlag)
      {
         highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
      }

      delaySystem.cancel_delayed_mode(Name);  
      audioHelper.stopMusic();

      game.doorMode.changeDoor("open", true);
      game.logicMode.backglass(true);

      // erase arrows
      for(int x = 0; x < 10; x++)
      {
         game.arrows[productLoc[x]].modeHandlerOff(true);  
      }

      game.hookLockMode.hookLockPause(false);
      game.hookLockMode.captiveBallHookAdvance(true);
      game.hookLockMode.captiveBallAdvanceSet("hookLockEnable");
      game.logicMode.combo_settings(true, true);

      // After a tilt, the LCD state is left for the tilt handling.
      if(!game.tiltmode.tilted)
      {
         game.basegamemode.LCDstate = basegameMode.gameStates.ending;
      }      
      game.logicMode.unpauseSelection();
      game.logicMode.progressEnable();
      game.logicMode.update_lamps();
      modestarted = false;
      game.addToTerminateList(Name, this);
   }

   /// <summary>
   /// Handles the end of the countdown or a tilt. The balance goes into cashMoney whether or not
   /// the run is won, and totals are sent before setWinState so the items bonus uses the old win
   /// count.
   /// </summary>
   public void checkWinCondition()
   {
      game.logicMode.cashMoney += saleValue;

      if(modeWasWon())
      {      
         sendModeTotals("MODE COMPLETE");
         setWinState();
         game.showTotalsMode.runModeTotals(false);
         endGasStationMode();
      }
      else
      {
         
         // need to set this for the next time though...
         setRestartState();
         // A tilted loss shows no totals screen.
         if(!game.tiltmode.tilted)
         {
            sendModeTotals(failMessage);
            game.showTotalsMode.runModeTotals(false);
         }
         endGasStationMode();
      }   
      game.modeEndSpeechOverride = false;
   }
  
   public bool evt_MBover()
	{
      return true;
   }

   /// <summary>
   /// Resolves the run when the ball ends, following the same win and loss path as
   /// checkWinCondition but without calling runModeTotals.
   /// </summary>
   public bool evt_ball_ending()
   {
      game.logicMode.cashMoney += saleValue;
      if(modeWasWon())
      {      
         // Totals are sent before setWinState, so the items bonus uses the win count from before the
         // increment.
         sendModeTotals("MODE COMPLETE");
         setWinState();
      }
      else
      {
         setRestartState();
         sendModeTotals(failMessage);
      }
      endGasStationMode();
      return true;
   }

   /// <summary>
   /// A tilt resolves the run at once; modeWasWon returns false for a tilted game.
   /// </summary>
   public bool evt_tilt()
   {
      checkWinCondition();
      return true;
   }

   /// <summary>
   /// Redraws the mode screen 0.75 seconds after a player is added.
   /// </summary>
   public bool evt_player_added()
   {
      delaySystem.delay("switchVideoPlayerAdd", Name, 0.75,
         delegate()
         {  
            update_display();
         }
      );						 
      return true;
   }

   /// <summary>
   /// Writes the remaining seconds into the two placeholders created by update_display.
   /// </summary>
   public void updateTimerText()
   {
      game.display.update_chunky_text("timer_left", secondsCounter.ToString());
      game.display.update_chunky_text("timer_right", secondsCounter.ToString());
   }

   /// <summary>
   /// In state 10 the tank lamps 1..gasFillProgress are lit solid and the next one pulses. Example:
   /// progress 2 lights lamps 1 and 2 and pulses lamp 3. The gas station LED is set white in every
   /// state.
   /// </summary>
   public override bool update_lamps()
   {
      // sale screen
      if (whatGasState == 10)
      {
         for(int i = 1; i < gasFillProgress + 1; i++)
         {
            if(gasFillProgress >= i)
            {
               pinAPI.led_color(game.hookLockMode.gasLights[i], game.arrowColorBuild, 1, true);
            }
            else
            {
               pinAPI.led_disable(game.hookLockMode.gasLights[i], 1, true);
            }
         }
         if(gasFillProgress < 5)
         {
            pinAPI.pulseLight(game.hookLockMode.gasLights[gasFillProgress + 1], game.arrowColorBuild, 1, true);
         }
      }
      pinAPI.led_color("gas_station", 255, 255, 255, 1, true);
      return (true);
   }

   /// <summary>
   /// Draws the base screen for the current state: states 0 and 1 get the lure screen, state 10
   /// gets the sale screen, and state 5 only redraws the base scores.
   /// </summary>
   public void update_display()
   {
      game.displayUpdateTimeCheck();
      switch(whatGasState)
      {
         case 0:
         case 1:
            // roving car, no static stuff
            game.display.videoBase("wait4customer");
            // A blank placeholder that mode_tick fills with the draining start bonus each second.
            game.display.baseTextChunky("gas_start_bonus", game.TCMyellow, game.TCMblack, -10, 0, 7, "  ", 640, 80, 0, "TCM_1");
            game.display.arrowLCD("whiteArrow", 100, 425, 8.0f, 6, 0, 100, "blackArrow");
            game.display.arrowLCD("whiteArrow", 200, 325, 8.0f, 6, 0, 100, "blackArrow");
            game.display.arrowLCD("whiteArrow", 1080, 325, -8.0f, 6, 0, 100, "blackArrow");
            game.display.arrowLCD("whiteArrow", 1180, 425, -8.0f, 6,0, 100, "blackArrow");
            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, " ", 100, 80, 0, "TCM_1");
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, " ", 1180, 80, 0, "TCM_1");
            game.display.baseTextChunky("shot1", game.TCMoffwhite, game.TCMblack, -10, 0, 9, "WHITE SHOTS", 640, 380, 6, "TCM_1");        
            game.display.baseTextChunky("shot2", game.TCMoffwhite, game.TCMblack, -10, 0, 9, "LURE IN CUSTOMERS", 640, 480, 0, "TCM_1");    
            game.display.addAnimatedText(new textAnimate(game, "shot2", "chunky", 640, 480, 630, 650, "hori", "single"), "base");
         break;
         case 10:            
            game.display.videoBase("customerMontage");
            // sale on...
            textXpos = 640;
            game.display.baseTextChunky("roving_prompt", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "ROVING SHOTS SELL ITEMS", textXpos, 125, 6, "TCM_1");
            game.display.addAnimatedText(new textAnimate(game, "roving_prompt", "chunky", 640, 125, 620, 660, "hori", "single"), "base");

            // Refreshes the balance text and position before drawing, so a redraw shows the
            // current amount.
            makeScoreText();
            game.display.baseImage("balance_strip", 1280, 339, -2);
            StringBuilder currentRate = new StringBuilder("CURRENT INFLATION RATE: ");
            currentRate.Append(inflationRateText);
            game.display.baseTextChunky("rates", game.TCMyellow, game.TCMblack, -10, 0, 6, currentRate.ToString(), 640, 245, 0, "TCM_1");
            if(game.logicMode.getCharacter() == "cook")
            {
               game.display.baseTextChunky("ratesCook", game.TCMyellow, game.TCMblack, -10, 0, 6, "+10% COOK BONUS", 640, 325, 0, "TCM_1");
            }   
            game.display.baseTextFlat("balanceBG", game.TCMblack, -3, 0, 6, "BALANCE", 1095, 384, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
            game.display.baseTextFlat("moneySymbolBG", game.TCMblack, -3, 0, 7, "$", balanceXpos - 3, 455, 0, 0, 1999, "right", "TCM_1", false, "appendText_DH_flat");
            game.display.baseTextFlat("moneyBG", game.TCMblack, -3, 0, 9, theBalanceText.ToString(), balanceXpos, 455, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");

            // back to static
            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, " ", 100, 245, 0, "TCM_1");
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, " ", 1180, 245, 0, "TCM_1");

         break;
      }
      game.basegamemode.draw_base_scores();
   }

   /// <summary>
   /// Returns the points after cookMux, truncated to int, e.g. 100000 times 1.2 gives 120000. The
   /// first time the run total passes the stored top score it shows the record splash (unless
   /// canShowRecord is false) and sets modeScoreBeatFlag; from then on the top score follows the
   /// run total.
   /// </summary>
   public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
   {            
      int multipliedPoints = (int)(points * cookMux);
      // log first
      modeTotalScore = modeTotalScore + multipliedPoints;

      if(modeTotalScore > modeTopScore)
      {
         if(!modeScoreBeatFlag)
         {
            if(canShowRecord)
            {
               game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
            }
            // The flag is set even when the splash is suppressed, so endGasStationMode still saves
            // the record.
            modeScoreBeatFlag = true;
            modeTopName = "YOU";
         }         
         modeTopScore = modeTotalScore;
      }
      game.addScore(multipliedPoints, theDelay, false);
      return multipliedPoints;
   }

   /// <summary>
   /// Redraws only while the mode is running.
   /// </summary>
   public bool evt_resume_game()
   {
      if(modestarted)
      {      
         update_display();
      }
      return (true);
   }

   /// <summary>
   /// Redraws only while the mode is running.
   /// </summary>
   public bool evt_update_all_displays()
	{
		if (modestarted)
      {      
         update_display();
      }
		return (true);
	}

}	
