/*
 * Covers the vertical scroll and the split view. Jumping high starts the music and the scroll, and
 * the speed label rises with height. Falling out of view makes the separation line glow and then
 * ends the run. Retry rebuilds the level, and CameraManager line changes resize the main and block
 * cameras. GameOverAfterWarning polls for up to 2400 frames, recording the highest _Glow value on
 * the line's material until game over.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScrollTests : SceneTest
{
    private const string JumpHigh = "click Start; frames 30; key space down; frames 40; key space up";

    private float GameOverAfterWarning()
    {
        Material line = Get<Image>("SeparationLine").material;
        float glow = 0f;
        // The maximum is updated inside the condition, since Until calls it once per frame and
        // once more at the end.
        Until(() =>
        {
            glow = Math.Max(glow, line.GetFloat("_Glow"));
            return State == GameState.InGameOver;
        }, 2400);
        return glow;
    }

    [Fact]
    public void ClimbingStartsTheScrollAndEachThirtyUnitsSpeedItUp()
    {
        Run(JumpHigh);
        Assert.Equal(1, Count("feedback Music"));
        Assert.Contains(Log, l => l.StartsWith("sound speed-up-"));
        // After 120 frames the confiner is above y 33.6 and the label reads 1; 80 frames later it
        // reads 2.
        Run("frames 120");
        Assert.True(Get<Transform>("Confiner").position.y > 33.6f);
        Assert.True(Get<Transform>("SpeedUp").position.y > -500f);
        Assert.Equal("1", Text("Speed"));
        Run("frames 80");
        Assert.Equal("2", Text("Speed"));

        // Moving the player straight to y 61.5 and waiting 200 frames takes the label to 3.
        PlayerControl.Instance.transform.position = new Vector3(6f, 61.5f);
        Run("frames 200");
        Assert.Equal("3", Text("Speed"));
    }

    [Fact]
    public void FallingBelowTheViewWarnsThenEndsTheRun()
    {
        Run(JumpHigh);
        Assert.True(GameOverAfterWarning() > 0f);
        Assert.True(Active("GameOver"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("000000", Text("FinalScore"));
        Assert.Contains(Log, l => l.StartsWith("sound game-over-"));
        // Retry starts disabled. SendScore is still disabled after 58 frames with Time.timeScale
        // at 0, and all three buttons are enabled by frame 61.
        Assert.False(Get<Button>("Retry").enabled);
        Run("frames 58");
        Assert.False(Get<Button>("SendScore").enabled);
        Run("frames 3");
        Assert.True(Get<Button>("Retry").enabled && Get<Button>("SendScore").enabled && Get<Button>("QuitGameOver").enabled);
    }

    [Fact]
    public void RetryRebuildsTheLevelAndPlaysAgain()
    {
        Block yellow = Get<Block>("Block YELLOW");
        Run(JumpHigh);
        // The yellow block is made dynamic and handed to the well, and a hazard is started, so
        // that the test can check Retry clears both.
        yellow.GetComponent<Rigidbody2D>().isKinematic = false;
        yellow.transform.position = new Vector3(0f, 10f);
        Match3Controller.Instance.AddBlock(yellow);
        HazardManager.Instance.StartHazard();
        GameOverAfterWarning();
        // A click on Retry this soon after game over does nothing, and the state stays InGameOver.
        Run("click Retry; frames 1");
        Assert.Equal(GameState.InGameOver, State);

        Run("frames 60; click Retry");
        // The reset puts the player at (0, 37.5) and the confiner at (0, 33.5).
        Assert.Equal(new Vector3(0f, 37.5f), PlayerPosition);
        Assert.Equal(new Vector3(0f, 33.5f), Get<Transform>("Confiner").position);
        Assert.Equal("000000", Text("FinalScore"));
        // The cast to UnityEngine.Object makes a destroyed hazard count as null as well.
        Assert.Null(Field(HazardManager.Instance, "m_CurrentHazard") as UnityEngine.Object);
        Run("frames 1");
        // The old yellow block is destroyed one frame later. The block then found under that name
        // is a fresh kinematic instance.
        Assert.True(yellow == null);
        Transform levels = Host.Find<Transform>("Levels");
        Assert.Equal(new[] { "LevelGenerator", "Level1", "Level2" }, Enumerable.Range(0, levels.childCount).Select(i => levels.GetChild(i).name));
        Assert.True(Get<Rigidbody2D>("Block YELLOW").isKinematic);
        Assert.Equal(GameState.InGameOver, State);
        // Play resumes only 12 frames after the reset, with Time.timeScale back at 1.
        Run("frames 12");
        Assert.Equal(GameState.InPlay, State);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LineChangesMoveTheSplitAndAResetRestoresIt()
    {
        Run("click Start; frames 2");
        // After 140 frames, ChangeLine(2f) puts the split at 0.144. The main camera's orthographic
        // size of 7 shrinks to 7 × 0.856 = 5.992, the block camera takes 7 × 0.144 = 1.008, and
        // the line's anchor sits 0.01 higher.
        CameraManager.Instance.ChangeLine(2f);
        Run("frames 140");
        Assert.Equal(0.144f, Get<Camera>("Main Camera").rect.y, 3);
        Assert.Equal(0.144f, Get<Camera>("Block Camera").rect.height, 3);
        Assert.Equal(7f * (1f - 0.144f), Get<Camera>("Main Camera").orthographicSize, 3);
        Assert.Equal(7f * 0.144f, Get<Camera>("Block Camera").orthographicSize, 3);
        Assert.Equal(0.154f, Get<RectTransform>("SeparationLine").anchorMax.y, 3);
        // A second change leaves exactly one "feedback Line Added" line in the log.
        CameraManager.Instance.ChangeLine(2f);
        Run("frames 10");
        Assert.Equal(1, Count("feedback Line Added"));

        // ResetConfiner brings back the full-screen main camera with size 7, a block camera of
        // height 0.1, and a camera height equal to the given y.
        CameraManager.Instance.ResetConfiner(new Vector3(0f, 40f));
        Run("frames 1");
        Assert.Equal(new Rect(0, 0, 1, 1).ToString(), Get<Camera>("Main Camera").rect.ToString());
        Assert.Equal(0.1f, Get<Camera>("Block Camera").rect.height, 3);
        Assert.Equal(7f, Get<Camera>("Main Camera").orthographicSize, 3);
        Assert.Equal(40f, Get<Transform>("Main Camera").position.y, 3);
    }
}
