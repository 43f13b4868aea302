/*
 * A trigger that passes fallen match-3 blocks entering it to Match3Controller and destroys
 * match-3-tagged blocks that have not fallen.
 */
using UnityEngine;

public class BlockConfinerDetector : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == Constants.TAG_BLOCK_MATCH3)
        {
            Block block = collision.GetComponent<Block>();
            if (block != null && block.IsFall())
            {
                Match3Controller.Instance.AddBlock(block);
            }
            else if(block != null)
            {
                Destroy(block.gameObject);
            }
        }
    }
}
