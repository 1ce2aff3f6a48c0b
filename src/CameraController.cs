/*
 * Drives a camera rig every frame. The current mode decides a desired camera position and look
 * target. ClampFreedom keeps both inside a per-mode box around the mode's base pose. Optional PID
 * controllers ease the current pose toward that desired pose, and post-effect and shake offsets
 * are added last. Update does nothing until SetCameraMode has run, because CurPrefs stays null
 * until then. SetCameraMode also needs the mode to have an entry in CameraPrefs, and Awake
 * registers only IPAD.
 */
using UnityEngine;
using System.Collections.Generic;
using Welradex.Controller;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static SetCameraMode reads it without a null
    /// check.
    /// </summary>
    public static CameraController Instance = null;

    public enum CameraMode
    {
        Field,
        Ball,
        BallRail,
        Obj,
        Pan,
        PanSmooth,
        Cursor,
        IPAD,
        PreMatch,
        Start1MatchCamera,
        Start2MatchCamera
    }

    /// <summary>
    /// Per-mode layout: a base camera position and a base look target. Each has a negative and a
    /// positive offset bound relative to its base, applied per axis by ClampFreedom. Cursor mode
    /// instead uses the bounds as absolute endpoints.
    /// </summary>
    [System.Serializable]
    public class CameraModePrefs
    {
        public Vector3 pos;
        public Vector3 posFreedomN;
        public Vector3 posFreedomP;
        public Vector3 tarPos;
        public Vector3 tarPosFreedomN;
        public Vector3 tarPosFreedomP;
        public float fov;

        public CameraModePrefs(Vector3 _pos, Vector3 _posFreedomN, Vector3 _posFreedomP, Vector3 _tarPos, Vector3 _tarPosFreedomN, Vector3 _tarPosFreedomP, float _fov)
        {
            pos = _pos;
            posFreedomN = _posFreedomN;
            posFreedomP = _posFreedomP;
            tarPos = _tarPos;
            tarPosFreedomN = _tarPosFreedomN;
            tarPosFreedomP = _tarPosFreedomP;
            fov = _fov;
        }
    }

    [HideInInspector]
    public CameraMode CurMode;
    /// <summary>
    /// Object whose position drives the pose in most modes. Field and Cursor leave it unchanged
    /// when a mode is set. Pan-family and start-match modes fall back to the base pose when it is
    /// null.
    /// </summary>
    private GameObject LookAtObj;

    /// <summary>
    /// Shake state. The amplitude starts at 1 and nothing in this class lowers it, so each later
    /// shake uses at least the largest amplitude requested so far.
    /// </summary>
    private bool AnimCameraShake = false;
    private float AnimCameraShakeTime = 0f;
    private float AnimCameraShakeAmplitude = 1f;

    private Dictionary<CameraMode, CameraModePrefs> CameraPrefs = new Dictionary<CameraMode, CameraModePrefs>();
    private CameraModePrefs CurPrefs;

    /// <summary>
    /// Desired pose for the current frame, before clamping and smoothing.
    /// </summary>
    private Vector3 NewPos;
    private Vector3 NewTargetPos;

    /// <summary>
    /// Smoothed pose actually applied to the transform.
    /// </summary>
    public Vector3 CurPos = Vector3.zero;
    public Vector3 CurTargetPos = Vector3.zero;
    /// <summary>
    /// Updated only on a reset in SetCameraMode, or in Update when no target controller is active.
    /// </summary>
    private Quaternion CurRot;

    /// <summary>
    /// Null for modes outside the smoothed set; the pose then snaps straight to the desired values.
    /// </summary>
    private PID_Vector3 Pos_PIDctrl;
    private PID_Vector3 TarPos_PIDctrl;

    /// <summary>
    /// Extra offsets composed onto the final pose every frame, after smoothing.
    /// </summary>
    [HideInInspector]
    public Vector3 PostEffectPosition = Vector3.zero;
    [HideInInspector]
    public Quaternion PostEffectRotation = Quaternion.identity;

    // zoom in camera
    private float zoominanimtotal = 2f;
    /// <summary>
    /// Seconds since a start-match mode was set, capped at zoominanimtotal. The ratio of the two
    /// drives the field-of-view zoom.
    /// </summary>
    private float zoominanimtime;

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Awake()
    {
        CameraController.Instance = this;

        // Base camera at (0, 45, -75) looking at the origin. Both points may shift ±27 on x, while
        // y and z are pinned to the base. Field of view is 45.
        CameraPrefs.Add(CameraMode.IPAD, new CameraModePrefs(new Vector3(0f, 45f, -75f),
                                                           new Vector3(-27f, 0f, 0f), 
                                                           new Vector3(27f, 0f, 0f), 
                                                           new Vector3(0f, 0f, 0f),
                                                           new Vector3(-27f, 0f, 0f), 
                                                           new Vector3(27f, 0f, 0f),
                                                           45f)
                        );
    }

    /// <summary>
    /// Overlapping requests merge by keeping the larger values. For example, with 0.5 s left,
    /// ShakeCamera(0.3, 2) keeps 0.5 s and raises the amplitude to 2.
    /// </summary>
    public void ShakeCamera(float time, float amplitude)
    {
        AnimCameraShake = true;

        AnimCameraShakeTime = Mathf.Max(AnimCameraShakeTime, time);

        AnimCameraShakeAmplitude = Mathf.Max(AnimCameraShakeAmplitude, amplitude);
    }

    public void Clear()
    {
        LookAtObj = null;
    }

    /// <summary>
    /// Static shortcut; needs both Instance and GameController.Instance already set. It resets, so
    /// the camera starts from the IPAD base pose and rotation.
    /// </summary>
    public static void SetCameraMode()
    {
        Instance.SetCameraMode(CameraMode.IPAD, true, GameController.Instance.BallView.gameObject);
    }

    /// <summary>
    /// Records the target, looks up the mode's prefs, and builds or retunes the PID controllers for
    /// the smoothed modes. It then sets the child camera's field of view. When resetPID is true it
    /// also snaps the whole pose to the base layout.
    /// </summary>
    public void SetCameraMode(CameraMode newCameraMode, bool resetPID, GameObject targetObj = null)
    {
        switch (newCameraMode)
        {
            case CameraMode.Ball:
            case CameraMode.BallRail:
            case CameraMode.Obj:
            case CameraMode.Pan:
            case CameraMode.PanSmooth:
            case CameraMode.IPAD:
            case CameraMode.PreMatch:
                LookAtObj = targetObj;
                break;
            case CameraMode.Start1MatchCamera:
            case CameraMode.Start2MatchCamera:
                LookAtObj = targetObj;
                // Restarts the zoom from the full field of view.
                zoominanimtime = 0;
                break;
        }

        CurMode = newCameraMode;
        // The Dictionary indexer throws KeyNotFoundException for a mode with no registered prefs.
        CurPrefs = CameraPrefs[CurMode];

        // Both controllers get the same gains; only kp is nonzero.
        float kd = 0f;
        
        float kp = .7f;
        float ki = 0f;

        switch (newCameraMode)
        {
            case CameraMode.BallRail:
            case CameraMode.Obj:
            case CameraMode.PanSmooth:
            case CameraMode.IPAD:
            case CameraMode.Start1MatchCamera:
            case CameraMode.Start2MatchCamera:
                // Without a reset, an existing controller is retuned through Modify instead of
                // replaced, so consecutive smoothed modes keep the same controller object.
                if (resetPID || Pos_PIDctrl == null)
                {
                    Pos_PIDctrl = new PID_Vector3(kd, kp, ki, CurPrefs.posFreedomP, CurPrefs.posFreedomN, CurPrefs.posFreedomP, CurPrefs.posFreedomN);
                }
                else
                {
                    Pos_PIDctrl.Modify(kd, kp, ki, CurPrefs.posFreedomP, CurPrefs.posFreedomN, CurPrefs.posFreedomP, CurPrefs.posFreedomN);
                }
                if (resetPID || TarPos_PIDctrl == null)
                {
                    TarPos_PIDctrl = new PID_Vector3(kd, kp, ki, CurPrefs.tarPosFreedomP, CurPrefs.tarPosFreedomN, CurPrefs.tarPosFreedomP, CurPrefs.tarPosFreedomN);
                }
                else
                {
                    TarPos_PIDctrl.Modify(kd, kp, ki, CurPrefs.tarPosFreedomP, CurPrefs.tarPosFreedomN, CurPrefs.tarPosFreedomP, CurPrefs.tarPosFreedomN);
                }
                break;
            // Field, Ball, Pan, PreMatch and Cursor run unsmoothed.
            default:
                Pos_PIDctrl = null;
                TarPos_PIDctrl = null;
                break;
        }

        // GetComponentInChildren also searches this object itself before its children.
        transform.GetComponentInChildren<Camera>().fieldOfView = CurPrefs.fov;

        // Snapping here makes smoothing start from the new mode's base pose rather than from where
        // the previous mode left the camera.
        if (resetPID)
        {
            CurPos = CurPrefs.pos;
            CurRot = Quaternion.LookRotation(CurPrefs.tarPos - CurPrefs.pos);
            NewPos = CurPrefs.pos;
            NewTargetPos = CurPrefs.tarPos;
            CurTargetPos = CurPrefs.tarPos;
            ClampFreedom();
        }
    }

    /// <returns>Brake distance assuming that speed >= targetSpeed.</returns>
    private float GetBrakeDistance(float speed, float targetSpeed, float accel)
    {
        if (speed < targetSpeed)
        {
            return 0;
        }

        // From targetSpeed² = speed² - 2·a·d. Example: speed = 10, targetSpeed = 0, accel = 5 gives
        // (0 - 100) / -10 = 10.
        float brakeDist = (targetSpeed * targetSpeed - speed * speed) / (-2 * accel);

        // Unexpected conditions
        if (brakeDist < 0)
        {
            // Reached when accel is negative while speed exceeds targetSpeed. For example, speed
            // 10, targetSpeed 0 and accel -5 give -10, which becomes 0.
            brakeDist = 0;
        }

        return brakeDist;
    }


    /// <summary>
    /// Turns each desired point into an offset from its base, clamps each axis into the negative
    /// and positive bounds, and converts back. Under IPAD, a desired x of 40 becomes 27, and y
    /// stays at the base height of 45.
    /// </summary>
    private void ClampFreedom()
	{
        if (CurPrefs == null)
            return;

        NewPos -= CurPrefs.pos;
        NewPos.x = Mathf.Clamp(NewPos.x, CurPrefs.posFreedomN.x, CurPrefs.posFreedomP.x);
        NewPos.y = Mathf.Clamp(NewPos.y, CurPrefs.posFreedomN.y, CurPrefs.posFreedomP.y);
        NewPos.z = Mathf.Clamp(NewPos.z, CurPrefs.posFreedomN.z, CurPrefs.posFreedomP.z);
        NewPos += CurPrefs.pos;

        NewTargetPos -= CurPrefs.tarPos;
        NewTargetPos.x = Mathf.Clamp(NewTargetPos.x, CurPrefs.tarPosFreedomN.x, CurPrefs.tarPosFreedomP.x);
        NewTargetPos.y = Mathf.Clamp(NewTargetPos.y, CurPrefs.tarPosFreedomN.y, CurPrefs.tarPosFreedomP.y);
        NewTargetPos.z = Mathf.Clamp(NewTargetPos.z, CurPrefs.tarPosFreedomN.z, CurPrefs.tarPosFreedomP.z);
        NewTargetPos += CurPrefs.tarPos;
	}

    // Update is called once per frame
    void Update()
    {
        if (CurPrefs == null)
            return;

        // The frame in which the time reaches zero still shakes; the next frame stops it. Setting
        // -1 lets any positive time win the Max in a later ShakeCamera.
        if (AnimCameraShake)
        {
            if (AnimCameraShakeTime > 0)
            {
                AnimCameraShakeTime -= Time.deltaTime;
            }
            else
            {
                AnimCameraShakeTime = -1;
                AnimCameraShake = false;
            }
        }

        switch (CurMode)
        {
            // Desired pose is left as it was last set.
            case CameraMode.Field:
                break;

            // Only the target follows, led ahead of the ball by BallView.VelocityDirection; the
            // position stays put.
            case CameraMode.Ball:
                if (LookAtObj != null)
                {
                    NewTargetPos = LookAtObj.transform.position + GameController.Instance.BallView.VelocityDirection;
                }
                break;

            // The camera slides along x with the object while the target leads it.
            case CameraMode.BallRail:
                if (LookAtObj != null)
                {
                    NewPos = CurPrefs.pos + new Vector3(LookAtObj.transform.position.x, 0, 0);
                    NewTargetPos = LookAtObj.transform.position + GameController.Instance.BallView.VelocityDirection;
                }
                break;

            case CameraMode.Obj:
                if (LookAtObj != null)
                {
                    NewTargetPos = LookAtObj.transform.position;
                }
                break;

            case CameraMode.Pan:
            case CameraMode.PanSmooth:
            case CameraMode.IPAD:
            case CameraMode.PreMatch:
                if (LookAtObj != null)
                {
                    // Base position and target both shift by the object's x and z, keeping their
                    // heights. Under IPAD, an object at (10, 0, 5) gives (10, 45, -70) and (10, 0,
                    // 5). ClampFreedom then pins z back to -75 and 0, so IPAD effectively tracks
                    // only x.
                    NewPos = CurPrefs.pos + new Vector3(LookAtObj.transform.position.x, 0, LookAtObj.transform.position.z);
                    NewTargetPos = CurPrefs.tarPos + new Vector3(LookAtObj.transform.position.x, 0, LookAtObj.transform.position.z);
                }
                else
                {
                    NewPos = CurPrefs.pos;
                    NewTargetPos = CurPrefs.tarPos;
                }
                break;

            case CameraMode.Start1MatchCamera:
            case CameraMode.Start2MatchCamera:
                // The cap keeps t within 0 to 1.
                zoominanimtime += Time.deltaTime;
                if (zoominanimtime > zoominanimtotal)
                {
                    zoominanimtime = zoominanimtotal;
                }
                float t = zoominanimtime / zoominanimtotal;
                if (LookAtObj != null)
                {
                    NewPos = CurPrefs.pos + new Vector3(LookAtObj.transform.position.x, 0, LookAtObj.transform.position.z);
                    // Unlike the position, the target also takes the object's height.
                    NewTargetPos = CurPrefs.tarPos + LookAtObj.transform.position;
                    // The field of view falls linearly to half over the zoom. With fov 45 and t =
                    // 0.5 the result is 33.75. This reads the Camera on this object only, not on
                    // its children.
                    GetComponent<Camera>().fieldOfView = CurPrefs.fov * (1f- (t* 0.5f));
                }
                else
                {
                    NewPos = CurPrefs.pos;
                    NewTargetPos = CurPrefs.tarPos;
                }
                break;

            case CameraMode.Cursor:
                // Mouse x as a fraction of screen width, from 0 at the left edge to 1 at the
                // right. Lerp clamps values outside that range.
                float mousePosToSide = Input.mousePosition.x / Screen.width;
                NewPos = Vector3.Lerp(CurPrefs.posFreedomN, CurPrefs.posFreedomP, mousePosToSide);
                NewTargetPos = Vector3.Lerp(CurPrefs.tarPosFreedomN, CurPrefs.tarPosFreedomP, mousePosToSide);
                break;
        }

        // Runs for every mode, so even Cursor results are re-clamped relative to the base pose.
        ClampFreedom();

        if (Pos_PIDctrl != null)
        {
            CurPos = Pos_PIDctrl.Compute(CurPos, NewPos, Time.deltaTime);
        }
        else
        {
            CurPos = NewPos;
        }

        // Rotation is recomputed only on the unsmoothed branch, from the snapped positions.
        if (TarPos_PIDctrl != null)
        {
            CurTargetPos = TarPos_PIDctrl.Compute(CurTargetPos, NewTargetPos, Time.deltaTime);
        }
        else
        {
            CurTargetPos = NewTargetPos;
            CurRot = Quaternion.LookRotation(CurTargetPos - CurPos);
        }

        Vector3 shakeOffset = Vector3.zero;

        if (AnimCameraShake)
        {
            // Each axis gets a fresh uniform value within ±amplitude every frame. The offset moves
            // the position only; rotation is unaffected.
            shakeOffset = new Vector3(UnityEngine.Random.Range(-AnimCameraShakeAmplitude, AnimCameraShakeAmplitude), 
                                    UnityEngine.Random.Range(-AnimCameraShakeAmplitude, AnimCameraShakeAmplitude), 
                                    UnityEngine.Random.Range(-AnimCameraShakeAmplitude, AnimCameraShakeAmplitude));
        }

        transform.position = CurPos + PostEffectPosition + shakeOffset;
        transform.rotation = CurRot * PostEffectRotation;
    }
}
