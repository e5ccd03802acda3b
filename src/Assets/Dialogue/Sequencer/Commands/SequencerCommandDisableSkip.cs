/*
 * Sequencer command that disables the dialogue UI's skip control and finishes in the same frame.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandDisableSkip : SequencerCommand 
    {
        public void Start()
        {
            ECDialogueUI.instance.DisableSkip();
            Stop();
        }
    }
}
