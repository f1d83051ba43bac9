/*
 * Main menu state machine: TITLE → SELECT_TEAM ↔ ROTATE, and SELECT_TEAM → LOADING. One 0.5 s
 * button timeout debounces input across all states. m_team toggles between 0 and 1 and is saved to
 * PlayerPrefs "Team", which TeamManager reads to decide which team the player controls. Next and
 * Prev start a one-second animation that swaps the two team panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour {
    private enum STATE {
        TITLE,
        SELECT_TEAM,
        ROTATE,
        LOADING
    }

    /// <summary>
    /// Starts at TITLE, the enum's first value.
    /// </summary>
    private STATE m_state;

    public RawImage m_title;
    public GameObject m_teamSelect;
    public RawImage m_loading;
    public RectTransform m_satanTeam;
    public RectTransform m_cthulhuTeam;

    private bool m_flipped;
    public int m_team;
    private float m_timer;
    /// <summary>
    /// Counts down every frame; each accepted press sets it to 0.5 s, so one held button isn't read
    /// as many presses.
    /// </summary>
    private float m_buttonTimeout;
    private float m_rotateDuration = 1f;

    public AudioClip m_chooseTeamClip;
    
	// Use this for initialization
	void Start () {
        m_title.enabled = true;
        m_teamSelect.SetActive(false);
        m_loading.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
        m_buttonTimeout -= Time.deltaTime;

        switch (m_state) {
            case STATE.TITLE:
                if (Input.anyKeyDown && m_buttonTimeout <= 0f) {
                    m_buttonTimeout = 0.5f;
                    m_state = STATE.SELECT_TEAM;
                    m_title.enabled = false;
                    m_teamSelect.SetActive(true);
                    m_loading.enabled = false;
                    m_timer = 0f;
                    GetComponent<AudioSource>().PlayOneShot(m_chooseTeamClip, 2f);
                }
                break;
            case STATE.SELECT_TEAM: {
                // Rotate team selection and animate
                if (Input.GetButton("Next") || Input.GetAxis("Horizontal") > 0.5f) {
                    if (m_buttonTimeout <= 0f) {
                        m_buttonTimeout = 0.5f;
                        m_timer = 0f;
                        m_state = STATE.ROTATE;
                        m_flipped = false;
                        // Post-increment compares the old value: 1 wraps to 0, and 0 becomes 1.
                        if (m_team++ == 1) {
                            m_team = 0;
                        }
                    }
                } else if (Input.GetButton("Prev") || Input.GetAxis("Horizontal") < -0.5f) {
                    if (m_buttonTimeout <= 0f) {
                        m_buttonTimeout = 0.5f;
                        m_timer = 0f;
                        m_state = STATE.ROTATE;
                        m_flipped = false;
                        // 0 is decremented to -1 and then wrapped to 1, and 1 becomes 0.
                        if (m_team-- == 0) {
                            m_team = 1;
                        }
                    }
                }
                else if (Input.GetButton("Cancel")) {
                    if (m_buttonTimeout <= 0f) {
                        m_buttonTimeout = 0.5f;
                        m_title.enabled = true;
                        m_teamSelect.SetActive(false);
                        m_loading.enabled = false;
                        m_state = STATE.TITLE;
                    }
                } else if (Input.GetButton("Boost")) {
                    if (m_buttonTimeout <= 0f) {
                        m_buttonTimeout = 0.5f;
                        m_title.enabled = false;
                        m_teamSelect.SetActive(false);
                        m_loading.enabled = true;
                        m_state = STATE.LOADING;
                    }
                }

                break;
            }
            case STATE.ROTATE: {
                    m_timer += Time.deltaTime;
                    if (m_timer >= m_rotateDuration) {
                        m_state = STATE.SELECT_TEAM;
                    } else {
                        // Rotate team render targets by transform and have them flip at the halfway point
                        float x = Mathf.Clamp(Mathf.Sin(m_timer / m_rotateDuration * Mathf.PI), 0f, 1f);
                        
                        Vector3 pos = m_satanTeam.localPosition;
                        pos.x = x * 150f;
                        m_satanTeam.localPosition = pos;
                        pos.x = x * -150f;
                        m_cthulhuTeam.localPosition = pos;

                        // At the halfway point the panels are furthest apart, and the selected
                        // team's panel becomes the last sibling, which the UI draws on top.
                        if (!m_flipped && m_timer >= m_rotateDuration * 0.5f) {
                            m_flipped = true;
                            if (m_team == 0) {
                                m_satanTeam.transform.SetAsLastSibling();
                            } else {
                                m_cthulhuTeam.transform.SetAsLastSibling();
                            }
                        }
                    }
                    break;
                }
            case STATE.LOADING: {
                        // Read by TeamManager in the gameplay scene.
                        PlayerPrefs.SetInt("Team", m_team);
                        Application.LoadLevel("Gameplay");
                }
                    break;
        }
	}
}
