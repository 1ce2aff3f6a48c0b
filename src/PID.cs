using UnityEngine;

/// <summary>
/// PID controller that moves a process value toward a setpoint. The error (setpoint minus
/// process value) is clamped to [pvMin, pvMax], the correction kp*e + ki*sum(e*dt) + kd*de/dt to
/// [outMin, outMax], and Compute returns the process value plus that correction.
/// </summary>
public class PID
{
    public float kp;
    public float ki;
    public float kd;
    public float pvMax;
    public float pvMin;
    public float outMax;
    public float outMin;

    private float integral;
    private float lastError;

    public PID(float kp, float ki, float kd, float pvMax, float pvMin, float outMax, float outMin)
    {
        this.kp = kp;
        this.ki = ki;
        this.kd = kd;
        this.pvMax = pvMax;
        this.pvMin = pvMin;
        this.outMax = outMax;
        this.outMin = outMin;
    }

    public float Compute(float pv, float sp, float dt)
    {
        var error = Mathf.Clamp(sp - pv, pvMin, pvMax);
        integral += error * dt;
        // A zero time step gives no derivative rather than an infinite one.
        var derivative = dt > 0 ? (error - lastError) / dt : 0f;
        lastError = error;
        return pv + Mathf.Clamp(kp * error + ki * integral + kd * derivative, outMin, outMax);
    }
}
