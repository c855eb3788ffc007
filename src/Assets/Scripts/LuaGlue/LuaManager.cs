/*
 * Holds one shared UniLua state for the game, created lazily with the standard libraries opened.
 * Startup script folders are loaded from Resources and run in that state. Game code calls named
 * global Lua functions through it, such as spawn hooks. Apart from getGameLua, the methods use the
 * state directly, so initGameLua or getGameLua must run before them.
 */
using UnityEngine;
using UniLua;

public class LuaManager {

    protected static LuaManager _self;
    protected static ILuaState _gameLua;
    

    public static ILuaState getGameLua() {
        if (_gameLua == null) initGameLua();
        return _gameLua;
    }

    public static void executeGameStartupScripts() {
        executeScriptFolder(GameOptions.Self.gameStartupScriptsFolder);
    }

    public static void executeRPGStartupScripts() {
        executeScriptFolder(GameOptions.Self.rpgStartupScriptsFolder);
    }

    private static void executeScriptFolder(string path)
    {
        Object[] startupFiles = Resources.LoadAll(path, typeof(TextAsset));
        if (startupFiles == null) return;
        foreach (Object obj in startupFiles)
        {
            TextAsset scriptFile = obj as TextAsset;
            // Each TextAsset runs as one chunk. A failing file is logged with its asset name and
            // the Lua error message from the stack top, and the loop goes on with the next file.
            ThreadStatus status = _gameLua.L_DoString(scriptFile.text);
            if (status != ThreadStatus.LUA_OK) 
            {
                System.Exception myError = new System.Exception(obj.name + "\n" + _gameLua.ToString(-1));
                Debug.LogError("LUA EXCEPTION: " + myError.ToString());
            }
        }
    }

    public static bool checkIfFunctionExists(string fullpath) {
        _gameLua.GetGlobal(fullpath);
        bool exists = _gameLua.IsFunction(-1);
        // Pops the looked-up value so the Lua stack is left as it was.
        _gameLua.Pop(1);
        return exists;
    }

    public static bool executeFunctionIfExists(string fullpath, params object[] args) {
        // The name is looked up as one global, for example "onSpawn_Orc".
        _gameLua.GetGlobal(fullpath);
        if (_gameLua.IsFunction(-1)) {

            foreach(object o in args) {
                // Arguments map by exact runtime type: int becomes a Lua integer, bool a boolean,
                // float or double a number, and string a string. null and every other type,
                // including long, go in as light userdata.
                if(o == null) _gameLua.PushLightUserData(o);
                else {
                    if(o.GetType() == typeof(int)) _gameLua.PushInteger((int)o);
                    else if(o.GetType() == typeof(bool)) _gameLua.PushBoolean((bool)o);
                    else if(o.GetType() == typeof(float) || o.GetType() == typeof(double)) _gameLua.PushNumber(System.Convert.ToDouble(o));
                    else if(o.GetType() == typeof(string)) _gameLua.PushString((string)o);
                    else _gameLua.PushLightUserData(o);
                }

            }
            // Calls with every pushed argument and discards any results.
            _gameLua.Call(args.Length, 0);     
            return true;
        }
        // Removes the non-function value so the stack stays balanced.
        _gameLua.Pop(1);
        return false;
    }

    public static void initGameLua() {
        if (_gameLua == null) {
            _gameLua = LuaAPI.NewState();
            _gameLua.L_OpenLibs();
            Debug.Log("Lua Init Done");
        }
    }




}
