/*
 * Parses the Data/stage table into Data records keyed by the Stage column, groups stage numbers
 * into lists by wave number, and precomputes each stage's mean normal mob count for
 * AverageMobCountByStep. Load must be driven as a coroutine or enumerated before any lookup,
 * because Read and the averaging run inside the iterator. After that, GetData, GetWaveList and
 * GetFinalWaveNumber read the two dictionaries, and AverageMobCountByStep reads the array.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class N5CSVParserStage : LsCSVLoader
{
    public class Data
    {
        public int level;
        public int theme;
        public int type;
        public int startSpawnCount;
        public string prefab;
        public int normal_min;
        public int normal_max;
        public int normalHp;
        public string prefabBoss;
        public int boss_level;
        public string boss_image;
        public string prefabBossMini;
        public int bossmini_level;
        public int jump_gold;

        public string add_Knights_Prefab;
        public int addKnightSpawnPercent;
        public int addKnightSpecialSpawnPercent;
        public int addKnightHp;

        public int waveNo;
        public float lineDuration;

        public int waveReward;
        public int bombCount;
        public string bombPrefab;
    }

    public enum Wave_Type
    {
        NORMAL = 0,
        BONUS = 1,
        BOSS = 2,
        END = 3,
    }
    
    /// <summary>
    /// Size of arrayStageAverage; stages 1 to 49999 get an average and index 0 stays 0.
    /// </summary>
    const int constStageAverageMob_MAX = 50000;
    Dictionary<int, Data> dicData = new Dictionary<int, Data>();
    /// <summary>
    /// Maps a wave number to the stage numbers in it, in the order the rows were read; a stage
    /// appears at most once per wave.
    /// </summary>
    Dictionary<int, List<int>> dicWave = new Dictionary<int, List<int>>();

    float[] arrayStageAverage = new float[constStageAverageMob_MAX];
    public const string constPrefabNameAddKnightNormal = "ADD_KNIGHT";

    void Read()
    {
        foreach (string key in this.dicPageAll.Keys)
        {
            int id = int.Parse(key);

            try
            {
                Data data = new Data();
                data.level = int.Parse(GetString(id, "Stage"));
                data.theme = int.Parse(GetString(id, "theme"));
                data.type = int.Parse(GetString(id, "stage_type"));
                data.startSpawnCount = int.Parse(GetString(id, "formation"));
                data.prefab = GetString(id, "prefab");

                data.normal_min = int.Parse(GetString(id, "normal_mob_min"));
                data.normal_max = int.Parse(GetString(id, "normal_mob_max"));
                data.normalHp = int.Parse(GetString(id, "normal_hp"));

                data.prefabBoss = GetString(id, "prefab_boss");
                data.boss_level = int.Parse(GetString(id, "boss_level"));

                data.prefabBossMini = GetString(id, "prefab_boss_mini");
                data.bossmini_level = int.Parse(GetString(id, "boss_mini_level"));

                data.add_Knights_Prefab = GetString(id, "add_Knights_Prefab");
                data.addKnightSpawnPercent = int.Parse(GetString(id, "add_Knights_spwan"));
                data.addKnightSpecialSpawnPercent = int.Parse(GetString(id, "add_Knights_Type"));
                data.addKnightHp = int.Parse(GetString(id, "add_knight_hp"));

                data.jump_gold = int.Parse(GetString(id, "jump_gold"));

                data.waveNo = int.Parse(GetString(id, "wave"));
                data.lineDuration = float.Parse(GetString(id, "Move_Duration"), System.Globalization.CultureInfo.InvariantCulture);

                data.boss_image = GetString(id, "Boss_Image");
                
                data.waveReward = int.Parse(GetString(id, "reward"));

                data.bombCount = int.Parse(GetString(id, "bomb_mob"));
                data.bombPrefab = GetString(id, "bomb_prefab");


                // A duplicate stage keeps the first row's Data, yet still goes through the wave
                // step below, which adds it to its wave unless that wave already lists the stage.
                if (!dicData.ContainsKey(data.level))
                    dicData.Add(data.level, data);
                else
                    Debug.LogError("N5CSVParserStage.Load - Redundant stage : " + data.level);

                //================ 웨이브 데이터 읽기 시작 =================//
                List<int> listWave = null;
                if (!dicWave.ContainsKey(data.waveNo))
                {
                    listWave = new List<int>();
                    dicWave.Add(data.waveNo, listWave);
                }
                else
                {
                    listWave = dicWave[data.waveNo];
                }

                if (listWave.Contains(data.level))
                {
                    Debug.LogError("Wave data already contains stage - " + data.waveNo + " - " + data.level);
                }
                else
                {
                    listWave.Add(data.level);
                }
                //================ 웨이브 데이터 읽기 끝 =================//
            }
            catch (System.Exception)
            {
                Debug.LogError("N5CSVParserStage.Read - " + id);
            }
        }
    }

    /// <summary>
    /// Nothing runs until the iterator is first advanced, for example by StartCoroutine; all
    /// parsing and averaging happen on that first step, before the single yield.
    /// </summary>
    public IEnumerator Load()
    {
        base.Load("Data/stage", 0);
        
        Read();

        float averagePrev = 0.0f;

        int stage = 1;
        // Fills every stage from 1. A stage with no row copies the last defined average: with rows
        // only for stage 1 (min 4, max 6) and stage 5, stages 2 to 4 get 5. Stages before the
        // first row get 0.
        while (stage < constStageAverageMob_MAX)
        {
            Data dataCurrent = GetData(stage);
            if (dataCurrent != null)
            {
                float average = (dataCurrent.normal_min + dataCurrent.normal_max) / 2.0f;
                arrayStageAverage[stage] = average;
                averagePrev = average;
            }
            else
            {
                arrayStageAverage[stage] = averagePrev;
            }

            stage++;
        }

        yield return null;
    }
    
    public Data GetData(int inKey)
    {
        if (dicData.ContainsKey(inKey))
            return dicData[inKey];

        return null;
    }

    /// <summary>
    /// Returns -1 when no wave was read.
    /// </summary>
    public int GetFinalWaveNumber()
    {
        int maxWaveNumber = -1;
        foreach (int waveKey in dicWave.Keys)
        {
            if(waveKey > maxWaveNumber)
            {
                maxWaveNumber = waveKey;
            }
        }

        return maxWaveNumber;
    }

    /// <summary>
    /// Returns the stored list itself, or null with an error logged when the wave is unknown.
    /// </summary>
    public List<int> GetWaveList(int waveNo)
    {
        List<int> listResult = null;

        if(!dicWave.ContainsKey(waveNo))
        {
            Debug.LogError("cant not get wave list - " + waveNo);
        }
        else
        {
            listResult = dicWave[waveNo];
        }

        return listResult;
    }

    public float AverageMobCountByStep(int inStage, int stepStage = 10)
    {
        float averageMobCountStepSum = 0.0f;
        // Rounds down to the first stage of its block. With inStage 23 and step 10, (22/10)*10+1
        // gives 21, so stages 21 to 30 are summed and divided by 10. Integer truncation also maps
        // inStage 0 to 1. The last index read is stageEnd-1, which must stay below 50000 or the
        // array index goes out of range.
        int stageBegin = (inStage-1) / stepStage * stepStage + 1;
        int stageEnd = stageBegin + stepStage;
        for(int stageIter = stageBegin; stageIter < stageEnd; stageIter++)
        {
            averageMobCountStepSum += arrayStageAverage[stageIter];
        }
        averageMobCountStepSum /= stepStage;
        return averageMobCountStepSum;
    }
    
    public string GetString(int inID, string columnName)
    {
        return GetData("" + inID, columnName);
    }
}
