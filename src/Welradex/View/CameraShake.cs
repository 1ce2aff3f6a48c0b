/*
 * Jitters a transform's local position inside a sphere of radius shakeAmount around its rest
 * position while shake is positive. Shake drops by decreaseFactor per second. At zero or below,
 * shake is reset to 0 and the transform snaps back to rest.
 */
using System;
using UnityEngine;

namespace Welradex.View
{
    public class CameraShake : MonoBehaviour
    {
        public Transform camTransform;

        public float shake;
        public float shakeAmount = 0.7f;
        public float decreaseFactor = 1.0f;

        Vector3 originalPos;

        void Awake()
        {
            if (camTransform == null)
            {
                camTransform = GetComponent(typeof(Transform)) as Transform;
            }
        }

        void OnEnable()
        {
            // The rest position is captured on every enable, so moving the transform while the
            // component is disabled changes it.
            originalPos = camTransform.localPosition;
        }

        void Update()
        {
            if (shake > 0)
            {
                camTransform.localPosition = originalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;
                shake -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                shake = 0f;
                camTransform.localPosition = originalPos;
            }
        }
    }
}
