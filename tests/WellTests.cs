/*
 * Covers the match-three well. Blocks handed to Match3Controller settle into columns at half-unit
 * x positions and stack in rows one unit apart. Three alike in a line explode, score, set off a
 * chain and spread into touching blocks of the same kind. Drop skips the stomp by making a block
 * dynamic, placing it at y 15 above a column and handing it over directly. WellBlocks reads the
 * children of "Blocks". SameBlock and the chain voice are called directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WellTests : SceneTest
{
    private static Transform[] WellBlocks => Enumerable.Range(0, Host.Find<Transform>("Blocks").childCount).Select(Host.Find<Transform>("Blocks").GetChild).ToArray();

    [Fact]
    public void StompedBlocksComeToRestInTheirColumnsAndMoveTheSplit()
    {
        Run("click Start; frames 30; " + StompBlues);
        Until(() => Count("feedback Success") > 0);
        // The three stomped blues come to rest in columns 2.5, 3.5 and 4.5 on the bottom row at y
        // 0.5, and the split moves to 0.072.
        Assert.Equal(new[] { 2.5f, 3.5f, 4.5f }, WellBlocks.Select(b => b.position.x).OrderBy(x => x));
        Assert.All(WellBlocks, b =>
        {
            Assert.Equal(Constants.LAYER_MATCH3, b.gameObject.layer);
            Assert.Equal(0.5f, b.position.y, 3);
            Assert.Equal(0f, b.GetComponent<Rigidbody2D>().velocity.y);
        });
        Assert.Equal(1, Count("feedback Line Added"));
        Assert.Equal(0.072f, Get<Camera>("Main Camera").rect.y, 3);
        Assert.Equal(0.072f, Get<Camera>("Block Camera").rect.height, 3);
    }

    /// <summary>A fallen block dropped into the well above the given column, as the detector hands it on.</summary>
    private static Block Drop(Block block, float x, int frames = 120)
    {
        // The block is given the same body type and layer that a stomped, falling block has.
        block.GetComponent<Rigidbody2D>().isKinematic = false;
        block.gameObject.layer = Constants.LAYER_BLOC_FALL;
        block.transform.position = new Vector3(x, 15f);
        Match3Controller.Instance.AddBlock(block);
        Run("frames " + frames);
        return block;
    }

    [Fact]
    public void ANewBlockTakesItsColumnAboveTheStack()
    {
        Run("click Start; frames 2");
        // An x of 3.2 comes to rest in column 3.5.
        Drop(Get<Block>("Block YELLOW"), 3.2f);
        // Zero frames leave the green block still in the air. Until then accepts IsOnMatch3 as its
        // condition and steps until the block is placed.
        Block green = Drop(Get<Block>("Block GREEN ground-pound"), 3.2f, 0);
        Until(green.IsOnMatch3);
        // The green block takes row 1.5 above the yellow one at 0.5, and the yellow block is
        // re-parented under "Blocks".
        Assert.Equal(new Vector3(3.5f, 1.5f), green.transform.position);
        Run("frames 60");
        Assert.Equal(new Vector3(3.5f, 0.5f), Get<Transform>("Block YELLOW").position);
        Assert.Equal(new Vector3(3.5f, 1.5f), green.transform.position);
        Assert.Equal(Host.Find<Transform>("Blocks"), Get<Transform>("Block YELLOW").parent);
    }

    [Fact]
    public void ThreeInARowExplodeScoreAndCelebrate()
    {
        Run("click Start; frames 30; " + StompBlues);
        Until(() => Count("feedback Success") > 0);
        Run("frames 1");
        // The cast expects the current gamepad to be a DualShock, whose light bar turns mostly
        // blue for a blue match.
        var gamepad = (UnityEngine.InputSystem.DualShock.DualShockGamepad)UnityEngine.InputSystem.Gamepad.current;
        Assert.True(gamepad.lightBarColor.b > 0.9f);
        Assert.True(gamepad.motorSpeeds.x > 0.5f);
        Assert.Contains("sound success pitch 1", Log);
        Assert.Contains("sound chain-1 pitch 1", Log);
        Assert.Contains("Chain 1", Get<TMPro.TextMeshProUGUI>("Popup(Clone)").text);

        // After 240 frames the well is empty. The three blues score 000090, and the label has a
        // trailing space. The best score is saved as 90 and reads back after a fresh Boot.
        Run("frames 240");
        Assert.Empty(WellBlocks);
        Assert.Equal(3, Count("feedback Block BLUE"));
        Assert.Equal("000090 ", Text("Score"));
        Assert.Equal("000090", Text("BestScore"));
        Assert.Equal(90, PlayerPrefs.GetInt("BEST_SCORE"));
        Host.Boot(0);
        Assert.Equal("000090", Text("BestScore"));
    }

    [Fact]
    public void MatchesWithinFiveSecondsChainIntoAHazardAndACombo()
    {
        // The second match comes within five seconds of the first, so the success pitch rises from
        // 1 to 1.1, the chain-2 voice plays, and exactly one hazard feedback appears.
        Run("click Start; frames 30; " + Chain);
        Until(() => Log.Any(l => l.StartsWith("feedback") && l.EndsWith("Hazard")));
        Assert.Contains("sound success pitch 1.1", Log);
        Assert.Contains("sound chain-2 pitch 1", Log);
        Assert.Equal(1, Log.Count(l => l.StartsWith("feedback") && l.EndsWith("Hazard")));
        Assert.StartsWith("OK ! +", Text("Combo Popup(Clone)"));
        Assert.Equal(1, Match3Controller.Instance.GetChainCount());
        // The expected counts are one joker, two reds from the first match and three blues from
        // the second.
        Assert.Equal(new[] { 1, 2, 3 }, new[] { Count("feedback Block JOKER"), Count("feedback Block RED"), Count("feedback Block BLUE") });
    }

    [Fact]
    public void AMatchFloodsIntoEveryTouchingBlockOfItsKind()
    {
        Run("click Start; frames 2");
        // The three active blues are collected by name, since Get returns only one object.
        Block[] blues = Engine.AllObjects.Where(o => o.name == "Block BLUE" && o.activeInHierarchy).Select(o => o.GetComponent<Block>()).ToArray();
        // With the joker at the bottom of column 3.5, one blue on top of it at 1.5 and blues at
        // 2.5 and 4.5, the bottom row reads blue, joker, blue. That row matches, and the upper
        // blue floods in, giving one Success, three blues and one joker.
        Drop(Get<Block>("Block JOKER"), 3.5f);
        Drop(blues[0], 3.5f);
        Assert.Equal(1.5f, blues[0].transform.position.y, 3);
        Drop(blues[1], 2.5f);
        Drop(blues[2], 4.5f);
        Until(() => Count("feedback Success") > 0);
        Run("frames 40");
        Assert.Equal(1, Count("feedback Success"));
        Assert.Equal(3, Count("feedback Block BLUE"));
        Assert.Equal(1, Count("feedback Block JOKER"));

        // A run up the rightmost column, from the bottom row, explodes too.
        foreach (GameObject red in Engine.AllObjects.Where(o => o.name == "Block RED" && o.activeInHierarchy).ToArray())
        {
            // Every active red goes into column 7.5, where they stack into a vertical run.
            Drop(red.GetComponent<Block>(), 7.5f);
        }
        Until(() => Count("feedback Success") > 1);
        Run("frames 60");
        Assert.Equal(3, Count("feedback Block RED"));
    }

    [Fact]
    public void SameBlockMatchesColoursAndJokersButNeverBaseOrNothing()
    {
        Block[] reds = Engine.AllObjects.Where(o => o.name == "Block RED" && o.activeInHierarchy).Select(o => o.GetComponent<Block>()).ToArray();
        Block blue = Get<Block>("Block BLUE"), joker = Get<Block>("Block JOKER");
        Match3Controller m = Match3Controller.Instance;
        // SameBlock matches equal colours and a joker with any colour, and it rejects a null on
        // either side.
        Assert.True(m.SameBlock(reds[0], reds[1]));
        Assert.False(m.SameBlock(reds[0], blue));
        Assert.True(m.SameBlock(joker, blue));
        Assert.True(m.SameBlock(reds[0], joker));
        Assert.False(m.SameBlock(reds[0], null));
        Assert.False(m.SameBlock(null, null));

        foreach (Block b in new[] { reds[0], reds[1] })
        {
            // Both reds are switched to BASE through reflection on the private m_TypeFall field.
            // After that they no longer match each other but still match the joker.
            typeof(Block).GetField("m_TypeFall", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(b, Block.BLOCK_TYPE_FALL.BASE);
        }
        Assert.False(m.SameBlock(reds[0], reds[1]));
        Assert.True(m.SameBlock(reds[0], joker));
    }

    [Fact]
    public void TheChainVoiceLineUsesTheLastClipPastTheList()
    {
        // These calls need no Start. Asking for chain 5 logs "chain-3", the same as chain 3.
        FeelManager.Instance.PlayKafuVoiceChain(1);
        FeelManager.Instance.PlayKafuVoiceChain(3);
        FeelManager.Instance.PlayKafuVoiceChain(5);
        Assert.Equal(new[] { "sound chain-1 pitch 1", "sound chain-3 pitch 1", "sound chain-3 pitch 1" }, Log.Where(l => l.StartsWith("sound")));
    }
}
