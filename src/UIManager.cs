/*
 * Runs every UI panel of the game (main menu, in-game score, game over, options and pause),
 * switching screens by toggling the panels and telling GameManager about start, pause, resume,
 * retry and game over. Score changes go through AddScore, which starts a coroutine that counts the
 * shown score up toward the real one. A retry cuts that count short through the shared
 * m_RestartOnGoing flag. Best score and volumes are kept in PlayerPrefs, and the online scoreboard
 * is fetched and submitted through GET requests to m_ScoreServerUrl, carrying the player's name,
 * the score and an ID returned by the server.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UIManager : MonoBehaviour
{
    // Singleton instance
    private static UIManager _instance;

    [Header("MainMenu")]
    [SerializeField] private GameObject m_MainMenuPanel;
    [SerializeField] private Button m_StartButton;
    [SerializeField] private Button m_OptionButton_MainMenu;
    [SerializeField] private Button m_QuitButton_MainMenu;

    [Header("InGame")]
    [SerializeField] private GameObject m_InGamePanel;
    [SerializeField] private TextMeshProUGUI m_TMPScore;
    [SerializeField] private TextMeshProUGUI m_IGBestScore;
    [SerializeField] private TextMeshProUGUI m_SpeedText;
    [SerializeField] private GameObject m_SpeedUpText;
    [SerializeField] private TextMeshProUGUI m_OnlineScoreText;
    [SerializeField] private string m_ScoreServerUrl = "https://scores.example/ld49/index.php";
    /// <summary>
    /// Speed counter shown on screen; AddSpeed increases it and PressRetry resets it to 1.
    /// </summary>
    private float m_CurrentSpeed = 1f;
    /// <summary>
    /// Seconds the score keeps bouncing after the count catches up.
    /// </summary>
    private float m_BounceAdditionalTime = 1f;
    /// <summary>
    /// True while UpdateScoreCoroutine runs, so AddScore only starts one counter at a time.
    /// </summary>
    private bool m_ScoreIsUpdating = false;
    private int m_Score = 0;

    [Header("GameOver")]
    [SerializeField] private GameObject m_GameOverPanel;
    [SerializeField] private TextMeshProUGUI m_FinalScoreText;
    [SerializeField] private TextMeshProUGUI m_BestScoreText;
    private int m_BestScore = 0;
    [SerializeField] private Button m_SendScoreButton;
    [SerializeField] private GameObject m_NamePanel;
    [SerializeField] private TMP_InputField m_NameField;
    [SerializeField] private Button m_RetryButton;
    /// <summary>
    /// Stops repeated game-over calls from stacking button-lock coroutines.
    /// </summary>
    private bool m_IsGameOverCoroutineActive = false;
    /// <summary>
    /// Set by a retry to stop a running score count; cleared by DelayedRetry 0.7 seconds later, or
    /// by the next AddScore when no count is running.
    /// </summary>
    private bool m_RestartOnGoing = false;
    [SerializeField] private Button m_QuitButton_GameOver;

    [Header("Options")]
    [SerializeField] private GameObject m_OptionsPanel;
    /// <summary>
    /// Panel that opened the options screen, used by PressBack to return there.
    /// </summary>
    private GameObject m_BackToPreviousPanel;
    [SerializeField] private AudioMixer m_MMAudioMixer;
    [SerializeField] private Slider m_MasterSlider;
    private float m_MasterVolume;
    [SerializeField] private Slider m_MusicSlider;
    private float m_MusicVolume;
    [SerializeField] private Slider m_SFXSlider;
    private float m_SFXVolume;

    [Header("Pause")]
    [SerializeField] private GameObject m_PausePanel;
    [SerializeField] private Button m_ResumeButton;
    [SerializeField] private Button m_OptionButton_PauseMenu;
    [SerializeField] private Button m_QuitButton_PauseMenu;

    // Score display
    private string m_ScoreString = "000000";

    /// <summary>
    /// Found on first access and cached; stays null if the scene has no UIManager.
    /// </summary>
    public static UIManager Instance
    {
        get {
            if (_instance != null) return _instance;
            _instance = FindObjectOfType<UIManager>();
            return _instance;
        }
    }
    // Saving data between play sessions
    public int BestScore
    {
        set {
            m_BestScore = value;
            PlayerPrefs.SetInt("BEST_SCORE", value);
        }
        // The stored value wins; m_BestScore is only the fallback when nothing has been saved.
        get {
            return PlayerPrefs.GetInt("BEST_SCORE", m_BestScore);
        }
    }
    public float MasterVolume
    {
        // Each volume setter saves the value, applies it to the mixer parameter and reads it back
        // into the field, so the getter's fallback matches what the mixer holds.
        set {
            PlayerPrefs.SetFloat("MASTER_VOLUME", value);
            m_MMAudioMixer.SetFloat("MasterVolume", value);
            m_MMAudioMixer.GetFloat("MasterVolume", out m_MasterVolume); 
        }
        get {
            return PlayerPrefs.GetFloat("MASTER_VOLUME", m_MasterVolume);
        }
    }
    public float MusicVolume
    {
        set {
            PlayerPrefs.SetFloat("MUSIC_VOLUME", value);
            m_MMAudioMixer.SetFloat("MusicVolume", value);
            m_MMAudioMixer.GetFloat("MusicVolume", out m_MusicVolume); 
        }
        get {
            return PlayerPrefs.GetFloat("MUSIC_VOLUME", m_MusicVolume);
        }
    }
    public float SFXVolume
    {
        set {
            PlayerPrefs.SetFloat("SFX_VOLUME", value);
            m_MMAudioMixer.SetFloat("SfxVolume", value);
            m_MMAudioMixer.GetFloat("SfxVolume", out m_SFXVolume); 
        }
        get {
            return PlayerPrefs.GetFloat("SFX_VOLUME", m_SFXVolume);
        }
    }

    // Start is called before the first frame update
    private void Start()
    {
        Init();
        StartCoroutine(UpdateOnlineScoreText());
    }
    /// <summary>
    /// Replaces the scoreboard text with the raw response body of a GET to the score server.
    /// </summary>
    private IEnumerator UpdateOnlineScoreText()
    {
        using UnityWebRequest webRequest = UnityWebRequest.Get(m_ScoreServerUrl);
        yield return webRequest.SendWebRequest();
        // A failed request keeps the scores already shown.
        if (webRequest.result == UnityWebRequest.Result.Success)
        {
            m_OnlineScoreText.text = webRequest.downloadHandler.text;
        }
    }
    /// <summary>
    /// Without a saved name, the name panel replaces the game-over panel first; UpdateName saves
    /// the name and calls back here, and this time the score is sent.
    /// </summary>
    public void SendScore()
    {
        if (PlayerPrefs.HasKey("PlayerName"))
        {
            StartCoroutine(NetSend());
            EventSystem.current.SetSelectedGameObject(m_RetryButton.gameObject);
            // The button stays disabled while sending; NetSend enables it again only if the reply
            // is not an ID.
            m_SendScoreButton.GetComponentInChildren<TextMeshProUGUI>().text = "Sending...";
            m_SendScoreButton.interactable = false;
        }
        else
        {
            m_NamePanel.SetActive(true);
            m_GameOverPanel.SetActive(false);
            EventSystem.current.SetSelectedGameObject(m_NameField.gameObject);
        }
    }

    public void UpdateName()
    {
        string name = m_NameField.text;
        // An empty name is ignored and the name panel stays open.
        if (name.Length > 0)
        {
            PlayerPrefs.SetString("PlayerName", name);
            m_NamePanel.SetActive(false);
            m_GameOverPanel.SetActive(true);
            SendScore();
            EventSystem.current.SetSelectedGameObject(m_RetryButton.gameObject);
        }
    }
    private IEnumerator NetSend()
    {
        // The name is URL-escaped and the score is sent as a plain integer.
        string url = m_ScoreServerUrl + "?name=" + UnityWebRequest.EscapeURL(PlayerPrefs.GetString("PlayerName")) + "&score=" + m_Score.ToString();
        if (PlayerPrefs.HasKey("OnlineID"))
        {
            // An ID saved from an earlier successful send is attached when present.
            url += "&id=" + PlayerPrefs.GetInt("OnlineID").ToString();
        }
        Debug.Log(url);
        using UnityWebRequest webRequest = UnityWebRequest.Get(url);
        yield return webRequest.SendWebRequest();
        Debug.Log(webRequest.downloadHandler.text);
        // The response body must be an integer ID; on any other answer the button is offered
        // again, as after a game over.
        if (!int.TryParse(webRequest.downloadHandler.text, out int onlineID))
        {
            m_SendScoreButton.GetComponentInChildren<TextMeshProUGUI>().text = "Send Score";
            m_SendScoreButton.interactable = true;
            yield break;
        }
        // The ID is saved so later sends include it, then the scoreboard is refreshed.
        PlayerPrefs.SetInt("OnlineID", onlineID);
        m_SendScoreButton.GetComponentInChildren<TextMeshProUGUI>().text = "Submitted!";
        StartCoroutine(UpdateOnlineScoreText());
    }
    /// <summary>
    /// Shows only the main menu, loads the best score and volume settings, and selects the start
    /// button, so keyboard or gamepad navigation starts there.
    /// </summary>
    public void Init()
    {
        m_MainMenuPanel.SetActive(true);
        m_InGamePanel.SetActive(false);
        m_GameOverPanel.SetActive(false);
        m_OptionsPanel.SetActive(false);
        m_PausePanel.SetActive(false);
        m_BestScoreText.text = DisplayOn6Digits(BestScore.ToString());
        m_IGBestScore.text = DisplayOn6Digits(BestScore.ToString());
        EventSystem.current.SetSelectedGameObject(m_StartButton.gameObject);
        InitScore();
        InitOptions();
    }
    public void PressStart()
    {
        m_MainMenuPanel.SetActive(false);
        m_InGamePanel.SetActive(true);
        m_GameOverPanel.SetActive(false);
        m_OptionsPanel.SetActive(false);
        m_PausePanel.SetActive(false);
        EventSystem.current.SetSelectedGameObject(null);
        GameManager.Instance.OnStart();
    }
    public void PressQuit()
    {
        Application.Quit();
    }
    public void InitScore()
    {
        m_Score = 0;
        m_ScoreString = DisplayOn6Digits(m_Score.ToString());
        m_TMPScore.color = Color.white;
        m_TMPScore.text = m_ScoreString;
        m_FinalScoreText.text = m_ScoreString;
        WorldUIManager.Instance.SetComboScore(0);
        if (m_Score > BestScore)
        {
            BestScore = m_Score;
            m_BestScoreText.text = DisplayOn6Digits(m_Score.ToString());
        }
    }
    public void AddScore(int value, int chainCount=1)
    {
        var oldScore = m_Score;
        m_Score += value;
        // The final-score text updates at once; the in-game counter catches up through the
        // coroutine.
        m_FinalScoreText.text = DisplayOn6Digits(m_Score.ToString());
        WorldUIManager.Instance.AddComboScore(value);
        // A running count reads m_Score every frame, so later points are picked up without
        // starting another count.
        if (!m_ScoreIsUpdating)
        {
            // No count is running, so a retry's stop request has nothing left to stop.
            m_RestartOnGoing = false;
            m_ScoreIsUpdating = true;
            StartCoroutine(UpdateScoreCoroutine(oldScore));
        }
        if (m_Score > BestScore)
        {
            BestScore = m_Score;
            m_BestScoreText.text = DisplayOn6Digits(m_Score.ToString());
            m_IGBestScore.text = DisplayOn6Digits(BestScore.ToString());
        }
    }
    /// <summary>
    /// Each frame the shown value grows by the remaining gap times deltaTime, at least 1. With a
    /// gap of 1000 and deltaTime 0.016 it adds 16; with a gap of 50 the product is (int)0.8 = 0, so
    /// it adds 1. After catching up, the text bounces for m_BounceAdditionalTime seconds, and new
    /// points arriving in that time reset the timer.
    /// </summary>
    private IEnumerator UpdateScoreCoroutine(int oldScore)
    {
        var currentScoreToDisplay = oldScore;
        var bouncingTime = 0f;
        while (currentScoreToDisplay < m_Score || bouncingTime < m_BounceAdditionalTime)
        {
            if (currentScoreToDisplay < m_Score)
            {
                var value = (int)((m_Score - currentScoreToDisplay) * Time.deltaTime);
                currentScoreToDisplay += (value > 0 ? value : 1);
                var display = DisplayOn6Digits(currentScoreToDisplay.ToString());
                m_TMPScore.color = Color.yellow;
                m_TMPScore.text = "<bounce f=2><incr f=-2 a=0.2>" + display + "</>";
            }
            if (currentScoreToDisplay >= m_Score)
            {
                if (bouncingTime < m_BounceAdditionalTime)
                {
                    bouncingTime += Time.deltaTime;
                    m_TMPScore.color = Color.white;
                }
            }
            else
            {
                bouncingTime = 0;
            }
            // A retry breaks the loop, and the display is reset to zeros below.
            if (m_RestartOnGoing)
            {
                break;
            }
            // Waits roughly one frame, using the last frame's duration.
            yield return new WaitForSeconds(Time.deltaTime);
        }
        if (!m_RestartOnGoing)
        {
            var display = DisplayOn6Digits(currentScoreToDisplay.ToString());
            m_TMPScore.color = Color.white;
            m_TMPScore.text = display + " ";
            m_ScoreIsUpdating = false;
        }
        else
        {
            var display = DisplayOn6Digits(0.ToString());
            m_TMPScore.color = Color.white;
            m_TMPScore.text = display + " ";
            m_ScoreIsUpdating = false;
        }
        
    }
    /// <summary>
    /// Left-pads with zeros, so 42 becomes 000042; strings of six or more characters come back
    /// unchanged.
    /// </summary>
    private string DisplayOn6Digits(string display)
    {
        while (display.Length < 6)
        {
            display = "0" + display;
        }
        return display;
    }
    /// <summary>
    /// The in-game panel stays on beneath the game-over panel, and the send button is reset for a
    /// new submission.
    /// </summary>
    public void DisplayGameOver()
    {
        StartCoroutine(UpdateOnlineScoreText());
        m_GameOverPanel.SetActive(true);
        m_MainMenuPanel.SetActive(false);
        m_InGamePanel.SetActive(true);
        m_OptionsPanel.SetActive(false);
        m_PausePanel.SetActive(false);
        m_SendScoreButton.interactable = true;
        m_SendScoreButton.GetComponentInChildren<TextMeshProUGUI>().text = "Send Score";
        EventSystem.current.SetSelectedGameObject(m_SendScoreButton.gameObject);
        GameManager.Instance.OnGameOver();
        FeelManager.Instance.PlayKafuGameOver();

        if (!m_IsGameOverCoroutineActive)
        {
            m_IsGameOverCoroutineActive = true;
            StartCoroutine(GameOverButtonCoroutine());
        }
    }
    /// <summary>
    /// Locks the game-over buttons for one second of unscaled time, so the lock lasts one real
    /// second whatever the time scale.
    /// </summary>
    private IEnumerator GameOverButtonCoroutine()
    {
        m_RetryButton.enabled = false;
        m_SendScoreButton.enabled = false;
        m_QuitButton_GameOver.enabled = false;
        yield return new WaitForSecondsRealtime(1);
        m_SendScoreButton.enabled = true;
        m_RetryButton.enabled = true;
        m_QuitButton_GameOver.enabled = true;
        m_IsGameOverCoroutineActive = false;
    }
    /// <summary>
    /// The level restarts right away, while GameManager.OnRetry follows 0.2 seconds later in
    /// DelayedRetry.
    /// </summary>
    public void PressRetry()
    {
        LevelGeneratorController.Instance.Restart();
        m_GameOverPanel.SetActive(false);
        m_MainMenuPanel.SetActive(false);
        m_InGamePanel.SetActive(true);
        m_OptionsPanel.SetActive(false);
        m_PausePanel.SetActive(false);
        m_CurrentSpeed = 1;
        m_SpeedText.text = m_CurrentSpeed.ToString();
        EventSystem.current.SetSelectedGameObject(null);
        StartCoroutine(DelayedRetry());
        InitScore();
        // Set after InitScore, so a running count stops and shows zeros instead of finishing with
        // the old score.
        m_RestartOnGoing = true;
    }
    private IEnumerator DelayedRetry()
    {
        yield return new WaitForSecondsRealtime(0.2f);
        GameManager.Instance.OnRetry();
        yield return new WaitForSecondsRealtime(0.5f);
        m_RestartOnGoing = false;
    }
    /// <summary>
    /// Only the panel that opened options comes back, with its options button selected.
    /// </summary>
    public void PressBack()
    {
        m_MainMenuPanel.SetActive(m_BackToPreviousPanel == m_MainMenuPanel);
        m_InGamePanel.SetActive(false);
        m_OptionsPanel.SetActive(false);
        m_GameOverPanel.SetActive(false);
        m_PausePanel.SetActive(m_BackToPreviousPanel == m_PausePanel);
        if (m_BackToPreviousPanel == m_MainMenuPanel)
        {
            EventSystem.current.SetSelectedGameObject(m_OptionButton_MainMenu.gameObject);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(m_OptionButton_PauseMenu.gameObject);
        }
    }
    public void PressOptionsFromMainMenu()
    {
        m_MainMenuPanel.SetActive(false);
        m_InGamePanel.SetActive(false);
        m_OptionsPanel.SetActive(true);
        m_GameOverPanel.SetActive(false);
        m_PausePanel.SetActive(false);
        m_BackToPreviousPanel = m_MainMenuPanel;
        EventSystem.current.SetSelectedGameObject(m_MasterSlider.gameObject);
    }
    public void PressOptionsFromPauseMenu()
    {
        m_MainMenuPanel.SetActive(false);
        m_InGamePanel.SetActive(false);
        m_OptionsPanel.SetActive(true);
        m_GameOverPanel.SetActive(false);
        m_PausePanel.SetActive(false);
        m_BackToPreviousPanel = m_PausePanel;
        EventSystem.current.SetSelectedGameObject(m_MasterSlider.gameObject);
    }
    /// <summary>
    /// The speed-up text starts at y -500 and rises to 1400 over 3.2 seconds; the speed label only
    /// shows the new value when the tween ends.
    /// </summary>
    public void AddSpeed()
    {
        m_CurrentSpeed++;
        m_SpeedUpText.transform.position = new Vector3(m_SpeedUpText.transform.position.x, -500);
        m_SpeedUpText.transform.DOMoveY(1400, 3.2f)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                m_SpeedText.text = m_CurrentSpeed.ToString();
            });
        FeelManager.Instance.PlayKafuSpeedUp();
    }
    /// <summary>
    /// Each slider takes the saved volume, or the mixer's current value when none is saved;
    /// unassigned sliders are skipped.
    /// </summary>
    private void InitOptions()
    {
        if (m_MasterSlider)
        {
            if (!PlayerPrefs.HasKey("MASTER_VOLUME"))
            {
                m_MMAudioMixer.GetFloat("MasterVolume", out m_MasterVolume);
            }
            else
            {
                m_MasterVolume = PlayerPrefs.GetFloat("MASTER_VOLUME");
            }
            m_MasterSlider.value = m_MasterVolume;
        }
        if (m_MusicSlider)
        {
            if (!PlayerPrefs.HasKey("MUSIC_VOLUME"))
            {
                m_MMAudioMixer.GetFloat("MusicVolume", out m_MusicVolume);
            }
            else
            {
                m_MusicVolume = PlayerPrefs.GetFloat("MUSIC_VOLUME");
            }
            m_MusicSlider.value = m_MusicVolume;
        }
        if (m_SFXSlider)
        {
            if (!PlayerPrefs.HasKey("SFX_VOLUME"))
            {
                m_MMAudioMixer.GetFloat("SfxVolume", out m_SFXVolume);
            }
            else
            {
                m_SFXVolume = PlayerPrefs.GetFloat("SFX_VOLUME");
            }
            m_SFXSlider.value = m_SFXVolume;
        }
    }

    /// <summary>
    /// Works as a toggle: a paused game resumes, a playing game pauses, and any other state does
    /// nothing.
    /// </summary>
    public void PressPause()
    {
        if (GameManager.Instance.GetGameState() == GameState.InPause)
        {
            PressResume();
        }
        else if (GameManager.Instance.GetGameState() == GameState.InPlay)
        {
            m_MainMenuPanel.SetActive(false);
            m_InGamePanel.SetActive(true);
            m_OptionsPanel.SetActive(false);
            m_GameOverPanel.SetActive(false);
            m_PausePanel.SetActive(true);
            EventSystem.current.SetSelectedGameObject(m_ResumeButton.gameObject);
            GameManager.Instance.OnPause();
        }
    }

    public void PressResume()
    {
        m_MainMenuPanel.SetActive(false);
        m_InGamePanel.SetActive(true);
        m_OptionsPanel.SetActive(false);
        m_GameOverPanel.SetActive(false);
        m_PausePanel.SetActive(false);
        EventSystem.current.SetSelectedGameObject(null);
        GameManager.Instance.OnResume();
    }
}
