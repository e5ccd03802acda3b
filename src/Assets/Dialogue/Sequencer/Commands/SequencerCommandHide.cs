/*
 * Sequencer command that hides the dialogue display through the dialogue UI and finishes in the
 * same frame.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandHide : SequencerCommand 
    {
        public void Start()
        {
            ECDialogueUI.instance.HideDialogue();
            Stop();
        }
    }
}
