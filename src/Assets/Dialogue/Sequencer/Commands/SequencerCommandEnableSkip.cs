using UnityEngine;
using ECDialogueUI = global::ECDialogueUI;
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
