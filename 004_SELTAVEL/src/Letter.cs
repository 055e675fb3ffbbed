/*
 * Holds a letter as save data. The sender and text are stored as a localization file, key and
 * parameter list, and Get_LocString rebuilds the text from them. Status moves only forward, one
 * step at a time: NONE to Delivered through Do_Deliver, then Delivered to Read through Do_Read.
 * Any other call is ignored, so repeated or out-of-order calls are harmless.
 */
using MHUtils;
using System.Linq;

namespace SELTAVEL
{
    public class Letter : ReadWriteSaveData
    {
        // -KeyPoint- Keys
        public const string dataKey = "letter";


        // -KeyPoint- Variables
        private SavableInt deliveredDay = new SavableInt("day");
        private SavableString senderName = new SavableString("name");
        private SavableString textFile = new SavableString("text_file");
        private SavableString textKey = new SavableString("text_key");
        /// <summary>
        /// Kept as a list because that is the savable form; Get_LocString turns it back into an
        /// array.
        /// </summary>
        private SavableList_String textParameters = new SavableList_String("text_parameters");
        private SavableEnum<LetterStatus> status = new SavableEnum<LetterStatus>("status");

        // -KeyPoint- Properties
        public int DeliveredDay => deliveredDay.value;
        public GameDate DeliveredDate => new GameDate(deliveredDay.value);
        public string SenderName => senderName.value;
        public LetterStatus Status => status.EnumValue;


        // -KeyPoint- Constructors
        public Letter() { }

        public Letter(int deliveryDay, string senderName, LocString text)
        {
            this.deliveredDay.value = deliveryDay;
            this.senderName.value = senderName;

            this.textFile.value = text.localizationFileName;
            this.textKey.value = text.key;
            // Null parameters leave the list at its initial value.
            if (text.parameters != null)
            {
                this.textParameters.value = text.parameters.ToList();
            }

            this.status.EnumValue = LetterStatus.NONE;
        }


        // -KeyPoint- Implementation: ReadWriteSaveData
        public override string Get_DataKey()
        {
            return dataKey;
        }


        // -KeyPoint- Methods
        public LocString Get_LocString()
        {
            return new LocString(textFile.value, textKey.value, textParameters.value.ToArray());
        }

        public void Do_Deliver()
        {
            // Only an undelivered letter can be delivered, so delivering twice keeps the first
            // result.
            if (status.EnumValue != LetterStatus.NONE)
            {
                return;
            }

            status.EnumValue = LetterStatus.Delivered;
        }

        public void Do_Read()
        {
            // Read is reachable only from Delivered; reading an undelivered or already-read letter
            // does nothing.
            if (status.EnumValue != LetterStatus.Delivered)
            {
                return;
            }

            status.EnumValue = LetterStatus.Read;
        }
    }
}
