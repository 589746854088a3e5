/*
 * Captures every Unity log message through logMessageReceived and appends it to one static text
 * buffer. The same text is also written to a file once init_logfile has opened one. OnGUI draws
 * the buffer in a scrolling text area, in one of five layouts chosen by show_log; the L key cycles
 * those layouts and the W key toggles a second panel. That panel shows hex dumps of byte messages
 * passed to WardenLog, keeping the newest 30. All buffers and the writer are static, so every
 * instance shares them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class logoutput : MonoBehaviour
{
    GUIStyle header = new GUIStyle();
    GUIStyle logwindow = new GUIStyle();
    GUIStyle wardenHeader = new GUIStyle();
    GUIStyle wardenLogWindow = new GUIStyle();
    Vector2 scrollPosition = Vector2.zero;
    Vector2 scrollWarden = Vector2.zero;
    static string log_string = "";
    static string logfile_name = "";
    static int show_log = 0;
    static bool show_warden = false;
    static int log_chars = 10000;
    static StreamWriter logfile = null;
    static string warden_string = "";
    static List<string> lines = new List<string>();
    private Texture2D blackTexture;


    // Start is called before the first frame update
    private void OnEnable()
    {
        Application.logMessageReceived += Log;
    }

    private void Start()
    {
        // A 1x1 black texture, used as the background of all four styles.
        blackTexture = new Texture2D(1, 1);
        blackTexture.SetPixel(0, 0, Color.black);
        blackTexture.Apply();
    }

    public void Log(string _log_string, string stack_trace, LogType type)
    {
        string show_str = _log_string;
        // Only errors, exceptions and asserts get their stack trace appended.
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
        {
            if (!string.IsNullOrEmpty(stack_trace))
            {
                show_str += "\nStack Trace:\n" + stack_trace;
            }
        }

        if (log_string.Length > 0)
        {
            // The last line of the buffer is compared with the raw message, so a repeated one-line
            // message is dropped, while a multi-line one never matches.
            var lines = log_string.Split('\n');
            if (lines.Length > 0)
            {
                // If the log is the same as the last one we just return
                if (lines[lines.Length - 1] == _log_string)
                {
                    return;
                }
            }
        }

        // scroll to bottom
        scrollPosition.y = float.PositiveInfinity;

        string write_str = show_str;
        // Asserts get a stack trace but no timestamp.
        if (type == LogType.Error || type == LogType.Exception)
        {
            // Add the timestamp for error and exception events.
            write_str = String.Format("[{0:HH:mm:ss}] {1}", DateTime.Now, show_str);
        }

        // Build up the game log
        if (log_string.Length > 0)
            log_string += "\n" + new String('-', 50) + "\n";
        log_string += write_str;
        // This local limit is what trims the buffer, keeping its newest 25000 characters; a
        // 25040-character buffer loses its first 40.
        int log_chars = 25000;
        if (log_string.Length > log_chars)
            log_string = log_string.Substring(log_string.Length - log_chars);

        // Also write to the logfile
        try
        {
            if (logfile != null)
            {
                logfile.WriteLine(write_str);
                logfile.Flush();
            }
        }
        catch (Exception ex)
        {
            // Clearing the writer stops later retries, and the Debug.Log below re-enters Log,
            // which then only appends to the buffer.
            logfile = null;
            UnityEngine.Debug.Log("Unable to write to logfile\n" + ex.ToString());
        }
    }

    void OnGUI()
    {
        // Display the game logs
        switch (show_log)
        {
            // Mode 0 draws nothing; only mode 1 adds the error header, and the L cycle never
            // selects it.
            case 1:
                logOnScreen(140, 70, 1000, 630, true);
                break;
            case 2:
                logOnScreen(140, 70, 1000, 630, false);
                break;
            case 3:
                logOnScreen(50, 70, 500, 630, false);
                break;
            case 4:
                logOnScreen(730, 70, 500, 630, false);
                break;
            case 5:
                logOnScreen(140, 500, 1000, 210, false);
                break;
        }
        // Display the Warden Comms
        if (show_warden)
        {
            WardenOnScreen(730, 70, 500, 630);
        }        
    }

    public void WardenLog(params byte[] message)
    {
        if (!show_warden)
        {
            return;
        }
        // BitConverter gives text such as "0A-FF"; replacing the dashes turns it into "0A FF".
        string show_str = BitConverter.ToString(message).Replace("-", " ");
        lines.Add(show_str);

        // Then keep only the 30 latest
        if (lines.Count > 30)
        {
            // With 31 lines, removes the oldest one.
            lines.RemoveRange(0, lines.Count - 30);
        }
        warden_string = string.Join("\n", lines);
        scrollWarden.y = float.PositiveInfinity;
    }

    public void WardenOnScreen(int startX, int startY, int endX, int endY)
    {
        wardenHeader.normal.textColor = Color.white;
        wardenHeader.fontSize = 40;
        wardenHeader.alignment = TextAnchor.MiddleCenter;
        wardenHeader.normal.background = blackTexture;
        GUI.Label(new Rect(startX, 10, endX, 50), "WARDEN->UNITY", wardenHeader);
        wardenLogWindow.normal.background = blackTexture;
        wardenLogWindow.normal.textColor = Color.white;
        wardenLogWindow.fontSize = 24;
        wardenLogWindow.alignment = TextAnchor.UpperLeft;
        wardenLogWindow.wordWrap = true;
        // The measured text height becomes the scroll view's content height, so the whole text can
        // be scrolled; endX and endY act as width and height.
        float h = wardenLogWindow.CalcHeight(new GUIContent(warden_string), endX);
        scrollWarden = GUI.BeginScrollView(new Rect(startX, startY, endX, endY), scrollWarden, new Rect(0f, 0f, endX, h));
        GUI.TextArea(new Rect(0, 0, endX, h), warden_string, wardenLogWindow);
        GUI.EndScrollView();
    }

    public void logOnScreen(int startX, int startY, int endX, int endY, bool isError)
    {
        header.normal.textColor = Color.white;
        header.fontSize = 40;
        header.alignment = TextAnchor.MiddleCenter;
        header.normal.background = blackTexture;

        if (isError)
        {
            GUI.Label(new Rect(0, 10, 1280, 50), "TCM ERROR LOG", header);
        }

        logwindow.normal.background = blackTexture;
        logwindow.normal.textColor = Color.white;
        logwindow.fontSize = 16;
        logwindow.alignment = TextAnchor.UpperLeft;
        logwindow.wordWrap = true;
        float h = logwindow.CalcHeight(new GUIContent(log_string), endX);
        scrollPosition = GUI.BeginScrollView(new Rect(startX, startY, endX, endY), scrollPosition, new Rect(0f, 0f, endX, h));
        // Writing the returned text back lets edits made in the on-screen area change the buffer.
        log_string = GUI.TextArea(new Rect(0, 0, endX, h), log_string, logwindow);
        GUI.EndScrollView();
    }

    private Texture2D MakeTex(int width, int height, Color color)
    {
        // Fills a width-by-height array with one color and uploads it as a texture.
        Color[] pix = new Color[width * height];

        for (int i = 0; i < pix.Length; i++)
        {
            pix[i] = color;
        }

        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();

        return result;
    }

    public void Close()
    {
        if (logfile != null)
        {
            logfile.Close();
            logfile = null;
        }
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.W))
        {
            show_warden = !show_warden;
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            toggleLogWindow();
        }
        // Scroll keys act only while a log layout is showing.
        if (show_log == 0)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.PageUp))
        {
            scrollPosition.y -= 100;

        }
        else if (Input.GetKeyDown(KeyCode.PageDown))
        {
            scrollPosition.y += 100;
        }
        if (Input.GetKeyDown(KeyCode.Home))
        {
            scrollPosition.y = 0;
        }
    }   

    public void toggleLogWindow()
    {
        // Cycles 2, 3, 4, 5, then off; from 0 or 1 the next mode is 2.
        switch (show_log)
        {
            case 0:
                show_log = 2;
                break;
            case 1:
                show_log = 2;
                break;
            case 2:
                show_log = 3;
                break;
            case 3:
                show_log = 4;
                break;
            case 4:
                show_log = 5;
                break;
            case 5:
                show_log = 0;
                break;
        }
    }

    public void guiState(int theState)
    {
        show_log = theState; 
    }

    /// <summary>
    /// Returns 0 when a timestamped file is open for appending, and -1 on an unrecognized OS or
    /// when opening fails.
    /// </summary>
    public int init_logfile()
    {
        // Set the log file path.
        string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");

        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
        {
            string dir = "/game/logs/";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            logfile_name = dir + "TCM_unity_" + timestamp + ".log";
        }
        else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
        {
            string dir = "c:\\TCM_game\\logs\\";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            logfile_name = dir + "TCM_unity_" + timestamp + ".log";
        }
        else
        {
            if (Constants.debug_level >= 1)
                UnityEngine.Debug.Log("ERROR: OS not recognized");
            return -1;
        }
        // Open the log file for appending
        logfile = null;
        try
        {
            logfile = new StreamWriter(logfile_name, true);
        }
        catch (Exception e)
        {
            logfile = null;
            UnityEngine.Debug.Log("Could not initialize logfile " + logfile_name);
            UnityEngine.Debug.Log(e.ToString());
            return -1;
        }
        return 0;
    }

    public string GetRecent() { return log_string; }

    private void OnDisable()
    {
        Application.logMessageReceived -= Log;
        // The shared log file stays open while the component is disabled; it is closed on destroy.
    }

    /// <summary>
    /// Closing also nulls the shared writer, so no instance writes to it afterwards.
    /// </summary>
    private void OnDestroy()
    {
        Close();
    }
}
