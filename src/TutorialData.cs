/// <summary>
/// A fixed seven-step tutorial script: each step names the grid point of the piece to move and its
/// direction, four moves up, then right, right, down.
/// </summary>
public class TutorialData
{
	public static GameRecord.Step[]  steps  = {
		new GameRecord.Step(){from=new Point2(2,2),dir = Direction.Up},
		new GameRecord.Step(){from=new Point2(2,1),dir = Direction.Up},
		new GameRecord.Step(){from=new Point2(3,1),dir = Direction.Up},
		new GameRecord.Step(){from=new Point2(2,0),dir = Direction.Up},


		new GameRecord.Step(){from=new Point2(2,1),dir = Direction.Right},
		new GameRecord.Step(){from=new Point2(0,0),dir = Direction.Right},
		new GameRecord.Step(){from=new Point2(1,0),dir = Direction.Down},
	};
}
