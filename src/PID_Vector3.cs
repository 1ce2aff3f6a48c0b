using UnityEngine;

/// <summary>
/// Three PID controllers, one per axis. The gains come in the camera's order: derivative,
/// proportional, integral; each limit vector gives the per-axis limits of PID.
/// </summary>
public class PID_Vector3
{
    private readonly PID x;
    private readonly PID y;
    private readonly PID z;

    public PID_Vector3(float kd, float kp, float ki, Vector3 pvMax, Vector3 pvMin, Vector3 outMax, Vector3 outMin)
    {
        x = new PID(kp, ki, kd, pvMax.x, pvMin.x, outMax.x, outMin.x);
        y = new PID(kp, ki, kd, pvMax.y, pvMin.y, outMax.y, outMin.y);
        z = new PID(kp, ki, kd, pvMax.z, pvMin.z, outMax.z, outMin.z);
    }

    /// <summary>
    /// Retunes gains and limits and keeps the accumulated state, so motion carries on smoothly.
    /// </summary>
    public void Modify(float kd, float kp, float ki, Vector3 pvMax, Vector3 pvMin, Vector3 outMax, Vector3 outMin)
    {
        Modify(x, kp, ki, kd, pvMax.x, pvMin.x, outMax.x, outMin.x);
        Modify(y, kp, ki, kd, pvMax.y, pvMin.y, outMax.y, outMin.y);
        Modify(z, kp, ki, kd, pvMax.z, pvMin.z, outMax.z, outMin.z);
    }

    private static void Modify(PID pid, float kp, float ki, float kd, float pvMax, float pvMin, float outMax, float outMin)
    {
        pid.kp = kp;
        pid.ki = ki;
        pid.kd = kd;
        pid.pvMax = pvMax;
        pid.pvMin = pvMin;
        pid.outMax = outMax;
        pid.outMin = outMin;
    }

    public Vector3 Compute(Vector3 current, Vector3 target, float dt)
    {
        return new Vector3(x.Compute(current.x, target.x, dt), y.Compute(current.y, target.y, dt), z.Compute(current.z, target.z, dt));
    }
}
