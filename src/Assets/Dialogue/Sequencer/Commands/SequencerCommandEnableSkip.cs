/*
 * Sequencer command that enables the dialogue UI's skip control and finishes in the same frame.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandEnableSkip : SequencerCommand 
    {
        public void Start()
        {
            ECDialogueUI.instance.EnableSkip();
            Stop();
        }
    }
}
