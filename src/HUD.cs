/*
 * Holds the score and game state pushed in by the manager, and draws the score in the top-left
 * corner only while play is in progress.
 */
using UnityEngine;

public class HUD : MonoBehaviour {
    private int score;

    private ManagerScript gm;
    /// <summary>
    /// Starts at inPlay, the enum's default value, so the score shows before any state update
    /// arrives.
    /// </summary>
    private ManagerScript.gameState currentState;

    // Use this for initialization
    void Start () {
        gm = GameObject.Find ("GameManager").GetComponent<ManagerScript> ();
    }

    // Update is called once per frame
    void Update () {

    }

    void OnGUI () {
        if (currentState.Equals(ManagerScript.gameState.inPlay)) {
            GUI.Label (new Rect (0, 0, 100, 24), score.ToString ());
        }
    }

    public void updateScore (int newScore) {
        score = newScore;
    }

    public void updateState(ManagerScript.gameState gs) {
        currentState = gs;
    }
}
