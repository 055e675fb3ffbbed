using System.Collections.Generic;

namespace SELTAVEL
{
    /// <summary>
    /// A line a character says, followed by the answers the player can pick. An answer leads to
    /// its own dialogue; a line with no answers ends the conversation when the player continues.
    /// </summary>
    public class Dialogue
    {
        public LocString text;
        public List<DialogueOption> playerResponses;

        public Dialogue(LocString text, params DialogueOption[] playerResponses)
        {
            this.text = text;
            this.playerResponses = new List<DialogueOption>(playerResponses ?? new DialogueOption[0]);
        }
    }
}
