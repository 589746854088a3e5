using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The saved high score file: the grand champion and the top five (top_scores[0] is the champion,
/// [1] to [5] are 1ST to 5TH), the per-mode records, and the scores of the last game.
/// </summary>
public class highscore_Table : IOFeature
{
    public List<mode_score> top_scores = new List<mode_score>();
    public List<mode_score> mode_scores = new List<mode_score>();
    public List<long> last_scores = new List<long>();

    public highscore_Table(string filename) : base(filename)
    {
        this.filename = filename;
    }
}

/// <summary>
/// Keeps the high score table. The controller calls load() at start; modes fetch their record with
/// getModeScoreObject and hand a beaten record back with setModeNewTopScore, under "PLAYER n" until
/// the player enters initials in highscoreMode at the end of the game.
/// </summary>
public static class highscoreHandler
{
    public const int tableSize = 6;
    static string[] modeNames = { "DOOR FRENZY", "HOOK MULTIBALL", "GRAVE ROBBING", "HITCHHIKER", "WOODS CHASE", "LEATHERFACE",
        "THE COOK", "THE FAMILY", "GAS STATION", "GRANDPA", "NIGHT CHASE", "DINNER", "KIRK", "PAM", "JERRY", "FRANKLIN", "SALLY" };
    static long[] defaultTopScores = { 50000000, 40000000, 30000000, 20000000, 15000000, 10000000 };
    const long defaultModeScore = 1000000;

    public static highscore_Table table = withDefaults(new highscore_Table("highscores.json"));
    /// <summary>
    /// Mode records set during the current game, by the player index that set them.
    /// </summary>
    public static Dictionary<mode_score, int> pendingModeRecords = new Dictionary<mode_score, int>();

    public static List<long> last_scores
    {
        get { return table.last_scores; }
    }

    public static void load()
    {
        table = withDefaults((highscore_Table)new highscore_Table("highscores.json").Load());
        pendingModeRecords.Clear();
        save();
    }

    public static void save()
    {
        table.Save();
    }

    /// <summary>
    /// Fills what the file lacks: a first start, or a mode record added since it was written.
    /// </summary>
    static highscore_Table withDefaults(highscore_Table t)
    {
        for (int i = t.top_scores.Count; i < tableSize; i++)
        {
            t.top_scores.Add(new mode_score(i == 0 ? "GRAND CHAMPION" : "HIGH SCORE " + i, "", defaultTopScores[i]));
        }
        foreach (string name in modeNames)
        {
            if (t.mode_scores.Find(x => x.modeName == name) == null)
            {
                t.mode_scores.Add(new mode_score(name, "", defaultModeScore));
            }
        }
        return t;
    }

    /// <summary>
    /// i = 0 is the grand champion, 1 to 5 are the top five.
    /// </summary>
    public static (string name, long score) getScore(int i)
    {
        return (table.top_scores[i].playerName, table.top_scores[i].score);
    }

    public static mode_score getModeScoreObject(string modeName)
    {
        mode_score record = table.mode_scores.Find(x => x.modeName == modeName);
        if (record == null)
        {
            record = new mode_score(modeName, "", defaultModeScore);
            table.mode_scores.Add(record);
        }
        return record;
    }

    /// <summary>
    /// A mode that never fetched its record passes null and gets an empty record.
    /// </summary>
    public static (string name, long score) getRecordsFromMode(mode_score record)
    {
        if (record == null)
        {
            return ("", 0);
        }
        return (record.playerName, record.score);
    }

    public static void setModeNewTopScore(mode_score record, int playerIndex, string playerName, long score)
    {
        if (record == null || score <= record.score)
        {
            return;
        }
        Debug.Log("NEW TOP " + record.modeName + ": " + playerName + " " + score);
        record.playerName = playerName;
        record.score = score;
        pendingModeRecords[record] = playerIndex;
        save();
    }

    public static (string mode, string player, long score) getModeNamePlayerAndScore(int i)
    {
        mode_score record = table.mode_scores[i];
        return (record.modeName, record.playerName, record.score);
    }

    public static int getModeScoreCount()
    {
        return table.mode_scores.Count;
    }

    /// <summary>
    /// The place (0 = grand champion) each of the given scores would take in the table, or -1.
    /// A score must beat an entry to pass it, and a higher score of the same game ranks first.
    /// </summary>
    public static int[] placesFor(List<long> scores)
    {
        int[] places = new int[scores.Count];
        for (int p = 0; p < scores.Count; p++)
        {
            int place = 0;
            foreach (mode_score entry in table.top_scores)
            {
                if (entry.score >= scores[p]) place++;
            }
            for (int q = 0; q < scores.Count; q++)
            {
                if (q != p && (scores[q] > scores[p] || (scores[q] == scores[p] && q < p))) place++;
            }
            places[p] = place < tableSize && scores[p] > 0 ? place : -1;
        }
        return places;
    }

    /// <summary>
    /// Puts the scores and names of a finished game into the table (places from placesFor), gives
    /// each player's new mode records the player's name, and saves.
    /// </summary>
    public static void enterScores(List<long> scores, List<string> names)
    {
        int[] places = placesFor(scores);
        List<mode_score> newTable = new List<mode_score>(table.top_scores);
        // Inserting in order of place puts each score below everything that ranks above it.
        for (int place = 0; place < tableSize; place++)
        {
            int p = System.Array.IndexOf(places, place);
            if (p > -1) newTable.Insert(place, new mode_score("", names[p], scores[p]));
        }
        for (int i = 0; i < tableSize; i++)
        {
            table.top_scores[i] = new mode_score(i == 0 ? "GRAND CHAMPION" : "HIGH SCORE " + i, newTable[i].playerName, newTable[i].score);
        }
        foreach (KeyValuePair<mode_score, int> pending in pendingModeRecords)
        {
            if (pending.Value < names.Count && names[pending.Value].Trim() != "") pending.Key.playerName = names[pending.Value];
        }
        pendingModeRecords.Clear();
        save();
    }
}
