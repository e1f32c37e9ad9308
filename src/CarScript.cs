using UnityEngine;

/// <summary>
/// Drives the car from the inputs that PlayerControl sets each frame. Every input lasts only the
/// frame it was sent in.
/// </summary>
public class CarScript : MonoBehaviour
{
    // -1..1: full reverse to full forward, and full left to full right.
    public float throttle;
    public float horizontal;

    public float acceleration = 10f;
    public float turnSpeed = 90f;
    public float brakePower = 3f;

    bool brake;

    public void DoBrake (bool brake)
    {
        this.brake = brake;
    }

    void Update()
    {
        transform.Rotate(0, horizontal * turnSpeed * Time.deltaTime, 0);

        // Signed speed along the heading: negative while reversing.
        float speed = Vector3.Dot(rigidbody.velocity, transform.forward);
        speed += throttle * acceleration * Time.deltaTime;
        if (brake)
            speed = Mathf.Lerp(speed, 0, brakePower * Time.deltaTime);
        brake = false;

        rigidbody.velocity = transform.forward * speed;
    }
}
