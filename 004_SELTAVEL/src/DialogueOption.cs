namespace SELTAVEL
{
    /// <summary>
    /// An answer the player can pick, and the dialogue it leads to (null ends the conversation).
    /// </summary>
    public class DialogueOption
    {
        public LocString text;
        public Dialogue response;

        public DialogueOption(LocString text, Dialogue response)
        {
            this.text = text;
            this.response = response;
        }
    }
}
