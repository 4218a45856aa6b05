/*
 * Builds and holds the list of pieces for the current level. Initilize scans the level's grid of
 * id strings and creates one Character per piece. Every Character shares the same MapSave, so
 * later moves edit that grid in place. Lookups by index or position and the win test all read this
 * static list, which the next Initilize replaces.
 */
using System.Collections.Generic;
using System;

public class CharacterManager
{
    /// <summary>
    /// Maps each piece id to the avatar index used by BlockView.SetAvatarID: 0 to 5 are single
    /// pieces and 6 is the piece that repeats. Name2Index throws for any id not in this table.
    /// </summary>
    private static Dictionary<string, int> _name2Index = new Dictionary<string, int>() {
        { "曹", 0 },
        { "黄", 1 },
        { "马", 2 },
        { "张", 3 },
        { "赵", 4 },
        { "关", 5 },
        { "兵", 6 },
    };

    public static int Name2Index(string name)
    {
        return _name2Index[name];
    }

    private static List<Character> _characters = new List<Character>();

    public static int count
    {
        get
        {
            return _characters.Count;
        }
    }

    public static Character GetCharacter(int index)
    {
        return _characters[index];
    }

    public static bool isGameOver
    {
        get
        {
            // The level counts as solved when the "曹" piece's min corner is at (1,0), the same
            // cell BlockViewTouch checks for the exit.
            var piece = FindByPosition(new Point2(1, 0));
            if (piece == null)
            {
                return false;
            }

            if (piece.id == "曹")
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// The outer loop runs over x and the inner one over y, so each piece is first met at its min
    /// corner, which is where its Character is placed.
    /// </summary>
    public static void Initilize(MapSave save)
    {
        Dictionary<string, int> createrMap = new Dictionary<string, int>();
        _characters.Clear();

        var cw = save.data.GetLength(0);
        var ch = save.data.GetLength(1);

        for (int i = 0; i < cw; i++)
        {
            for (int j = 0; j < ch; j++) {
                var id = save.data[i, j];
                if (id == "空") {
                    continue;
                }
                // Each "兵" cell becomes its own 1x1 piece.
                if (id == "兵") {
                    int soildierCount = 0;
                    if (!createrMap.ContainsKey("兵")) {
                        createrMap.Add("兵", 0);
                    }
                    soildierCount = createrMap["兵"];
                    if (soildierCount == 4) {
                        throw new Exception("超过4个兵！");
                    }
                    _characters.Add(new Character(save, new Point2(i, j), new Point2(1, 1), "兵"));
                }
                else if (id == "曹")
                {
                    // "曹" is always 2x2; once its entry is in createrMap, its other cells are
                    // skipped.
                    if (createrMap.ContainsKey("曹")) {
                        continue;
                    }
                    createrMap.Add("曹", 1);
                    _characters.Add(new Character(save, new Point2(i, j), new Point2(2, 2), "曹"));
                }
                else
                {
                    TryCreateGeneral(createrMap, id, new Point2(i, j), save);
                }
            }
        }
    }

    /// <summary>
    /// Any other id is created once, at the first cell met, and later cells with that id are
    /// ignored, so each such id can name only one piece per level.
    /// </summary>
    private static void TryCreateGeneral(Dictionary<string, int> createrMap, string id, Point2 position, MapSave save) {
        if (createrMap.ContainsKey(id)) {
            return;
        }
        createrMap.Add(id, 1);

        var size = CalSize(id, position, save);
        var c = new Character(save, position, size, id);

        _characters.Add(c);
    }

    /// <summary>
    /// Measures a piece by walking right along its starting row, then up along the last column
    /// reached. For example, an id filling (0,1) and (0,2) gives size (1,2); one filling (3,0) and
    /// (4,0) gives (2,1).
    /// </summary>
    private static Point2 CalSize(string id, Point2 position, MapSave save) {
        var cw = save.data.GetLength(0);
        var ch = save.data.GetLength(1);

        Point2 size = new Point2(1, 1);

        while (position.x < cw - 1) {
            if (save.data[position.x + 1, position.y] == id) {
                position.x ++;
                size.x ++;
            } else {
                break;
            }
        }

        while (position.y < ch - 1) {
            if (save.data[position.x, position.y + 1] == id) {
                position.y ++;
                size.y ++;
            } else {
                break;
            }
        }

        return size;
    }

    /// <summary>
    /// Matches only a piece's min corner, not every cell it covers; returns null when no piece
    /// starts there.
    /// </summary>
    public static Character FindByPosition(Point2 position)
    {
        for (int i = 0; i < _characters.Count; i++)
        {
            if (_characters[i].position == position)
            {
                return _characters[i];
            }
        }

        return null;
    }
}
