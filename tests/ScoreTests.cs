/*
 * Exercises online score submission against the run's own leaderboard server. Each test forces
 * game over through UIManager, waits 61 frames and then clicks SendScore. The first test goes
 * through the name panel, reads the query strings that appear in the log, and checks that the id
 * the server returns is stored and added to later sends. The second test boots against a port
 * where nothing listens and checks that play carries on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ScoreTests : SceneTest
{
    private static string ButtonLabel => Host.Find<Transform>("SendScore").GetComponentInChildren<TMPro.TextMeshProUGUI>().text;

    [Fact]
    public void AScoreIsSentUnderTheNameGivenAndItsIdReused()
    {
        Run("click Start; frames 2");
        UIManager.Instance.DisplayGameOver();
        // The 61 frames let the game-over buttons become clickable before SendScore is pressed.
        Run("frames 61; click SendScore");
        Assert.True(Active("NamePanel"));
        Assert.False(Active("GameOver"));
        // Clicking OK with an empty name leaves the panel open.
        Run("click OK");
        Assert.True(Active("NamePanel"));

        Run("type Name Ada Lovelace; click OK; frames 2");
        Assert.False(Active("NamePanel"));
        Assert.Equal("Submitted!", ButtonLabel);
        int id = PlayerPrefs.GetInt("OnlineID");
        Assert.True(id > 0);
        Assert.Contains("Ada Lovelace 0", Text("OnlineScores"));
        // The space in the name is encoded as '+' in the logged query string.
        Assert.Contains(Log, l => l.EndsWith("?name=Ada+Lovelace&score=0"));

        Run("click Retry; frames 20");
        UIManager.Instance.AddScore(40);
        UIManager.Instance.DisplayGameOver();
        Run("frames 61; click SendScore; frames 2");
        // A repeat send carries the stored id, and the stored id does not change.
        Assert.Contains(Log, l => l.EndsWith("?name=Ada+Lovelace&score=40&id=" + id));
        Assert.Equal(id, PlayerPrefs.GetInt("OnlineID"));
        Assert.StartsWith("Ada Lovelace 40", Text("OnlineScores"));
        NoErrors();
    }

    [Fact]
    public void WithTheServerDownTheGameGoesOn()
    {
        string port = System.Environment.GetEnvironmentVariable("SCORE_SERVER_PORT");
        // The unused port applies to this Boot only. The variable is then restored so that later
        // boots reach the run's server.
        System.Environment.SetEnvironmentVariable("SCORE_SERVER_PORT", FreePort().ToString());
        Host.Boot(0);
        System.Environment.SetEnvironmentVariable("SCORE_SERVER_PORT", port);
        PlayerPrefs.SetString("PlayerName", "Bob");
        Run("click Start; frames 2");
        UIManager.Instance.DisplayGameOver();
        Run("frames 61; click SendScore; frames 2");
        // When the send fails, the label stays "Send Score", the list stays empty and no id is
        // saved.
        Assert.Equal("Send Score", ButtonLabel);
        Assert.Equal("", Text("OnlineScores"));
        Assert.False(PlayerPrefs.HasKey("OnlineID"));
        Run("click Retry; frames 20");
        Assert.Equal(GameState.InPlay, State);
    }
}
