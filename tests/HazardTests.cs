/*
 * Starts hazards repeatedly during play and checks each time that a second StartHazard call adds
 * no feedback line. It then follows whichever hazard the last feedback names: a rotation tilts the
 * camera while the player moves right and levels it after 700 frames, and the other hazard dims
 * the main light to 0.3 and brings it back to 0.7.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Xunit;

public class HazardTests : SceneTest
{
    private string LastHazard => Log.Last(l => l.StartsWith("feedback") && l.EndsWith("Hazard"));

    [Fact]
    public void OneHazardAtATimeTiltsOrDimsForTenSeconds()
    {
        Run("click Start; frames 30");
        Light2D light = Get<Light2D>("Main Light");
        Transform camera = Get<Transform>("Main Camera");
        bool tilted = false, dimmed = false;
        // Up to six runs are made, stopping once both kinds have been seen, because the test does
        // not pick which hazard starts.
        for (int run = 0; run < 6 && !(tilted && dimmed); run++)
        {
            HazardManager.Instance.StartHazard();
            HazardManager.Instance.StartHazard();
            Assert.Equal(run + 1, Log.Count(l => l.StartsWith("feedback") && l.EndsWith("Hazard")));
            if (LastHazard == "feedback Rotation Hazard")
            {
                Run("key right down; frames 60; key right up; frames 30");
                Assert.InRange(camera.eulerAngles.z, 0.5f, 5.01f);
                Assert.Equal(camera.eulerAngles.z, (360f - Get<Transform>("Vcam Sprite").localRotation.eulerAngles.z) % 360f, 1);
                Run("frames 700");
                Assert.True(Quaternion.Angle(camera.rotation, Quaternion.identity) < 1f);
                tilted = true;
            }
            else
            {
                Run("frames 120");
                Assert.Equal(0.3f, light.intensity, 3);
                Run("frames 530");
                Assert.Equal(0.7f, light.intensity, 3);
                dimmed = true;
            }
        }
        Assert.True(tilted && dimmed);
    }
}
