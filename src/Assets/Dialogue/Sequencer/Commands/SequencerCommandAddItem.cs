/*
 * Reads an item id, a category number and an amount from its parameters, adds the item to the
 * inventory and finishes in the same frame.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandAddItem : SequencerCommand 
    {
        private string id;
        private double cat;
        private double amt;

        public void Start()
        {
            id = GetParameterAs<string>(0, string.Empty);
            cat = GetParameterAs<double>(1, 0);
            amt = GetParameterAs<double>(2, 0);
            // Both numbers arrive as doubles and are truncated, so 2.9 becomes category 2.
            InventoryManager.instance.AddItem(id, (ItemCategory)((int)cat), (int)amt);
            Stop();
        }
    }
}
