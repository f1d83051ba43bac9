using UnityEngine;

public class ScoreTrigger : MonoBehaviour {
	public GameManager manager;
	public int m_teamID;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Every goat entry scores for m_teamID, whoever pushed it in.
	/// </summary>
	void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.tag == "Goat") {
			// Add to team score
            manager.Scored(m_teamID);
		}
	}
}
