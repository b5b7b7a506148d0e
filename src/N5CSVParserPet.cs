/*
 * Loads the Data/pet table and reads a cell by row id, given either as an integer, which is turned
 * into its decimal string, or as the string itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class N5CSVParserPet : LsCSVLoader
{
    Dictionary<int, float> dicKnightGC = new Dictionary<int, float>();

    public N5CSVParserPet() { }

    public void Load()
    {
        Load("Data/pet", 0);
    }

    public string GetString(int stringID, string columnName)
    {
        return GetData("" + stringID, columnName);
    }

    public string GetString(string stringID, string columnName)
    {
        return GetData(stringID, columnName);
    }
}
