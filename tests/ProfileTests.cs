using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;
using static Play;

// The profiles (LoadMenu, TorletraProfileSavegame) and the play menu, driven as the host drives them.
public class ProfileTests
{
	// Boots with saves in a new scratch folder and goes past the intro, then PLAY: the three slots.
	public static string ToLoadMenu()
	{
		string saves = TestBoot.NewDataFolder("profiles");
		TestBoot.ToMainMenu(saves);
		Run("click PLAY", 120);
		Assert.Equal("LoadMenu", GameHost.Screen.StateName());
		return saves;
	}

	static string[] Labels()
	{
		return GameHost.Screen.VisibleLabels().Select(l => l.text).ToArray();
	}

	// An empty slot makes and saves a profile, then the difficulty is chosen and OK opens the play menu with the
	// profile's name; the slot, once saved, goes straight to the play menu.
	[Fact]
	public void ANewProfileChoosesItsDifficultyAndOpensThePlayMenu()
	{
		string saves = ToLoadMenu();
		Run("click 1", 5);
		// The file is written on the click, before a difficulty is chosen.
		Assert.True(File.Exists(Path.Combine(saves, "1.savegame")));
		Assert.Subset(Labels().ToHashSet(), new[] { "EASY", "NORMAL", "HARD", "SUPER HARD", "OK", "CANCEL" }.ToHashSet());

		Run("click HARD", 5);
		Run("click OK", 120);
		Assert.Equal("PlayMenu", GameHost.Screen.StateName());
		// HARD, third of the four, is stored as 2.
		Assert.Equal(2, TorletraProfileSavegame.deserialize("1").gameDifficulty);
		Assert.Subset(Labels().ToHashSet(), new[] { "1", "CHALLENGE", "ARENA", "CAMPAIGN", "BACK" }.ToHashSet());

		Run("click BACK", 120);
		// A saved slot asks for no difficulty.
		Run("click 1", 120);
		Assert.Equal("PlayMenu", GameHost.Screen.StateName());
		Assert.DoesNotContain("EASY", Labels());
	}

	// Cancel of the difficulty deletes the slot again; Cancel in the load menu goes back to the main menu.
	[Fact]
	public void CancelDeletesTheNewSlotAndTheLoadMenuGoesBack()
	{
		string saves = ToLoadMenu();
		Run("click 2", 5);
		Run("click CANCEL", 5);
		// CANCEL removes the file the click made.
		Assert.False(File.Exists(Path.Combine(saves, "2.savegame")));
		Assert.DoesNotContain("EASY", Labels());

		Run("press Backspace", 120);
		Assert.Equal("MainMenu", GameHost.Screen.StateName());
	}

	// A slot whose file does not read is renamed .corrupted and made anew.
	[Fact]
	public void ACorruptSlotIsKeptAsCorruptedAndMadeAnew()
	{
		string saves = ToLoadMenu();
		// Content that does not read as a profile.
		File.WriteAllText(Path.Combine(saves, "3.savegame"), "not a savegame");
		Run("click 3", 5);
		Assert.Equal("not a savegame", File.ReadAllText(Path.Combine(saves, "3.savegame.corrupted")));
		Assert.NotNull(TorletraProfileSavegame.deserialize("3"));
		// The slot made anew asks for a difficulty again.
		Assert.Contains("SUPER HARD", Labels());
	}

	// CAMPAIGN outside the editor shows the campaign notice over the play menu; any button closes it.
	[Fact]
	public void CampaignOutsideTheEditorShowsItsNotice()
	{
		// Booted without the editor flag.
		ToLoadMenu();
		Run("click 1", 5);
		Run("click OK", 120);
		Run("click CAMPAIGN", 5);
		string notice = CatalogManager.Self["DISCLAMER_CAMPAIGN"];
		Assert.Contains(notice, Labels());

		Run("press Return", 5);
		Assert.DoesNotContain(notice, Labels());
		Assert.Equal("PlayMenu", GameHost.Screen.StateName());
	}
}
