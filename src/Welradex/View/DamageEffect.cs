using UnityEngine;
using UnityEngine.UI;

namespace Welradex.View
{
    /// <summary>
    /// Floating number over a player showing a change of hp; it removes itself after Lifetime
    /// seconds. DamageColor marks the team the player belongs to.
    /// </summary>
    public class DamageEffect : MonoBehaviour
    {
        public float Lifetime = 1f;

        public Color DamageColor { get; set; }

        public float Value
        {
            set { GetComponentInChildren<Text>().text = value.ToString(); }
        }

        void Start()
        {
            Destroy(gameObject, Lifetime);
        }
    }
}
