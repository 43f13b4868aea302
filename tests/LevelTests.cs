/*
 * Checks the level sections kept under the Levels object as the player is moved or as sections are
 * made and removed directly. MovePlayer places the player and then runs frames so the level
 * triggers can react. The tests check where a generated section appears, that only three generated
 * sections are kept, that RemoveLevel acts on static sections by number, and that climbing through
 * the castle changes the main light.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Xunit;

public class LevelTests : SceneTest
{
    private static Transform Levels => Host.Find<Transform>("Levels");

    private static string[] Sections => Children("Levels");

    private static string[] Children(string name)
    {
        Transform t = Host.Find<Transform>(name);
        // Names come back in child order, which the tests compare as exact arrays.
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name).ToArray();
    }

    private static void MovePlayer(float x, float y, int frames)
    {
        PlayerControl.Instance.transform.position = new Vector3(x, y);
        Run("frames " + frames);
    }

    [Fact]
    public void EnteringTheTopGeneratesASectionAndPassingTheMarkRemovesTheFirst()
    {
        Run("click Start; frames 2");
        MovePlayer(8f, 66.2f, 5);
        Transform generated = Levels.GetChild(Levels.childCount - 1);
        Assert.StartsWith("Procedural", generated.name);
        // The section generated after the player enters near y 66.2 is expected at y 96.
        Assert.Equal(new Vector3(0f, 96f), generated.position);
        Transform section = generated.GetComponentInChildren<LevelSection>().transform;
        Assert.Equal(1, section.childCount);
        Assert.True(section.GetChild(0).gameObject.activeInHierarchy);
        Assert.DoesNotContain("Enter Procedural", Children("Level2"));

        MovePlayer(8f, 60.2f, 3);
        Assert.Contains("destroy Level2", Log);
        Assert.DoesNotContain("Level1", Sections);
    }

    [Fact]
    public void AtMostThreeGeneratedSectionsAreKept()
    {
        Run("click Start; frames 2");
        for (int i = 1; i <= 4; i++)
        {
            // Sections are made at y 30, 60, 90 and 120, and the expected list shows the first one
            // dropped.
            LevelGeneratorController.Instance.GenerateNextLevel(new Vector3(0f, 30f * i));
        }
        Run("frames 1");
        Transform[] generated = Enumerable.Range(0, Levels.childCount).Select(Levels.GetChild).Where(t => t.name.StartsWith("Procedural")).ToArray();
        Assert.Equal(new[] { 60f, 90f, 120f }, generated.Select(t => t.position.y));
    }

    [Fact]
    public void RemoveLevelFindsAStaticSectionByNameAndIgnoresOthers()
    {
        Run("click Start; frames 2");
        // RemoveLevel(2) leaves all three sections in place and logs no destroy line, while
        // RemoveLevel(1) is expected to take out Level2.
        LevelGeneratorController.Instance.RemoveLevel(2);
        Run("frames 1");
        Assert.Equal(new[] { "Level1", "Level2", "LevelGenerator" }, Sections);
        Assert.DoesNotContain("DESTROY LEVEL 2", Log);
        LevelGeneratorController.Instance.RemoveLevel(1);
        Run("frames 1");
        Assert.Equal(new[] { "Level1", "LevelGenerator" }, Sections);
    }

    [Fact]
    public void ClimbingPastTheCastleBrightensInsideDimsOnLeavingAndItsExitRestoresTheLight()
    {
        Light2D light = Get<Light2D>("Main Light");
        Run("click Start; frames 30; " + StompBlues + "; key right down; frames 44");
        Run("key space down; frames 12; key space up; frames 20");
        Assert.Equal(1f, light.intensity);
        Run("key right up; key left down; frames 60; key space down; frames 12; key space up; frames 30");
        // Going back left and jumping again leaves the light at 0.7, and Castle Exit is present
        // under Level1 at this point.
        Assert.Equal(0.7f, light.intensity, 3);
        Assert.Contains("Castle Exit", Children("Level1"));

        Run("key left up; key right down; key space down; frames 12; key space up; frames 30");
        Assert.Equal(1f, light.intensity);
        Assert.DoesNotContain("Castle Exit", Children("Level1"));
    }
}
