/*
 * Holds one puzzle level: a 4 by 5 grid of single-character cell strings, plus title, id and list
 * position, together with the player's current move record and best replay. Encoding flattens the
 * grid into a quoted, pipe-delimited line and wraps it with the encoded record and best replay in
 * pretty-printed JSON, which Save writes to a file named by id. DecodeFromJson and DecodeMapData
 * reverse that format. UpdateBest copies the current record into a new best replay when it beats
 * the stored one.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class MapSave
{
    public const string EMPTY = "空";

    public string title;
    /// <summary>
    /// Indexed [column, row] with 4 columns and 5 rows; row 4 is the first line written by Encoding
    /// and read by DecodeMapData.
    /// </summary>
    public string[,] data = new string[4, 5];
    /// <summary>
    /// Position in the level list, passed in by the caller of DecodeMapData and never written to
    /// the JSON.
    /// </summary>
    public int index;
    public string id;

    private GameRecord _record = new GameRecord();
    private GameReplay _bestReplay = null;

    public MapSave()
    {
    }

    /// <summary>
    /// Copies title, cells, index and id only; the clone gets a fresh GameRecord and no best
    /// replay. Cell strings are immutable, so copying the references is enough.
    /// </summary>
    public MapSave Clone()
    {
        var newSave = new MapSave();
        newSave.title = title;
        for (var i = 0; i < data.GetLength(0); i++)
        {
            for (var j = 0; j < data.GetLength(1); j++)
            {
                newSave.data[i, j] = data[i, j];
            }
        }
        newSave.index = index;
        newSave.id = id;
        return newSave;
    }

    public GameRecord record
    {
        get { return _record; }
        set { _record = value; }
    }

    public void AddStep(Point2 pos, Direction dir)
    {
        record.AddStep(pos, dir);
    }

    public GameReplay bestReplay
    {
        get { return _bestReplay; }
        set { _bestReplay = value; }
    }

    public bool hasReplay
    {
        // DecodeFromJson always builds a GameReplay, so isValid is what separates a real replay
        // from one decoded from an empty string.
        get { return _bestReplay != null && _bestReplay.isValid; }
    }

    public int bestMergedStep
    {
        get
        {
            if (!hasReplay)
            {
                return 0;
            }

            return bestReplay.totalMergedStep;
        }
    }

    public int mergedStep
    {
        get
        {
            if (_record == null)
            {
                return 0;
            }

            return _record.mergedStepCount;
        }
    }

    public void UpdateBest()
    {
        // The best replay is replaced when none is valid, when it has zero steps, or when the
        // record has strictly fewer merged steps. For example, 12 against a best of 15 replaces
        // it, while 15 against 15 only logs a warning.
        if (!hasReplay || _bestReplay.totalStep == 0 || _record.mergedStepCount < _bestReplay.totalMergedStep)
        {
            _bestReplay = new GameReplay(_record);
        }
        else
        {
            Debug.LogWarning("Update best warning!!!!");
        }
    }

    public void Save()
    {
        var mapStr = Encoding();
        // The file gets a .txt extension but holds the JSON from Encoding.
        File.WriteAllText(MapSaveManager.PATH + "/" + id + ".txt", mapStr);
    }

    public string Encoding()
    {
        var sb = new StringBuilder();
        sb.Append("\"");
        sb.Append(id);
        sb.Append("|");
        sb.Append(title);
        sb.Append("|");
        // Rows are written from the top (row 4) down to row 0, with columns 0 to 3 left to right,
        // giving 20 characters when every cell holds one character.
        for (var lineIndex = 0; lineIndex < this.data.GetLength(1); lineIndex++)
        {
            for (var colIndex = 0; colIndex < this.data.GetLength(0); colIndex++)
            {
                sb.Append(this.data[colIndex, this.data.GetLength(1) - lineIndex - 1]);
            }
        }
        // The trailing pipes and quote are trimmed by DecodeMapData, so id and title must not
        // contain '|' or the three-part split fails.
        sb.Append("||");
        sb.Append("\"");
        sb.AppendLine();
        var mapStr = sb.ToString();

        // The step and bestStep fields stay at 0. bestReplayStr is empty when there is no valid
        // replay.
        var jsonData = new MapSaveJson()
        {
            mapStr = mapStr,
            replayStr = _record.Encode(),
            bestReplayStr = hasReplay ? _bestReplay.Encode() : string.Empty,
        };
        return JsonUtility.ToJson(jsonData, true);
    }

    public static MapSave DecodeFromJson(string jsonStr, int index)
    {
        var jsonData = JsonUtility.FromJson<MapSaveJson>(jsonStr);
        var save = DecodeMapData(jsonData.mapStr, index);
        save._record = new GameRecord();
        save._record.Decode(jsonData.replayStr);
        var bestRecord = new GameRecord();
        bestRecord.Decode(jsonData.bestReplayStr);
        // The best replay is built even from an empty string; hasReplay then depends on its
        // isValid.
        save._bestReplay = new GameReplay(bestRecord);
        return save;
    }

    public static MapSave DecodeMapData(string line, int index)
    {
        // Trimming strips quotes, pipes and line breaks from both ends, which removes the wrapping
        // that Encoding adds. A blank line yields null.
        line = line.Trim('\r', '\n', '\"', '|');
        if (line.Length == 0)
        {
            return null;
        }
        var items = line.Split('|');
        if (items.Length != 3)
        {
            throw new System.Exception("Line format is wrong:" + line);
        }
        var id = items[0];
        var title = items[1];
        var linedata = items[2];
        var data = new string[4, 5];
        // Character i goes to column i % 4 and row 4 - i / 4. For example, i = 5 lands at column
        // 1, row 3. Fewer than 20 characters leave the remaining cells null, and more than 20
        // index row -1 and throw.
        for (var i = 0; i < linedata.Length; i++)
        {
            data[i % 4, 4 - i / 4] = linedata[i].ToString();
        }
        return new MapSave()
        {
            index = index,
            title = title,
            data = data,
            id = id
        };
    }
}

public class MapSaveJson
{
    public string mapStr;
    public int step;
    public int bestStep;
    public string replayStr;
    public string bestReplayStr;
}
