/*
 * Checks the SoundManager as the running game drives it: island music and ambience loops, the
 * builder's loop and lowered ambience, reuse of a finished audio source, model sounds registered
 * on load, and the sound panel's mute toggle. Each test starts the game through Play or Builder
 * and then inspects the AudioSources under SoundManager.instance. Looping finds a playing, looped
 * source by clip name.
 */
using System.Linq;
using PureMVC.Interfaces;
using UnityEngine;
using Xunit;
using model;
using model.vo;
using view.components.gui;
using view.components.sound;

public class SoundTests
{
	static bool Looping(string clip)
	{
		// Sources without a clip are skipped before the name is read.
		return SoundManager.instance.GetComponentsInChildren<AudioSource>().Any(s => s.clip != null && s.clip.name == clip && s.isPlaying && s.loop);
	}

	[Fact]
	public void AnIslandLoopsItsMusicAndAmbienceAndLeavingItUnloadsThem()
	{
		Play.Start();

		Play.Go("HomeIsland");
		Assert.True(Looping("music_HomeIsland") && Looping("ambience_HomeIsland"));

		Play.Go("DesertIsland");
		Assert.True(Looping("music_DesertIsland") && Looping("ambience_DesertIsland"));
		// Leaving HomeIsland both stops its two loops and removes them from the manager.
		Assert.False(SoundManager.instance.HasSound("music_HomeIsland") || SoundManager.instance.HasSound("ambience_HomeIsland"));
		Assert.False(Looping("music_HomeIsland") || Looping("ambience_HomeIsland"));
	}

	[Fact]
	public void TheBuilderTurnsTheAmbienceDownPlaysItsLoopAndAFinishedBuildItsSound()
	{
		Builder.Start();
		World.Gui(GuiVO.GUI_TYPE.BUILD, "s1", "House");
		Builder.Opens();

		Assert.True(Looping("music_build_mode_loop") && Looping("ambience_HomeIsland"));
		// Only the ambience is turned down, to 0.1, compared to three decimal places.
		Assert.Equal(0.1f, SoundManager.instance.GetComponentsInChildren<AudioSource>().Single(a => a.isPlaying && a.clip.name == "ambience_HomeIsland").volume, 3);

		foreach (string id in new[] { "walls", "roof", "window" })
		{
			// The window group is only dragged into place, while walls and roof are assembled
			// first.
			if (id != "window") Builder.Assemble(id);
			Builder.Drag(Builder.Group(id), Builder.Place(id));
		}

		// Placing all three groups finishes exactly one build, which plays the success clip.
		Assert.Single(Builder.Done);
		Assert.Contains(SoundManager.instance.GetComponentsInChildren<AudioSource>(), a => a.clip != null && a.clip.name == "music_build_mode_success");
	}

	[Fact]
	public void StoppingAFinishedSoundLeavesTheSoundNowPlayingOnItsSource()
	{
		Play.Start();
		SoundManager sounds = SoundManager.instance;
		// The build loop played once ends at once (a placeholder clip); the fx loops then go round the pool onto its source.
		AudioSource finished = sounds.PlaySound("build_loop"), reused = null;
		// Loops are started until one lands on the finished source, capped at 100 tries.
		for (int i = 0; i < 100 && reused != finished; i++) reused = sounds.PlayLoop("build_success");

		// Stopping the music group does not stop the loop that now uses the reused source.
		sounds.StopSounds("music");

		Assert.Same(finished, reused);
		Assert.True(reused.isPlaying);
	}

	[Fact]
	public void AModelsSoundsAreRegisteredWhenItLoads()
	{
		IFacade game = Play.Start();

		game.RetrieveProxy<LegoModelProxy>().LoadModels(new[] { "Car" });
		Play.Until("onLegoModelLoaded");

		// A model's sound is registered as the model id, an underscore and the sound name:
		// "Car_engine" plays the clip engine.
		Assert.Equal("engine", SoundManager.instance.PlaySound("Car_engine").clip.name);
	}

	[Fact]
	public void TheSoundPanelMutesAndUnmutesEveryGroup()
	{
		IFacade game = Play.Start();
		Play.Go("HomeIsland");
		game.RetrieveProxy<LegoModelProxy>().LoadModels(new[] { "Car" });
		Play.Until("onLegoModelLoaded");
		// The engine and click loops join the island's music and ambience, so every group has a
		// playing source.
		SoundManager.instance.PlayLoop("Car_engine");
		SoundManager.instance.PlayLoop(SoundNames.FX_CLICK);
		// The panel as the GUI root holds it: the button and the on and off signs.
		GameObject panel = new GameObject("SoundPanel");
		// The panel stays inactive until its children and the SoundPanel are attached, then
		// activates all at once.
		panel.SetActive(false);
		panel.transform.parent = MainGui.instance.transform;
		foreach (string name in new[] { "SoundButton", "On", "Off" })
		{
			GameObject child = new GameObject(name);
			child.transform.parent = panel.transform;
			if (name == "SoundButton") child.AddComponent<BuildButton>();
			else child.AddComponent<UISprite>();
		}
		panel.AddComponent<SoundPanel>();
		panel.SetActive(true);
		Host.Run(31);
		AudioSource[] playing = SoundManager.instance.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying).ToArray();
		// Sorted by name: ambience, engine, click and music are playing before the panel is used.
		Assert.Equal(new[] { "ambience_HomeIsland", "engine", "fx_ui_button_click", "music_HomeIsland" }, playing.Select(a => a.clip.name).OrderBy(n => n));

		panel.GetComponentInChildren<BuildButton>().UIEventTriggerOnClick();
		Host.Run(2);
		// The first click sets every source recorded above to volume 0.
		Assert.All(playing, a => Assert.Equal(0f, a.volume));

		panel.GetComponentInChildren<BuildButton>().UIEventTriggerOnClick();
		Host.Run(2);
		// The second click restores them; in name order the click source comes back at 0.5 and the
		// others at 1.
		Assert.Equal(new[] { 1f, 1f, 0.5f, 1f }, playing.OrderBy(a => a.clip.name).Select(a => a.volume));
	}
}
