/*
 * Keeps the built-in levels, parsed from the comma-separated map resource and indexed both by
 * position and by id, plus a cache of the player's working saves. Load and LoadByID return the
 * cached save. Failing that, they read one from a per-id text file under the persistent data
 * folder, or else clone the built-in level, and cache the result so later calls get the same
 * object. LoadNew returns a fresh clone for replays, and Reset swaps in a clean clone while
 * keeping the best replay.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class MapData
{
	public MapData()
	{
	}
};

public class MapSaveManager
{
	public static string PATH = Application.persistentDataPath + "/Cache";
	static List<MapSave> _defaultSaves = new List<MapSave>();
	static Dictionary<string,MapSave> _defaultSaveMap = new Dictionary<string, MapSave>();
	static Dictionary<string,MapSave> _customSaver = new Dictionary<string,MapSave>();

	static MapSaveManager()
	{
		TextAsset asset = Resources.Load<TextAsset>("map");
		string[] maps = asset.text.Split(new[]{','});
		int index = 0;
		foreach (var map in maps)
		{
			MapSave saver = MapSave.DecodeMapData(map,index++);
			if(saver == null)
			{
				// Map entries that decode to null are skipped.
				continue;
			}
			Add(saver);
		}
	}

	static void EnsureFolder ()
	{
		if (!Directory.Exists(PATH))
		{
			Directory.CreateDirectory(PATH);
		}
	}

	public static int count
	{
		get
		{
			return _defaultSaves.Count;
		}
	}

	static void Clear()
	{
		_defaultSaves.Clear();
		_defaultSaveMap.Clear();
	}

	static void Add(MapSave save)
	{
		_defaultSaves.Add(save);
		// Dictionary.Add throws on a duplicate key, so each level id in the resource must be
		// unique.
		_defaultSaveMap.Add(save.id,save);
	}

	static MapSave FindDefaultSaveByID(string id)
	{
		if(_defaultSaveMap.ContainsKey(id))
		{
			return _defaultSaveMap[id];
		}
		return null;
	}

	static MapSave LoadCustomSaver(string saveID, int asLevelIndex)
	{
		EnsureFolder();

		string path = PATH + "/" + saveID + ".txt";
		if ( !File.Exists(path) )
		{	
			return null;
		} 
		else 
		{
			string data = File.ReadAllText(path);
			try
			{
				// A file that fails to parse is logged and treated as absent, so the caller falls
				// back to a clean clone.
				return MapSave.DecodeFromJson(data,asLevelIndex);
			}
			catch(System.Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}
	}

	public static MapSave Reset(int index)
	{
		var def = _defaultSaves[index];
		string id = def.id;
		// The best replay is carried over, so restarting a level does not lose the player's best
		// result.
		GameReplay bestReplayKeep = null;
		if(_customSaver.ContainsKey(id))
		{
			bestReplayKeep  = _customSaver[id].bestReplay;
		}
		_customSaver.Remove(id);
		_customSaver.Add(id,def.Clone());
		if(bestReplayKeep != null)
		{
			_customSaver[id].bestReplay = bestReplayKeep;
		}
		return _customSaver[id];
	}
	
	public static MapSave LoadByID(string id)
	{
		MapSave defaultSave = FindDefaultSaveByID(id);
		if(defaultSave == null)
		{
			return null;
		}
		if(!_customSaver.ContainsKey(id))
		{
			MapSave customSaver = LoadCustomSaver(id,defaultSave.index);
			if(customSaver==null) 
			{ 
				customSaver = defaultSave.Clone();
			}
			_customSaver.Add(id,customSaver);
		}
		return _customSaver[id];
	}
	
	public static MapSave Load(int index)
	{
		// Out-of-range indices return null.
		if(index  >= _defaultSaves.Count || index < 0)
		{
			return null;
		}
		MapSave defaultSave = _defaultSaves[index];
		string id = defaultSave.id;
		if(!_customSaver.ContainsKey(id))
		{
			MapSave customSaver = LoadCustomSaver(id,index);
			if(customSaver==null) 
			{ 
				customSaver = defaultSave.Clone();
			}
			_customSaver.Add(id,customSaver);
		}
		return _customSaver[id];
	}


	public static int ID2Index(string id)
	{
		MapSave defaultSave = FindDefaultSaveByID(id);
		if(defaultSave == null)
		{
			return -1;
		}
		return defaultSave.index;
	}

	public static MapSave LoadNew(int index)
	{
		if(index >= _defaultSaves.Count || index < 0)
		{
			return null;
		}
		return _defaultSaves[index].Clone();
	}
};
