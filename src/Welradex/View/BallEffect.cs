/*
 * Marks a spawned ball effect with the ability it belongs to.
 */
using Welradex.Model;
using UnityEngine;

namespace Welradex.View
{
    public class BallEffect : MonoBehaviour
    {
        public Ability Ability;
    }
}
