/*
 * Checks settings kept in PlayerPrefs: difficulty steps round four values and is read back after
 * Host.Reset, a second manager removes itself, and the sound and music switches set the listener
 * and music volumes and decide whether ChangeBgm swaps the clip.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest {
	[Fact]
	public void DifficultyCyclesAndTheNextLaunchReadsItBack() {
		var manager = new GameObject("DifficultyManager").AddComponent<DifficultyManager>();
		Assert.Equal(Difficulty.normal, manager.difficulty);
		var seen = new List<Difficulty>();
		// Each Adjust steps to the next difficulty and wraps from abyss to normal; six steps end
		// on hell, saved as 2.
		for (int i = 0; i < 6; i++) {
			manager.Adjust();
			seen.Add(manager.difficulty);
		}
		Assert.Equal(new[] { Difficulty.hard, Difficulty.hell, Difficulty.abyss, Difficulty.normal, Difficulty.hard, Difficulty.hell }, seen);
		Assert.Equal(2, PlayerPrefs.GetInt("difficulty"));

		// the title scene loaded again brings its own manager: it leaves and the first one stays
		var again = new GameObject("DifficultyManager").AddComponent<DifficultyManager>();
		Host.Frame();
		// The object is destroyed, so Unity's overloaded == reports it equal to null.
		Assert.True(again == null);
		Assert.Same(manager, DifficultyManager.instance);

		Host.Reset();
		manager = new GameObject("DifficultyManager").AddComponent<DifficultyManager>();
		// A manager made after Host.Reset reads hell back from the saved 2.
		Assert.Equal(Difficulty.hell, manager.difficulty);
		manager.ForceDifficulty(Difficulty.abyss);
		Assert.Equal(3, PlayerPrefs.GetInt("difficulty"));
		Assert.Empty(Host.Errors);
	}

	static MainCamSound Camera() {
		var cam = new GameObject("Main Camera");
		// Inactive while the bgm child is set up, so MainCamSound wakes only once the clip and
		// volume exist.
		cam.SetActive(false);
		var sound = cam.AddComponent<MainCamSound>();
		AudioSource bgm = Nodes.Child<AudioSource>(cam, "bgm");
		bgm.volume = 0.8f;
		bgm.clip = new AudioClip { name = "stage" };
		cam.SetActive(true);
		return sound;
	}

	[Fact]
	public void SoundIsOnByDefaultAndTheBossThemeFadesInPlaceOfTheStageMusic() {
		// Zeroed first, so the check below shows MainCamSound set the listener volume.
		AudioListener.volume = 0f;
		MainCamSound sound = Camera();
		AudioSource bgm = sound.GetComponentInChildren<AudioSource>();
		Host.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("usesound"));
		Assert.Equal(1, PlayerPrefs.GetInt("usebgm"));
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(0.8f, bgm.volume);

		var boss = new AudioClip { name = "boss" };
		sound.ChangeBgm(boss);
		Host.RunSeconds(0.2f);
		// At 0.2 seconds the stage music is fading out; by 0.7 the boss clip plays at the original
		// 0.8.
		Assert.InRange(bgm.volume, 0.1f, 0.7f);
		Assert.Equal("stage", bgm.clip.name);
		Host.RunSeconds(0.5f);
		Assert.Same(boss, bgm.clip);
		Assert.True(bgm.isPlaying);
		Assert.Equal(0.8f, bgm.volume);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Sound off mutes the listener and keeps music at 0.8; music off keeps the listener at 1 and
	/// mutes music; either way ChangeBgm leaves the stage clip.
	/// </summary>
	[Theory]
	[InlineData(0, 1, 0f, 0.8f)]
	[InlineData(1, 0, 1f, 0f)]
	public void TurnedOffSoundOrMusicIsSilentAndKeepsItsMusic(int useSound, int useBgm, float listener, float music) {
		PlayerPrefs.SetInt("usesound", useSound);
		PlayerPrefs.SetInt("usebgm", useBgm);
		MainCamSound sound = Camera();
		AudioSource bgm = sound.GetComponentInChildren<AudioSource>();
		Host.Frame();
		Assert.Equal(listener, AudioListener.volume);
		Assert.Equal(music, bgm.volume);
		sound.ChangeBgm(new AudioClip { name = "boss" });
		Host.RunSeconds(1f);
		Assert.Equal("stage", bgm.clip.name);
		Assert.Empty(Host.Errors);
	}
}
