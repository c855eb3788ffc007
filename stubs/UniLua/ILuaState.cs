// Stands in for UniLua's ILuaState, LuaAPI, ThreadStatus and LuaDebug (the rest of UniLua is in src/):
// real: each call is handed on to the MoonSharp interpreter, keeping UniLua's (Lua's C API) stack.
namespace UniLua
{
	public enum ThreadStatus
	{
		LUA_OK = 0,
		LUA_YIELD = 1,
		LUA_ERRRUN = 2,
		LUA_ERRSYNTAX = 3,
		LUA_ERRMEM = 4,
		LUA_ERRGCMM = 5,
		LUA_ERRERR = 6,
		LUA_ERRFILE = 7
	}

	// What a debug hook is told; no hook is ever called here.
	public class LuaDebug
	{
	}

	public interface ILuaState
	{
		void L_OpenLibs();
		ThreadStatus L_DoString(string s);
		void GetGlobal(string name);
		bool IsFunction(int index);
		void PushInteger(int n);
		void PushBoolean(bool b);
		void PushNumber(double n);
		void PushString(string s);
		void PushLightUserData(object o);
		void Call(int numArgs, int numResults);
		void Pop(int n);
		string ToString(int index);
	}

	public static class LuaAPI
	{
		public static ILuaState NewState()
		{
			return new LuaState();
		}
	}
}
