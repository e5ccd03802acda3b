/*
 * Sequencer command that turns on the dialogue UI's blocker and finishes in the same frame.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandEnableBlocker : SequencerCommand 
    {
        public void Start()
        {
            ECDialogueUI.instance.EnableBlocker();
            Stop();
        }
    }
}
