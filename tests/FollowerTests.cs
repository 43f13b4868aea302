/*
 * Drives whole scenes through scripted commands and frames, then checks positions, materials and
 * scene state. The first test climbs with one jump and checks how the background, the foreground
 * texture offset, a pillar's tilt, a second camera's size and a shader clock follow the main
 * camera. The second boots scene 1, moves and waits through its demo objects, then quits back to
 * scene 0 and plays into the game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FollowerTests : SceneTest
{
    [Fact]
    public void ParallaxPerspectiveCopiedSizeAndShaderTimeFollowTheCamera()
    {
        Run("click Start; frames 30; key space down; frames 40; key space up; frames 300");
        float cameraY = Get<Transform>("Main Camera").position.y;
        Assert.True(cameraY > 34f);
        // The background's y is expected at 40 plus half the camera's rise above 33.5, so a camera
        // at 35 gives 40.75.
        Assert.Equal(40f + (cameraY - 33.5f) * 0.5f, Get<Transform>("Background").position.y, 1);
        Assert.Equal(cameraY * (0.01f + 0.0155f), Get<SpriteRenderer>("Foreground").material.GetTextureOffset("_MainTex").y, 3);
        Transform pillar = Get<Transform>("Pillar");
        // inter is the pillar's distance below 38 in units of 0.4, and it must match the pillar's
        // viewport offset from the centre. Its x tilt is 45 degrees per unit of inter, wrapped
        // into 0 to 360, so inter -0.5 gives 337.5.
        float inter = (38f - pillar.position.y) / 0.4f;
        Assert.Equal(Get<Camera>("Main Camera").WorldToViewportPoint(pillar.position).y - 0.5f, inter, 1);
        Assert.Equal((45f * inter + 360f) % 360f, pillar.eulerAngles.x, 1);
        Assert.Equal(Get<Camera>("Main Camera").orthographicSize, Get<Camera>("Background Camera").orthographicSize);
        Assert.Equal(Time.time / 20f, Shader.GetGlobalFloat("globalUnscaledTime"), 3);
    }
}

public class DemoTests : SceneTest
{
    [Fact]
    public void TheDemoMovesRandomisesPlaysItsBallAndChangesScene()
    {
        Host.Boot(1);
        Assert.Equal("Demo", SceneManager.GetActiveScene().name);
        Run("key right down; key up down; frames 30; key right up; key up up");
        Vector3 camera = Get<Transform>("Main Camera").position;
        Assert.True(camera.x > 0f && camera.y > 0f && camera.z == -10f);
        Assert.InRange(Get<Transform>("Random Z").position.z, -1f, 1f);
        Assert.NotEqual(0f, Get<Transform>("Random Z").position.z);

        Assert.True(Active("Ball"));
        Run("frames 120");
        Assert.False(Active("Ball"));
        Assert.Equal(1, Count("feedback Ball Death"));
        Run("send Ghost OnAnimationEnd");
        Assert.False(Active("Ghost"));

        Run("key q down; frames 1; key q up; frames 1");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Host.Boot(1);
        Run("click Play; frames 1");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.NotNull(UIManager.Instance);
    }
}
