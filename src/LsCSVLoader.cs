/*
 * Loads a CSV text asset from Resources into memory. The first line maps header names to column
 * indices, and each later line is split on commas outside double quotes and stored under its
 * key-column value. Load must run before GetData, which returns null when the row or column is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Boomlagoon.JSON;
using UnityEngine;

public class LsCSVLoader {
    protected List<string> listKeys = new List<string>();
    protected Dictionary<string, int> dicHeader = new Dictionary<string, int>();
    protected Dictionary<string, string[]> dicPageAll = new Dictionary<string, string[]>();
    
    //文字列から配列への変換用
    private static string SPLIT_RE = @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";
    private static string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
    private static char[] TRIM_CHARS = { '\"' };

    public List<string> GetKeyColumnList()
    {
        return listKeys;
    }

    protected void Load(string path, int columnKey = 0)
    {
        TextAsset binAsset = Resources.Load(path) as TextAsset;
        string text = binAsset.text;
        string[] lines = Regex.Split(text, LINE_SPLIT_RE);

        {
            var headerText = Regex.Split(lines[0], SPLIT_RE);
            for (int i = 0; i < headerText.Length; ++i)
            {
                // Dictionary.Add throws if two header cells have the same text.
                dicHeader.Add(headerText[i], i);
            }
        }
        
        for (var i = 1; i < lines.Length; ++i)
        {
            string dingleKey = null;
            var strings = Regex.Split(lines[i], SPLIT_RE);
            var trim = new string[strings.Length];

            for (var j = 0; j < strings.Length; ++j)
            {
                // Strips leading and trailing quotes and removes every backslash from the cell.
                trim[j] = strings[j].TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS).Replace("\\", string.Empty);
                if (j==columnKey)
                {
                    // The key is taken from the untrimmed cell, so a quoted key keeps its quotes.
                    dingleKey = strings[j];
                }
            }

            // Skips rows whose key cell is empty or absent, such as blank lines.
            if (dingleKey != null && dingleKey.Length > 0)
            {
                // A repeated key makes Add throw partway through loading.
                dicPageAll.Add(dingleKey, trim);
                listKeys.Add(dingleKey);
            }
        }
    }

    
    // データ取得 指定キーにより
    protected string GetData(string inKey, string inCloumn)
    {
        string data = null;

        if (dicPageAll.ContainsKey(inKey))
        {
            int column = GetColumnCountFromKeyString(inCloumn);
            string[] datas = dicPageAll[inKey];
             
            // A column of -1 means the header is unknown, and rows shorter than the header also
            // yield null.
            if (column >= 0 && column < datas.Length)
            {
                data = datas[column];
            }
        }
        return data;
    }

    // ハッシュのキー名から、カラム数を取得
    private int GetColumnCountFromKeyString(string inKey)
    {
        return dicHeader.ContainsKey(inKey) ? dicHeader[inKey] : -1;
    }
}
