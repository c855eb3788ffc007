using System.IO;
using UniLua;
using UnityEngine;
using Xunit;

public class LuaStartupTests
{
	[Fact]
	public void TheStartupScriptsRunAndTheirFunctionsTakeTheGamesArguments()
	{
		Host.Reset();
		string resources = Path.Combine(Path.GetTempPath(), "scm-lua-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(resources, "Lua", "GameStartup"));
		File.WriteAllText(Path.Combine(resources, "Lua", "GameStartup", "greet.lua"),
			"function greet(name, times, loud) seen = string.rep(name, times) .. tostring(loud) end");
		Resources.root = resources;

		LuaManager.initGameLua();
		LuaManager.executeGameStartupScripts();

		Assert.True(LuaManager.executeFunctionIfExists("greet", "ab", 2, true));
		ILuaState lua = LuaManager.getGameLua();
		lua.GetGlobal("seen");
		Assert.Equal("ababtrue", lua.ToString(-1));
		Assert.False(LuaManager.executeFunctionIfExists("nothing"));
		Assert.NotEqual(ThreadStatus.LUA_OK, lua.L_DoString("function ("));
		Directory.Delete(resources, true);
	}
}
