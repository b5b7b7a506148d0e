/*
 * Turns the boss table loaded from Data/boss into one Data record per row, keyed by the row's
 * stage column rather than its row id. Load must run before GetData. It walks every inherited page
 * key and parses each column through GetString. GetData then answers by stage, and gives null for
 * a stage with no row.
 */
using UnityEngine;
using System.Collections.Generic;

public class N5CSVParserBoss : LsCSVLoader
{
    public class Data
    {
        public int stage;
        public int hp;
        public int reward_gold;
        public int reward_gem;

        public int summon_turn;
        public int summon_min;
        public int summon_max;
        public int summon_hp_min;
        public int summon_hp_max;

        public string[] arraySummon_prefab;
        public string boss_prefab;
        public string boss_image;
    }

    /// <summary>
    /// Keyed by Data.stage; when two rows share a stage, only the first row read is kept and the
    /// later one is logged.
    /// </summary>
    Dictionary<int, Data> dicData = new Dictionary<int, Data>();

    public void Load()
    {
        base.Load("Data/boss", 0);
        foreach (string key in this.dicPageAll.Keys)
        {
            int id = int.Parse(key);

            // Any column that fails int.Parse sends the row to the catch before the Add below, so
            // a Data is stored only when all its fields parsed; otherwise the row is dropped and
            // its id logged.
            try
            {
                Data data = new Data();
                data.stage = int.Parse(GetString(id, "stage"));
                data.hp = int.Parse(GetString(id, "hp"));
                data.reward_gold = int.Parse(GetString(id, "reward_gold"));
                data.reward_gem = int.Parse(GetString(id, "reward_gem"));

                data.summon_turn = int.Parse(GetString(id, "summon_turn"));
                data.summon_min = int.Parse(GetString(id, "summon_min"));
                data.summon_max = int.Parse(GetString(id, "summon_max"));
                data.summon_hp_min = int.Parse(GetString(id, "summon_hp_min"));
                data.summon_hp_max = int.Parse(GetString(id, "summon_hp_max"));

                // Always three slots, filled from the summon_prefab_01 to _03 columns as the
                // strings stand.
                data.arraySummon_prefab = new string[3];
                data.arraySummon_prefab[0] = GetString(id, "summon_prefab_01");
                data.arraySummon_prefab[1] = GetString(id, "summon_prefab_02");
                data.arraySummon_prefab[2] = GetString(id, "summon_prefab_03");

                data.boss_prefab = GetString(id, "boss_prefab");
                data.boss_image = GetString(id, "boss_image");


                if (!dicData.ContainsKey(data.stage))
                    dicData.Add(data.stage, data);
                else
                    Debug.LogError("N5CSVParserBoss.Load - Redundant stage : " + data.stage);
            }
            catch (System.Exception)
            {
                Debug.LogError("N5CSVParserBoss.Read - " + id);
            }
        }
    }
    
    public Data GetData(int inId)
    {
        if (dicData.ContainsKey(inId))
            return dicData[inId];

        return null;
    }
    
    public string GetString(int inID, string columnName)
    {
        return GetData("" + inID, columnName);
    }
}
