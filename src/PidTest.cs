/*
 * Each frame, copies the inspector gains and limits into a PID controller and measures the
 * object's speed and acceleration from its movement. It then feeds Acceleration, the measured
 * acceleration and the frame time scaled by mul into Compute, and stores the result back into
 * Acceleration.
 */
using UnityEngine;

public class PidTest : MonoBehaviour
{

	public float kp;
	public float ki;
	public float kd;
    public float pvMax;
    public float pvMin;
    public float outMax;
    public float outMin;
    float value;
    public float Velocity;
    public float vel;
	public float Acceleration;
	float prevVelocity;
	public float acc;
	Vector3 prevPos;
	public float mul;
    PID pid = new PID(1f, 0f, 0f, 1f,0f,1f,0f);


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        pid.kp = kp;
        pid.ki = ki;
        pid.kd = kd;
        pid.pvMax = pvMax;
        pid.pvMin = pvMin;
        pid.outMax = outMax;
        pid.outMin = outMin;
		// Speed is distance moved over frame time; on the first frame prevPos is the zero vector,
		// so that speed is measured from the origin.
		vel = Vector3.Distance(prevPos, transform.position)/Time.deltaTime;
		Velocity = vel;
		prevPos = transform.position;
		acc = (Velocity - prevVelocity)/Time.deltaTime;
		prevVelocity = Velocity;
		Acceleration = pid.Compute(Acceleration, acc, Time.deltaTime*mul);
	}
}
