/*
 * Loads the Data/level table and reads a cell by integer row id and column name.
 */
using UnityEngine;

public class N5CSVParserLevel : LsCSVLoader
{
    public N5CSVParserLevel() { }

    public void Load()
    {
        base.Load("Data/level", 0);
    }

    public string GetString(int inID, string columnName)
    {
        return GetData("" + inID, columnName);
    }
}
