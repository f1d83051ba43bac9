/*
 * A demon that is driven by physics forces and either follows player input or, when not
 * controlled, runs a simple AI that seeks or wanders around the goat. Update counts down timers,
 * latches the boost button and plays random voice clips. FixedUpdate applies the forces and
 * consumes the latched boost through UpdatePlayerControlled. m_boostTimeout is shared by boosting
 * and by the collision check, so a demon only launches the goat during the first half second after
 * a boost. Game state and every audio clip array are read through GameManager.singleton.
 */
using UnityEngine;

public class Demon : MonoBehaviour {
    /// <summary>
    /// Rewritten every frame by TeamManager, which sets it only on the uncontrolled member nearest
    /// the goat; it switches the AI from wandering to seeking and raises the chance of a boost.
    /// </summary>
    public bool Attacking = false;
    /// <summary>
    /// Indexed by m_teamID in LoadTeamModel, so it needs at least m_teamID + 1 entries.
    /// </summary>
    public GameObject[] m_models;
	public GameObject m_model;
	public int m_teamID;
	public float m_boostForce = 50f;
	public float m_speed = 5f;
	public float m_rotateSpeed = 90f;
	/// <summary>
	/// Seconds between boosts. The bump check in OnCollisionEnter also uses it: the timeout starts
	/// at this value and counts down, so the bump window is its first 0.5 s.
	/// </summary>
	public float m_boostDelay = 2f;
	private Camera m_camera;
	public bool m_controlled = false;
	/// <summary>
	/// Set in Update from input and cleared after one use in UpdatePlayerControlled, so a press
	/// that lands between physics steps still takes effect.
	/// </summary>
	private bool m_boost;
	/// <summary>
	/// Counts down every frame without a floor, so it goes negative between boosts. Each boost
	/// resets it to m_boostDelay.
	/// </summary>
	private float m_boostTimeout = 0f;

	/// <summary>
	/// Whichever demon last had Controlled set to true; setting it to false leaves this unchanged.
	/// MyCamera follows it.
	/// </summary>
	static public Demon ActiveDemon = null;

    // Wandering variables
    public float wanderAngle = 0f;
    /// <summary>
    /// Distance ahead of the demon at which the wander circle is centred. wanderRadius is the
    /// circle's size, and wanderJitter is the largest change to wanderAngle, in radians, per
    /// physics step.
    /// </summary>
    public float wanderOffset = 2f;
    public float wanderRadius = 1.5f;
    public float wanderJitter = 0.25f;
    public float m_goatBumpForce = 50f;
    /// <summary>
    /// Seconds until the next random voice clip may play. Start randomises it.
    /// </summary>
    public float m_squeekDelay = 0f;
    /// <summary>
    /// Cooldown after launching the goat, so a single contact can't apply the impulse repeatedly.
    /// </summary>
    private float m_goatBumpDelay = 0f;


    public bool Controlled {
        get {
            return m_controlled;
        }
        set {
            // Taking control also makes this demon the one the camera follows.
            m_controlled = value;
            if (m_controlled)
                ActiveDemon = this;
        }
    }

    void OnDrawGizmos()
    {
        if (Attacking)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(this.transform.position, 1f);
        }
    }

	// Use this for initialization
	void Start () {
        // With int arguments Random.Range excludes the upper bound, so this gives a whole number
        // from 8 to 15.
        m_squeekDelay = UnityEngine.Random.Range(8, 16);

        m_camera = UnityEngine.Object.FindObjectOfType<Camera>();
	}

	/// <summary>
	/// Needs m_teamID to be set first, as TeamManager.Start does. The model is parented with
	/// worldPositionStays false so it keeps its local offset inside the demon, and a random
	/// animOffset from 0 to 3 keeps team members' animations out of step.
	/// </summary>
	public void LoadTeamModel() {
		m_model = Instantiate(m_models[m_teamID]);
		m_model.transform.SetParent(gameObject.transform, false);

        m_model.GetComponent<Animator>().SetFloat("animOffset", Random.value * 3f);
	}
	
	// Update is called once per frame
	void Update () {
        m_goatBumpDelay -= Time.deltaTime;
        m_boostTimeout -= Time.deltaTime;
        // The boost only latches when the cooldown has expired, none is already pending, play is
        // running and this demon is the player's.
        if (m_boostTimeout <= 0f && !m_boost && GameManager.singleton.State == GameManager.STATE.GAME_PLAY && 
            m_controlled && Input.GetButton("Boost")) {
            m_boost = true;
        }

        m_squeekDelay -= Time.deltaTime;
        // Once the delay has run out there is still only a 2.5% chance per frame, so the clip
        // comes at an irregular moment; at 60 fps that adds about 0.67 s on average.
        if (m_squeekDelay <= 0f && Random.value < 0.025f) {
            m_squeekDelay = UnityEngine.Random.Range(8, 16);
            // Team 0 uses the Satan clips and any other team the Cthulhu clips.
            if (m_teamID == 0) {
                gameObject.GetComponent<AudioSource>().PlayOneShot(
                        GameManager.singleton.m_satanDemonClips[Random.Range(0, GameManager.singleton.m_satanDemonClips.Length)]);
            } else {
                gameObject.GetComponent<AudioSource>().PlayOneShot(
                        GameManager.singleton.m_cthulhuDemonClips[Random.Range(0, GameManager.singleton.m_cthulhuDemonClips.Length)]);
            }
        }
	}

    /// <summary>
    /// Turns toward the goat on the horizontal plane only, then pushes forward with a continuous
    /// force of m_speed. The Slerp factor 90 * deltaTime goes above 1 for any step longer than
    /// about 0.011 s, and Slerp clamps it, so the demon then faces the goat fully in one step.
    /// </summary>
    void SeekGoat()
    {
        // Only reached during GAME_PLAY, which starts after GameManager has spawned the goat.
        Transform goat = GameObject.FindGameObjectWithTag("Goat").transform;
        Vector3 seekDirection = goat.position - transform.position;
        seekDirection.y = 0;
        seekDirection.Normalize();

        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(seekDirection), 90f * Time.deltaTime);
        Vector3 forward = transform.forward * m_speed;
        GetComponent<Rigidbody>().AddForce(forward);
    }
	
	// Called at fixed intervals
	void FixedUpdate () {
		// No movement happens outside GAME_PLAY, so pausing or the count-in freezes every demon.
		if (GameManager.singleton.State == GameManager.STATE.GAME_PLAY) {
			if (m_controlled) {
				UpdatePlayerControlled();
			}
			else {
                Transform goat = GameObject.FindGameObjectWithTag("Goat").transform;

                if (Attacking)
                {
                    // An attacker boosts with a 5% chance per physics step once its cooldown has
                    // expired. Wanderers use 1%. The impulse is along the demon's current facing.
                    if (m_boostTimeout <= 0f && Random.value < 0.05f)
                    {
                        m_boostTimeout = m_boostDelay;
                        Vector3 force = transform.forward * m_boostForce;
                        GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
                        GetComponent<AudioSource>().PlayOneShot(GameManager.singleton.m_boostClips[Random.Range(0, GameManager.singleton.m_boostClips.Length)]);
                    }

                    // Seek target
                    SeekGoat();
                }
                else
                {
                    if (m_boostTimeout <= 0f && Random.value < 0.01f)
                    {
                        m_boostTimeout = m_boostDelay;
                        Vector3 force = transform.forward * m_boostForce;
                        GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
                        GetComponent<AudioSource>().PlayOneShot(GameManager.singleton.m_boostClips[Random.Range(0, GameManager.singleton.m_boostClips.Length)]);
                    }

                    // Wanderers more than 25 units from the goat head back toward it; closer ones
                    // wander.
                    if (Vector3.Distance(transform.position, goat.position) > 25f)
                    {
                        SeekGoat();
                    }
                    else
                    {
                        // Wander
                        wanderAngle += (Random.value * 2f - 1f) * wanderJitter;

                        // Convert to point in circle
                        Vector3 circlePoint = Vector3.zero;
                        // The circle offset is in world XZ, not rotated with the demon. For
                        // example, a wanderAngle of 0 gives (0, 0, 1.5).
                        circlePoint.x = Mathf.Sin(wanderAngle) * wanderRadius;
                        circlePoint.z = Mathf.Cos(wanderAngle) * wanderRadius;

                        // The target is a point 2 units ahead plus the circle offset. It is then
                        // clamped to x in [-10, 10] and z in [-25, 25], so demons near the edge
                        // steer back inward.
                        Vector3 newPoint = transform.position + transform.forward * wanderOffset + circlePoint;

                        // Clamp
                        newPoint.x = Mathf.Clamp(newPoint.x, -10f, 10f);
                        newPoint.z = Mathf.Clamp(newPoint.z, -25f, 25f);

                        // Rotate towards and go forward
                        Vector3 seekDirection = newPoint - transform.position;
                        // Flattened so the demon only turns about the vertical axis.
                        seekDirection.y = 0;
                        seekDirection.Normalize();

                        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(seekDirection), 90f * Time.deltaTime);
                        Vector3 forward = transform.forward * m_speed;
                        GetComponent<Rigidbody>().AddForce(forward);
                    }
                }
			}
		}
	}

	/// <summary>
	/// Rotation speed is in degrees per second; with full Horizontal input and the default of 90,
	/// that is a quarter turn per second. Negative Vertical input pushes the demon backwards.
	/// </summary>
	private void UpdatePlayerControlled() {
		float forwardInput = Input.GetAxis("Vertical");
        float rotateInput = Input.GetAxis("Horizontal");
		transform.Rotate(0f, rotateInput * m_rotateSpeed * Time.deltaTime, 0f);

		Vector3 force = transform.forward * forwardInput * m_speed;
		GetComponent<Rigidbody>().AddForce(force);

		// The boost impulse always goes along the facing just set by this step's rotation.
		if (m_boost) {
            m_boost = false;
			m_boostTimeout = m_boostDelay;
			force = transform.forward * m_boostForce;
			GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
            GetComponent<AudioSource>().PlayOneShot(GameManager.singleton.m_boostClips[Random.Range(0, GameManager.singleton.m_boostClips.Length)]);
		}
	}

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Goat")
        {
            // The goat's collider sits on a child object, so Scream is called on the parent's
            // GoatBall. There is a 10% chance per contact.
            if (Random.value < 0.1f) {
                collision.gameObject.transform.parent.GetComponent<GoatBall>().Scream();
            }

            // The goat is only launched while m_boostTimeout is above m_boostDelay - 0.5. With a
            // delay of 2 that means while the timeout runs from 2 down to 1.5. A demon that hasn't
            // boosted recently just nudges the goat through normal physics.
            if (m_goatBumpDelay <= 0f && m_boostTimeout > m_boostDelay - 0.5f)
            {
                m_goatBumpDelay = 0.5f;
                // Points from the demon's centre to the goat's centre. The impulse goes to the
                // collided object's own Rigidbody, not its parent's.
                Vector3 LaunchVector = Vector3.Normalize(collision.gameObject.transform.position - transform.position) * m_goatBumpForce;
                collision.gameObject.GetComponent<Rigidbody>().AddForce(LaunchVector, ForceMode.Impulse);

                
            }

            if (Random.value < 0.05f) {
                GetComponent<AudioSource>().PlayOneShot(GameManager.singleton.m_bumpClips[Random.Range(0, GameManager.singleton.m_bumpClips.Length)], 0.5f);
            }
        }
        else if (collision.gameObject.tag == "Demon")
        {
            // Every demon-on-demon contact plays a bump and triggers the animation, so m_model
            // must already be loaded.
            GetComponent<AudioSource>().PlayOneShot(GameManager.singleton.m_bumpClips[Random.Range(0, GameManager.singleton.m_bumpClips.Length)], 0.5f);
            m_model.GetComponent<Animator>().SetTrigger("bumped");
        }
    }
}
