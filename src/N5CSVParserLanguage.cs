/*
 * Loads the Data/string table and reads a cell by integer row id and column name.
 */
using UnityEngine;

public class N5CSVParserLanguage : LsCSVLoader
{
    public N5CSVParserLanguage() { }

    public void Load()
    {
        base.Load("Data/string", 0);
    }

    public string GetString(int stringID, string columnName)
    {
        return GetData("" + stringID, columnName);
    }
}
