using UnityEngine;
using Xunit;

[Collection("engine")]
public class ConfigTests
{
	// The switches are saved encrypted in config.dat and read back by the next Config.
	[Fact]
	public void SavedSwitchesComeBackAfterRestart()
	{
		TestHost.NewPlayerData();
		Config config = Config.GetPtr();
		config.Init();
		Assert.True(config.IsNew);
		config.MUSIC = 0;
		config.SaveConfig();

		PlayerLoop.Reset();
		Config again = Config.GetPtr();
		again.Init();
		Assert.False(again.IsNew);
		Assert.Equal(0, again.MUSIC);
		Assert.Equal(1, again.SOUND);
		Assert.Equal(config.GUID, again.GUID);
	}
}
