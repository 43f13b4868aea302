/*
 * Supplies sprites for blocks from single sprites and sprite arrays assigned in the Unity
 * inspector, reached through a static instance set in Awake. Falling blocks get a fixed sprite per
 * colour, or a random pick from that colour's platform array when a platform sprite is requested.
 * Wall blocks always get a random pick. Callers must run after this component's Awake, since
 * Instance is null before then.
 */
using System;
using UnityEngine;

public class BlockParameters : MonoBehaviour
{
    /// <summary>
    /// this class is for managing the block's parameters, allu the Blocks get their parameters here
    /// </summary>
    
    static BlockParameters instance;
    /// <summary>
    /// Returns the component whose Awake ran last, so a second BlockParameters in the scene would
    /// replace the first.
    /// </summary>
    public static BlockParameters Instance 
    { 
        get { return instance; }

    }

    private void Awake()
    {
        instance  = this;
    }

    [SerializeField] Sprite[] m_WallBlockSprites;

    [SerializeField] Sprite m_BlueBlockSprite;
    [SerializeField] Sprite[] m_BlueBlockPlateformSprite;
    [SerializeField] Sprite m_RedBlockSprite;
    [SerializeField] Sprite[] m_RedBlockPlateformSprite;
    [SerializeField] Sprite m_GreenBlockSprite;
    [SerializeField] Sprite[] m_GreenBlockPlateformSprite;
    [SerializeField] Sprite m_YellowBlockSprite;
    [SerializeField] Sprite[] m_YellowBlockPlateformSprite;
    [SerializeField] Sprite m_JokerBlockSprite;
    [SerializeField] Sprite[] m_JokerBlockPlateformSprite;





    /// <summary>
    /// NONE logs an error and returns null. Any value not listed here returns null without a log.
    /// </summary>
    public Sprite GetFallBlockSprite(Block.BLOCK_TYPE_FALL type, bool plateform)
    {
        switch (type)
        {
            case Block.BLOCK_TYPE_FALL.BLUE:
                return (plateform == false ? m_BlueBlockSprite : GetRandomSprite(m_BlueBlockPlateformSprite));

            case Block.BLOCK_TYPE_FALL.GREEN:
                return (plateform == false ? m_GreenBlockSprite : GetRandomSprite(m_GreenBlockPlateformSprite));

            case Block.BLOCK_TYPE_FALL.RED:
                return (plateform == false ? m_RedBlockSprite : GetRandomSprite(m_RedBlockPlateformSprite));

            case Block.BLOCK_TYPE_FALL.YELLOW:
                return (plateform == false ? m_YellowBlockSprite : GetRandomSprite(m_YellowBlockPlateformSprite));

            case Block.BLOCK_TYPE_FALL.JOKER:
                return (plateform == false ? m_JokerBlockSprite : GetRandomSprite(m_JokerBlockPlateformSprite));

            case Block.BLOCK_TYPE_FALL.NONE:
                Debug.LogError("ERREUR BLOCK, type=FALL et color=NONE");
                return null;

            default:
                return null;
        }

        
    }

    public Sprite GetWallBlockSprite()
    {
        // With integer bounds, Random.Range excludes the maximum, so three sprites give index 0, 1
        // or 2. An empty array gives 0, and indexing it throws.
        int random = UnityEngine.Random.Range(0, m_WallBlockSprites.Length);

        return m_WallBlockSprites[random];
    }

    /// <summary>
    /// Uses the same pick as GetWallBlockSprite, but for any array the caller passes.
    /// </summary>
    public Sprite GetRandomSprite(Sprite[] sprites)
    {
        int random = UnityEngine.Random.Range(0, sprites.Length);

        return sprites[random];

    }

   
}
