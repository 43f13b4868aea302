/*
 * Runs the match-3 grid that landed blocks are snapped onto. AddBlock places a block one row above
 * the current stack after a delay. Update alternates between clearing destroyed blocks and
 * scanning for runs of three. One run is resolved per scan: it flood-fills matching neighbours,
 * then clears on the next frame and rescans on the one after. LateUpdate and Update count
 * consecutive matches into a chain, reset after five seconds with no match. A chain of two or more
 * matches starts a hazard and shows combo text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using Cinemachine;
using DG.Tweening;

public class Match3Controller : MonoBehaviour
{
    private static Match3Controller instance;
    public static Match3Controller Instance
    {
        get
        {
            return instance;
        }
    }


    private float m_Delay = 1f;

    /// <summary>
    /// Converts world positions to cells. Array indexes add half the width to x and flip y, so row
    /// 0 of m_BlockArray is the top of the grid.
    /// </summary>
    private Grid m_Grid;
    private int m_MaxHeight = 8;

    private Vector2Int m_GridSize = new Vector2Int(16, 16);
    private List<Block> m_Blocks;

    private Block[,] m_BlockArray;
    private int m_CurrentHeight;

    [SerializeField] private GameObject m_BlockContainer;

    /// <summary>
    /// Set after an explosion so the next Update removes destroyed blocks before any new scan.
    /// </summary>
    private bool m_CallClearGrid;

    /// <summary>
    /// Requests a match scan on the next Update. It is also raised every second by the idle timer.
    /// </summary>
    private bool m_CallExplode;
    private float m_ExplodeTimer;
    private bool m_ExplodeThisFrame;
    private bool m_ExplodePreviousFrame;
    private int m_ChainCount = 1;
    /// <summary>
    /// Seconds without a match before the chain is closed and reset.
    /// </summary>
    private float m_ComboTimer = 5f;
    private float m_ChainCountTimer;
    [SerializeField] private MMFeedbacks m_SuccessFeedback;
    private MMFeedbackMMSoundManagerSound m_SuccessFeedbackSound;
    // The GridSystem work as this : the center of the grid (0,0) is (-1/2,1/2). So, Vector2Int (0,0) is exacly where the core stand
    private void Awake()
    {
        m_Grid = GetComponent<Grid>();
        m_Blocks = new List<Block>();
        m_SuccessFeedbackSound = m_SuccessFeedback.GetComponent<MMFeedbackMMSoundManagerSound>();
        instance = this;
    }

    private void Update()
    {
        // Clearing has priority over scanning. The scan runs only when no clear is pending, and
        // otherwise the idle timer counts toward a forced scan after one second.
        if (m_CallClearGrid)
        {
            ClearBlockGrid();
        }
        else if (m_CallExplode)
        {
            TryToExplodeBlock();
        }
        else
        {
            m_ExplodeTimer += Time.deltaTime;
            if(m_ExplodeTimer > 1f)
            {
                m_CallExplode = true;
            }
        }

        // Manage Combo Count
        if (m_ChainCountTimer <= 0f)
        {
            if (!m_ExplodeThisFrame)
            {
                // m_ChainCount starts at 1 and rises by one per match, so a value above 2 means at
                // least two matches. The combo text shows the number of matches, the count minus
                // 1.
                if (m_ChainCount > 2)
                {
                    HazardManager.Instance.StartHazard();
                    Debug.Log(m_ChainCount);
                    WorldUIManager.Instance.CreateNewComboText(m_ChainCount-1);
                }
                m_ChainCount = 1;
                WorldUIManager.Instance.SetComboScore(0);
            }
        }
        else 
        {
            m_ChainCountTimer -= Time.deltaTime;
        }
    }

    private void LateUpdate()
    {
        // Counts one chain step on the first frame of a run of explosion frames. The clear frame
        // between scans resets m_ExplodePreviousFrame, so each resolved match adds one.
        if(m_ExplodeThisFrame && !m_ExplodePreviousFrame)
        {
            m_ChainCount++;
            m_ChainCountTimer = m_ComboTimer;
            m_ExplodePreviousFrame = true;
        }

        if (!m_ExplodeThisFrame)
        {
            m_ExplodePreviousFrame = false;
        }

        m_ExplodeThisFrame = false;
    }

    /// <summary>
    /// Delay while the block get funny around (slipping, almost fall of the core,etc...), then get a free space on the grid.
    /// (Finish falling... add by default on top of the grid)
    /// </summary>
    /// <param name="block"></param>
    public void AddBlock(Block block)
    {
        StartCoroutine(AddBlockCoroutine(block));
    }

    /// <summary>
    /// Scans rows from the top of the grid and stops at the first block in contact with something.
    /// For array row 13 the result is 16-13-1 = 2, equal to the block's cell y. If no block touches
    /// anything the result is -1.
    /// </summary>
    public void CalculateCurrentHeight()
    {
        int CurrentHeightIndex = 0;
        bool hightFind = false;
        for (int y = 0; y < m_GridSize.y; y++)
        {
            for (int x = 0;x < m_GridSize.x && !hightFind;x++)
            {
                // Only the count returned by GetContacts is used, so a five-slot buffer is enough.
                ContactPoint2D[] contacts = new ContactPoint2D[5];
                if (m_BlockArray[x, y] != null)
                {
                    if (m_BlockArray[x, y].GetComponent<Rigidbody2D>().GetContacts(contacts) > 0)
                    {
                        CurrentHeightIndex = m_GridSize.y-y;
                        hightFind = true;
                        break;
                    }
                }
            }
        }
        m_CurrentHeight = CurrentHeightIndex-1;
    }


    private IEnumerator AddBlockCoroutine(Block block)
    {
        // Waits m_Delay seconds before snapping the block.
        yield return new WaitForSeconds(m_Delay);

        CalculateBlockArray();
        CalculateCurrentHeight();

        if (!block.IsOnMatch3())
        {
            Vector3Int blockGridPosition = m_Grid.WorldToCell(block.transform.position);
            // Keeps the column from the block's current x but puts it one row above the highest
            // touching block.
            blockGridPosition.y = m_CurrentHeight + 1;

            block.GoOnMatch3();
            block.gameObject.layer = Constants.LAYER_MATCH3;
            block.transform.parent = m_BlockContainer.transform;

            block.transform.position = m_Grid.CellToWorld(blockGridPosition);
            // Shifts the block half a unit on x and y from the cell corner, where CellToWorld
            // places it.
            block.transform.position = block.transform.position + new Vector3(0.5f, 0.5f, 0);
            m_Blocks.Add(block);

            // The camera line is kept at 1 or higher, even when the grid is empty and the height
            // is -1.
            CameraManager.Instance.ChangeLine(Mathf.Max(m_CurrentHeight, 1), false);
        }
    }

    public void CalculateBlockArray()
    {
        // Rebuilt from scratch each time. Only blocks that are not moving and not destroyed are
        // placed. World cell (-8,0) maps to index (0,15), and cell y 15 maps to row 0.
        m_BlockArray = new Block[m_GridSize.x, m_GridSize.y];
        foreach (Block block in m_Blocks)
        {
            if (!block.IsMoving() && !block.IsDestroy())
            {
                Vector3Int posi = m_Grid.WorldToCell(block.transform.position);
                block.SetMatch3GridPosition(new Vector2Int(posi.x+(m_GridSize.x/2), m_GridSize.y-posi.y-1));
                m_BlockArray[posi.x + (m_GridSize.x / 2), m_GridSize.y-posi.y-1] = block;
            }
        }
    }

    private void ClearBlockGrid()
    {
        m_CallClearGrid = false;
        // Decrements i after RemoveAt so the element that shifts into this slot is still checked.
        for (int i = 0; i < m_Blocks.Count; i++)
        {
            if (m_Blocks[i].IsDestroy())
            {
                m_Blocks[i].FinalDestroy();
                m_Blocks.RemoveAt(i);
                i--;
            }
        }

        // When another scan is already requested, the array rebuild is left to TryToExplodeBlock.
        if (!m_CallExplode)
        {
            CalculateBlockArray();
        }
    }

    public void CallExplode()
    {
        m_CallExplode = true;
    }
    private void TryToExplodeBlock()
    {
        m_ExplodeTimer = 0f;
        m_CallExplode = false;

        CalculateBlockArray();
        CalculateCurrentHeight();

        if(m_CurrentHeight > 0)
        {
            CameraManager.Instance.ChangeLine(m_CurrentHeight, false);
        }

        //  Check Horizontal
        int currentFuseCount = 0;
        Block currentBlock = null;
        for (int y = 0; y < m_GridSize.y; y++)
        {
            currentBlock = null;
            for (int x = 0; x < m_GridSize.x; x++)
            {
                Block lookingBlock = m_BlockArray[x, y];
                if (currentBlock == null)
                {
                    currentBlock = lookingBlock;
                    currentFuseCount = 1;
                }
                else
                {
                    if (SameBlock(currentBlock, lookingBlock))
                    {
                        currentBlock = lookingBlock;
                        currentFuseCount++;
                        if (currentFuseCount >= 3)
                        {
                            // Only the third block is passed on. The flood fill from it reaches
                            // the rest of the connected group.
                            ExplodeBlock(lookingBlock);
                            return;
                        }
                    }
                    else
                    {
                        currentBlock = lookingBlock;
                        currentFuseCount = 1;
                    }
                }
            }
        }

        //  Check Vertical
        for (int x = 0; x < m_GridSize.x; x++)
        {
            currentBlock = null;
            for (int y = 0; y < m_GridSize.y; y++)
            {
                Block lookingBlock = m_BlockArray[x, y];
                if (currentBlock == null)
                {
                    currentBlock = lookingBlock;
                    currentFuseCount = 1;
                }
                else
                {
                    if (SameBlock(currentBlock, lookingBlock))
                    {
                        currentBlock = lookingBlock;
                        currentFuseCount++;
                        if (currentFuseCount >= 3)
                        {
                            ExplodeBlock(lookingBlock);
                            return;
                        }
                    }
                    else
                    {
                        currentBlock = lookingBlock;
                        currentFuseCount = 1;
                    }
                }
            }
        }
        // Ends the explosion sequence when no run is found.
        m_ExplodePreviousFrame = false;
    }

    private void ExplodeBlock(Block current)
    {
        current.Explode();
        ChainExplode(current,true,true,true,true);
        m_ChainCountTimer = m_ComboTimer;

        // Sound, voice and chain text play once per match, with the count from before LateUpdate
        // raises it. The first match plays at pitch 1.0 with voice chain 1, the second at 1.1 with
        // chain 2.
        if (!m_ExplodePreviousFrame && !m_ExplodeThisFrame)
        {
            //Play Feedback anyway
            m_SuccessFeedbackSound.MinPitch = 0.9f + m_ChainCount*0.1f;
            m_SuccessFeedbackSound.MaxPitch = 0.9f + m_ChainCount * 0.1f;
            m_SuccessFeedback.PlayFeedbacks();
            FeelManager.Instance.PlayKafuVoiceChain(m_ChainCount);
            WorldUIManager.Instance.CreateNewChainText(m_ChainCount,current.transform.position);
        }
        m_ExplodeThisFrame = true;
        m_CallClearGrid = true;
        m_CallExplode = true;

        var gamepad = UnityEngine.InputSystem.Gamepad.current;
        if (gamepad != null)
        {
            var dualshock = gamepad as UnityEngine.InputSystem.DualShock.DualShockGamepad;
            if (dualshock != null)
                DOVirtual.Float(1f, 0f, 3, x => dualshock.SetLightBarColor(current.GetColor() * x));

            // Short rumble that fades to zero over 0.2 seconds, with the motor given 0.8 stronger
            // than the one given 0.2.
            DOVirtual.Float(1, 0, .2f, x => gamepad.SetMotorSpeeds(.8f * x, .2f * x));
        }
    }

    /// <summary>
    /// Recursive flood fill over neighbours that match the current block. The flags stop a call
    /// from looking back toward the block it came from, and blocks already reporting IsDestroy are
    /// skipped.
    /// </summary>
    private void ChainExplode(Block b, bool checkRight = true, bool checkLeft = true, bool checkTop = true, bool checkBot = true)
    {
        // We check first the X to make sure that we don't have index out of range
        if (checkRight)
        {
            if (b.GetMatch3GridPosition().x < m_GridSize.x - 1)
            {
                Block rightBlock = m_BlockArray[b.GetMatch3GridPosition().x + 1, b.GetMatch3GridPosition().y];
                if (SameBlock(b, rightBlock))
                {
                    if (!rightBlock.IsDestroy())
                    {
                        rightBlock.Explode();
                        ChainExplode(rightBlock, true, false, true, true);
                    }
                }
            }
        }


        if (checkLeft)
        {
            if (b.GetMatch3GridPosition().x > 0)
            {
                Block leftBlock = m_BlockArray[b.GetMatch3GridPosition().x - 1, b.GetMatch3GridPosition().y];
                if (SameBlock(b, leftBlock))
                {
                    if (!leftBlock.IsDestroy())
                    {
                        ChainExplode(leftBlock, false, true, true, true);
                        leftBlock.Explode();
                    }
                }
            }
        }


        if (checkTop)
        {
            if (b.GetMatch3GridPosition().y < m_GridSize.y - 1)
            {
                Block topBlock = m_BlockArray[b.GetMatch3GridPosition().x, b.GetMatch3GridPosition().y + 1];
                if (SameBlock(b, topBlock))
                {
                    if (!topBlock.IsDestroy())
                    {
                        topBlock.Explode();
                        ChainExplode(topBlock, true, true, true, false);
                    }
                }
            }
        }


        if (checkBot)
        {
            if (b.GetMatch3GridPosition().y > 0)
            {
                Block botBlock = m_BlockArray[b.GetMatch3GridPosition().x, b.GetMatch3GridPosition().y - 1];
                if (SameBlock(b, botBlock))
                {
                    if (!botBlock.IsDestroy())
                    {
                        botBlock.Explode();
                        ChainExplode(botBlock, true, true, false, true);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Two blocks match when they share a type other than BASE, or when either one is a JOKER. A
    /// BASE block therefore matches a JOKER but never another BASE block.
    /// </summary>
    public bool SameBlock(Block b1,Block b2)
    {
        if(b1 == null || b2 == null)
        {
            return false;
        }

        if(b1.GetFallType() == b2.GetFallType() && b1.GetFallType() != Block.BLOCK_TYPE_FALL.BASE)
        {
            return true;
        }

        if(b1.GetFallType() == Block.BLOCK_TYPE_FALL.JOKER || b2.GetFallType() == Block.BLOCK_TYPE_FALL.JOKER)
        {
            return true;
        }

        return false;
    }

    public void ResetGrid()
    {
        // Also cancels pending AddBlock coroutines, so no block is snapped onto the grid after it
        // has been cleared.
        StopAllCoroutines();
        m_ChainCount = 1;
        foreach (Block block in m_Blocks)
        {
            Destroy(block.gameObject);
        }
        m_Blocks.Clear();
        CalculateBlockArray();
    }

    public int GetChainCount()
    {
        return m_ChainCount;
    }
}
