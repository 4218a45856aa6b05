/*
 * Hosts the board for one level, in play or replay mode. LoadLevel rebuilds CharacterManager from
 * the save, destroys the old block views and creates one BlockView per Character. Touch handling
 * is added only in play mode, and a Character-to-BlockView map is kept for FindBlockView.
 * LoadLevel also fills the step counter and the mode's header. The pass mask shows for completed
 * levels, or when GameController raises onLevelPass while this box is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UAnimation;

public class GameBox : MonoBehaviour {
    [SerializeField]
    private RectTransform _panel;
    [SerializeField]
    private GameModeUI _gameModeUI;
    [SerializeField]
    private ReplayModeUI _replayModeUI;

    [SerializeField]
    private UIStep _uiStep;

    [SerializeField]
    private ToReplayButton _replayButton;

    [SerializeField]
    private GameObject _passMask;

    private int _index;

    private bool _replayMode;


    /// <summary>
    /// Keyed by Character instance and cleared and refilled on every LoadLevel, so views from an
    /// earlier load can't be found.
    /// </summary>
    private Dictionary<Character, BlockView> _dict = new Dictionary<Character, BlockView>();

    void OnEnable()
    {
        GameController.onLevelPass += OnLeavePass;
    }

    void OnLeavePass()
    {
        _passMask.SetActive(true);
    }

    void OnDisable()
    {
        GameController.onLevelPass -= OnLeavePass;
    }

    /// <summary>
    /// Only switches which header panel is shown; LoadLevel's own replayMode argument decides
    /// whether touch handling is added.
    /// </summary>
    public bool replayMode
    {
        set
        {
            _replayModeUI.gameObject.SetActive(value);
            _gameModeUI.gameObject.SetActive(!value);
        }
    }

    public void Refresh()
    {
        GameController.Refresh();
        // Reloads GameController.currentSave in whichever mode the last LoadLevel used.
        LoadLevel(GameController.currentSave, _replayMode);
    }

    public BlockView FindBlockView(Character c)
    {
        return _dict[c];
    }
	
    public void LoadLevel(MapSave save, bool replayMode)
    {
        _passMask.SetActive(false);
        _replayMode = replayMode;
        CharacterManager.Initilize(save);

        foreach (Transform child in _panel)
        {
            // Destroy takes effect at the end of the frame, so for that frame the old and new
            // blocks are both under the panel.
            Destroy(child.gameObject);
        }

        _uiStep.step = save.mergedStep;

        var count = CharacterManager.count;

        _dict.Clear();
        for (int i = 0; i < count; i++)
        {
            var character = CharacterManager.GetCharacter(i);

            var blockView = UAssets.LoadInstantiate<BlockView>("Assets/Prefabs/Block.prefab");

            if (!replayMode) {
                blockView.gameObject.AddComponent<BlockViewTouch>();
            }

            blockView.transform.SetParent(_panel, false);
            blockView.Bind(character);

            blockView.SetAvatarID(CharacterManager.Name2Index(character.id), 0);

            _dict.Add(character, blockView);
        }

        if (replayMode)
        {
            _replayModeUI.title = save.title;
            _replayModeUI.from = GameController.replayUserName;
        } else {
            
            _gameModeUI.title = save.title;
            _gameModeUI.isReplayVisible = save.hasReplay;
        }

        // Overrides the earlier hide, and reads GameController.currentSave rather than the save
        // passed in.
        _passMask.SetActive(GameController.currentSave.record.completed);
    }
}
