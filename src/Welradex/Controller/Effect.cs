/*
 * A world-space effect that keeps its first child hidden until Init's delay passes. It faces away
 * from the camera every frame and destroys itself when AnimationComplete is invoked.
 */
using System.Collections;
using UnityEngine;

namespace Welradex.Controller
{
    public class Effect : MonoBehaviour
    {
        public float Delay;

        void Start()
        {
            if (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        public void Init()
        {
            StartCoroutine(WaitAndSetActive());
        }

        /// <summary>
        /// WaitForSeconds with a Delay of 0 still resumes only on a later frame.
        /// </summary>
        IEnumerator WaitAndSetActive()
        {
            yield return new WaitForSeconds(Delay);
            if (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.SetActive(true);
            }
        }

        void Update()
        {
            // The forward direction points from the camera to the effect, so the effect's front
            // faces away from the camera.
            transform.rotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position);
        }

        public void AnimationComplete()
        {
            Destroy(gameObject);
        }
    }
}
