/*
 * Checks the sliding-block rules by loading boards through MapSave.DecodeMapData into
 * CharacterManager and reading pieces back with FindByPosition. CharacterManager is static, so
 * each test calls Initilize first to replace whatever board an earlier test left behind. Moves are
 * made on Character objects and checked twice: once against the piece's position and once against
 * the MapSave cell grid. That grid is indexed [x, y], with y = 0 as the bottom row. GameRecord,
 * GameReplay and MapSave round trips are checked through their encoded text and merged step
 * counts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The board's rules through the game's own classes: Character, CharacterManager, GameRecord, GameReplay, MapSave.
[Collection("game")]
public class BoardRulesTests
{
    /// <summary>
    /// Each level string is id|title|twenty cells. In Level1 the top row is 关关黄马, so 关 starts at
    /// (0,4), and the bottom two rows place the 2x2 曹 at (0,0).
    /// </summary>
    const string Level1 = "1|入门|关关黄马张赵空马张赵兵空曹曹兵兵曹曹兵空||";
    const string Level2 = "2|横刀立马|张曹曹赵张曹曹赵马关关黄马兵兵黄兵空空兵||";
    const string Level3 = "3|指挥若定|张曹曹赵张曹曹赵兵关关兵马兵兵黄马空空黄||";

    // Cells from the top row down, four a row, as map.txt lists them.
    static MapSave Board(string cells) => MapSave.DecodeMapData("9|t|" + cells + "||", 0);
    /// <summary>
    /// (x, y) counts x from the left and y from the bottom row; the tests always pass a piece's
    /// lower-left corner.
    /// </summary>
    static Character At(int x, int y) => CharacterManager.FindByPosition(new Point2(x, y));

    /// <summary>
    /// Corners and sizes follow the cells each piece covers. In Level2, reading rows from the
    /// bottom gives 兵空空兵, 马兵兵黄 and 马关关黄, so 黄 covers (3,1) and (3,2) and is 1x2. In Level1, 黄 is
    /// one cell and 1x1. Adjacent 兵 cells stay separate 1x1 pieces, which is how each level reaches
    /// ten pieces.
    /// </summary>
    [Theory]
    [InlineData(Level1, 0, 0, "曹", 2, 2)]
    [InlineData(Level1, 0, 4, "关", 2, 1)]
    [InlineData(Level1, 0, 2, "张", 1, 2)]
    [InlineData(Level1, 1, 2, "赵", 1, 2)]
    [InlineData(Level1, 3, 3, "马", 1, 2)]
    [InlineData(Level1, 2, 4, "黄", 1, 1)]
    [InlineData(Level1, 3, 1, "兵", 1, 1)]
    [InlineData(Level2, 1, 3, "曹", 2, 2)]
    [InlineData(Level2, 1, 2, "关", 2, 1)]
    [InlineData(Level2, 3, 1, "黄", 1, 2)]
    [InlineData(Level3, 3, 0, "黄", 1, 2)]
    public void Initilize_GivesEachPieceItsCornerAndSize(string level, int x, int y, string id, int w, int h)
    {
        CharacterManager.Initilize(MapSave.DecodeMapData(level, 0));
        Assert.Equal(10, CharacterManager.count);
        var c = At(x, y);
        Assert.Equal(id, c.id);
        Assert.Equal(new Point2(w, h), c.size);
    }

    /// <summary>
    /// The 2x2 曹 starts at (1,2) on an empty board, so every direction has room. The loop then
    /// checks all twenty cells: after Up only x 1..2, y 3..4 read 曹, and the vacated row 2 reads 空.
    /// </summary>
    [Theory]
    [InlineData(Direction.Up, 1, 3)]
    [InlineData(Direction.Down, 1, 1)]
    [InlineData(Direction.Left, 0, 2)]
    [InlineData(Direction.Right, 2, 2)]
    public void Move_ShiftsPieceAndItsCellsOneStep(Direction dir, int x, int y)
    {
        var save = Board("空空空空空曹曹空空曹曹空空空空空空空空空");
        CharacterManager.Initilize(save);
        var cao = At(1, 2);
        Assert.True(cao.Move(dir));
        Assert.Equal(new Point2(x, y), cao.position);
        for (int i = 0; i < 4; i++)
            for (int j = 0; j < 5; j++)
                Assert.Equal(i >= x && i < x + 2 && j >= y && j < y + 2 ? "曹" : "空", save.data[i, j]);
    }

    /// <summary>
    /// A refused move must leave both the piece and the grid unchanged. The (3,3) Left case shows
    /// that one free cell is not enough: the 1x2 马 needs (2,3) and (2,4), and 黄 sits on (2,4).
    /// </summary>
    [Theory]
    [InlineData(0, 0, Direction.Left)]  // left edge
    [InlineData(0, 0, Direction.Down)]  // bottom edge (the exit row)
    [InlineData(0, 0, Direction.Right)] // 兵 beside
    [InlineData(0, 0, Direction.Up)]    // 张 and 赵 above
    [InlineData(0, 4, Direction.Up)]    // top edge
    [InlineData(3, 3, Direction.Right)] // right edge
    [InlineData(3, 3, Direction.Left)]  // one cell beside free, the other held by 黄
    public void Move_RefusedAtEdgeOrBlock_LeavesBoard(int x, int y, Direction dir)
    {
        var save = MapSave.DecodeMapData(Level1, 0);
        CharacterManager.Initilize(save);
        // The grid is snapshotted through Clone before the attempt, so the comparison is against
        // the board as it was.
        var before = save.Clone().data;
        var c = At(x, y);
        Assert.False(c.Move(dir));
        Assert.Equal(new Point2(x, y), c.position);
        Assert.Equal(before, save.data);
    }

    /// <summary>
    /// Only a 曹 whose corner is (1,0) ends the game. In the third board, (1,0) is covered by 曹, but
    /// that piece's corner is (0,0).
    /// </summary>
    [Theory]
    [InlineData("空空空空空空空空空空空空空曹曹空空曹曹空", true)]   // 曹 at the exit (1,0)
    [InlineData("空空空空空空空空空空空空空空空空空兵空空", false)]  // another piece at (1,0)
    [InlineData("关关黄马张赵空马张赵兵空曹曹兵兵曹曹兵空", false)]  // no piece starts at (1,0)
    public void IsGameOver_OnlyWhenCaoStartsAtExit(string cells, bool over)
    {
        CharacterManager.Initilize(Board(cells));
        Assert.Equal(over, CharacterManager.isGameOver);
    }

    [Fact]
    public void IsGameOver_AfterCaoMovesToExit()
    {
        // 曹 sits at (0,0), one step left of the exit. Moving Right puts its corner on (1,0), so
        // isGameOver must reflect moves made after Initilize.
        CharacterManager.Initilize(Board("空空空空空空空空空空空空曹曹空空曹曹空空"));
        Assert.False(CharacterManager.isGameOver);
        At(0, 0).Move(Direction.Right);
        Assert.True(CharacterManager.isGameOver);
    }

    // Steps as "x,y,dir;..." (dir: 0 Up, 1 Down, 2 Left, 3 Right).
    static GameRecord Record(string steps)
    {
        var r = new GameRecord();
        foreach (var s in steps.Split(';'))
        {
            // Each step is three integers; the third is cast to Direction, so 3 gives Right.
            var v = s.Split(',').Select(int.Parse).ToArray();
            r.AddStep(new Point2(v[0], v[1]), (Direction)v[2]);
        }
        return r;
    }

    /// <summary>
    /// In "1,1,0;1,2,3;2,2,1" one piece goes up from (1,1) to (1,2), right to (2,2), then down,
    /// which is one merged step. In the last case the third step returns to the first piece after
    /// the (0,0) piece moved, so it counts again, giving 3. The count must also survive Encode and
    /// Decode.
    /// </summary>
    [Theory]
    [InlineData("1,1,0;1,2,0", 1)]        // same piece twice up
    [InlineData("1,1,0;1,2,3;2,2,1", 1)]  // same piece turning
    [InlineData("1,1,0;0,0,3", 2)]        // two pieces
    [InlineData("1,1,0;0,0,3;1,2,1", 3)]  // back to the first piece after another
    public void MergedSteps_CountConsecutiveMovesOfOnePieceOnce(string steps, int merged)
    {
        var r = Record(steps);
        Assert.Equal(merged, r.mergedStepCount);
        var decoded = new GameRecord();
        decoded.Decode(r.Encode());
        Assert.Equal(merged, decoded.mergedStepCount);
    }

    [Fact]
    public void Record_EncodeDecode_RoundTrip()
    {
        var r = Record("1,1,0;1,2,3;0,0,2");
        r.completed = true;
        var decoded = new GameRecord();
        decoded.Decode(r.Encode());
        Assert.True(decoded.completed);
        Assert.Equal(3, decoded.totalStep);
        Assert.Equal(new Point2(1, 2), decoded.GetStep(1).from);
        Assert.Equal(Direction.Right, decoded.GetStep(1).dir);
        Assert.Equal(r.Encode(), decoded.Encode());
    }

    /// <summary>
    /// currentMergedStep counts the merged groups among the steps already played. After step 0 it
    /// is 1. Step 1 moves the same piece, so it is still 1 while step 2 is current. Playing step 2
    /// (the (0,0) piece) raises it to 2, equal to totalMergedStep, when NextStep returns null.
    /// </summary>
    [Fact]
    public void Replay_StepsThroughRecordCountingMergedSteps()
    {
        var r = Record("1,1,0;1,2,0;0,0,3");
        r.completed = true;
        var replay = new GameReplay(r);
        Assert.True(replay.isValid);
        Assert.Equal(new Point2(1, 1), replay.currentStep.from);
        Assert.Equal(new Point2(1, 2), replay.NextStep().from);
        Assert.Equal(1, replay.currentMergedStep);
        Assert.Equal(new Point2(0, 0), replay.NextStep().from);
        Assert.Equal(1, replay.currentMergedStep);
        Assert.Null(replay.NextStep());
        Assert.True(replay.isEnd);
        Assert.Equal(replay.totalMergedStep, replay.currentMergedStep);
        replay.ResetStep();
        Assert.False(replay.isEnd);
        Assert.Equal(0, replay.currentMergedStep);
        Assert.Equal(new Point2(1, 1), replay.currentStep.from);
    }

    /// <summary>
    /// Encoding keeps the level's starting string as mapStr even after the 兵 at (3,1) has moved
    /// down. The decoded grid and record still match the moved board. The index comes from the
    /// DecodeFromJson argument (7), not from the JSON. bestMergedStep is 2 from the best replay's
    /// two pieces, or 0 without one.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MapSave_EncodingDecodeFromJson_RoundTrip(bool solved)
    {
        var save = MapSave.DecodeMapData(Level1, 0);
        save.AddStep(new Point2(3, 1), Direction.Down);
        if (solved)
        {
            var best = Record("1,1,0;1,2,0;0,0,3");
            best.completed = true;
            save.bestReplay = new GameReplay(best);
        }
        var json = save.Encoding();
        Assert.Equal("\"" + Level1 + "\"", JsonUtility.FromJson<MapSaveJson>(json).mapStr.Trim());

        var back = MapSave.DecodeFromJson(json, 7);
        Assert.Equal(("1", "入门", 7), (back.id, back.title, back.index));
        Assert.Equal(save.data, back.data);
        Assert.Equal(save.record.Encode(), back.record.Encode());
        Assert.Equal(solved, back.hasReplay);
        Assert.Equal(solved ? 2 : 0, back.bestMergedStep);
    }
}
