/*
 * Drives two linked views. The main camera scrolls by moving a confiner object upward once the
 * player passes a start height, and a block camera occupies a strip at the bottom of the screen
 * whose height follows a line count. ChangeLine starts RemoveLineCoroutine, which animates the
 * viewport split, orthographic sizes, block camera position and a separation line toward the new
 * count; a new call stops the running animation first. ResetConfiner stops it and restores the
 * start state for a new run. Update also raises scroll speed at fixed height steps and can tilt
 * the virtual camera with the player's horizontal position.
 */
using Cinemachine;
using MoreMountains.Feedbacks;
using System.Collections;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	private static CameraManager instance;

	[SerializeField]
	private float m_MinScrollSpeed = 0.5f;
	[SerializeField]
	private float m_MaxScrollSpeed = 1f;
	/// <summary>
	/// Copy of the serialized max speed taken in Start, so ResetConfiner can undo the increases
	/// Update adds.
	/// </summary>
	private float m_OriginMaxScrollSpeed = 1f;
	[SerializeField]
	private float m_HeightToSpeedUp = 30f;
	[SerializeField]
	private float m_HeightToBeginScroll = 5f;
	[SerializeField]
	private GameObject m_Confiner;

	[SerializeField]
	private Camera m_BlockCamera;
	[SerializeField]
	private Camera m_MainCamera;
	[SerializeField]
	private RectTransform m_SeparationLine;

	[SerializeField]
	private CinemachineVirtualCamera m_VirtualCamera;
	[SerializeField]
	private float m_TargetProjectionSize = 7f;

	[SerializeField]
	private MMFeedbacks m_LineAddedFeedback;

	[SerializeField]
	private float m_CurrentLine = 0;
	/// <summary>
	/// Line count the running animation is heading to, stored truncated to int.
	/// </summary>
	private int m_TransitionLine = 0;
	private bool m_IsScrolling;

	[SerializeField]
	private bool m_RotationHazard = false;
    public bool RotationHazard { get => m_RotationHazard; set => m_RotationHazard = value; }

	private Coroutine m_BlockRemoveCoroutine;

	public static CameraManager Instance { get => instance; }

	Vector3 m_CurrentVelocity = Vector3.zero;
	/// <summary>
	/// Starts at 0, so the first speed-up happens once the player climbs past m_HeightToSpeedUp.
	/// </summary>
	private float m_LastPosY;

    private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		m_MainCamera.rect = new Rect(0f, 0f, 1f, 1f);
        // The block strip starts at 5% of screen height even with zero lines.
        m_BlockCamera.rect = new Rect(0f, 0f, 1f, 0.05f);
		if(m_VirtualCamera != null)
		{
			m_VirtualCamera.m_Lens.OrthographicSize = m_TargetProjectionSize;
			m_VirtualCamera.transform.rotation = Quaternion.identity;
			m_BlockCamera.orthographicSize = 0f;
		}
		m_SeparationLine.anchorMin = new Vector2(0f, 0.01f);
        m_SeparationLine.anchorMax = new Vector2(1f, 0.01f);
        m_OriginMaxScrollSpeed = m_MaxScrollSpeed;
    }

	private void OnLineChanged()
    {
		ChangeLine(m_CurrentLine,true);
    }

	public void ChangeLine(float number, bool force = false)
    {
		// A target equal to the current or in-progress line is ignored unless forced, so repeated
		// calls do not restart the animation.
		if(number==m_CurrentLine|| number == m_TransitionLine)
        {
			if(force == false)
				return;
        }
		if(m_BlockRemoveCoroutine != null)
        {
			StopCoroutine(m_BlockRemoveCoroutine);
			m_BlockRemoveCoroutine = null;
        }
		// The feedback plays only when the count grows by at least one whole line, e.g. 2 to 3 but
		// not 3 to 2 or 2 to 2.5.
		m_BlockRemoveCoroutine = StartCoroutine( RemoveLineCoroutine(number, m_CurrentLine, number - m_CurrentLine >= 1f && m_LineAddedFeedback != null));
		// Truncation means a target of 2.5 is stored as 2, so a later call with 2.5 does not match
		// it here.
		m_TransitionLine = (int)number;
	}

    private IEnumerator RemoveLineCoroutine(float number, float originLine, bool playFeedback)
    {
        // Starting block camera position: a fixed quadratic of the target line count at z -10,
        // replaced in the loop once the strip reaches 10% of the screen.
        Vector3 blockTargetPosition = new Vector3(0f,
													-0.00203521f * Mathf.Pow(number,2) + 0.681563f * number + 0.521317f, 
													-10f);
		// Viewport fraction per line, e.g. 5 lines give a strip 0.36 high, with the main camera's
		// viewport raised by the same amount.
		float lineHeightOnCamera = 0.072f;
		yield return new WaitForSeconds(0.1f);
		if (playFeedback)
        {
			m_LineAddedFeedback.PlayFeedbacks();
        }
		// The animation lasts 1.1 s per line of change, e.g. 3 to 1 takes 2.2 s; equal counts give
		// zero time and skip straight to the final values.
		for (float time = Mathf.Abs(number - originLine) * 1.1f, i = 0f; i < time; i = i + Time.deltaTime)
        {
			m_CurrentLine = Mathf.Lerp(originLine, number, i / time);
			m_MainCamera.rect = new Rect(0f, Mathf.Lerp(originLine, number, i / time) * lineHeightOnCamera, 1f, 1f);
			// The strip never drops below 5% of the screen during the animation.
			if (Mathf.Lerp(originLine, number, i / time) * lineHeightOnCamera <= 0.05f)
			{
				m_BlockCamera.rect = new Rect(0f, 0f, 1f, 0.05f);
			}
			else
			{
				
				m_BlockCamera.rect = new Rect(0f, 0f, 1f, Mathf.Lerp(originLine, number, i / time) * lineHeightOnCamera);
				

			}
            if (Mathf.Lerp(originLine, number, i / time) * lineHeightOnCamera >= 0.1f)
            {
				// Once the strip is tall enough, shifts the block camera so its bottom viewport
				// edge lands at world y 0.5, measured with this frame's size before it is updated
				// below.
				Vector3 diffTemp = m_BlockCamera.ViewportToWorldPoint(new Vector3(0f, 0f));
				blockTargetPosition = m_BlockCamera.transform.position - new Vector3(0f, diffTemp.y - 0.5f, 0f);
				

			}
			m_BlockCamera.transform.position = blockTargetPosition; 
			if (m_VirtualCamera != null)
			{
				// Main and block sizes split m_TargetProjectionSize in the viewport ratio, e.g. 5
				// lines give 7 × 0.64 = 4.48 and 7 × 0.36 = 2.52.
				m_VirtualCamera.m_Lens.OrthographicSize = m_TargetProjectionSize * (1f - Mathf.Lerp(originLine, number, i / time) * lineHeightOnCamera);
				m_BlockCamera.orthographicSize = m_TargetProjectionSize * (Mathf.Lerp(originLine, number, i / time) * lineHeightOnCamera);
			}
			m_SeparationLine.anchorMin = new Vector2(0.2f, Mathf.Lerp(originLine, number, i / time) * lineHeightOnCamera - 0.01f);
			m_SeparationLine.anchorMax = new Vector2(0.8f, Mathf.Lerp(originLine, number, i / time) * lineHeightOnCamera + 0.01f);
			yield return new WaitForEndOfFrame();
        }

        // After the loop every value is set to the exact target, since the last lerp step stops
        // short of it.
        m_MainCamera.rect = new Rect(0f, number * lineHeightOnCamera, 1f, 1f);
        if (number == 0f)
        {
            m_BlockCamera.rect = new Rect(0f, 0f, 1f, 0.05f);
		}
        else
        {
            m_BlockCamera.rect = new Rect(0f, 0f, 1f, number * lineHeightOnCamera);
		}
        // With at least one line the bottom-edge alignment is redone at the final size; below one
        // line no final position is set.
        if (number >= 1f)
        {
			m_BlockCamera.transform.position = blockTargetPosition;
			Vector3 diffTemp = m_BlockCamera.ViewportToWorldPoint(new Vector3(0f, 0f));
			m_BlockCamera.transform.position -= new Vector3(0f, diffTemp.y - 0.5f, 0f);
		}

		if (m_VirtualCamera != null)
		{
            m_VirtualCamera.m_Lens.OrthographicSize = m_TargetProjectionSize * (1f - number * lineHeightOnCamera);
            m_VirtualCamera.transform.rotation = Quaternion.identity;
            m_BlockCamera.orthographicSize = m_TargetProjectionSize * (number * lineHeightOnCamera);
		}
		m_SeparationLine.anchorMin = new Vector2(0.2f, number * lineHeightOnCamera - 0.01f);
		m_SeparationLine.anchorMax = new Vector2(0.8f, number * lineHeightOnCamera + 0.01f);
        // Set last so ChangeLine compares against the finished count.
        m_CurrentLine = number;
    }

    /// <summary>
    /// Stops any line animation and returns cameras, separation line and scroll state to their
    /// start values, sets the scroll start 5 units above the new confiner position and removes the
    /// added speed.
    /// </summary>
    public void ResetConfiner(Vector3 pos)
    {
		if (m_BlockRemoveCoroutine != null)
		{
			StopCoroutine(m_BlockRemoveCoroutine);
            m_BlockRemoveCoroutine = null;
        }
		m_CurrentLine = 0;
        m_TransitionLine = 0;
        m_IsScrolling = false;
        m_Confiner.transform.position = pos;
		m_MainCamera.rect = new Rect(0f, 0f, 1f, 1f);
		m_BlockCamera.rect = new Rect(0f, 0f, 1f, 0.1f);
		if (m_VirtualCamera != null)
		{
			m_VirtualCamera.m_Lens.OrthographicSize = m_TargetProjectionSize;
			m_VirtualCamera.transform.rotation = Quaternion.identity;
			m_BlockCamera.orthographicSize = 0f;
		}

		m_SeparationLine.anchorMin = new Vector2(0.2f, 0.01f);
		m_SeparationLine.anchorMax = new Vector2(0.8f, 0.01f);

        m_HeightToBeginScroll = pos.y + 5f;
        m_MaxScrollSpeed = m_OriginMaxScrollSpeed;
    }

	private void Update()
	{
		if (m_IsScrolling)
        {
			// Each m_HeightToSpeedUp climbed (30 by default) raises the max speed by 1 and
			// notifies the UI, with at most one step per frame.
			if(PlayerControl.Instance.transform.position.y > m_LastPosY + m_HeightToSpeedUp)
			{
				m_LastPosY += m_HeightToSpeedUp;
				m_MaxScrollSpeed++;
                UIManager.Instance.AddSpeed();
            }

			float speed = m_MinScrollSpeed;
			Vector2 viewport = m_MainCamera.WorldToViewportPoint(PlayerControl.Instance.transform.position);
			if (viewport.y < 0)
				viewport.y = 0;
            // The player's screen height picks the speed, unclamped above the top, e.g. min 0.5,
            // max 1 and viewport 0.5 give 0.75, so the SmoothDamp time is 1/0.75 ≈ 1.33 s.
            speed = Mathf.LerpUnclamped(m_MinScrollSpeed, m_MaxScrollSpeed, viewport.y);
            float smooth = 1f / speed;

			// The target is one unit above the confiner, so while scrolling the confiner keeps
			// creeping upward every frame.
			Vector3 playerBorderPos = (m_Confiner.transform.position + Vector3.up);
            // With the player past the top edge, the smoothing time is halved and the target rises
            // by up to one extra unit for how far past the edge the player is.
            if(viewport.y >= 1f)
            {
				smooth *= 0.5f;
				Vector3 diff = PlayerControl.Instance.transform.position - m_MainCamera.ViewportToWorldPoint(new Vector3(viewport.x, 1f));
				playerBorderPos.y += Mathf.Clamp(diff.y, 0, 1);
            }
			m_Confiner.transform.position = Vector3.SmoothDamp(m_Confiner.transform.position, playerBorderPos, ref m_CurrentVelocity, smooth);
        }
		else if (PlayerControl.Instance.transform.position.y > m_HeightToBeginScroll)
        {
            // Scrolling starts once, when the player first passes the start height, along with the
            // music feedbacks.
            FeelManager.Instance.MusicFeedback.PlayFeedbacks();
            m_IsScrolling = true;
        }

		if(m_RotationHazard && m_VirtualCamera != null)
        {
			// Tilt target: player x clamped to ±5 maps to ±5 degrees, e.g. x 2 gives 2°; child
			// sprites counter-rotate by the same angle.
			float z = Mathf.Clamp(PlayerControl.Instance.transform.position.x / 5f, -1f, 1f) * 5f;
			m_VirtualCamera.transform.rotation = Quaternion.Slerp(m_VirtualCamera.transform.rotation , Quaternion.Euler(new Vector3(0f, 0f, z)), 0.1f);
            foreach (var item in m_VirtualCamera.GetComponentsInChildren<SpriteRenderer>())
            {
				item.transform.localRotation = Quaternion.Slerp(item.transform.localRotation, Quaternion.Euler(new Vector3(0f, 0f, -z)), 0.1f);
            }
        }
        else
        {
			if(m_VirtualCamera != null && m_VirtualCamera.transform.rotation != Quaternion.identity)
			{
                m_VirtualCamera.transform.rotation = Quaternion.Slerp(m_VirtualCamera.transform.rotation, Quaternion.identity, Time.deltaTime);
				foreach(var item in m_VirtualCamera.GetComponentsInChildren<SpriteRenderer>())
				{
					item.transform.rotation = Quaternion.Slerp(item.transform.rotation, Quaternion.identity, Time.deltaTime);
				}
				// Snaps to exact identity within 1°, since the Slerp by deltaTime only approaches
				// it.
				if (Quaternion.Angle(m_VirtualCamera.transform.rotation, Quaternion.identity) < 1f)
				{
                    m_VirtualCamera.transform.rotation = Quaternion.identity;
					foreach (var v in m_VirtualCamera.GetComponentsInChildren<SpriteRenderer>())
					{
						v.transform.rotation = Quaternion.identity;
					}
				}
			}
		}
	}

    public Camera GetCameraBlock()
	{
		return m_BlockCamera;
	}

    public Camera GetMainCamera()
    {
        return m_MainCamera;
    }

}
