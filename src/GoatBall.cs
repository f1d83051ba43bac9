/*
 * The goat. It stores its spawn transform, plays m_sounds[0] when spawned, and Scream plays a
 * random clip from the rest of the array.
 */
using UnityEngine;

public class GoatBall : MonoBehaviour
{
    private Vector3 originalPosition;
    private Quaternion originalRotation;

    // Physics based stuff
    public Rigidbody goatBody;

    public AudioClip[] m_sounds;
    
    void Start()
    {
        originalPosition = transform.position;
        originalRotation = transform.rotation;
        
        GetComponent<AudioSource>().PlayOneShot(m_sounds[0]);
    }

    void Update()
    {
        
    }

    public void Scream() {
        // The int upper bound is excluded, so this picks from index 1 to Length - 1 and never the
        // spawn sound.
        GetComponent<AudioSource>().PlayOneShot(m_sounds[UnityEngine.Random.Range(1, m_sounds.Length)]);
    }
}
