using UnityEngine;

public class RandomAnimOffset : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Offset in [0, 2) so copies of the same animation play out of step.
		GetComponent<Animator>().SetFloat("animOffset", Random.value * 2f);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
