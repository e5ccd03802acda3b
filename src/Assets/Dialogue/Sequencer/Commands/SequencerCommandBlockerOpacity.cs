/*
 * Sets the dialogue blocker's opacity over a time, defaulting to opacity 1 and 0.5 seconds, and
 * stops right after the call rather than after that time.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandBlockerOpacity : SequencerCommand
    {

        private double opacity;
        private double time;

        public void Start()
        {
            opacity = GetParameterAs<double>(0, 1);
            time = GetParameterAs<double>(1, 0.5);
            ECDialogueUI.instance.SetBlockerOpacity((float)opacity, (float)time);
            Stop();
        }
    }
}
