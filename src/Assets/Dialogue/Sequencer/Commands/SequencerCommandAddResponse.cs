/*
 * Passes two response labels to the dialogue UI and finishes at once; a missing parameter falls
 * back to "Yes" or "No".
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandAddResponse : SequencerCommand
    {
        private string yes;
        private string no;

        public void Start()
        {
            yes = GetParameterAs<string>(0, "Yes");
            no = GetParameterAs<string>(1, "No");
            ECDialogueUI.instance.SetResponse(yes, no);
            Stop();
        }
    }
}
