/*
 * Manages one team's demons. Start gives each its team id and model, and hands control to a random
 * member if PlayerPrefs "Team" matches. Each frame it marks the uncontrolled member nearest the
 * goat as Attacking and clears all others. On the player's team, Prev and Next cycle control with
 * a 0.5 s cooldown and reset the camera. GameManager.Scored increments Score here.
 */
using UnityEngine;

public class TeamManager : MonoBehaviour {
	public int m_teamID;
	public Demon[] m_teamMembers;
	public int m_activeIndex;
	public string m_teamName;

    private int m_score;

	private float m_switchTimeout = 0f;

    public int Score {
        get {
            return m_score;
        }
        set {
            m_score = value;
        }
    }

	// Use this for initialization
	void Start () {
		foreach (Demon d in m_teamMembers) {
			d.m_teamID = m_teamID;
			d.LoadTeamModel();
		}

		if (PlayerPrefs.GetInt("Team") == m_teamID) {
			m_activeIndex = Random.Range(0, m_teamMembers.Length);
			// The Controlled setter also makes this demon ActiveDemon, which the camera follows.
			m_teamMembers[m_activeIndex].Controlled = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
        GameObject goat = GameObject.FindGameObjectWithTag("Goat");
        if (goat != null) {
            Transform goatT = goat.transform;
            Demon closest = null;
            // The first uncontrolled member is always taken, so the 9999 starting value never
            // limits the search.
            float closestD = 9999f;
            foreach (Demon d in m_teamMembers)
            {
                // Cleared for every member first, so at most one demon per team attacks.
                d.Attacking = false;
                if (!d.Controlled)
                {
                    float dist = Vector3.Distance(d.transform.position, goatT.position);
                    if (closest == null)
                    {
                        closest = d;
                        closestD = dist;
                    }
                    else if (dist < closestD)
                    {
                        closest = d;
                        closestD = dist;
                    }
                }
            }

            if (closest != null)
            {
                closest.Attacking = true;
            }
        }

		m_switchTimeout -= Time.deltaTime;
		// Only the player's team responds, and switching is allowed during the count-in as well as
		// play.
		if (m_switchTimeout <= 0f && PlayerPrefs.GetInt("Team") == m_teamID) {
            if (GameManager.singleton.State == GameManager.STATE.GAME_PLAY ||
                GameManager.singleton.State == GameManager.STATE.COUNT_IN) {
                if (Input.GetButton("Prev")) {
                    m_switchTimeout = 0.5f;
                    m_teamMembers[m_activeIndex].Controlled = false;
                    // Post-decrement: index 0 wraps to the last member.
                    if (m_activeIndex-- == 0) {
                        m_activeIndex = m_teamMembers.Length - 1;
                    }
                    m_teamMembers[m_activeIndex].Controlled = true;
                    // Makes the camera snap to the new demon instead of springing across the
                    // field.
                    Camera.main.GetComponent<MyCamera>().Reset();
                } else if (Input.GetButton("Next")) {
                    m_switchTimeout = 0.5f;
                    m_teamMembers[m_activeIndex].Controlled = false;
                    if (++m_activeIndex == m_teamMembers.Length) {
                        m_activeIndex = 0;
                    }
                    m_teamMembers[m_activeIndex].Controlled = true;
                    Camera.main.GetComponent<MyCamera>().Reset();
                }
            }
		}
	}
}
