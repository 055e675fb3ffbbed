using System.Collections.Generic;
using System.Linq;
using MHUtils;
using SELTAVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> The save system: states written and read back, old saves, IDs and the new-game template. </summary>
    public class SELTAVEL_SaveTests : EngineTest
    {
        /// <summary> Saved data as the game's data classes hold it: one of each savable field. </summary>
        class Probe : ReadWriteSaveData
        {
            public SavableInt number = new SavableInt("number", 7);
            public SavableString text = new SavableString("text", "none");
            public SavableBool flag = new SavableBool("flag", true);
            public SavableEnum<LetterStatus> status = new SavableEnum<LetterStatus>("status");
            public SavableID id = new SavableID();
            public SavablePercentage share = new SavablePercentage("share", 0.4f);
            public SavableColor color = new SavableColor("color", new Color(0, 0, 0, 0));
            public SavableList_Int ints = new SavableList_Int("ints");
            public SavableList_String strings = new SavableList_String("strings", new List<string> { "start" });
            public SavableList_Vector3Int history = new SavableList_Vector3Int("history");
            public SavableArray_Int slots = new SavableArray_Int("slots", typeof(HorseCareType));

            public override string Get_DataKey() => "probe";
        }

        static SaveFile get_ThroughBytes(SaveFile saveFile) => SaveFile.Do_DeserializeFromBytes(SaveFile.Do_SerializeToBytes(saveFile));

        [Fact]
        public void A_state_written_and_read_back_gives_the_same_values()
        {
            Probe written = new Probe();
            written.number.value = -12;
            written.text.value = "Stal \"de Hoef\", 3";
            written.flag.BoolValue = false;
            written.status.EnumValue = LetterStatus.Read;
            written.id.IdValue = new ID(42);
            written.share.PointsValue = 136;
            written.color.colorValue = new Color(0.25f, 0.5f, 1f, 1f);
            written.ints.Do_AddValue(3);
            written.ints.Do_AddValue(5);
            written.strings.Do_AddValue("quest_two");
            written.history.value.Add(new Vector3Int(4, -250, 2));
            written.slots.Do_SetIDValue((int)HorseCareType.Water, new ID(9));

            SaveFile saveFile = new SaveFile();
            ReadWriteUtility.Do_WriteData(new[] { written, new Probe() }, saveFile);
            ReadWriteUtility.Do_WriteData(new[] { new SaveFlag("met_postman", true) }, saveFile);
            Assert.False(saveFile.Get_IsEmpty());

            SaveFile loaded = get_ThroughBytes(saveFile);
            List<Probe> probes = ReadWriteUtility.Do_ReadData<Probe>("probe", loaded).ToList();
            Assert.Equal(2, probes.Count);
            Probe read = probes[0];
            Assert.Equal(-12, read.number.value);
            Assert.Equal("Stal \"de Hoef\", 3", read.text.value);
            Assert.False(read.flag.BoolValue);
            Assert.Equal(LetterStatus.Read, read.status.EnumValue);
            Assert.Equal(42, read.id.IdValue.Get_IntValue());
            Assert.Equal(136, read.share.Percentage.PointsValue);
            Assert.Equal(0.136f, read.share.PercentageValue, 4);
            Assert.Equal(new Color(0.25f, 0.5f, 1f, 1f), read.color.colorValue);
            Assert.False(read.color.isNull);
            Assert.Equal(new List<int> { 3, 5 }, read.ints.value);
            Assert.Equal(new List<string> { "start", "quest_two" }, read.strings.value);
            Assert.Equal(new[] { new Vector3Int(4, -250, 2) }, read.history.value);
            Assert.Equal(9, read.slots.Get_Value(HorseCareType.Water));
            Assert.True(read.slots.Get_BoolValue(HorseCareType.Water));
            Assert.False(read.slots.Get_BoolValue(HorseCareType.Brush));
            Assert.Equal(7, probes[1].number.value);
            Assert.True(probes[1].color.isNull);

            SaveFlag flag = ReadWriteUtility.Do_ReadData<SaveFlag>(SaveFlag.dataKey, loaded).Single();
            Assert.Equal("met_postman", flag.Key);
            Assert.True(flag.Flag);
        }

        [Fact]
        public void An_object_is_saved_under_its_key_and_its_base_class_fields_come_along()
        {
            SaveFileInfo info = new SaveFileInfo(12, 3);
            info.Do_SetSaveDate();
            SaveFile saveFile = new SaveFile();
            info.Do_WriteData(saveFile);

            Assert.True(get_ThroughBytes(saveFile).Get_FirstSaveData(SaveFileInfo.dataKey, out SaveFileData data));
            Assert.Equal("12", data.Get_Value("day", ""));
            Assert.Equal("3", data.Get_Value("level", ""));
            Assert.NotEqual("", data.Get_Value("savedate", ""));

            Probe probe = new Probe();
            Assert.False(ReadWriteUtility.Do_ReadData("missing", probe, saveFile));
            Assert.Equal(7, probe.number.value);
        }

        [Fact]
        public void A_savable_missing_from_an_older_save_keeps_its_default()
        {
            SaveFileData older = new SaveFileData("probe", new[] { new SaveFileValue("number", 3) });
            SaveFile saveFile = new SaveFile();
            saveFile.Do_AddData(older);

            Probe read = ReadWriteUtility.Do_ReadData<Probe>("probe", get_ThroughBytes(saveFile)).Single();
            Assert.Equal(3, read.number.value);
            Assert.Equal("none", read.text.value);
            Assert.True(read.flag.BoolValue);
            Assert.Equal(400, read.share.PointsValue);
            Assert.True(read.id.IdValue.Get_IsNull());
            Assert.Equal(new List<string> { "start" }, read.strings.value);
            Assert.Equal(System.Enum.GetValues(typeof(HorseCareType)).Length, read.slots.value.Length);
        }

        [Fact]
        public void New_ids_are_unique_and_the_count_goes_on_after_a_load()
        {
            IDGenerator generator = SingletonCreator<IDGenerator>.Instance;
            generator.Do_ReadData(new SaveFile());
            ID first = generator.Get_NewID();
            ID second = IDGenerator.Instance.Get_NewID();
            Assert.False(first.Get_IsNull());
            Assert.False(first.Equals(second));

            SaveFile saveFile = new SaveFile();
            generator.Do_WriteData(saveFile);
            generator.Get_NewID();
            generator.Do_ReadData(get_ThroughBytes(saveFile));
            Assert.Equal(second.Get_IntValue() + 1, generator.Get_NewID().Get_IntValue());
        }

        [Fact]
        public void The_new_game_template_loads_from_its_asset_and_hands_out_copies()
        {
            EditorSaveFile template = (EditorSaveFile)SerializedFields.Do_LoadAsset(typeof(EditorSaveFile), nameof(EditorSaveFile));
            Assert.NotNull(template);
            SaveFile newGame = template.Get();
            Assert.False(newGame.Get_IsEmpty());
            Assert.True(newGame.Get_FirstSaveData("finances", out SaveFileData finances));
            Assert.True(int.Parse(finances.Get_Value("money", "0")) > 0);

            finances.Do_ModifyValue(new SaveFileValue("money", 1));
            template.Get().Get_FirstSaveData("finances", out SaveFileData fresh);
            Assert.NotEqual("1", fresh.Get_Value("money", ""));

            Assert.True(new SaveFile().Get_IsEmpty());
            template.Do_Save(new SaveFile(newGame.Get_Categories().Where(c => c.Key == "finances")));
            template.Get().Get_FirstSaveData("finances", out SaveFileData saved);
            Assert.Equal("1", saved.Get_Value("money", ""));
        }

        [Fact]
        public void A_save_file_survives_the_local_save_manager()
        {
            SaveFile saveFile = new SaveFile();
            ReadWriteUtility.Do_WriteData(new[] { new SaveFlag("a", true) }, saveFile);
            SaveManager.Do_Save("savetest", saveFile);

            SaveFile loaded = null;
            Assert.True(SaveManager.Do_Load("savetest", ref loaded));
            Assert.True(ReadWriteUtility.Do_ReadData<SaveFlag>(SaveFlag.dataKey, loaded).Single().Flag);
        }
    }
}
