/*
 * Runs the match. Update steps a state machine FLY_OVER → COUNT_IN → GAME_PLAY ↔ PAUSED →
 * GAME_OVER, zeroing m_stateTimer on each change, and redraws the clock and score text every
 * frame. Scored, called when the goat enters a team's goal, respawns the goat, adds to that team's
 * score and plays that team's lord effects. Demons and teams read State and the clip arrays
 * through the static singleton. The final score goes to the victory scene through PlayerPrefs as
 * "<satan>v<cthulhu>".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Assigned in Start; Demon and TeamManager read it every frame.
	/// </summary>
	static public GameManager singleton = null;

	public GameObject m_goatPrefab;
	public GameObject m_goat;
	public Transform m_goatStart;
	/// <summary>
	/// Only decreases in GAME_PLAY and is clamped to 0 when it runs out.
	/// </summary>
	public float m_timeRemainingSeconds = 120f;
	public TeamManager m_satanTeam;
	public TeamManager m_cthulhuTeam;
	private STATE m_state;
	public Text m_timeText;
	public Text m_scoreText;
	public GameObject m_pausePanel;

	public enum STATE {
		FLY_OVER,
		COUNT_IN,
		GAME_PLAY,
		PAUSED,
		GAME_OVER
	}

	/// <summary>
	/// Seconds spent in the current state.
	/// </summary>
	public float m_stateTimer = 0f;

    public AudioClip m_countInClip;

    /// <summary>
    /// The same gib objects are reused for every score, not instantiated.
    /// </summary>
    public GameObject[] m_gibs;
    /// <summary>
    /// Index 0 belongs to the Satan side and index 1 to the Cthulhu side, matching m_lords and
    /// m_sacrificeTextures.
    /// </summary>
    public ParticleSystem[] m_lordParticles;
    public GameObject[] m_lords;
    public AudioClip[] m_cthulhuClips;
    public AudioClip[] m_satanClips;
    public AudioClip[] m_sacrificeClips;
    public RawImage m_sacrificeText;
    public Texture[] m_sacrificeTextures;

    public AudioClip[] m_boostClips;
    public AudioClip[] m_cthulhuDemonClips;
    public AudioClip[] m_satanDemonClips;
    public AudioClip[] m_bumpClips;

	public STATE State {
		get {
			return m_state;
		}
	}

    /// <summary>
    /// Returns straight to GAME_PLAY. The clock kept its value because it only runs in that state.
    /// </summary>
    public void PauseResume() {
        m_state = STATE.GAME_PLAY;
        m_pausePanel.SetActive(false);
        m_stateTimer = 0f;
    }

    public void PauseQuit() {
        Application.LoadLevel("Menu");
    }

    void Start() {
        singleton = this;
    }

    /// <summary>
    /// Grows the image from scale 1 to 5 over one second; at 0.5 s it is 3. It runs alongside
    /// CrossFadeAlpha, which fades the same image over the same second, then hides it.
    /// </summary>
    IEnumerator SacrificeFade() {
        float timer = 0f;
        while (timer < 1f) {
            timer += Time.deltaTime;
            m_sacrificeText.GetComponent<RectTransform>().localScale = new Vector3(timer * 4f + 1f, timer * 4f + 1f, timer * 4f + 1f);
            yield return null;
        }

        m_sacrificeText.enabled = false;
    } 

    /// <summary>
    /// Shows every gib for five seconds, then hides them again.
    /// </summary>
    IEnumerator Gibs() {
        foreach (GameObject g in m_gibs) {
            g.SetActive(true);
        }
        yield return new WaitForSeconds(5f);
        foreach (GameObject g in m_gibs) {
            g.SetActive(false);
        }
    }

    /// <summary>
    /// teamID 0 scores for Satan, and any other value scores for Cthulhu.
    /// </summary>
    public void Scored(int teamID) {

        GetComponent<AudioSource>().PlayOneShot(
                m_sacrificeClips[Random.Range(0, m_sacrificeClips.Length)]);

        Destroy(m_goat);
        // Same spawn point the count-in uses, so each score restarts play from the centre.
        m_goat = Instantiate(m_goatPrefab, new Vector3(0f, 5.5f, 0f), Quaternion.identity);

        if (teamID == 0) {
            m_satanTeam.Score += 1;

            m_sacrificeText.texture = m_sacrificeTextures[0];
            m_sacrificeText.enabled = true;
            // Alpha is reset to 1 before fading to 0 over one second; the last argument makes the
            // fade ignore time scale.
            m_sacrificeText.GetComponent<CanvasRenderer>().SetAlpha(1f);
            m_sacrificeText.CrossFadeAlpha(0f, 1f, true);

            // Demon lord
            m_lords[0].GetComponent<AudioSource>().PlayOneShot(
                m_satanClips[Random.Range(0, m_satanClips.Length)]);

            // Gibs
            foreach (GameObject g in m_gibs) {
                // Each gib starts within 1 unit of the lord's particle origin and is thrown at 7.5
                // units per second along its forward axis, turned by up to ±20 degrees in pitch
                // and yaw.
                g.transform.position = m_lordParticles[0].transform.position + 
                        UnityEngine.Random.insideUnitSphere * 1f;
                Vector3 velocity = m_lordParticles[0].transform.forward * 7.5f;
                Quaternion rot = Quaternion.Euler((Random.value * 2f - 1f) * 20f, (Random.value * 2f - 1f) * 20f, 0f);
                velocity = rot * velocity;
                g.GetComponent<Rigidbody>().velocity = velocity;
               
            }
            // Started by name, which StartCoroutine needs so it can look up the coroutine method.
            StartCoroutine("Gibs");

            m_lordParticles[0].Play();
            m_lords[0].GetComponent<Animator>().SetTrigger("scored");
            StartCoroutine("SacrificeFade");
        }
        else {
            m_cthulhuTeam.Score += 1;

            m_sacrificeText.texture = m_sacrificeTextures[1];
            m_sacrificeText.enabled = true;
            m_sacrificeText.GetComponent<CanvasRenderer>().SetAlpha(1f);
            m_sacrificeText.CrossFadeAlpha(0f, 1f, true);

            // Demon lord
            m_lords[1].GetComponent<AudioSource>().PlayOneShot(
                m_cthulhuClips[Random.Range(0, m_cthulhuClips.Length)]);

            // Gibs
            foreach (GameObject g in m_gibs) {
                g.transform.position = m_lordParticles[1].transform.position + 
                        UnityEngine.Random.insideUnitSphere * 1f;
                Vector3 velocity = m_lordParticles[1].transform.forward * 7.5f;
                Quaternion rot = Quaternion.Euler((Random.value * 2f - 1f) * 20f, (Random.value * 2f - 1f) * 20f, 0f);
                velocity = rot * velocity;
                g.GetComponent<Rigidbody>().velocity = velocity;
               
            }
            StartCoroutine("Gibs");

            m_lordParticles[1].Play();
            m_lords[1].GetComponent<Animator>().SetTrigger("scored");
            StartCoroutine("SacrificeFade");
        } 
    }

	// Update is called once per frame
	
    void Update()
    {
        // For 125.7 seconds left: seconds = 5 and minutes = 2, giving "02:05".
        int seconds = Mathf.FloorToInt(m_timeRemainingSeconds % 60f);
        m_timeText.text = "0" + Mathf.FloorToInt(m_timeRemainingSeconds / 60f) + ":";
        if (seconds < 10) {
            m_timeText.text += "0";
        }
        m_timeText.text += seconds;

        m_stateTimer += Time.deltaTime;

        // Unity rich text tags colour Satan's score red and Cthulhu's blue.
        m_scoreText.text = "<color=red>" + m_satanTeam.Score + "</color> <color=white>/</color> <color=blue>" + m_cthulhuTeam.Score + "</color>";

        switch(m_state) {
            case STATE.FLY_OVER: {
                // Fly around goat at start of each round
                float angle = Mathf.Clamp(m_stateTimer / 5f, 0f, 1f) * Mathf.PI * 2f;
                Vector3 pos = Vector3.zero;
                pos.x = Mathf.Sin(angle) * 30f;
                pos.y = 10f;
                pos.z = -Mathf.Cos(angle) * 30f;
                Camera.main.transform.position = pos;

                Camera.main.transform.LookAt(Vector3.zero);

                // Check for end
                if (m_stateTimer > 5f) {
                    // After the fly-over, MyCamera takes over and follows the active demon.
                    Camera.main.GetComponent<MyCamera>().StartFollow();
                    m_state = STATE.COUNT_IN;
                    m_stateTimer = 0f;
                    GetComponent<AudioSource>().PlayOneShot(m_countInClip);
                }
                break;
            }
            case STATE.COUNT_IN:
                // Four seconds of count-in, then the goat spawns. TeamManager still allows
                // switching demons in this state, but demons can't move yet.
                if (m_stateTimer >= 4f) {
                    m_state = STATE.GAME_PLAY;
                    m_stateTimer = 0f;

                    m_goat = Instantiate(m_goatPrefab, new Vector3(0f, 5.5f, 0f), Quaternion.identity);
                }
                break;
            case STATE.GAME_PLAY: {
                m_timeRemainingSeconds -= Time.deltaTime;
                if (m_timeRemainingSeconds <= 0f) {
                    m_state = STATE.GAME_OVER;
                    m_stateTimer = 0f;
                    m_timeRemainingSeconds = 0f;
                }

                // Enters PAUSED, where nothing runs until PauseResume is called.
                if (Input.GetButton("Pause")) {
                    m_pausePanel.SetActive(true);
                    m_state = STATE.PAUSED;
                    m_stateTimer = 0f;
                }
                break;
            }
            case STATE.PAUSED: 
                break;
            case STATE.GAME_OVER: {
                if (m_stateTimer > 3f) {
                    // After 3 s of GAME_OVER the score is saved as, for example, "3v1" for
                    // GameOver to parse.
                    PlayerPrefs.SetString("Score", m_satanTeam.Score + "v" + m_cthulhuTeam.Score);
                    Application.LoadLevel("Victory");
                }
                break;
            }
        }
    }
}
