/*
 * Boots the menu scene and checks its panels, frozen time, score texts, options and quit. One test
 * first sends a name and score to the local score server on Port by HTTP GET and sets a best score
 * in PlayerPrefs before booting. Others check that scaled-time work such as block matching and
 * hazards waits while the menu holds timeScale at 0, that Escape toggles pause only during play,
 * and that volumes persist across a reboot.
 */
using System;
using System.Net.Http;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void BootShowsTheMainMenuFrozenWithBestAndOnlineScores()
    {
        new HttpClient().GetStringAsync("http://127.0.0.1:" + Port + "/ld49/index.php?name=Bob&score=5").Wait();
        PlayerPrefs.SetInt("BEST_SCORE", 42);
        Host.Boot(0);
        Run("frames 1");

        Assert.True(Active("MainMenu"));
        Assert.All(new[] { "InGame", "GameOver", "OptionsPanel", "Pause", "NamePanel" }, p => Assert.False(Active(p)));
        // The best score of 42 is shown padded to six digits.
        Assert.Equal("000042", Text("BestScore"));
        Assert.Equal(GameState.InMenu, State);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Bob 5", Text("OnlineScores"));
    }

    [Fact]
    public void MenuFreezesScaledTimeUntilStart()
    {
        Block block = Get<Block>("Block YELLOW");
        Match3Controller.Instance.AddBlock(block);
        HazardManager.Instance.StartHazard();
        // After 700 frames at timeScale 0, the block is still not on the match and a hazard is
        // still held.
        Run("frames 700");
        Assert.False(block.IsOnMatch3());
        Assert.Equal(0.7f, Get<UnityEngine.Experimental.Rendering.Universal.Light2D>("Main Light").intensity, 3);
        Assert.NotNull(Field(HazardManager.Instance, "m_CurrentHazard"));

        Run("click Start; frames 2");
        Assert.Equal(GameState.InPlay, State);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Active("InGame"));
        Assert.False(Active("MainMenu"));
        // Once play starts, 70 frames bring the block onto the match and 530 more end the hazard.
        Run("frames 70");
        Assert.True(block.IsOnMatch3());
        Run("frames 530");
        Assert.Null(Field(HazardManager.Instance, "m_CurrentHazard") as UnityEngine.Object);
    }

    [Fact]
    public void EscapePausesAndResumesOnlyInPlay()
    {
        Run("key escape down; frames 1; key escape up; frames 1");
        Assert.Equal(GameState.InMenu, State);

        // StompBlues runs with its 50-frame wait cut to 47, so blocks are hit but none has fallen
        // yet when Escape pauses; falls appear only after Resume.
        Run("click Start; frames 30; " + StompBlues.Replace("frames 50", "frames 47") + "; key escape down; frames 1; key escape up; frames 120");
        Assert.Equal(GameState.InPause, State);
        Assert.True(Active("Pause"));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Count("feedback Block Hit") > 0);
        Assert.Equal(0, Count("feedback Block Fall"));

        Run("click Resume; frames 40");
        Assert.Equal(GameState.InPlay, State);
        Assert.False(Active("Pause"));
        Assert.True(Count("feedback Block Fall") > 0);

        // A disabled player ignores the key; enabled again, one press is one toggle.
        GameObject player = Get<Transform>("Player").gameObject;
        player.SetActive(false);
        Run("key escape down; frames 1; key escape up; frames 1");
        Assert.Equal(GameState.InPlay, State);
        player.SetActive(true);
        Run("key escape down; frames 1; key escape up; frames 1");
        Assert.Equal(GameState.InPause, State);
    }

    [Fact]
    public void OptionsSetVolumesReturnToTheOpenerAndAreRestored()
    {
        Run("click Options");
        Assert.True(Active("OptionsPanel"));
        Assert.False(Active("MainMenu"));
        Run("slide Master -20; slide Music -10; slide SFX 5; click Back");
        Assert.True(Active("MainMenu"));
        // The master volume goes to the mixer field, while music and SFX volumes go to
        // PlayerPrefs.
        var mixer = (AudioMixer)Field(UIManager.Instance, "m_MMAudioMixer");
        Assert.True(mixer.GetFloat("MasterVolume", out float master));
        Assert.Equal(-20f, master);
        Assert.Equal(-10f, PlayerPrefs.GetFloat("MUSIC_VOLUME"));
        Assert.Equal(5f, PlayerPrefs.GetFloat("SFX_VOLUME"));

        Run("click Start; frames 2; key escape down; frames 1; click OptionsPause; click Back");
        Assert.True(Active("Pause"));
        Assert.False(Active("MainMenu"));

        // Rebooting the menu scene reads the saved volumes back into the sliders.
        Host.Boot(0);
        Assert.Equal(-20f, Get<UnityEngine.UI.Slider>("Master").value);
        Assert.Equal(5f, Get<UnityEngine.UI.Slider>("SFX").value);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Run("click Quit");
        Assert.True(Host.Quit);
    }
}
