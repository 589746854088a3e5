using System.IO;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Loads a software update from USB media. updateMode adds this component and calls start_update;
/// the files under /game/media/TCM/update are copied over the game folder /game/code on a worker
/// thread, so the game loop keeps running, and updateMode.done() is called back once they are
/// written ("RESTART GAME TO UPDATE"). Without an update on the media nothing is copied and the
/// machine is released again.
/// </summary>
public class updateprocess : MonoBehaviour
{
    public const string updateFolder = "/game/media/TCM/update";
    public const string gameFolder = "/game/code";
    private updateMode caller;
    private Task<bool> copy;

    public void start_update(updateMode caller)
    {
        this.caller = caller;
        Debug.Log("UPDATE: looking for " + updateFolder);
        copy = Task.Run(() =>
        {
            if (!Directory.Exists(updateFolder)) return false;
            caller.game.Bash("mkdir -p " + gameFolder + " && cp -r " + updateFolder + "/. " + gameFolder + "/ && sync");
            return true;
        });
    }

    private void Update()
    {
        if (copy == null || !copy.IsCompleted) return;
        bool found = copy.Status == TaskStatus.RanToCompletion && copy.Result;
        copy = null;
        if (found)
        {
            Debug.Log("UPDATE: copied to " + gameFolder);
            caller.done();
        }
        else
        {
            Debug.Log("UPDATE: no update found");
            caller.game.display.show_update_messages("NO UPDATE FOUND", "CHECK USB MEDIA");
            caller.game.machinemode.game_updating = false;
        }
    }
}
