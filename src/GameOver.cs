/*
 * Victory screen. It reads the "Score" string saved by GameManager, compares the Satan part
 * (before 'v') with the Cthulhu part (after it), then shows the winner, puts the winner's score
 * first and plays the matching clip. Any key after two seconds returns to the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOver : MonoBehaviour {
    public Text m_winnerText;
    public Text m_scoreText;

    private float m_timer;

    public AudioClip m_drawClip;
    public AudioClip m_satanWinClip;
    public AudioClip m_cthulhuWinClip;

	// Use this for initialization
	void Start () {
        string score = PlayerPrefs.GetString("Score");
        int team = PlayerPrefs.GetInt("Team");

        // "3v1" splits into ["3", "1"]: Satan wins, shown as "3 to 1". int.Parse throws if either
        // part isn't an integer.
        string[] scoreValues = score.Split('v');
        if (int.Parse(scoreValues[0]) > int.Parse(scoreValues[1])) {
            m_winnerText.text = "Satan Wins!";
            m_scoreText.text = scoreValues[0] + " to " + scoreValues[1];
            GetComponent<AudioSource>().PlayOneShot(m_satanWinClip);
        }
        else if (int.Parse(scoreValues[0]) < int.Parse(scoreValues[1])) {
            m_winnerText.text = "Cthulhu Wins!";
            m_scoreText.text = scoreValues[1] + " to " + scoreValues[0];
            GetComponent<AudioSource>().PlayOneShot(m_cthulhuWinClip);
        }
        else {
            m_winnerText.text = "It's a draw!";
            // On a draw the two parts are equal, so either one gives the "N all!" text.
            m_scoreText.text = scoreValues[1] + " all!";
            GetComponent<AudioSource>().PlayOneShot(m_drawClip);
        }
	}
	
	// Update is called once per frame
	void Update () {
        m_timer += Time.deltaTime;
        // The two-second guard stops a key still held from the match from skipping the screen.
        if (m_timer > 2f && Input.anyKeyDown) {
            Application.LoadLevel("Menu");
        }
	}
}
