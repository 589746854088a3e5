/*
 * Tracks one timed combo. addArrow builds the list of arrows and their point values, start lights
 * those arrows and starts a countdown, and comboTick, called each tick, signals the halfway point
 * and ends the combo at zero. end turns the arrows off, empties the lists and raises comboEnded
 * unless the combo was collected. A handler given to setHandler runs at most once per setting,
 * through checkHandler.
 */
using System.Collections.Generic;

public class comboObject
{
    pinballController game;
    comboHandler handler;
    public bool active;
    public List<int> comboArrowsIndex = new List<int>();
    public List<int> comboArrowsPoints = new List<int>();
    public List<int> comboArrowsValue = new List<int>();
    public int timerCurrent;
    public int timerStart = 300;
    public int baseComboValue = 50000;
    public int comboScore;
    public int colorCode;
    public int numberArrows;
    public string comboName;
    public bool appearSFX;

    public comboObject(string theName,pinballController game)
    {
        this.game = game;
        comboName = theName;
    }
    public void comboTick()
    {
        if (!active)
        {
            return;
        }
        if (timerCurrent > 0)
        {
            timerCurrent--;
            // Halfway is measured against timerStart (150 with the default 300), not against the
            // value that start copied from logicMode.comboTimerStart.
            if (timerCurrent == timerStart / 2)
            {//Halfway
                for (int i = 0; i < comboArrowsIndex.Count; i++)
                {
                    game.arrows[comboArrowsIndex[i]].comboChangeSpeed(1);
                }
                game.callEvent("combo_halfway");
            }
            if (timerCurrent == 0)
            {
                end();
            }
        }
    }
    public void start(bool thisJustCollected = false, int whichArrowStarted = 0)
    {
        // Counted before this object sets active.
        int combos = game.logicMode.countCombos();
        active = true;
        timerCurrent = game.logicMode.comboTimerStart;
        for (int i =0; i < comboArrowsIndex.Count; i++)
        {
            game.arrows[comboArrowsIndex[i]].comboOn(comboName, comboArrowsPoints[i], 4);
        }
        // Only when combos is 0 and the starting arrow is not in mode use does this record where
        // the chain began.
        if (!game.arrows[whichArrowStarted].modeUse && combos == 0)
        {//Handoff lit arrow to chain manager
            game.logicMode.comboChainStartedAt = whichArrowStarted;
            if (!thisJustCollected && game.combomode.comboSFX)
            {//sfx only for late runs into combos seems sloppy
                audioHelper.playSFX("comboAppear");
            }
        }
        game.callEvent("combo_ready");
    }
    public void clear()
    {
        comboArrowsIndex.Clear();
        comboArrowsPoints.Clear();
    }
    public bool check()
    {
        return active;
    }
    public void end(bool gotCombo = false)
    {
        if (!active)
        {
            return;
        }
        active = false;
        timerCurrent = 0;
        for (int i=0; i < comboArrowsIndex.Count; i++)
        {
            game.arrows[comboArrowsIndex[i]].comboOffNew(comboName);
        }
        // clear empties the index and point lists, so addArrow must rebuild them before the next
        // start.
        clear();
        if (!gotCombo)
        {
            game.callEvent("comboEnded");
        }
    }
    public void addArrow(int whichArrow, float mux)
    {
        comboArrowsIndex.Add(whichArrow);
        // Points scale the 50000 base and are truncated to int: mux 1.5 gives 75000.
        comboArrowsPoints.Add((int)(baseComboValue * mux));
    }
    public void setHandler(comboHandler handlerIn)
    {
        handler = handlerIn;
    }
    public void checkHandler()
    {
        // Cleared after the call, so the handler runs once per setHandler.
        if (handler != null)
        {
            handler();
            handler = null;
        }
    }
}
