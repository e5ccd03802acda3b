/*
 * Sequencer command that enables the dialogue UI's continue control and finishes in the same
 * frame.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandEnableContinue : SequencerCommand 
    {
        public void Start()
        {
            ECDialogueUI.instance.EnableContinue();
            Stop();
        }
    }
}
