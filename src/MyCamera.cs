/*
 * Third-person follow camera, idle until StartFollow is called at the end of the fly-over. Each
 * frame it picks a point 5 behind and 4 above Demon.ActiveDemon and pulls it in with a sphere cast
 * from the demon's head height so geometry can't block the view. It then moves toward that point
 * with a damped spring, or snaps there after Reset. It always looks at the head point.
 */
using UnityEngine;

public class MyCamera : MonoBehaviour {
    private enum STATE {
        FOLLOW,
        NOT_FOLLOW
    }

    /// <summary>
    /// Scales how fast the spring reacts. Each step uses elasticity × deltaTime as its rate.
    /// </summary>
    public float m_elasticity = 1.25f;

    private STATE m_state = STATE.NOT_FOLLOW;
    /// <summary>
    /// Starts true so the first follow frame snaps into place instead of springing from the
    /// fly-over position.
    /// </summary>
    private bool m_reset = true;
    private Vector3 m_velocity = Vector3.zero;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        if (m_state == STATE.FOLLOW) {
            // Needs ActiveDemon, which is only set once a player-controlled demon exists.
            Vector3 origin = Demon.ActiveDemon.transform.position - Demon.ActiveDemon.transform.forward * 5f + Vector3.up * 4f;
            Vector3 dir = origin - (Demon.ActiveDemon.transform.position + Vector3.up * 2f);
            float distance = dir.magnitude;
            dir.Normalize();

            RaycastHit hit = new RaycastHit();
            // A 0.5-radius sphere is cast from 2 units above the demon toward the desired point;
            // on a hit the camera stops at the hit distance along that ray.
            if (Physics.SphereCast(Demon.ActiveDemon.transform.position + Vector3.up * 2f, 0.5f, dir, out hit, distance)) {
                origin = Demon.ActiveDemon.transform.position + Vector3.up * 2f + dir * hit.distance;
            }

            float lerpAmount = m_elasticity * Time.deltaTime;

            // Also snaps when a frame is longer than 1 / elasticity (0.8 s at 1.25), where the
            // spring step would overshoot.
            if (m_reset || lerpAmount >= 1f) {
                transform.position = origin;
                m_velocity = Vector3.zero;
                m_reset = false;
            } else {
                // Cam stuff
                Vector3 delta = origin - transform.position;
                // Spring step: acceleration is the distance to the target minus twice the velocity
                // as damping. Position moves with the old velocity before the velocity is updated.
                Vector3 a = delta - m_velocity * 2f;
                transform.position = transform.position + m_velocity * lerpAmount;
                m_velocity = m_velocity + a * lerpAmount;
            }

            // Look at the demon at all times
            transform.LookAt(Demon.ActiveDemon.transform.position + Vector3.up * 2f);
        }
    }

    public void StartFollow() {
        m_state = STATE.FOLLOW;
    }

    public void Reset() {
        m_reset = true;
        m_velocity = Vector3.zero;
    }
}
