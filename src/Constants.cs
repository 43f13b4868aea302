/*
 * Layer indices and tag strings shared by blocks, detectors and event triggers; the numbers and
 * names must match the project's layer and tag setup.
 */
using UnityEngine;

public class Constants
{
    public static int LAYER_GROUND = 3;
    public static int LAYER_PLAYER = 8;
    public static int LAYER_MATCH3 = 6;
    public static int LAYER_BLOC_FALL = 9;

    public static string TAG_PLAYER = "Player";
    public static string TAG_BLOCK_MATCH3 = "block-match3";
    public static string TAG_BLOCK_EFFECT = "block-effect";
    public static string TAG_BLOCK_WALL = "block-wall";

}
