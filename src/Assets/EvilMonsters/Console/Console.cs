/*
 * Runs an in-game text console. Log lines are kept in a static list capped at bufferLines, and
 * lines below the severity threshold are dropped. Commands live in a static dictionary keyed by
 * their first word. Awake creates the command, help and history collections, so registerCommand
 * needs Awake to have run. Update polls keys through InputDirector, slides the NGUI panel open or
 * shut, and redraws the label only when the changed flag is set. Outside the editor, the console
 * works only while CheatCode is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class Console : MonoBehaviour
{
    //drawing parema
    public bool showConsole;
    /// <summary>
    /// Pressing this key toggles the console; Escape only closes it.
    /// </summary>
    public KeyCode toggleKey;

    public GameObject backgroundBarrier;
    public UILabel consoleTextPanel;
    public UIInput inputText;
    public UIPanel mainPanel;
    public UITable buttonsTable;
    public GameObject consoleButtonBlueprint;

    private int offsetY;
    private string[] logLevelNames;

    /// <summary>
    /// Number of lines shown per page; it is also the step size for PageUp and PageDown.
    /// </summary>
    public int showLines = 20;
    /// <summary>
    /// Once the list holds more than this many lines, the oldest is removed on each new log.
    /// </summary>
    public static int bufferLines = 300;

    /// <summary>
    /// Leveled messages pass when their level is numerically at or below this threshold, with
    /// levels ordered as in logLevelNames.
    /// </summary>
    public static ConsoleLogLevel messageThresold = ConsoleLogLevel.Info;

    /// <summary>
    /// Handlers receive the command word, the rest of the line as one string, and every
    /// space-separated word including the command.
    /// </summary>
    public delegate void CommandDelegate(string command, string param, string[] parArray);
    public delegate void OnConsoleToggled(bool enabled);

    protected static Dictionary<string, CommandDelegate> commands;
    protected static Dictionary<string, string> helps;
    protected static Dictionary<string, ConsoleButton> buttons;
    /// <summary>
    /// Command history, newest entry at index 0.
    /// </summary>
    protected static List<string> commandBuffer;
    /// <summary>
    /// Characters outside this set are removed from typed commands before parsing.
    /// </summary>
    protected static string allowedChars;

    protected int height;
    public static bool _opened = false;

    public static OnConsoleToggled onConsoleToggled = null;


    public static bool opened
    {
        get
        {
            return _opened;
        }
        set
        {
            // The setter also toggles the input-blocking barrier and notifies listeners; it
            // dereferences Self, so it needs a live instance.
            _opened = value;
            Self.backgroundBarrier.SetActive(_opened);
            if (onConsoleToggled!=null)
            {
                onConsoleToggled(_opened);
            }
        }
    }


    /// <summary>
    /// Shared by every log call, even before Awake, because it is created at type initialization.
    /// </summary>
    protected static List<string> lines = new List<string>();
    /// <summary>
    /// Marks that the display is out of date; Update redraws and clears it.
    /// </summary>
    protected static bool changed = true;
    protected static Console _self;

    // singleton
    public static Console Self
    {
        get
        {
            return _self;
        }
    }


    #region MonoBehaviour
    void Awake()
    {
        _self = this;
        // The array index is cast to and from ConsoleLogLevel, so this order must match the enum's
        // numeric values.
        logLevelNames = new string[]{"Error","Warning","Info","DebugMessage"};

        allowedChars = " ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789|\\!\"=?^-_,;.:#<>+*@$%&/()[]{}";
        commands = new Dictionary<string, CommandDelegate>();
        buttons = new Dictionary<string, ConsoleButton>();
        helps = new Dictionary<string, string>();
        commandBuffer = new List<string>();

        if (GameOptions.Self != null)
        {
            setLogLevel(GameOptions.Self.EvilConsole_LogLEvel);
        }

        //default commands
        registerCommand("help", commandHelp, "Shows all available commands");
        registerCommand("loglevel", commandLogLevel, "Shows and sets actual loglevel.\nloglevel <Error,Warning,Info,DebugMessage>: sets log level\nloglevel: shows current loglevel" );
        registerCommand("sysinfo", commandSysInfo, "Show system infos");
        registerCommand("clear", commandClear, "Clears the console");
        registerCommand("history", commandHistory, "Shows command history");
        registerCommand("consoletest", commandTest, "A console loglevel test");
    }

    void Update()
    {
        // In a non-editor build with cheats off, an open console is closed and all other input is
        // ignored.
        if (Application.isEditor == false && CheatCode.Self.active == false)
        {
            if (opened)
            {
                toggleConsole();
            }
            return;
        }
        if (InputDirector.getKeyDown("All", toggleKey) || (opened && InputDirector.getKeyDown("All", KeyCode.Escape)))
        {
            toggleConsole();
        }
        if (opened)
        {
            if (InputDirector.getKeyDown("All", KeyCode.PageUp))
            {
                upOnePage();
            }
            if (InputDirector.getKeyDown("All", KeyCode.PageDown))
            {
                downOnePage();
            }
            if (InputDirector.getKeyDown("All", KeyCode.UpArrow))
            {
                onUpArrow();
            }
            if (InputDirector.getKeyDown("All", KeyCode.DownArrow))
            {
                onDownArrow();
            }
            if (InputDirector.getKeyDown("All", KeyCode.Home))
            {
                firstPage();
            }
            if (InputDirector.getKeyDown("All", KeyCode.End))
            {
                lastPage();
            }
            // The flag is cleared even when showConsole is false, so nothing is drawn until the
            // next change.
            if (changed)
            {
                if (showConsole)
                {
                    drawConsole();
                }
                changed = false;
            }
        }
        else
        {
            // While closed, the input field is emptied every frame, so no typed text carries over
            // to the next opening.
            inputText.value = System.String.Empty;
        }
    }
    #endregion

    public void firstPage() 
    {
    }

    public void lastPage()
    {
        offsetY = 0;
    }

    public void upOnePage()
    {
        offsetY+=showLines;
        if (offsetY > lines.Count)
        {
            offsetY = lines.Count;
        }
        changed = true;
    }
    public void downOnePage()
    {
        offsetY-=showLines;
        if (offsetY < 0)
        {
            offsetY = 0;
        }
        changed = true;

    }

    public bool drwaOnlyFirstLine;

    /// <summary>
    /// Does nothing while hidden by showConsole or while a slide is in progress. The slide distance
    /// is the y difference between the panel's first two world corners.
    /// </summary>
    public void toggleConsole()
    {
        if (showConsole == false)
        {
            return;
        }
        if (consoleMoving)
        {
            return;
        }

        Vector3[] wc = mainPanel.worldCorners;
        float height = wc[0].y - wc[1].y;

        Vector3 startPos = transform.position;
        if (opened)
        {
            consoleMoving = true;
            inputText.RemoveFocus();
            Easing.easeFloat(transform.position.y, transform.position.y - height, 0.25f, EasingType.InOutCubic, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(delegate (Easing es, float val)
            {
                mainPanel.transform.position = new Vector3(startPos.x, val, startPos.z);

            }).setOnEasingComplete(delegate (Easing a)
            {
                consoleMoving = false;
            });
            // Closing marks the console closed at once, while the panel is still sliding.
            opened = false;
            inputText.value = System.String.Empty;
        }
        else
        {
            consoleMoving = true;
            Easing.easeFloat(transform.position.y, transform.position.y + height, 0.25f, EasingType.InOutCubic, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(delegate (Easing es, float val)
            {
                mainPanel.transform.position = new Vector3(startPos.x, val, startPos.z);
            }).setOnEasingComplete(delegate (Easing a)
            {
                consoleMoving = false;
                // Opening sets opened only when the slide finishes, so the barrier, listeners and
                // key handling start afterwards.
                opened = true;
            });
            inputText.isSelected = true;
            inputText.value = System.String.Empty;
        }

    }

    #region calls
    public static void setLogLevel(ConsoleLogLevel level)
    {
        messageThresold = level;
    }

    /// <summary>
    /// Adds the line unfiltered and drops the oldest once the count exceeds bufferLines, so at most
    /// bufferLines lines are kept.
    /// </summary>
    protected static void _log(string line)
    {
        lines.Add(line);
        changed = true;
        if (lines.Count > bufferLines)
        {
            lines.RemoveAt(0);
        }
    }

    public static void log(string line)
    {
        _log(line);
    }

    public static void log(string line, ConsoleLogLevel level)
    {
        // With the threshold at Info, Error, Warning and Info lines are stored and DebugMessage
        // lines are dropped.
        if (level <= messageThresold)
        {
            _log(line);
        }
    }

    /// <summary>
    /// The bracketed hex prefixes are NGUI colour tags, and [-] ends the colour.
    /// </summary>
    public static void info(string line)
    {
        log("[00F4EA][INFO][-] " + line, ConsoleLogLevel.Info);
    }

    public static void warning(string line)
    {
        log("[f4f400][WARNING][-] " + line, ConsoleLogLevel.Warning);
    }

    public static void debug(string line)
    {
        log("[00ff00][DEBUG][-] " + line, ConsoleLogLevel.DebugMessage);
    }

    public static void error(string line)
    {
        log("[ff0000][ERROR][-] " + line, ConsoleLogLevel.Error);
    }


    /// <summary>
    /// Titles bypass the level filter, so they always appear.
    /// </summary>
    public static void title(string title)
    {
        Console.log("\n*** [ff7878]" + title + "[-] ***");
    }

    public static void systemInfo()
    {
        title("System Info");
        log("[00ff00]OS:[-] " + SystemInfo.operatingSystem);
        log("[00ff00]CPU:[-] " + SystemInfo.processorCount + " core, " + SystemInfo.processorType);
        log("[00ff00]Mem:[-] " + SystemInfo.systemMemorySize + "Mb");
        log("[00ff00]Gfx:[-] " + SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceVersion + " " + SystemInfo.graphicsMemorySize + "Mb");
        log("[00ff00]Res:[-] " + Screen.width + "x" + Screen.height);
    }

    /// <summary>
    /// Runs either the given command or the text in the input field. The input field is cleared in
    /// both cases.
    /// </summary>
    public void onCommand(string cmdToSend = null)
    {
        string line = inputText.value;
        if (cmdToSend!=null)
        {
            line = cmdToSend;
        }

        if (line.Trim() == string.Empty)
        {
            return;
        }

        // Running a command resets the history cursor and scrolls back to the newest lines.
        bufferIndex = -1;
        offsetY = 0;

        // remove all not allowed characters
        string tmp = string.Empty;
        // For example, tabs and accented letters are dropped here.
        for (int i = 0; i < line.Length; i++)
        {
            if (allowedChars.IndexOf(line[i]) != -1)
            {
                tmp += line[i];
            }
        }
        line = tmp;
        // add to command buffer
        if (commandBuffer.Count == 0 || commandBuffer[0] != line)
        {
            // Reversing, appending and reversing again inserts the line at index 0, skipping it
            // when it repeats the newest entry.
            commandBuffer.Reverse();
            commandBuffer.Add(line);
            commandBuffer.Reverse();
        }
        inputText.value = string.Empty;

        // For "loglevel Info", par is {"loglevel", "Info"} and par2 is the same; for "a b c", par
        // is {"a", "b c"} and par2 is {"a", "b", "c"}.
        string[] par = line.Trim(new char[] { ' ', '\n', '\t', '\r' }).Split(new char[] { ' ' }, 2);
        string[] par2 = line.Trim(new char[] { ' ', '\n', '\t', '\r' }).Split(new char[] { ' ' });
        string command = string.Empty;
        string param = string.Empty;

        if (par.Length > 0)
        {
            command = par[0];
        }
        if (par.Length > 1)
        {
            param = par[1];
        }

        if (commands.ContainsKey(command))
        {
            commands[command](command, param, par2);
        }
        else
        {
            // Unknown commands are reported through the unfiltered log, so they show at any level.
            log("ERROR: Command <"+ par[0] +"> not found");
        }
    }

    /// <summary>
    /// Registering an existing name replaces both its handler and its help text.
    /// </summary>
    public static void registerCommand(string command, CommandDelegate cmd, string help)
    {
        if (commands.ContainsKey(command))
        {
            unregisterCommand(command);
        }
        commands[command] = cmd;
        helps[command] = help;
    }

    /// <summary>
    /// Creates a button from the blueprint under the buttons table and gives it a comma-separated
    /// command list. Self and its UI fields must be set.
    /// </summary>
    public static void registerButton(string label, string commands)
    {
        GameObject butobj = NGUITools.AddChild(Self.buttonsTable.gameObject, Self.consoleButtonBlueprint);
        ConsoleButton con = butobj.GetComponent<ConsoleButton>();

        con.initialize(label, commands);
        
        butobj.transform.parent = Self.buttonsTable.transform;
        Self.buttonsTable.Reposition();
    }

    public static void unregisterCommand(string command)
    {
        if (commands.ContainsKey(command))
        {
            commands.Remove(command);
            helps.Remove(command);
        }
    }
    #endregion

    #region private methods

    private void drawConsole()
    {
        string outText = string.Empty;
        int start = Mathf.Max(0, lines.Count - showLines - offsetY);
        for (int i = start; i < Mathf.Min(lines.Count, start + showLines); i++)
        {
            string txt = lines[i];
            outText += txt + "\n";
        }
        consoleTextPanel.text = outText;
    }

    public void commandHelp(string command, string param, string[] parArray)
    {
        title("Available commands");
        foreach (KeyValuePair<string, string> entry in helps)
        {
            int i = 0;
            // Commands with blank help are left out. The first help line is prefixed by the
            // command name padded to 40 columns, and later lines are indented by the same width.
            if (entry.Value.Trim(new char[] { ' ', '\t' }) != string.Empty)
            {
                string[] lines = entry.Value.Split(new char[] { '\n' });
                foreach (string helpLine in lines)
                {
                    if (i == 0)
                    {
                        log(string.Format("{0,-40}{1,-90}", "[00ff78]" + entry.Key + "[-]:", helpLine));
                    }
                    else
                    {
                        log(string.Format("{0,-40}{1,-90}", string.Empty, helpLine));
                    }
                    i++;
                }
            }
        }
    }

    public void commandHistory(string command, string param, string[] parArray)
    {
        title("History");
        // History is kept newest-first. It is reversed to print oldest-first and then restored.
        commandBuffer.Reverse();
        foreach (string line in commandBuffer)
        {
            log(line);
        }
        commandBuffer.Reverse();

    }

    public void commandSysInfo(string command, string param, string[] parArray)
    {
        systemInfo();
    }

    /// <summary>
    /// Empties the whole log buffer, not only the visible page.
    /// </summary>
    public void commandClear(string command, string param, string[] parArray)
    {
        lines.Clear();
        offsetY = 0;
        changed = true;
    }

    public void commandTest(string command, string param, string[] parArray)
    {
        title("CONSOLE LOGLEVEL TEST");
        setLogLevel(ConsoleLogLevel.Error);
        error("ERROR CONSOLE LINE");
        warning("WARNING CONSOLE LINE");
        info("INFO CONSOLE LINE");
        debug("DEBUG CONSOLE LINE");
        log("You should see only ERROR line\n\n");
        setLogLevel(ConsoleLogLevel.Warning);
        error("ERROR CONSOLE LINE");
        warning("WARNING CONSOLE LINE");
        info("INFO CONSOLE LINE");
        debug("DEBUG CONSOLE LINE");
        log("You should see only ERROR, WARNING line\n\n");
        setLogLevel(ConsoleLogLevel.Info);
        error("ERROR CONSOLE LINE");
        warning("WARNING CONSOLE LINE");
        info("INFO CONSOLE LINE");
        debug("DEBUG CONSOLE LINE");
        log("You should see only ERROR, WARNING, INFO line\n\n");
        // The test ends with the threshold at DebugMessage rather than restoring the previous
        // level.
        setLogLevel(ConsoleLogLevel.DebugMessage);
        error("ERROR CONSOLE LINE");
        warning("WARNING CONSOLE LINE");
        info("INFO CONSOLE LINE");
        debug("DEBUG CONSOLE LINE");
        log("You should see ERROR, WARNING, INFO, DEBUG line\n\n");
        log("\nEND OF TEST\n");
    }

    /// <summary>
    /// With no argument it prints the current level. Otherwise it matches the argument to
    /// logLevelNames case-insensitively, so "warning" selects Warning.
    /// </summary>
    public void commandLogLevel(string command, string param, string[] parArray)
    {
        if (param.Trim(new char[] { ' ', '\t' }) == System.String.Empty)
        {
            log("Actual log level: " + logLevelNames[(int)messageThresold]);
            return;
        }
        bool found = false;
        for (int i = 0; i < logLevelNames.Length; i++)
        {
            if (logLevelNames[i].ToLower() == param.Trim(new char[] { ' ', '\t' }).ToLower())
            {
                found = true;
                messageThresold = (ConsoleLogLevel)i;
                log("Log level set to: " + logLevelNames[i]);
            }
        }
        if (found == false)
        {
            error("Loglevel not found");
        }
    }
    #endregion

    #region INPUT handling
    /// <summary>
    /// -1 means no history entry is selected; the first Up arrow then shows the newest entry at
    /// index 0.
    /// </summary>
    int bufferIndex = -1;
    private bool consoleMoving;

    public void onUpArrow()
    {
        bufferIndex += 1;
        // With an empty history the clamp gives -1, so the count check below keeps the list from
        // being indexed.
        bufferIndex = Mathf.Clamp(bufferIndex, 0, commandBuffer.Count-1);
        if (commandBuffer.Count > 0)
        {
            inputText.value = commandBuffer[bufferIndex];
        }
    }

    public void onDownArrow()
    {
        // Down moves toward newer entries and stops at the newest; it never returns to an empty
        // field.
        bufferIndex -= 1;
        bufferIndex = Mathf.Clamp(bufferIndex, 0, commandBuffer.Count - 1);
        if (commandBuffer.Count > 0)
        {
            inputText.value = commandBuffer[bufferIndex];
        }
    }

    #endregion
}
