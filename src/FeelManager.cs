/*
 * Central access point for the shared game-feel feedbacks and the character voice lines. A single
 * voice feedback is reused for every line: each play method first swaps the clip on its cached
 * sound component and then plays it. Awake must run before any play call, because it stores the
 * instance and caches that sound component.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using Cinemachine;

public class FeelManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance stays null until this component has woken up.
    /// </summary>
    private static FeelManager instance;
    public static FeelManager Instance
    {
        get
        {
            return instance;
        }
    }

    [SerializeField] private MMFeedbacks m_BlockHitFeedback;
    [SerializeField] private MMFeedbacks m_BlockFallFeedback;
    [SerializeField] private MMFeedbacks m_KafuVoice;
    /// <summary>
    /// Sound component found on the m_KafuVoice object; its Sfx clip is overwritten before each
    /// voice play.
    /// </summary>
    private MMFeedbackMMSoundManagerSound m_KafuVoiceSound;
    [SerializeField] private MMFeedbacks m_MusicFeedback;

    [SerializeField] private AudioClip[] m_SpeedUpSounds;
    [SerializeField] private AudioClip[] m_ChainSounds;
    [SerializeField] private AudioClip[] m_GameOverSounds;
    public MMFeedbacks MusicFeedback {
        get
        {
            return m_MusicFeedback;
        }
    }
    private void Awake()
    {
        instance = this;
        m_KafuVoiceSound = m_KafuVoice.GetComponent<MMFeedbackMMSoundManagerSound>();
    }

    public MMFeedbacks GetBlockHitFeedback()
    {
        return m_BlockHitFeedback;
    }

    public MMFeedbacks GetBlockFallFeedback()
    {
        return m_BlockFallFeedback;
    }

    /// <summary>
    /// Picks the clip at index number-1 and holds at the last clip once the count goes past the
    /// array. With 4 clips, chain 2 plays index 1 and chain 7 plays index 3.
    /// </summary>
    public void PlayKafuVoiceChain(int number)
    {
        if (number - 1 < m_ChainSounds.Length)
        {
            m_KafuVoiceSound.Sfx = m_ChainSounds[number-1];
            m_KafuVoice.PlayFeedbacks();
            return;
        }
        m_KafuVoiceSound.Sfx = m_ChainSounds[m_ChainSounds.Length - 1];
        m_KafuVoice.PlayFeedbacks();
    }
    public void PlayKafuSpeedUp()
    {
        // The integer Random.Range excludes its upper bound, so any clip in the array can be
        // picked.
        int index = Random.Range(0, m_SpeedUpSounds.Length);
        m_KafuVoiceSound.Sfx = m_SpeedUpSounds[index];
        m_KafuVoice.PlayFeedbacks();
    }
    public void PlayKafuGameOver()
    {
        int index = Random.Range(0, m_GameOverSounds.Length);
        m_KafuVoiceSound.Sfx = m_GameOverSounds[index];
        m_KafuVoice.PlayFeedbacks();
    }
}
