/*
 * Main play page: shows the current level in a GameBox, slides between levels and runs a tutorial
 * overlay. TransitToLevel makes a new box one width off to the side and tweens it to the centre
 * while the previous box slides the other way and is destroyed; Next and Pre do nothing while
 * either box has a Tween. When the tutorial is enabled it starts after the slide-in: the box
 * shrinks, a rect highlights king pieces and an arrow bounces. EndTutorial restores the box, and
 * tutorial steps then follow onTutorialStepUpdate.
 */
using System;
using UAnimation;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class PageMain : MonoBehaviour
{
    [SerializeField] private GameObject _bottom;
    [SerializeField] private Button _preButton;
    [SerializeField] private Button _nextButton;
    [SerializeField] private Button _shareButton;
    private GameBox gameBox;
    private GameBox preGameBox;

    public GameObject tutorialRoot;
    private GameObject _tutorialRect;
    public GameObject tutorialArrow;

    private void Awake()
    {
        // The handler reads step count, title and completion from GameController.currentSave at
        // click time, not when it is registered.
        _shareButton.onClick.AddListener(() =>
        {
            var step = GameController.currentSave.record.mergedStepCount;
            var levelTitle = GameController.currentSave.title;
            var levelCompleted = GameController.currentSave.record.completed;
            GetComponentInParent<ShareBehaviour>().ShareToAll(step, levelTitle, levelCompleted);
        });
        _shareButton.gameObject.SetActive(false);
    }

    public void OnShow()
    {
        if (GameController.isReplayMode)
        {
            GameController.LoadSave(GameController.currentSaveIndex);
        }
        // Unity's null check is false for a destroyed object, so this catches only an outgoing box
        // whose slide has not finished.
        if (preGameBox != null)
        {
            Destroy(preGameBox.gameObject);
        }
        TransitToLevel(GameController.currentSave, true);
        // After TransitToLevel, the bar is parked at the hidden height of -1200 and the share
        // button at zero scale. Without the tutorial, ShowUI restarts the bar's tween toward -825.
        _bottom.transform.localPosition = new Vector3(0, -1200, 0);
        _shareButton.transform.localScale = Vector3.zero;
        if (!shouldEnableTutorial)
        {
            ShowUI();
        }
    }

    private void OnLevelPass()
    {
        HideUI();
    }

    private void ShowShareButton()
    {
    }

    private void HideShareButton()
    {
    }

    private void ShowUI()
    {
        // Removing running tweens first keeps a pending show or hide from competing with the new
        // move.
        Tween.RemoveAllAnimations(_bottom);
        Tween.Make(_bottom).MoveTo(new Vector3(0, -825, 0)).Duration(1).Go();

        ShowShareButton();
    }

    private void HideUI()
    {
        Tween.RemoveAllAnimations(_bottom);
        Tween.Make(_bottom).MoveTo(new Vector3(0, -1200, 0)).Duration(0.5f).Go();

        HideShareButton();
    }

    public void OnHide()
    {
        TransitToLevel(null, false);
        HideUI();
    }

    public void Refresh()
    {
        // Reloads the box, recomputes the tutorial flag, starts the tutorial when enabled and then
        // tries to show an interstitial ad.
        gameBox.Refresh();

        GameController.isInTutorial = GameController.shouldEnableTutorial;
        StartTutorial();
        ADController.TryShowInterestitial();
    }

    /// <summary>
    /// A box counts as moving while it still carries a Tween component.
    /// </summary>
    private bool InAnimation
    {
        get
        {
            if (preGameBox != null && preGameBox.GetComponent<Tween>() != null)
            {
                return true;
            }
            if (gameBox != null && gameBox.GetComponent<Tween>() != null)
            {
                return true;
            }
            return false;
        }
    }

    public void Next()
    {
        if (InAnimation)
        {
            return;
        }
        // Forward places the new box at plus one width and sends the old one to minus one width.
        // With a width of 1080, the new box starts at x = 1080 and the old one leaves to -1080;
        // Pre mirrors this.
        TransitToLevel(GameController.NextSave(), true);
    }

    public void Pre()
    {
        if (InAnimation)
        {
            return;
        }
        TransitToLevel(GameController.PreSave(), false);
    }

    /// <summary>
    /// Instantiated once on first use and then reparented to whichever block view is highlighted.
    /// </summary>
    public GameObject tutorialRect
    {
        get
        {
            if (_tutorialRect == null)
            {
                _tutorialRect = UAssets.LoadInstantiate<GameObject>("Assets/Prefabs/TutorialRect.prefab");
            }
            return _tutorialRect;
        }
    }

    private bool shouldEnableTutorial
    {
        get { return GameController.shouldEnableTutorial; }
    }

    /// <summary>
    /// Restores full scale and the origin, hides the description and OK button but keeps
    /// tutorialRoot active so the arrow stays, then highlights the block for the current tutorial
    /// step.
    /// </summary>
    public void EndTutorial()
    {
        Tween.Make(gameBox.gameObject).ScaleTo(Vector3.one).MoveTo(Vector3.zero)
           .Go();

        tutorialRoot.transform.Find("des").gameObject.SetActive(false);
        tutorialRoot.transform.Find("ButtonOK").gameObject.SetActive(false);
        ShowUI();

        SetTutorialStep(GameController.tutorialStep);
    }

    /// <summary>
    /// Finds the piece at step.from, places the rect over its block view and starts the arrow at
    /// the block's local position, shifted right by half the block's width.
    /// </summary>
    private void SetTutorialStep(int stepIndex)
    {
        var step = TutorialData.steps[stepIndex];
        var character = CharacterManager.FindByPosition(step.from);
        var blockView = gameBox.FindBlockView(character);
        SetTutorialRectUnderView(blockView.transform);

        var rect = blockView.transform as RectTransform;
        var blockPosition = rect.localPosition;
        blockPosition.x += rect.rect.width / 2;
        StartArrowAnim(blockPosition, step.dir);
    }

    /// <summary>
    /// After reparenting, zeroing offsetMin and offsetMax puts the rect's edges exactly on its
    /// anchors inside the view.
    /// </summary>
    private void SetTutorialRectUnderView(Transform view)
    {
        tutorialRect.transform.SetParent(view.transform);
        tutorialRect.transform.localPosition = new Vector3(0, 0, 0);
        tutorialRect.transform.localScale = Vector3.one;

        (tutorialRect.transform as RectTransform).offsetMin = Vector2.zero;
        (tutorialRect.transform as RectTransform).offsetMax = Vector2.zero;
    }

    /// <summary>
    /// Paired with the removals in OnDisable, so re-enabling the page never adds a second handler.
    /// </summary>
    private void OnEnable()
    {
        GameController.onTutorialStepUpdate += OnTutorialStepUpdate;
        GameController.onLevelPass += OnLevelPass;
    }

    private void OnDisable()
    {
        GameController.onTutorialStepUpdate -= OnTutorialStepUpdate;
        GameController.onLevelPass -= OnLevelPass;
        // Disabling the page also saves the game.
        GameController.SaveGame();
    }

    private void OnTutorialStepUpdate(int step)
    {
        SetTutorialStep(step);
    }

    /// <summary>
    /// Each direction sets a 100-unit swing and a rotation measured from the Right case at 0
    /// degrees. Any other value leaves the swing at zero and the rotation unchanged.
    /// </summary>
    private void StartArrowAnim(Vector3 startPos, Direction dir)
    {
        var dirVec = new Vector3();
        if (dir == Direction.Down)
        {
            dirVec.y = -100;
            tutorialArrow.transform.localRotation = Quaternion.Euler(0, 0, -90);
        } else if (dir == Direction.Up)
        {
            dirVec.y = 100;
            tutorialArrow.transform.localRotation = Quaternion.Euler(0, 0, 90);
        } else if (dir == Direction.Left)
        {
            dirVec.x = -100;
            tutorialArrow.transform.localRotation = Quaternion.Euler(0, 0, 180);
        } else if (dir == Direction.Right)
        {
            dirVec.x = 100;
            tutorialArrow.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }

        Tween.RemoveAllAnimations(tutorialArrow);
        tutorialArrow.transform.localPosition = startPos;

        // moveBack starts as null so moveIn can refer to it. Each lambda starts the other from its
        // completion callback, so the bounce loops until the arrow's animations are removed, which
        // this method does first.
        Action moveBack = null;
        Action moveIn = () =>
        {
            Tween.Make(tutorialArrow).MoveTo(startPos + dirVec).Go(() => moveBack());
        };
        moveBack = () =>
        {
            Tween.Make(tutorialArrow).MoveTo(startPos).Go(moveIn);
        };
        moveIn();
    }

    /// <summary>
    /// Hides the bottom bar, shrinks the box to 0.7 and raises it by 200 over half a second, then
    /// shows the overlay. Because tutorialRect is a single object, with several kings it ends up
    /// under the last one found.
    /// </summary>
    private void StartTutorial()
    {
        if (!shouldEnableTutorial)
        {
            return;
        }

        HideUI();
        Tween.Make(gameBox.gameObject).ScaleTo(new Vector3(0.7f, 0.7f, 1)).MoveTo(new Vector3(0, 200, 0))
           .Duration(0.5f)
           .Go(() =>
            {
                tutorialRoot.SetActive(true);
                tutorialRoot.transform.Find("des").gameObject.SetActive(true);
                tutorialRoot.transform.Find("ButtonOK").gameObject.SetActive(true);
                for (var i = 0; i < CharacterManager.count; i++)
                {
                    var character = CharacterManager.GetCharacter(i);
                    if (!character.isKing)
                    {
                        continue;
                    }
                    var blockView = gameBox.FindBlockView(character);
                    SetTutorialRectUnderView(blockView.transform);
                }
                StartArrowAnim(new Vector3(0, -350, 0), Direction.Down);
            });
    }

    /// <summary>
    /// A null save only slides the current box out and disables both buttons, as OnHide uses it.
    /// </summary>
    private void TransitToLevel(MapSave save, bool forward)
    {
        GameController.isInTutorial = GameController.shouldEnableTutorial;
        tutorialRoot.SetActive(false);
        GameBox newGameBox = null;
        if (save != null)
        {
            // Completing the level at the unlock frontier opens the next one: unlockLevel 3 and
            // index 3 completed gives 4.
            if (save.record.completed)
            {
                if (GameController.unlockLevel == save.index)
                {
                    GameController.unlockLevel++;
                }
            }
            newGameBox = UAssets.LoadInstantiate<GameBox>("Assets/Prefabs/GameBox.prefab");
            newGameBox.replayMode = false;
            var parent = UISceneManager.current.FindUIByName("PageMain");
            newGameBox.transform.SetParent(parent.transform, false);
            newGameBox.transform.localScale = Vector3.one;

            newGameBox.LoadLevel(save, false);

            var newRtf = newGameBox.transform as RectTransform;
            // As the first sibling, the new box is drawn before, and so behind, the page's other
            // children.
            newRtf.SetAsFirstSibling();

            var v = newRtf.rect.width;
            if (!forward)
            {
                v = -v;
            }

            newRtf.localPosition = new Vector3(v, 0, 0);

            AudioController.Play("slide", 1f);
        }

        // slidingBox holds the outgoing box locally, so its destroy callback still targets it
        // after a later transit reassigns preGameBox.
        preGameBox = gameBox;
        gameBox = newGameBox;

        if (preGameBox != null)
        {
            var v = (preGameBox.transform as RectTransform).rect.width;
            if (!forward)
            {
                v = -v;
            }
            var slidingBox = preGameBox;
            Tween.Make(slidingBox.gameObject).MoveTo(new Vector3(-v, 0, 0)).Duration(1).Ease(Tween.EaseFunc.EaseOutQuad).Go(() =>
            {
                Destroy(slidingBox.gameObject);
            });
        }

        if (gameBox != null)
        {
            // The tutorial waits for the slide-in to end, while ShowUI starts at once.
            Tween.Make(gameBox.gameObject).MoveTo(new Vector3(0, 0, 0)).Duration(1).Ease(Tween.EaseFunc.EaseOutQuad).Go(() =>
            {
                StartTutorial();
            });
            ShowUI();
        }

        if (save == null)
        {
            _preButton.GetComponent<Button2S>().disable = true;
            _nextButton.GetComponent<Button2S>().disable = true;
        }
        else
        {
            _preButton.GetComponent<Button2S>().disable = save.index <= 0;
            // With 10 levels and index 4, Next stays disabled while unlockLevel is 4 and enables
            // once it reaches 5; it is always disabled on the last level.
            _nextButton.GetComponent<Button2S>().disable = (save.index >= MapSaveManager.count - 1) || (GameController.unlockLevel < save.index + 1);
        }
    }

    public void TryToRank()
    {
        // Ranking is scoped to the current level's id. Without a user name, PageInput is opened
        // first, and its SaveUserName then goes to PageRank.
        RankController.ID = GameController.currentSaveID;
        if (string.IsNullOrEmpty(GameController.userName))
        {
            UISceneManager.current.ToPageAdditive("PageInput");
        }
        else
        {
            UISceneManager.current.ToPage("PageRank");
        }
    }
}
