/*
 * Drives the player through typed input commands on the booted scene and checks the outcome
 * through the player's position, the Animator's text form, particle systems, gamepad rumble and
 * counts of exact log lines. Each test clicks Start, waits 30 frames, then presses and releases
 * keys for set frame counts. Peak steps one frame at a time after a command string so that jump
 * heights can be compared. Block tests depend on which named blocks sit left and right of the
 * start.
 */
using System;
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    /// <summary>
    /// Checks match substrings of this text, such as "Speed=1" or "Jump=trigger", so they depend on
    /// the Animator's ToString format.
    /// </summary>
    private static string Animator => Get<Animator>("Player").ToString();

    private static float Peak(string commands, int frames)
    {
        Run(commands);
        // The height right after the commands counts too, so the result is never below where the
        // player stood at that moment.
        float peak = PlayerPosition.y;
        for (int i = 0; i < frames; i++)
        {
            Run("frames 1");
            peak = Math.Max(peak, PlayerPosition.y);
        }
        return peak;
    }

    [Fact]
    public void WalksRunsJumpsAndJumpsShortOnEarlyRelease()
    {
        // At this point left has been held for 10 frames, which is not yet long enough for
        // IsRunning to turn True.
        Run("click Start; frames 30; key left down; frames 10");
        Assert.True(PlayerPosition.x < -0.1f);
        Assert.Contains("Speed=1", Animator);
        Assert.True(Get<SpriteRenderer>("Sprite").flipX);
        Assert.Contains("IsRunning=False", Animator);
        // After 70 frames of holding left, IsRunning is True.
        Run("frames 60");
        Assert.Contains("IsRunning=True", Animator);

        // Right is released for 6 frames and then pressed again, and after 30 more frames
        // IsRunning is False, so a gap this long starts the run over.
        Run("key left up; frames 30; key right down; frames 30; key right up; frames 6; key right down; frames 30");
        Assert.Contains("IsRunning=False", Animator);
        Run("frames 30; key right up; frames 30");
        Assert.Contains("OnGround=True", Animator);
        // A short jump releases space after 2 frames and must peak between 37 and 38.2, while a
        // held jump must pass 39 within its 60 frames.
        float shortJump = Peak("key space down; frames 2; key space up", 60);
        float fullJump = Peak("key space down", 60);
        Assert.InRange(shortJump, 37f, 38.2f);
        Assert.True(fullJump > 39f);
        // Count matches whole log lines, so this expects exactly one "feedback Jump" line for each
        // of the two jumps.
        Assert.Equal(2, Count("feedback Jump"));
        Assert.Contains("Jump=trigger", Animator);
    }

    [Fact]
    public void SlidesAndJumpsOffAWall()
    {
        // Holding right for 45 frames, tapping jump and waiting 3 frames leaves the player pressed
        // against a wall.
        Run("click Start; frames 30; key right down; frames 45; key space down; frames 1; key space up; frames 3");
        Assert.Contains("WallSlide=True", Animator);
        Assert.True(Get<ParticleSystem>("Wall Slide FX").isPlaying);
        // The vertical speed is stored before the second press so that the wall jump can be
        // checked as an increase.
        float before = Get<Rigidbody2D>("Player").velocity.y;

        Run("key space down; frames 1");
        Assert.Equal(1, Count("feedback Wall Jump"));
        Assert.Contains("WallJump=trigger", Animator);
        Assert.True(Get<Rigidbody2D>("Player").velocity.y > before);
    }

    [Fact]
    public void GroundPoundsAndRumblesOnLanding()
    {
        // The jump is held for 15 frames. Down is pressed while airborne, and space then starts
        // the ground pound in mid-air.
        Run("click Start; frames 30; key space down; frames 15; key space up; key down down; frames 1; key space down; frames 1");
        Assert.True(Get<ParticleSystem>("Ground Pound FX").isPlaying);
        Assert.True(Get<MovementController>("Player").IsGroundPounding);
        // This loop steps until OnGround becomes true and, unlike Until, has no frame limit.
        while (!Get<MovementController>("Player").OnGround)
        {
            Run("frames 1");
        }
        Assert.False(Get<ParticleSystem>("Ground Pound FX").isPlaying);

        // The landing is set off directly by a "send" command. That one landing logs both the
        // ground-pound and the plain landing feedback.
        Run("send Player PlayLanding; frames 1");
        Assert.Equal(1, Count("feedback Ground Pound Landing"));
        Assert.Equal(1, Count("feedback Landing"));
        Assert.True(UnityEngine.InputSystem.Gamepad.current.motorSpeeds.x > 0.5f);
        Run("frames 20");
        // Rumble is above 0.5 just after landing and back to exactly 0 twenty frames later.
        Assert.Equal(0f, UnityEngine.InputSystem.Gamepad.current.motorSpeeds.x);
    }

    [Fact]
    public void AStompedBlockShakesThenFallsThroughTheLevel()
    {
        Run("click Start; frames 30; key right down; frames 11; key space down; frames 2; key space up; frames 47; key right up");
        Assert.True(Count("feedback Block Hit") > 0);
        Transform block = Get<Transform>("Block BLUE");
        // A non-zero offset of the first child while the root stays in place is how the shake is
        // observed.
        Assert.NotEqual(Vector3.zero, block.GetChild(0).localPosition);

        // After 90 frames the block has changed to the falling layer and become dynamic, and it
        // sits more than a unit below the floor top. Its child offset is back to zero and its
        // sprite is hidden.
        Run("frames 90");
        Assert.Equal(Constants.LAYER_BLOC_FALL, block.gameObject.layer);
        Assert.False(block.GetComponent<Rigidbody2D>().isKinematic);
        Assert.True(block.position.y < Scenes.FloorTop - 1f);
        Assert.Equal(Vector3.zero, block.GetChild(0).localPosition);
        Assert.False(block.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void AGroundPoundBlockBreaksOnlyUnderAGroundPound()
    {
        // The blues are stomped away first so that the later jump to the right lands on the green
        // block.
        Run("click Start; frames 30; " + StompBlues + "; frames 60; key right down; key space down; frames 2; key space up; frames 30; key right up; frames 30");
        Transform block = Get<Transform>("Block GREEN ground-pound");
        Assert.True(PlayerPosition.y > Scenes.FloorTop + 1f);
        // A normal landing leaves the block on the ground layer, and the player stays above it.
        Assert.Equal(Constants.LAYER_GROUND, block.gameObject.layer);

        // Space is held for 10 frames, then down plus space in mid-air starts a ground pound.
        // Ninety frames later the block has moved to the falling layer.
        Run("key space down; frames 10; key space up; key down down; frames 1; key space down; frames 1; key space up; key down up; frames 90");
        Assert.Equal(Constants.LAYER_BLOC_FALL, block.gameObject.layer);
    }

    [Fact]
    public void AFragileBlockVanishesWhenHit()
    {
        // The reference is taken before the run, because the block can no longer be found by name
        // once it is gone.
        GameObject fragile = Get<Transform>("Block YELLOW fragile").gameObject;
        Run("click Start; frames 30; key left down; frames 11; key space down; frames 2; key space up; frames 70; key left up; frames 60");
        // Unity's overloaded == reports a destroyed object as null, so this checks that the block
        // was destroyed.
        Assert.True(fragile == null);
        NoErrors();
    }
}
