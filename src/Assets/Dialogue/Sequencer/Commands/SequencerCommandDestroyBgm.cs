/*
 * Sequencer command that tells the dialogue UI to destroy its background music, then ends at once.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandDestroyBgm : SequencerCommand 
    {
        public void Start()
        {
            ECDialogueUI.instance.DestroyBgm();
            Stop();
        }
    }
}
