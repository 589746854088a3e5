/*
 * Animates columns of mode-progress tiles on the display. thumbnailObject bobs a named image, bar,
 * bar background and text up and down together once attached. progressColumn owns a GameObject
 * that its progressObject tiles are reparented into, and stacks the tiles one spacing apart. It
 * moves that whole column so a chosen tile sits at the base height. On each tick the column bobs
 * in place, counts down after a completed mode, or slides 10 pixels per tick toward the first
 * enabled tile. Callers add tiles, feed their state, draw them, then call snapToCurrentEnabled to
 * choose the position.
 */
using System.Collections.Generic;
using UnityEngine;

public class thumbnailObject
{
    private pinballController game;
    private string imageName;
    private string textName;
    private string barName;
    private string barBGName;
    private int xPos;
    private int yPosStart;
    private int yPos;
    private bool direction;
    private bool isActive;
    private int timer;

    /// <summary>
    /// Starts inactive, so tick does nothing until attach or enableThumbnail(true); attach should
    /// come first because updatePosition uses the names it stores.
    /// </summary>
    public thumbnailObject(pinballController gamelink)
    {
        game = gamelink;
        isActive = false;
    }

    public void enableThumbnail(bool enable)
    {
        isActive = enable;
    }


    /// <summary>
    /// Stores the element names and rest position, resets the bob timer and activates, but does not
    /// redraw, so the elements only move on the fifth tick after this.
    /// </summary>
    public void attach(string image, string text, string bar, string barBG, int x, int y, bool directionStart)
    {
        imageName = image;
        textName = text;
        barName = bar;
        barBGName = barBG;
        xPos = x;
        yPosStart = y;
        yPos = y;
        direction = directionStart;
        timer = 0;
        isActive = true;

    }

    public void tick()
    {
        if(!isActive)
            return;

        // Only every fifth call moves the elements, by one pixel, so each swing is slow.
        timer++;
        if (timer < 5 )
        {
            return;
        }

        timer = 0;
        // Direction flips only once yPos is more than 5 pixels from the start, so the range is
        // start-6 to start+6: from a start of 100 moving up, yPos falls to 94 before turning.
        if (direction)
        {
            yPos--;
            if (yPos < yPosStart-5)
            {
                direction = false;
            }

        }
        else
        {
            yPos++;
            if (yPos > yPosStart+5)
            {
                direction = true;
            }
        }


        updatePosition();
    }

    public void updatePosition()
    {
        // The image sits 160 pixels above the bar, background and text, which share yPos.
        game.display.update_image(imageName, xPos, yPos-160);
        game.display.update_image(barName, xPos, yPos);
        game.display.update_image(barBGName, xPos, yPos);
        game.display.update_base_text_pos(textName, xPos, yPos);
    }
    
}

public class progressColumn
{
    private enum states { idle, sliceWait, floating, movingToTarget};

    private pinballController game;
    private GameObject parent;
    private GameObject columnGO;
    /// <summary>
    /// Columns begin in floating, so they bob from construction.
    /// </summary>
    private states state = states.floating;
    private int columnNumber;
    /// <summary>
    /// Screen x per column; columnNumber indexes this array, so it must be 0 to 3.
    /// </summary>
    private int[] xPosList = { 245, 530, 815, 1100 };
    private List<progressObject> progressObjects = new List<progressObject>();
    /// <summary>
    /// Tile k is placed at 330 - k*550 inside the column, and the column offset 360 + k*550 is what
    /// the selection methods use to bring tile k into place.
    /// </summary>
    private int yPosCenter = 330;
    private int verticalPixelSpacing = 550;
    private int slotsFilled = 0;
    private int currentIndex = 0;
    private int xPos;
    private int yPosBase;
    private int yPos;
    private int yTarget;
    private int timerA;
    private int timerSliceEnd;
    private bool direction;
    private bool columnModeJustCompleted = false;


    public progressColumn(pinballController gamelink, int columnNumberIn)
    {
        game = gamelink;
        columnNumber = columnNumberIn;
        // Odd columns start moving toward lower y and even ones toward higher y, so neighbouring
        // columns bob out of step.
        direction = ((columnNumber & 1) == 1);
        xPos = xPosList[columnNumber];

        columnGO = new GameObject("progressColumn_" + columnNumber);

    }

    public void attachColumnToBaseLayer(GameObject parentIn)
    {
        parent = parentIn;

        yPosBase = 360;
        yPos = yPosBase;

        // Parents with world position kept, then sets the local position through the display
        // helper.
        columnGO.transform.SetParent(parent.transform, true);
        columnGO.transform.localPosition = new Vector3(0, 0, 0);
        columnGO.transform.localPosition = game.display.update_pos(columnGO, xPos, yPos);
    }


    public void tick(bool slicesRunning = false)
    {

        switch (state)
        {
            case states.sliceWait: {
                    // The countdown only runs while no slices are running, so the pause resumes
                    // counting after they finish.
                    if (!slicesRunning)
                    {
                        timerSliceEnd--;
                        if (timerSliceEnd <= 0)
                        {
                            timerSliceEnd = 0;
                            pauseThenMoveToCurrentEnabled();
                        }


                    }
                    break;
                }

            case states.floating:
                {
                    timerA++;
                    if (timerA < 5)
                    {
                        return;
                    }

                    timerA = 0;
                    if (direction)
                    {
                        yPos--;
                        if (yPos < yPosBase - 5)
                        {
                            direction = false;
                        }

                        columnGO.transform.localPosition = game.display.update_pos(columnGO, xPos, yPos);

                    }
                    else
                    {
                        yPos++;
                        if (yPos > yPosBase + 5)
                        {
                            direction = true;
                        }

                        columnGO.transform.localPosition = game.display.update_pos(columnGO, xPos, yPos);
                    }


                   
                    break;
                }

            case states.movingToTarget: {
                    // Steps 10 pixels per tick, and a step that overshoots snaps to the target
                    // through resetBase. From 360 to 910 takes 55 steps that land exactly, and
                    // then the equality check below ends the move.
                    if (yPos < yTarget)
                    {
                        yPos += 10;

                        if (yPos > yTarget)
                        {
                            resetBase();
                            state = states.floating;
                        }

                        columnGO.transform.localPosition = game.display.update_pos(columnGO, xPos, yPos);

                    }

                    if (yPos > yTarget)
                    {
                        yPos -= 10;

                        if (yPos < yTarget)
                        {
                            resetBase();
                            state = states.floating;
                        }

                        columnGO.transform.localPosition = game.display.update_pos(columnGO, xPos, yPos);
                    }

                    // Catches an exact landing; after an overshoot was already snapped it runs
                    // again, with the same result.
                    if (yPos == yTarget)
                    {
                        resetBase();
                        state = states.floating;
                    }

                    break;
                }
            

        }

       

    }

    /// <summary>
    /// Makes the target the new bobbing centre and restarts the bob timer; it does not move the
    /// GameObject itself.
    /// </summary>
    public void resetBase()
    {
         timerA = 0;
        yPos = yTarget;
        yPosBase = yTarget;
    }

    public void addProgressObject(string imageFilename, string modeNameIn)
    {
        
        // The first tile goes at 330, the second at -220 and the third at -770.
        int tmpPos = yPosCenter - progressObjects.Count * verticalPixelSpacing;
        progressObjects.Add(new progressObject(game, columnNumber, imageFilename, modeNameIn, xPos, tmpPos));

        slotsFilled++;
    }

    public void updateProgressObject(int which, bool modeEnableIn, int progressBarIn, int modeWinsIn)
    {
        // Indices at or beyond the number of tiles added are ignored.
        if (which < slotsFilled)
        {
            progressObjects[which].updateProgressObject( progressBarIn, modeEnableIn, modeWinsIn);
        }
    }

    public void drawProgressObjects()
    {

        // Each tile must be drawn before adoptedParent, which reparents the GameObjects that
        // drawing creates. After that the tiles move with the column.
        foreach (progressObject pO in progressObjects)
        {
            pO.drawProgressObject();
            pO.adoptedParent(columnGO);
        }
    }


    public void snapToCurrentEnabled()
    {
      
        // After setModeCompletedByName, the column jumps to the completed tile and holds it for 50
        // ticks of sliceWait before gliding to the first enabled tile.
        if(columnModeJustCompleted)
        {
            columnModeJustCompleted = false;

            yPosBase = 360 + currentIndex * verticalPixelSpacing;
            yPos = yPosBase;

            columnGO.transform.localPosition = game.display.update_pos(columnGO, xPos, yPos);

            state = states.sliceWait;
            timerSliceEnd = 50;
        }
        else
        {
            int tmpYPos = 360;

           

            // Otherwise the column jumps straight to the first enabled tile, with no animation:
            // with tiles [off, on], currentIndex becomes 1 and yPos 910. If no tile is enabled,
            // the position is left alone and currentIndex ends equal to the tile count.
            currentIndex = 0;
            foreach (progressObject pO in progressObjects)
            {
                if (pO.modeEnable == true)
                {
                    yPosBase = tmpYPos;
                    yPos = yPosBase;
                    yTarget = yPosBase;

                    return;
                }
                else 
                {
                    currentIndex++;
                    tmpYPos += verticalPixelSpacing;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same search as the snap branch but sets a target for movingToTarget instead of
    /// jumping. With no enabled tile, the column resumes bobbing where it is.
    /// </summary>
    public void pauseThenMoveToCurrentEnabled()
    {
        int tmpYPos = 360;

       

        currentIndex = 0;
        foreach (progressObject pO in progressObjects)
        {
            if (pO.modeEnable == true)
            {
                yTarget = tmpYPos;               
                state = states.movingToTarget;
                return;
            }
            else
            {
                currentIndex++;
                tmpYPos += verticalPixelSpacing;
            }
        }

        state = states.floating;

    }

    /// <summary>
    /// Records the first tile whose mode name matches. yPos is set, but the GameObject only moves
    /// when snapToCurrentEnabled runs. A name with no match changes nothing.
    /// </summary>
    public void setModeCompletedByName(string name)
    {
        for(int i=0; i <  progressObjects.Count; i++)
        {
            if (progressObjects[i].modeName == name)
            {
                columnModeJustCompleted = true;
                currentIndex = i;
                yPos = 360 + currentIndex * verticalPixelSpacing;
                return;
            }
        }
    }


    public void clearMode()
    {
        columnModeJustCompleted = false;
    }

    public void destroyColumn()
    {
        progressObjects.Clear();
        // Unity destroys a GameObject's children with it, so the reparented tile objects go too.
        Object.Destroy(columnGO);
    }

}
