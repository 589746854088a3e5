/*
 * Runs the machine's update and log-export steps. machine_start_update ends attract mode, pulses a
 * light, and two seconds later start_update creates a GameObject carrying an updateprocess
 * component and hands it this mode. done shows the completion message and sets game.gameupdated.
 * get_log_files uses game.Bash to pack /game/logs into a timestamped archive under /media, then
 * unmounts /media.
 */
using UnityEngine;
using System.Text;

public class updateMode : Mode
{
    public pinballController game;
    public bool modestarted;

    public GameObject up;
    public updateprocess up_script;
    public LightShow redFlash;

    public updateMode(pinballController game) : base(game, 99999, "updatemode", "system")
    {
        this.game = game;
    }

    public void done() {
        game.display.show_update_messages("LOAD COMPLETE", "RESTART GAME TO UPDATE");
        pinAPI.pulseLight(0, 0, 255, 0, 1, 76, true);
        game.gameupdated = true;
    }

    public bool machine_start_update() {

        game.attractmode.attractModeEnd();
        pinAPI.pulseLight(0, 255, 0, 0, 1, 76, true);

        delaySystem.delay("start_update", Name, 2, delegate () {
            start_update();
        });

        return true;
    }

    public void start_update() {

        up = new GameObject("updateprocess");
        up_script = up.AddComponent<updateprocess>();
        up_script.start_update(this);
    }

    public void get_log_files()
    {       
        // Names the archive from local time down to the second, so exports made in different
        // seconds get different files.
        string d = (System.DateTime.Now).ToString("MMddyyyyHHmmss");

        StringBuilder fullLogMFLString = new StringBuilder("tar -czvf /media/logs-");
        fullLogMFLString.Append(d);
        fullLogMFLString.Append(".tar.gz /game/logs");

        game.Bash("sync");
        game.Bash(fullLogMFLString.ToString());
        game.Bash("sync");
        // The logs are deleted right after the archive command, only if the archive can be read back.
        game.Bash("tar -tzf /media/logs-" + d + ".tar.gz > /dev/null && rm -rf /game/logs/*");
        game.Bash("sync"); // this line might not work on its own due to async nature of bash
        // The preceding sync calls push pending writes out before /media is unmounted.
        game.Bash("umount /media");
        game.Bash("sync");

        // game_updating is set two seconds later through delaySystem, not when this method
        // returns.
        delaySystem.delay("update_done", Name, 2, delegate () {
            game.machinemode.game_updating = true;
        });

    } // end get_log_files
}
