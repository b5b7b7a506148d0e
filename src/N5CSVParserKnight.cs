/*
 * Loads Data/knight and caches each knight's gc_value column as a float keyed by the integer id,
 * for every key that GetKeyColumnList returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class N5CSVParserKnight : LsCSVLoader
{
    Dictionary<int, float> dicKnightGC = new Dictionary<int, float>();

    public N5CSVParserKnight() { }

    public void Load()
    {
        base.Load("Data/knight", 0);

        //================ 기사단 공용 가치 코인 =================//
        List<string> listKeyColumn = GetKeyColumnList();
        foreach (string strKeyColumn in listKeyColumn)
        {
            int knightId = int.Parse(strKeyColumn);
            // Invariant culture parses a value such as 1.5 the same way on any device locale; a
            // repeated id makes Add throw.
            float gcValue = float.Parse(GetString(knightId, "gc_value"), System.Globalization.CultureInfo.InvariantCulture);
            dicKnightGC.Add(knightId, gcValue);
        }
        //===============================================//
    }

    public string GetString(int stringID, string columnName)
    {
        return GetData("" + stringID, columnName);
    }

    public string GetString(string stringID, string columnName)
    {
        return GetData(stringID, columnName);
    }

    //==================== 기사단 공용 - 가치 코인 ====================//
    public Dictionary<int, float> GetKnightGC()
    {
        // Returns the cached dictionary itself, so a caller's changes to it show up here.
        return dicKnightGC;
    }
}
