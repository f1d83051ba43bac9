using UnityEngine;

public class Splash : MonoBehaviour {
	
	private float m_timer;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		m_timer += Time.deltaTime;
		// Leaves after 2 s; no input skips it.
		if (m_timer > 2f) {
			Application.LoadLevel ("Menu");
		}
	}
}
