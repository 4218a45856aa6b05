/*
 * Lists all levels in a pooled scrolling list and keeps the scroll position across sessions in
 * PlayerPrefs. Show builds the list once per component lifetime and restores the saved position.
 * Each recycled entry is filled from its level's save, locked if above the unlocked level, and
 * loads that level on click. Best-step and unlock events mark only the affected entries dirty, and
 * OnDestroy unsubscribes and stores the current position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelBox : MonoBehaviour
{
	public UILevelEntry PrefabItem;
	public ScrollRect scroll;

	[SerializeField]
	private CommonPoolList _levelList;

	bool _isProgressUpdate;
	// Use this for initialization
	void Start () 
	{
		GameController.onBestStepUpdate += OnBestStepUpdate;
		GameController.onLevelUnlocked += OnLevelUnlocked;
	}

	public void Show()
	{
		Debug.Log("Set Progress to " + progress);

		if(!_isProgressUpdate)
		{
			OnShow(progress);
		}
	}

	void OnShow(float progress)
	{
		List<object> dataSource = new List<object>();
		for(int i=0;i< MapSaveManager.count;i++)
		{
			dataSource.Add(i);
		}

		// The data holds the level indices 0 to count-1, and onRefresh loads each level's save by
		// that index.
		_levelList.Setup(new CommonPoolList.Config(){
			minItemSize=320,
			onNew = ()=>{
				var item = Instantiate(PrefabItem);
				item.transform.SetParent(scroll.content.transform,false);
				return item.gameObject;
			},
			onRefresh = (GameObject go,object data)=>{
				UILevelEntry item = go.GetComponent<UILevelEntry>();
				int level = (int)data;
				MapSave saver = MapSaveManager.Load(level);
				Debug.Log(Time.time + ":Update "+ level +":" + saver.title);
					item.level = level;
					item.title = saver.title;
					item.best = saver.bestMergedStep;
					// Levels up to and including unlockLevel are playable. With unlockLevel 2,
					// entries 0 to 2 are open and entries from 3 on are locked.
					item.isLock = level > GameController.unlockLevel;
					item.onClick = ()=>{
						GameController.LoadSave(level);
						UISceneManager.current.ToPage("PageMain");
					};
			},
			data = dataSource
		});
		_levelList.dynamicList.progress = progress;
		_isProgressUpdate = true;
	}

	void OnLevelUnlocked()
	{
		// Refreshes the passed level's entry and the next one, whose lock state has just changed.
		int nextLevelIndex = GameController.currentSaveIndex + 1;
		int itemIndex = _levelList.dynamicList.IndexOfData( GameController.currentSaveIndex);
		if(itemIndex >= 0)
		{
			_levelList.dynamicList.MarkItemDirty(itemIndex);
		}
		itemIndex = _levelList.dynamicList.IndexOfData(nextLevelIndex);//next
		_levelList.dynamicList.MarkItemDirty(itemIndex);
	}

	void OnBestStepUpdate(int level,int step)
	{
		int itemIndex = _levelList.dynamicList.IndexOfData(level);
		if(itemIndex >= 0)
		{
			_levelList.dynamicList.MarkItemDirty(itemIndex);
		}
	}

	void OnDestroy()
	{
		GameController.onBestStepUpdate -= OnBestStepUpdate;
		GameController.onLevelUnlocked -= OnLevelUnlocked;
		progress = _levelList.dynamicList.progress;
		Debug.Log ("Save Progress to :"+ progress);
	}

	float progress
	{
		get
		{
			return PlayerPrefs.GetFloat("levelbox_progress",0);
		}
		
		set
		{
			PlayerPrefs.SetFloat("levelbox_progress",value);
		}
	}
}
