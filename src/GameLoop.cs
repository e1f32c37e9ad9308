using UnityEngine;

public class GameLoop : MonoBehaviour
{
    /// <summary>
    /// False until the game ends. PlayerControl then ignores the buttons and brakes.
    /// </summary>
    public static bool gameOver;
}
