using UnityEngine;

public class N5CSVParserUpgrade : LsCSVLoader
{
    public N5CSVParserUpgrade() { }

    public void Load()
    {
        // Calls the inherited loader directly.
        Load("Data/upgrade", 0);
    }

    public string GetString(int inID, string columnName)
    {
        return GetData("" + inID, columnName);
    }
}
