/*
 * Holds the current game state and freezes or unfreezes the game through Time.timeScale. Menu,
 * pause and game over set it to 0, while start, retry and resume set it to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    private static GameManager _instance;
    public static GameManager Instance
    {
        // Finds the scene instance on first use and caches it for later calls.
        get
        {
            if (_instance != null)
            {
                return _instance;
            }
            _instance = GameObject.FindObjectOfType<GameManager>();

            return _instance;
        }
    }

    void Start()
    {
        // The game opens in the menu with time frozen, so anything driven by deltaTime stays still
        // until OnStart is called.
        OnInit();
        // Waits for one vertical blank per frame.
        QualitySettings.vSyncCount = 1;
    }

    private GameState m_GameState;
    public GameState GetGameState()
    {
        return m_GameState;
    }

    public void OnInit()
    {
        m_GameState = GameState.InMenu;
        Time.timeScale = 0f;
    }

    public void OnStart()
    {
        m_GameState = GameState.InPlay;
        Time.timeScale = 1f;
    }

    public void OnRetry()
    {
        m_GameState = GameState.InPlay;
        Time.timeScale = 1f;
    }

    public void OnPause()
    {
        m_GameState = GameState.InPause;
        Time.timeScale = 0f;
    }

    public void OnResume()
    {
        m_GameState = GameState.InPlay;
        Time.timeScale = 1f;
    }

    public void OnGameOver()
    {
        m_GameState = GameState.InGameOver;
        Time.timeScale = 0f;
    }
}
