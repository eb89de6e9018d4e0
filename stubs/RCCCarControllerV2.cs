// Plain stand-in for the Realistic Car Controller (RCCCarControllerV2): a simple car model that drives its Rigidbody.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    // Torque to acceleration: a = torque / (mass * WheelRadius). Yaw rate in degrees per second = steer * speed * TurnPerMetre (1 / a 2.5 m wheelbase).
    private const float WheelRadius = 0.5f;
    private const float TurnPerMetre = 0.4f;

    public float engineTorque = 1500f;
    public float brake = 3000f;
    public Transform FrontRightWheelTransform;

    // Set by the game's CarController: motor torque, brake torque, steer angle in degrees (positive turns right).
    public float motorInput;
    public float brakeInput;
    public float steerInput;

    void FixedUpdate()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        if (body == null || body.isKinematic)
        {
            return;
        }
        float dt = Time.fixedDeltaTime;
        Vector3 velocity = body.velocity;
        Vector3 forward = Flat(transform.forward).normalized;
        float speed = Vector3.Dot(Flat(velocity), forward);

        speed += motorInput / (body.mass * WheelRadius) * dt;
        float slow = Mathf.Abs(brakeInput) / (body.mass * WheelRadius) * dt;
        speed = speed > 0f ? Mathf.Max(0f, speed - slow) : Mathf.Min(0f, speed + slow);

        transform.rotation = Quaternion.AngleAxis(steerInput * speed * TurnPerMetre * dt, Vector3.up) * transform.rotation;
        body.velocity = Flat(transform.forward).normalized * speed + Vector3.up * velocity.y;
    }

    private static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }
}
