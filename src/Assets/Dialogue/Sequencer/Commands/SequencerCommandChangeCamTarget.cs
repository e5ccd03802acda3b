/*
 * Finds a scene object by the name in the first parameter and moves the combat camera's target
 * from the active player to that object, then stops.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandChangeCamTarget : SequencerCommand 
    {
        private Transform target;
        private Vector3 targetPoint;

        public void Start()
        {
            target = GameObject.Find(GetParameterAs<string>(0, string.Empty)).transform;
            CombatCamera.instance.TransferTarget(ActivePlayer.instance.transform, target.transform);
            Stop();
        }
    }
}
