/*
 * Checks the persistence of gameData.dat in Game.DataPath. Values set on IO.data are written at
 * quit and read back by the next Start with keepData, and an unparsable file is replaced by
 * defaults.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SavedDataTests {
	[Fact]
	public void SavesOnQuitAndLoadsAtTheNextLaunch () {
		Game.Start("Menu");
		Assert.True(File.Exists(Path.Combine(Game.DataPath, "gameData.dat")));
		Assert.Equal(1f, IO.data.sensivity);
		IO.data.sensivity = 1.7f;
		IO.data.bs_arcade = 42;
		Engine.Quit();

		Game.Start("Menu", keepData: true);
		Assert.Equal(1.7f, IO.data.sensivity);
		Assert.Equal(42, IO.data.bs_arcade);
		// numLaunch counts starts, so it reads 2 here.
		Assert.Equal(2, IO.data.numLaunch);
	}

	[Fact]
	public void BrokenFileResetsToDefaults () {
		Game.Start("Menu");
		IO.data.bs_time = 9;
		IO.data.Save();
		File.WriteAllText(Path.Combine(Game.DataPath, "gameData.dat"), "{broken");

		Game.Start("Menu", keepData: true);
		Assert.Equal(0, IO.data.bs_time);
		Assert.Equal(1f, IO.data.music_volume);
		// The reset defaults are also written back to the file.
		Assert.Contains("\"music_volume\":1", File.ReadAllText(Path.Combine(Game.DataPath, "gameData.dat")).Replace(" ", ""));
	}
}
