/*
 * A level block that reacts to the player landing on top of it. Falling-type blocks shake, then
 * after a delay either vanish or turn dynamic and move to the fallen-block layer. Once a fallen
 * block is handed to the match-3 area, GoOnMatch3 retunes its physics, and Update watches its
 * vertical speed, asking Match3Controller to check for explosions each time the block comes to
 * rest. Explode runs a one-shot fade coroutine that then plays feedbacks and adds score scaled by
 * the current chain. Awake caches components before Start sets the tag and sprite, and wall blocks
 * skip the rigidbody, material and feedback lookups.
 */
using DG.Tweening;
using MoreMountains.Feedbacks;
using System.Collections;
using UnityEngine;

public class Block : MonoBehaviour
{
	public enum BLOCK_TYPE
	{
		FALL,
        EFFECT,
		WALL,
	}

	public enum BLOCK_TYPE_EFFECT
	{
		NONE,
		LEFT,
		RIGHT,
	}

	public enum BLOCK_TYPE_FALL
	{
		NONE,
		BLUE,
		RED,
		GREEN,
		YELLOW,
		JOKER,
		BASE,
	}

	/// <summary>
	/// Cleared by Fall and checked in OnCollisionEnter2D, so a block can only start falling once.
	/// </summary>
	private bool m_CanTouch = true;
	private bool m_Fall;
	[SerializeField]
	private float m_FallDelay = 0.5f;
	[SerializeField]
	private Vector3 m_FallShakeStrenght = new Vector3(0.1f, 0.2f, 0f);
	private Rigidbody2D m_Rigidbody;
	private SpriteRenderer m_Renderer;
	private BoxCollider2D m_BoxCollider;
	private bool m_OnMatch3;
	private bool m_Moving;
	[SerializeField]
	private float m_Match3Gravity = 0.3f;
	[SerializeField]
	private float m_Match3Drag = 3f;

    [SerializeField]
	private BLOCK_TYPE m_Type;
	[SerializeField]
	private BLOCK_TYPE_FALL m_TypeFall;
	[Tooltip("Si vrai, le joueur doit faire le saut bomb pour casser le bloc")]
	[SerializeField]
	private bool m_NeedGroundPound;
	[SerializeField]
	private bool m_DestroyOnHit;
	private Vector2Int m_Match3GridPosition;
	[SerializeField]
	private int m_ScoreValue = 10;
	private bool m_Destroy;

	private Material m_Material;
	private MaterialPropertyBlock m_MaterialBlock;
	private MMFeedbacks m_Feedbacks;

	private void Awake()
	{
		m_Renderer = GetComponentInChildren<SpriteRenderer>();
		m_BoxCollider = GetComponent<BoxCollider2D>();
		// Walls only need a renderer and collider; the rigidbody, material instance and feedbacks
		// used for falling and exploding are fetched for other types only.
		if(m_Type != BLOCK_TYPE.WALL)
        {
            m_Rigidbody = GetComponent<Rigidbody2D>();
            m_Material = m_Renderer.material;
            m_Feedbacks = GetComponent<MMFeedbacks>();
            m_MaterialBlock = new MaterialPropertyBlock();
        }
	}

	private void Start()
	{
		if (m_Rigidbody != null)
		{
			// Blocks hang in place until hit; FallCoroutine later clears this so gravity can act.
			m_Rigidbody.isKinematic = true;
		}
		InitTag();
		InitRenderer();
	}

	/// <summary>
	/// NONE, JOKER and BASE all fall through to white.
	/// </summary>
	public Color GetColor()
	{
		switch(m_TypeFall)
		{
			case BLOCK_TYPE_FALL.GREEN:
				return Color.green;
			case BLOCK_TYPE_FALL.RED:
				return Color.red;
			case BLOCK_TYPE_FALL.BLUE:
				return Color.blue;
			case BLOCK_TYPE_FALL.YELLOW:
				return Color.yellow;
			default:
				return Color.white;
		}
	}

	private void InitRenderer()
	{
		if (m_Type == BLOCK_TYPE.FALL)
		{
			// The initial sprite is requested with true; FallCoroutine swaps to the false variant
			// after the drop.
			m_Renderer.sprite = BlockParameters.Instance.GetFallBlockSprite(m_TypeFall, true);
			m_Renderer.sortingOrder = 100;
		}
		else if (m_Type == BLOCK_TYPE.WALL)
		{
			m_Renderer.sprite = BlockParameters.Instance.GetWallBlockSprite();
		}
	}

	private void InitTag()
	{
		switch (m_Type)
		{
			case BLOCK_TYPE.FALL:
				gameObject.tag = Constants.TAG_BLOCK_MATCH3;
				break;
			case BLOCK_TYPE.EFFECT:
				gameObject.tag = Constants.TAG_BLOCK_EFFECT;
				break;
			case BLOCK_TYPE.WALL:
				gameObject.tag = Constants.TAG_BLOCK_WALL;
				break;
		}
	}

	/// <summary>
	/// Only FALL blocks respond; effect and wall blocks ignore a qualifying hit.
	/// </summary>
	private void PlayerHitBlock()
	{
		switch (m_Type)
		{
			case BLOCK_TYPE.FALL:
				Fall();
				break;
			case BLOCK_TYPE.EFFECT:
			case BLOCK_TYPE.WALL:
				break;
		}
	}

	private void Update()
	{
		if(m_OnMatch3)
		{
			// A vertical speed strictly between -0.005 and 0.005 counts as resting, e.g. -0.004 is
			// resting and -0.01 is moving.
			bool moving = !(m_Rigidbody.velocity.y > -0.005f && m_Rigidbody.velocity.y < 0.005f);
			// Acts on transitions only, so a block going from moving to resting fires one
			// CallExplode instead of one every frame while settled.
			if (moving == false && m_Moving == true)
			{
				m_Moving = false;
				Match3Controller.Instance.CallExplode();
			}
			else if(moving == true && m_Moving == false)
			{
                m_Moving = true;
            }
		}
	}

	private void Fall()
	{
		m_Fall = true;
		m_CanTouch = false;
		FeelManager.Instance.GetBlockHitFeedback().PlayFeedbacks();
		// Shakes the renderer's transform for the same m_FallDelay that FallCoroutine waits before
		// the drop.
		m_Renderer.transform.DOShakePosition(m_FallDelay, m_FallShakeStrenght, 10, 90, false);
		StartCoroutine(FallCoroutine());
	}

	private IEnumerator FallCoroutine()
	{
		yield return new WaitForSeconds(m_FallDelay);

		FeelManager.Instance.GetBlockFallFeedback().PlayFeedbacks();
		if (m_DestroyOnHit)
		{
			Destroy(gameObject);
		}
		else
		{
			m_Renderer.sprite = BlockParameters.Instance.GetFallBlockSprite(m_TypeFall, false);
			// GetComponentsInChildren includes the main renderer itself, so it is skipped and only
			// the extra sprites are hidden.
			foreach (var item in m_Renderer.GetComponentsInChildren<SpriteRenderer>())
			{
				if(item != m_Renderer)
				{
					item.enabled = false;
				}
			}
			// Hands the block to physics and switches its layer only after the delay, once the
			// shake has finished.
			m_Rigidbody.isKinematic = false;
			gameObject.layer = Constants.LAYER_BLOC_FALL;
		}
	}

	private bool CollisionOverBlock(Collision2D collision)
	{
		// True when the other body's pivot is at or above this block's top edge minus 0.01, e.g. a
		// block at y 2 with collider height 1 gives 2.49, so a player at y 2.5 counts and one at y
		// 2.4 does not.
		return collision.transform.position.y >= transform.position.y + ((m_BoxCollider.size.y/2)-0.01f);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.tag == Constants.TAG_PLAYER && m_CanTouch)
		{
			if (CollisionOverBlock(collision))
			{
				// Ground-pound blocks break only while the player is ground pounding; other blocks
				// break on any hit from above.
				if(m_NeedGroundPound == false || PlayerControl.Instance.GroundPounding)
				{
					PlayerHitBlock();
				}
			}
		}
	}

	public bool IsFall()
	{
		return m_Fall;
	}

	public void GoOnMatch3()
	{
		m_OnMatch3 = true;
		m_Rigidbody.gravityScale = m_Match3Gravity;
		m_Rigidbody.drag = m_Match3Drag;
		// Shrinks the collider to 90% width with the height unchanged; each further call shrinks
		// it again.
		m_BoxCollider.size *= new Vector2(0.9f,1f);
		m_Renderer.gameObject.layer = Constants.LAYER_MATCH3;
		// Starts as not moving, so motion must first be seen before a rest can trigger
		// CallExplode.
		m_Moving = false;
    }

	public bool IsOnMatch3()
	{
		return m_OnMatch3;
	}

	public bool IsMoving()
	{
		return m_Moving;
	}

	public BLOCK_TYPE_FALL GetFallType()
	{
		return m_TypeFall;
	}

	public bool IsDestroy()
	{
		return m_Destroy;
    }

	public Vector2Int GetMatch3GridPosition()
	{
		return m_Match3GridPosition;
	}

	public void SetMatch3GridPosition(Vector2Int pos)
	{
		m_Match3GridPosition = pos;
	}

	public void Explode()
	{
		// m_Destroy stops a second call from restarting the fade; IsDestroy exposes it.
		if(m_Destroy == false)
		{
			m_Destroy = true;
			StartCoroutine(DestroyCoroutine());
		}
	}

	private IEnumerator DestroyCoroutine()
	{
		float effect = 0f;
		float effectSpeed = 2f;
		m_Material.EnableKeyword("HITEFFECT_ON");
		while (effect < 1f)
		{
			// At speed 2 the blend goes from 0 to 1 in about half a second.
			effect += Time.deltaTime * effectSpeed;
			m_Renderer.GetPropertyBlock(m_MaterialBlock);
			m_Material.SetFloat("_HitEffectBlend", effect);
			m_Renderer.SetPropertyBlock(m_MaterialBlock);
			yield return new WaitForEndOfFrame();
		}

		m_Feedbacks.PlayFeedbacks();
		// Score is the base value times chain count plus one, e.g. m_ScoreValue 10 with chain
		// count 2 adds 30.
		UIManager.Instance.AddScore((Match3Controller.Instance.GetChainCount() + 1) * m_ScoreValue, Match3Controller.Instance.GetChainCount());
		yield return null;
	}

	public void FinalDestroy()
	{
        Destroy(gameObject, 0.5f);
	}

	private void OnDrawGizmos()
	{
	}
}
