/*
 * Empty base component that the arena and fort environment scripts derive from.
 */
using UnityEngine;

public class Evniroment : MonoBehaviour {
    
}
