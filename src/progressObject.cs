/*
 * Holds one mode's progress state and builds its on-screen tile. updateProgressObject stores the
 * bar value, enabled flag and win count. drawProgressObject turns these into an image, bar
 * background, bar, name text, win text and a cross-out image through the display helper.
 * adoptedParent then moves those objects under a column, so drawing must come first.
 */
using UnityEngine;

public class progressObject
{
    private pinballController game;
    private string imageFilename;
    private string messageText = " ";
    public string modeName;
    /// <summary>
    /// Public so the column can find the first enabled tile.
    /// </summary>
    public bool modeEnable;
    private int progressBar;
    private int modeWins;
    private GameObject imageGO, messageGO, barGO, barBackgroundGO, textGO, winTextGO, xOutGO;
    private int xPos, yPos;
    private int barYoffset = 160;

    public progressObject(pinballController gamelink, int which, string imageFilenameIn, string modeNameIn, int xPosIn, int yPosIn)
    {
        game = gamelink;
        imageFilename = imageFilenameIn;
        modeName = modeNameIn;
        xPos = xPosIn;
        yPos = yPosIn;

    }

    public void updateProgressObject( int progressBarIn, bool modeEnableIn, int modeWinsIn )
    {
        progressBar = progressBarIn;
        modeEnable = modeEnableIn;
        modeWins = modeWinsIn; 
    }


    public void drawProgressObject( )
    {
        string winsString = " ";
        bool xOut = false;

        // The cross-out is shown only for a mode that has at least one win and is not currently
        // enabled.
        if (modeWins > 0)
        {
            winsString = "WINS: " + modeWins;
            if(modeEnable != true)
            {
                xOut = true;
            }

        }

     
        int barFillType = 0;

        int barFill = progressBar;

        // Values 99 and 90 both load bar image 3 with load type 4; any other value names its own
        // bar image and uses load type 0.
        if (barFill == 99 || barFill == 90)
        {
            barFill = 3;
            barFillType = 4;
        }

        
        imageGO = game.display.baseImage(imageFilename, "bar_image_" + modeName, xPos, yPos, layerOrder: -1);
        barBackgroundGO = game.display.baseImage("progress_bar_BG", "bar_BG_" + modeName, xPos, yPos + barYoffset, layerOrder: -2);
        barGO = game.display.baseImage("progress_bar_" + barFill, "bar_" + modeName, xPos, yPos + barYoffset, layerOrder: -3, loadType: barFillType);
        textGO = game.display.baseTextFlat("bar_text_" + modeName, game.TCMwhite, -4, 0, 3, modeName, xPos, yPos + barYoffset);
        // The win text sits 45 pixels above the bar, at yPos + 115.
        winTextGO = game.display.baseTextFlat("win_text_" + modeName, game.TCMyellow, -4, 0, 4, winsString, xPos, yPos + (barYoffset-45));
        xOutGO = game.display.baseImage("x_out", "xOut_" + modeName, xPos, yPos, layerOrder: -2);
        game.display.setObjectActive(xOutGO, xOut);
    }

    public void adoptedParent( GameObject newParent)
    {
        // Passing true keeps each object where it was drawn, so its place within the column stays
        // fixed from then on.
        imageGO.transform.SetParent(newParent.transform, true);
        barGO.transform.SetParent(newParent.transform, true);
        barBackgroundGO.transform.SetParent(newParent.transform, true);
        textGO.transform.SetParent(newParent.transform, true);
        winTextGO.transform.SetParent(newParent.transform, true);
        
        xOutGO.transform.SetParent(newParent.transform, true);
    }
}
