/*
 * Lists the game's phases: menu, play, pause and game over.
 */
using UnityEngine;

public enum GameState
{
    InMenu,
    InPlay,
    InPause,
    InGameOver
}
