// Stands in for UniLua's LuaState: real: a Lua state on MoonSharp. The value stack is kept here as in Lua's C API
// (index 1 is the bottom, -1 the top); globals, calls and chunks are MoonSharp's. What the scripts see of the game
// is MoonSharp's interop: a pushed object is userdata with its public members, and a global name that Lua does not
// define names the game's class of that name (its static members, `.__new(...)` makes one).
using System;
using System.Collections.Generic;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;

namespace UniLua
{
	public class LuaState : ILuaState
	{
		public const int LUA_MULTRET = -1;

		Script script = new Script(CoreModules.None);
		List<DynValue> stack = new List<DynValue>();

		// The standard libraries, and the game's classes by name (looked up when a script first names one).
		public void L_OpenLibs()
		{
			script.Globals.RegisterCoreModules(CoreModules.Preset_Complete);
			UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
			Table globalsMeta = new Table(script);
			globalsMeta["__index"] = (Func<Table, DynValue, DynValue>)GameClass;
			script.Globals.MetaTable = globalsMeta;
		}

		static Dictionary<string, Type> classes;

		// A global Lua does not define: the game's class of that name (the game's assembly, then the engine's; one
		// outside any namespace first), kept as a global once found; else nil.
		DynValue GameClass(Table globals, DynValue name)
		{
			if (classes == null)
			{
				classes = new Dictionary<string, Type>();
				foreach (Type t in new[] { typeof(LuaState), typeof(UnityEngine.Object) })
				{
					foreach (Type c in t.Assembly.GetTypes())
					{
						Type known;
						if (!c.IsNested && !c.IsGenericTypeDefinition && (!classes.TryGetValue(c.Name, out known) || (known.Namespace != null && c.Namespace == null))) classes[c.Name] = c;
					}
				}
			}
			Type found;
			if (name.Type != DataType.String || !classes.TryGetValue(name.String, out found)) return DynValue.Nil;
			DynValue statics = UserData.CreateStatic(found);
			globals.Set(name, statics);
			return statics;
		}

		// Runs a chunk: pushes its results, or its error message and returns the error's status.
		public ThreadStatus L_DoString(string s)
		{
			try
			{
				PushResults(script.DoString(s), LUA_MULTRET);
				return ThreadStatus.LUA_OK;
			}
			catch (SyntaxErrorException e)
			{
				PushString(e.DecoratedMessage ?? e.Message);
				return ThreadStatus.LUA_ERRSYNTAX;
			}
			catch (InterpreterException e)
			{
				PushString(e.DecoratedMessage ?? e.Message);
				return ThreadStatus.LUA_ERRRUN;
			}
		}

		public void GetGlobal(string name)
		{
			stack.Add(script.Globals.Get(name));
		}

		public bool IsFunction(int index)
		{
			DynValue v = At(index);
			return v != null && (v.Type == DataType.Function || v.Type == DataType.ClrFunction);
		}

		public void PushInteger(int n)
		{
			stack.Add(DynValue.NewNumber(n));
		}

		public void PushBoolean(bool b)
		{
			stack.Add(DynValue.NewBoolean(b));
		}

		public void PushNumber(double n)
		{
			stack.Add(DynValue.NewNumber(n));
		}

		public void PushString(string s)
		{
			stack.Add(s == null ? DynValue.Nil : DynValue.NewString(s));
		}

		// The object as userdata: the scripts use its public fields, properties and methods (`obj:method(...)`).
		public void PushLightUserData(object o)
		{
			// UniLua pushes light userdata, which has no members of its own; here the object gets
			// MoonSharp userdata with its public members.
			stack.Add(o == null ? DynValue.Nil : DynValue.FromObject(script, o));
		}

		// Pops the function and its arguments, calls it, pushes numResults results (all with LUA_MULTRET).
		// An error in the call is thrown, as UniLua throws outside a protected call.
		public void Call(int numArgs, int numResults)
		{
			int fn = stack.Count - numArgs - 1;
			DynValue f = stack[fn];
			DynValue[] args = stack.GetRange(fn + 1, numArgs).ToArray();
			stack.RemoveRange(fn, numArgs + 1);
			PushResults(script.Call(f, args), numResults);
		}

		// Pops n values; popping past the bottom leaves the stack empty.
		public void Pop(int n)
		{
			stack.RemoveRange(System.Math.Max(0, stack.Count - n), System.Math.Min(n, stack.Count));
		}

		// The string or number at index as a string; null for any other value.
		public string ToString(int index)
		{
			DynValue v = At(index);
			return v == null ? null : v.CastToString();
		}

		DynValue At(int index)
		{
			int i = index > 0 ? index - 1 : stack.Count + index;
			return i >= 0 && i < stack.Count ? stack[i] : null;
		}

		void PushResults(DynValue r, int numResults)
		{
			DynValue[] values = r.Type == DataType.Tuple ? r.Tuple : (r.Type == DataType.Void ? new DynValue[0] : new DynValue[] { r });
			int n = numResults == LUA_MULTRET ? values.Length : numResults;
			for (int i = 0; i < n; i++) stack.Add(i < values.Length ? values[i] : DynValue.Nil);
		}
	}
}
