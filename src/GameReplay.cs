/*
 * Plays back a GameRecord one step at a time. It keeps a cursor into the steps and a running
 * merged count that applies the record's merging rule, so at the end the count equals the record's
 * merged total.
 */
using UnityEngine;

public class GameReplay
{
	public GameReplay(GameRecord record)
	{
		_record = record;
	}

	public string Encode()
	{
		return _record.Encode();
	}

	public int totalStep
	{
		get
		{
			return _record.totalStep;
		}
	}

	public int totalMergedStep
	{
		get
		{
			return _record.mergedStepCount;
		}
	}

	public int currentMergedStep
	{
		get
		{
			return _currentMergedStepCount;
		}
	}

	public bool isEnd
	{
		get
		{
			return _currentStep >= _record.totalStep;
		}
	}

	public bool isValid
	{
		get
		{
			return _record.completed;
		}
	}

	public GameRecord.Step currentStep
	{
		get
		{
			if(_currentStep < 0 || _currentStep >= totalStep)
				throw new System.Exception("Out of Range, index = " + _currentStep + ",size = " + totalStep );
			return _record.GetStep(_currentStep);
		}
	}

	public void ResetStep()
	{
		_currentStep = 0;
		_currentMergedStepCount = 0;
	}

	public GameRecord.Step NextStep()
	{
		// The cursor step is counted before the cursor advances. GetStep(-1) returns null for the
		// first step, so that step always counts. Callers must stop once isEnd is true, because
		// currentStep throws past the last step.
		if(!GameRecord.CanIgnoreCount(_record.GetStep(_currentStep - 1),currentStep))
		{
			_currentMergedStepCount ++;
		}
		_currentStep ++;
		if(isEnd)
		{
			return null;
		}
		return currentStep;
	}

	int _currentStep=0;
	GameRecord _record;
	int _currentMergedStepCount = 0;
};
