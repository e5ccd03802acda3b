// Stand-in for the Dynamic Bone plug-in (not available here): the game only enables and disables it; it moves no bones.
using UnityEngine;

/// <summary>
/// Unlike the plug-in, which simulates its bone chain every frame, this component has no effect.
/// </summary>
public class DynamicBone : MonoBehaviour {
}
