/*
 * Sequencer command that turns off the dialogue UI's blocker and finishes in the same frame.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandDisableBlocker : SequencerCommand 
    {
        public void Start()
        {
            ECDialogueUI.instance.DisableBlocker();
            Stop();
        }
    }
}
