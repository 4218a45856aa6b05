/*
 * Stores one play's moves as a list of steps and keeps a merged step count. A move that starts
 * where the previous move's piece ended adds nothing, so sliding one piece across several cells
 * counts once. AddStep updates the count step by step, while Clone and Decode recompute it from
 * the whole list. Encode writes a completion-flag line followed by one "x,y,direction" line per
 * step, which is the format Decode reads back.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameRecord
{
	public class Step
	{
		public Point2 from;
		public Direction dir;
	}

	private bool _completed;
	private int _mergedStepCount;
	private List<Step> _steps=new List<Step>();

	public GameRecord()
	{
	}

	
	public GameRecord Clone()
	{
		GameRecord record = new GameRecord();
		for(int i=0;i<_steps.Count;i++)
		{
			Step step = new Step();
			step.from = _steps[i].from;
			step.dir = _steps[i].dir;
			record._steps.Add(step);
		}
		record._completed = _completed;
		record.CalculateMergedStepCount();
		return record;
	}

	public bool completed
	{
		get
		{
			return _completed;
		}

		set
		{
			_completed = value;
		}
	}

	public Step GetStep(int index)
	{
		if(index < 0)
		{
			return null;
		}
		return _steps[index];
	}

	Step lastStep
	{
		get
		{
			if(_steps.Count == 0)
				return null;
			return _steps[_steps.Count-1];
		}
	}

	/// <summary>
	/// Applies AddStep's rule to the whole list: the first step always counts, and a later step
	/// counts only if it does not continue the one before it.
	/// </summary>
	int CalculateMergedStepCount()
	{
		_mergedStepCount = 0;
		for(int i=0;i<_steps.Count;i++)
		{	
			if(i==0)
			{
				_mergedStepCount++;
			}
			else
			{
				if(CanIgnoreCount(GetStep(i-1),GetStep(i)))
				{
					continue;
				}
				_mergedStepCount++;
			}
		}
		return _mergedStepCount;
	}

	public int mergedStepCount
	{
		get
		{
			return _mergedStepCount;
		}
	}

	/// <summary>
	/// Returns the cell the moved piece reaches after one move; an unrecognized direction gives
	/// Point2.zero.
	/// </summary>
	static Point2 SimulateNextPosition(Step step)
	{
		switch(step.dir)
		{
			case Direction.Up:
				return step.from + Point2.up;
			case Direction.Down:
				return step.from + Point2.down;
			case Direction.Right:
				return step.from + Point2.right;
			case Direction.Left:
				return step.from + Point2.left;
			default:
				return Point2.zero;
		}
	}

	public static bool CanIgnoreCount(Step lastStep,Step nextStep)
	{
		// A null lastStep, as for the first move, never merges, so that step is counted.
		if(lastStep != null && SimulateNextPosition(lastStep) == nextStep.from)
		{
			return true;
		}
		return false;
	}

	public void AddStep(Point2 position,Direction dir)
	{
		var step = new Step();
		step.from = position;
		step.dir = dir;
		if(!CanIgnoreCount(lastStep,step))
		{
			_mergedStepCount++;
		}
		_steps.Add(step);
	}

	public string Encode()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		builder.Append(_completed);
		builder.Append('\n');
		for(int i=0;i<_steps.Count;i++)
		{
			Point2 pos = _steps[i].from;
			Direction dir = _steps[i].dir;
			builder.Append(pos.x);
			builder.Append(',');
			builder.Append(pos.y);
			builder.Append(',');
			builder.Append((int)dir);
			builder.Append('\n');
		}
		return builder.ToString();
	}

	public void Decode(string text)
	{
		_steps.Clear();
		text = text.Trim();
		if(string.IsNullOrEmpty(text))
		{
			return;
		}
		var lines = text.Split(new[]{'\n'});
		int offset = 0;
		// TryParse writes _completed even when it fails. Text without a header therefore decodes
		// as not completed, and its first line is read as a step.
		if(bool.TryParse(lines[0],out _completed))
		{
			offset = 1;
		}
		for(int i=offset;i<lines.Length;i++)
		{
			string line = lines[i];
			string[] data = line.Split(new[]{','});
			if(data.Length != 3)
			{
				//不完整数据抛弃
				break;
			}
			Step step = new Step();
			step.from = new Point2()
			{
				x = int.Parse(data[0]),
				y = int.Parse(data[1]),
			};
			step.dir = (Direction)int.Parse(data[2]);
			_steps.Add(step);
		}
		CalculateMergedStepCount();
	}

	public int totalStep
	{
		get
		{
			return _steps.Count;
		}
	}
};
