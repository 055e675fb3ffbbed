/*
 * Holds the letters due on one day and carries them through the save. Writing turns each letter
 * into its own SaveFileData, serialises that to JSON and keeps the strings in a savable list
 * before the base write runs. Reading lets the base fill that list first, then rebuilds each
 * Letter from its string.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SELTAVEL
{
    /// <summary>
    /// Letters the postman brings on one day. Each letter is saved as its own save entry, in JSON.
    /// </summary>
    public class ScheduleData_Mail : ScheduleData<ScheduleData_Mail>
    {
        private SavableList_String savedLetters = new SavableList_String("letters");
        /// <summary>
        /// The live letters; savedLetters matches them only during Do_WriteData.
        /// </summary>
        private List<Letter> letters = new List<Letter>();

        public ScheduleData_Mail() { }
        public ScheduleData_Mail(Letter letter) : base(letter.DeliveredDay)
        {
            letters.Add(letter);
        }

        public override string Get_DataKey() => "scheduledata_mail";

        public IEnumerable<Letter> Get_Letters() => letters.ToArray();

        public override void Do_Combine(ScheduleData_Mail other)
        {
            letters.AddRange(other.letters);
        }

        public override bool Do_ReadData(SaveFileData saveData)
        {
            if (!base.Do_ReadData(saveData))
                return false;

            // Cleared first so a repeated read does not duplicate letters; a letter whose read
            // fails is dropped while the rest still load.
            letters.Clear();
            foreach (string json in savedLetters.value)
            {
                Letter letter = new Letter();
                if (letter.Do_ReadData(JsonConvert.DeserializeObject<SaveFileData>(json)))
                    letters.Add(letter);
            }
            return true;
        }

        public override bool Do_WriteData(string dataKey, out SaveFileData saveData)
        {
            // Must come before base.Do_WriteData, which writes savedLetters as it stands at that
            // moment.
            savedLetters.value = letters.Select(letter =>
            {
                letter.Do_WriteData(out SaveFileData letterData);
                return JsonConvert.SerializeObject(letterData);
            }).ToList();
            return base.Do_WriteData(dataKey, out saveData);
        }
    }
}
