/*
 * Drives the leaderboard page, which has two modes: overall progress and the scores for one level.
 * Show plays an opening tween and, when RankController.forceUpdate is set, starts again at page 0.
 * It first posts the player's own data, then loads a page of ranks from CloudSocial. Each page
 * load clears the layout's child rows and creates one prefab row per rank item. It also recomputes
 * _totalPage, which the page buttons use. Level rows that carry replay data can be tapped to
 * download that replay and open it on the replay page.
 */
using UnityEngine;
using System.Collections;
using ULocalization;
using UAnimation;
using UnityEngine.UI;

public class UIPageRank : MonoBehaviour
{
    [SerializeField] private GameObject BG;
    [SerializeField] private GameObject _contentGlobal = null;
    [SerializeField] private GameObject _contentLevel = null;
    [SerializeField] private VerticalLayoutGroup _globalLayout = null;
    [SerializeField] private VerticalLayoutGroup _levelLayout = null;
    [SerializeField] private Button _nextPage = null;
    [SerializeField] private Button _prePage = null;

    /// <summary>
    /// Board key for the overall leaderboard; per-level boards use KEY_Level followed by
    /// RankController.ID.
    /// </summary>
    const string KEY = "A_5_KL_998";
    public const string KEY_Level = "A_5_KL_Level_";
    
    /// <summary>
    /// Zero-based page number. Ranks shown on screen are one-based and derived from it.
    /// </summary>
    int _pageIndex;
    const int PageLength = 8;
    /// <summary>
    /// Recomputed from totalCount after every successful page fetch; it is 0 when the board is
    /// empty.
    /// </summary>
    int _totalPage = 1;
    
    public void Show()
    {
        CloudSocial.debugOn = true;
        BG.transform.localRotation = Quaternion.Euler(90, 0, 0);
        Tween.Make(BG).RotateTo(new Vector3(0,0,0)).Duration(0.5f).Ease(CustomEase.GetEaseFunc("curve_scale")).Go();
        
        // Without the flag the page keeps its previous rows and page index, so reopening it does
        // not fetch again. The flag is cleared afterwards, so each request to refresh triggers
        // only one reload.
        if (RankController.forceUpdate)
        {
            _pageIndex = 0;
            _contentGlobal.SetActive(RankController.isGlobalMode);
            _contentLevel.SetActive(!RankController.isGlobalMode);
            if (RankController.isGlobalMode)
            {
                StartCoroutine(PostGlobal());
            }
            else
            {
                StartCoroutine(PostLevel());   
            }

            RankController.forceUpdate = false;
        }
    }

    private bool isFirstPage { get { return _pageIndex == 0; } }
    private bool isLastPage
    {
        get
        {
            // An empty board gives _totalPage 0, and treating that as the last page keeps Next
            // disabled.
            if (_totalPage == 0) return true;
            return _pageIndex == _totalPage - 1;
        }
    }

    public void NextPage()
    {
        // The index is changed before the refresh, so the new page number is the one that gets
        // fetched.
        if (isLastPage) return;
        if (RankController.isGlobalMode)
        {
            RefreshGlobal(++_pageIndex);
        }
        else
        {
            RefreshLevel(++_pageIndex);
        }
    }

    public void PrePage()
    {
        if (isFirstPage) return;
        if (RankController.isGlobalMode)
        {
            RefreshGlobal(--_pageIndex);
        }
        else
        {
            RefreshLevel(--_pageIndex);
        }
    }
    
    private IEnumerator PostGlobal()
    {
        DisableButtons();
        foreach (Transform trans in _globalLayout.transform)
        {
            Destroy(trans.gameObject);
        }
        // The player's score is sent as unlockLevel + 1 before any ranks are read, so the player's
        // own entry is current when the page loads.
        CloudSocial.PostRequest postReq = CloudSocial.PostScore(KEY, GameController.UUID, GameController.userName,
            GameController.unlockLevel + 1, false, null);
        yield return postReq;
        if (!postReq.success)
        {
            Debug.LogError(postReq.error);
            // On failure the rank list is never requested, and both page buttons stay disabled.
            yield break;
        }
        RefreshGlobal(_pageIndex);
    }

    private void RefreshGlobal(int pageIndex)
    {
        // Buttons stay disabled until the fetch succeeds, so a second page change cannot start
        // while a request is still pending.
        DisableButtons();
        foreach (Transform trans in _globalLayout.transform)
        {
            Destroy(trans.gameObject);
        }
        StartCoroutine(_RefreshGlobal(pageIndex));
    }

    private void DisableButtons()
    {
        _prePage.interactable = false;
        _nextPage.interactable = false;
    }

    private IEnumerator _RefreshGlobal(int pageIndex)
    {
        // For example, pageIndex 2 gives from 17 and to 24: the eight ranks 17 to 24.
        int from = pageIndex * PageLength + 1;
        int to = from + PageLength - 1;
        CloudSocial.RankRequest rankReq = CloudSocial.RequestRank(KEY, from, to);
        yield return rankReq;

        if (!rankReq.success)
        {
            yield break;
        }
        int index = 0;
        bool gotSelf = false;
        foreach (CloudSocial.RankItem dataItem in rankReq.items)
        {
            CreateGlobalItem(from + index++, dataItem);
            if(dataItem.uuid == GameController.UUID)gotSelf = true;
        }

        // If the player is not among this page's items, an extra row is added for them at the end.
        // It shows the rank and score that the request reports for the player, with hasExtra set
        // to 0.
        if (!gotSelf)
        {
            CloudSocial.RankItem dataItem = new CloudSocial.RankItem();
            dataItem.name = rankReq.user.name;
            dataItem.score = rankReq.user.score;
            dataItem.uuid = GameController.UUID;
            dataItem.hasExtra = 0;
            CreateGlobalItem(rankReq.user.rank, dataItem);
        }
        
        
        // For example, a totalCount of 20 gives ceil(20 / 8.0) = 3 pages, so page index 2 is the
        // last.
        _totalPage = Mathf.CeilToInt(rankReq.totalCount * 1.0f / PageLength);
        _nextPage.interactable = !isLastPage;
        _prePage.interactable = !isFirstPage;
    }
    
    private IEnumerator PostLevel()
    {
        DisableButtons();
        foreach (Transform trans in _levelLayout.transform)
        {
            Destroy(trans.gameObject);
        }
        // Waits for the player's level replay to be posted before reading the level board.
        yield return GameController.PostLevelReplay();
        RefreshLevel(_pageIndex);
    }

    public void RefreshLevel(int pageIndex)
    {
        StartCoroutine(_RefreshLevel(pageIndex));
    }
    
    private IEnumerator _RefreshLevel(int pageIndex)
    {
        DisableButtons();
        foreach (Transform trans in _levelLayout.transform)
        {
            Destroy(trans.gameObject);
        }

        int from = pageIndex * PageLength + 1;
        int to = from + PageLength - 1;
        CloudSocial.RankRequest rankReq = CloudSocial.RequestRank(KEY_Level + RankController.ID, from, to);
        yield return rankReq;

        if (!rankReq.success)
        {
            Debug.LogError("Error to get rank");
            yield break;
        }
        int index = 0;
        foreach (CloudSocial.RankItem dataItem in rankReq.items)
        {
            CreateLevelItem(from + index++, dataItem);
        }

        _totalPage = Mathf.CeilToInt(rankReq.totalCount * 1.0f / PageLength);
        _nextPage.interactable = !isLastPage;
        _prePage.interactable = !isFirstPage;
    }

    void CreateGlobalItem(int index, CloudSocial.RankItem dataItem)
    {
        var rankItem = UAssets.LoadInstantiate<RankItem>("Assets/Prefabs/RankItem.prefab");
        rankItem.transform.SetParent(_globalLayout.transform, false);
        rankItem.rank = index;
        rankItem.userName = dataItem.name;
        // The score arrives as a string and int.Parse throws if it is not an integer.
        rankItem.score = int.Parse(dataItem.score);
        rankItem.isMe = (dataItem.uuid == GameController.UUID);
    }

    void CreateLevelItem(int index, CloudSocial.RankItem dataItem)
    {
        var levelRankItem = UAssets.LoadInstantiate<LevelRankItem>("Assets/Prefabs/LevelRankItem.prefab");
        levelRankItem.transform.SetParent(_levelLayout.transform, false);
        levelRankItem.rank = index;
        levelRankItem.userName = dataItem.name;
        levelRankItem.score = int.Parse(dataItem.score);
        levelRankItem.isMe = (dataItem.uuid == GameController.UUID);
        // The click handler captures dataItem. It shows the loading view, asks for the item's
        // extra data by id, and decodes the returned string into a GameRecord. It then loads that
        // record as a replay of the level's map and switches to PageReplay.
        levelRankItem.onClick.AddListener(() =>
        {
            LoadingView.Show();
            CloudSocial.PostRequest req = null;
            req = CloudSocial.RequestExtra(dataItem.id, (replayStr) =>
            {
                if (replayStr == null)
                {
                    LoadingView.Hide();
                    Debug.LogError("No extra!");
                    return;
                }
                LoadingView.Hide();
                // If the page is no longer active when the data arrives, the replay is not loaded.
                if (!gameObject.activeInHierarchy) return;
                var record = new GameRecord();
                record.Decode(replayStr);
                var gameReplay = new GameReplay(record);
                var mapIndex = MapSaveManager.ID2Index(RankController.ID);
                GameController.LoadReplay(gameReplay, mapIndex, dataItem.name);
                UISceneManager.current.ToPage("PageReplay");
            });
            req.onCompleted += () =>
            {
                if (!req.success)
                {
                    Debug.LogError(req.error);
                }
            };
        });
        // Only entries whose hasExtra is 1 have replay data, so only those rows can be tapped.
        levelRankItem.clickable = dataItem.hasExtra == 1;
    }

    public void Hide()
    {
        // Reverses Show by rotating the background back to 90 degrees on X.
        Tween.Make(BG).RotateTo(new Vector3(90, 0, 0)).Duration(0.5f).Ease(CustomEase.GetEaseFunc("page_rotate_Ease")).Go();
    }
}
