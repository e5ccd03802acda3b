/*
 * Sequencer command that disables the dialogue UI's continue control and finishes in the same
 * frame.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandDisableContinue : SequencerCommand 
    {
        public void Start()
        {
            ECDialogueUI.instance.DisableContinue();
            Stop();
        }
    }
}
