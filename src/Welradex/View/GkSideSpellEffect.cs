using UnityEngine;

namespace Welradex.View
{
    /// <summary>
    /// Settings of a spell effect shown at a goalkeeper: whether it is mirrored or turned round when
    /// it plays at the enemy goalkeeper, or plays at the field centre instead.
    /// </summary>
    public class GkSideSpellEffect : MonoBehaviour
    {
        public bool NeedToBeFlipped;
        public bool NeedToBeRotated;
        public bool Center;
    }
}
