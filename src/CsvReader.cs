using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Linq;

/// <summary>
/// Reads semicolon-separated settings tables. A downloaded file in persistent data takes priority
/// over the copy bundled in Resources.
/// </summary>
public static class CsvReader
{
    const string SettingsDirName = "SettingsDB";
    const string SettingsFileExtention = ".csv";

    public static string SettingsDBPath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, SettingsDirName);
        }
    }

    public static string GetEmbeddedAssetPath(string assetName)
    {
        return SettingsDirName + "/" + assetName;
    }

    /// <summary>
    /// Returns the downloaded file's text if it exists, otherwise the bundled TextAsset, and null
    /// when neither is found. The Resources path carries no extension.
    /// </summary>
    public static string ReadAsset(string assetName)
    {
        var csvFilePath = Path.Combine(SettingsDBPath, assetName + SettingsFileExtention);
        //Читаем файл в папке, который пользователь обновил из инернета.
        if (File.Exists(csvFilePath))
        {
            StreamReader fileData = new StreamReader(csvFilePath);
            string csvFile = fileData.ReadToEnd();
            fileData.Close();
            return csvFile;
        }

        var embeddedAsset = Resources.Load<TextAsset>(GetEmbeddedAssetPath(assetName));
        if (!embeddedAsset)
        {
            Debug.LogError("Setting resource '" + assetName + "' not found at path " + GetEmbeddedAssetPath(assetName) + "!");
            return null;
        }
        return embeddedAsset.text;
    }

    /// <summary>
    /// Загружает параметры из csv файла по его имени и возвращает строки с параметрами.
    /// </summary>
    /// <param name="csvFileName">Имя csv файла со строчками параметров</param>
    /// <param name="headers">Оглавление столбцов</param>
    /// <returns>Массив строк или null если не удалось подгрузить файл</returns>
    public static string[] LoadLines(string csvFileName, out Dictionary<string, int> headers)
    {
        headers = null;
        var csvFile = ReadAsset(csvFileName);
        if (string.IsNullOrEmpty(csvFile))
            return null;
        // Lines are split on '\n' only. A trailing '\r' stays on each line and the cell regex
        // leaves it out, and a quoted cell cannot span lines.
        var lines = csvFile.Split("\n"[0]);
        // A file with only a header line counts as empty. A trailing newline adds one more line,
        // so "head\n" already passes.
        if (lines.Length < 2)
        {
            Debug.LogError("There is no data in file '" + csvFileName + "'!");
            return null;
        }
        headers = new Dictionary<string, int>();
        var heads = SplitCsvLine(lines[0]);
        for (int i = 0, cnt = heads.Length; i < cnt; ++i)
        {
            if (string.IsNullOrEmpty(heads[i]))
                continue;
            // A repeated header name keeps the index of its first column.
            if (!headers.ContainsKey(heads[i]))
                headers.Add(heads[i], i);
        }
        return lines;
    }

    public static Dictionary<string, float[]> LoadDictionary(string csvBody)
    {
        var result = new Dictionary<string, float[]>();
        var csvParsedData = SplitCsvGrid(csvBody);
        // The grid is [column, row] with one extra row, so two text lines give GetLength(1) == 3,
        // and fewer lines are rejected.
        if (csvParsedData.GetLength(1) <= 2)
        {
            Debug.LogError("Must be at least 2 rows in the csv!");
            return null;
        }
        // Keys come from the first row and values run down each column. The scan goes from the
        // bottom, so trailing empty cells are trimmed, but a gap inside drops the whole parameter:
        // 1,2,"","" gives [1,2], while 1,"",3 is skipped. An unparsable cell becomes 0, and a
        // repeated key makes Add throw.
        for (int i = 0; i < csvParsedData.GetLength(0); ++i)
        {
            var key = csvParsedData[i, 0];
            if (string.IsNullOrEmpty(key))
                continue;
            float[] values = null;
            for (int j = csvParsedData.GetLength(1) - 1; j >= 1; --j)
                if (string.IsNullOrEmpty(csvParsedData[i, j]))
                {
                    if (values != null)
                    {
                        Debug.LogWarning("Missed value #" + j + " in parameter '" + key + "'");
                        values = null;
                        break;
                    }
                }
                else
                {
                    if (values == null)
                        values = new float[j];
                    values[j - 1] = csvValueToFloat(csvParsedData[i, j], 0);
                }
            if (values != null)
                result.Add(key, values);
        }
        return result;
    }

    public static Dictionary<string, int> ReadHeaders(string[,] csvParsedData)
    {
        var headers = new Dictionary<string, int>();
        // Scans from the last column, so for a repeated name the later column is kept and the
        // earlier one is reported as skipped.
        for (int i = csvParsedData.GetLength(0) - 1; i >= 0; --i)
        {
            var key = csvParsedData[i, 0];
            if (string.IsNullOrEmpty(key))
                continue;
            if (headers.ContainsKey(key))
                Debug.LogWarning("Dublicate parameter '" + key + "' (dublicate is skipped)!");
            else
                headers.Add(key, i);
        }
        return headers;
    }

    public static string[,] LoadFromResources(string csvFileName)
    {
        var csvFile = ReadAsset(csvFileName);
        return csvFile == null ? null : SplitCsvGrid(csvFile);
    }

    ///<summary>
    ///Разбивает csv файл, записанный в строке, на массив ячеек, расположенных соответственно строкам и колонкам в строке файла.
    ///</summary>
    ///<param name="csvText">исходная прочитанная строка из файла</param>
    ///<return>двумерный массив с ячейками csv файла[столбец, строка]</return>
    public static string[,] SplitCsvGrid(string csvText)
    {
        string[] lines = csvText.Split("\n"[0]);

        // find the max number of columns
        int maxColumns = 0;

        for (int i = 0; i < lines.Length; i++)
        {
            string[] row_values = SplitCsvLine(lines[i]);
            maxColumns = Mathf.Max(maxColumns, row_values.Length);
        }


        // create the array and fill it
        string[,] outputGrid = new string[maxColumns + 1, lines.Length + 1];
        for (int y = 0; y < lines.Length; y++)
        {
            string[] row_values = SplitCsvLine(lines[y]);
            for (int x = 0; x < row_values.Length; x++)
            {
                outputGrid[x, y] = row_values[x];

                //Remove double quotation marks when loading
                outputGrid[x, y] = outputGrid[x, y].Replace("\"\"", "\"");
            }
        }
        return outputGrid;
    }

    ///<summary>
    /// Получение целочисленного значения из ячейки в строке.
    ///</summary>
    ///<param name="csvValue">строка в ячейке</param>
    ///<param name="defaultValue">значение по умолчанию в случае, если не удалось разобрать строку как число</param>
    public static int csvValueToInt(string csvValue, int defaultValue = 0)
    {
        int outValue;
        return int.TryParse(csvValue, out outValue) ? outValue : defaultValue;
    }

    ///<summary>
    /// Получение числа с плавающей точкой из сохраненной строки. Разделителем дробной части может быть точка или «,».
    /// <param name="csvValue">строка в ячейке</param>
    /// <param name="defaultValue">значение по умолчанию в случае, если не удалось разобрать строку как число</param>
    /// <return>число с плавающей точкой</return>
    ///</summary>
    public static float csvValueToFloat(string csvValue, float defaultValue = 0f)
    {
        try
        {
            float outValue;
            // A comma is taken as the decimal point and the invariant culture is used whatever the
            // device locale: "1,5" gives 1.5, while "1,000.5" fails and returns the default.
            return string.IsNullOrEmpty(csvValue) || !float.TryParse(csvValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out outValue) ? defaultValue : outValue;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    ///<summary>
    /// Разбивает одну строку csv документа на массив строк для каждой ячейки строки.
    ///</summary>
    ///<param name="line">строка документа для разбивки</param>
    ///<return>массив строк из ячеек строки</return>
    public static string[] SplitCsvLine(string line)
    {
        // Cells are separated by ';'. The lookahead alternative yields an empty cell before ';' or
        // a line break. A quoted cell may contain ';' and doubled quotes, which SplitCsvGrid turns
        // back into single quotes.
        var matches = Regex.Matches(
            line,
            @"(((?<x>(?=[;\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^;\r\n]+));?)",
            RegexOptions.ExplicitCapture
            );

        // With ExplicitCapture the unnamed groups are not captured, so group 1 is the named group
        // x.
        return matches.Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }
}
