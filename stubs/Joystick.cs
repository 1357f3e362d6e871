// Stand-in for the Joystick Pack asset's Joystick (not the asset itself): a plain MonoBehaviour,
// as the game's scripts only hold references to it.
using UnityEngine;

public class Joystick : MonoBehaviour { }
