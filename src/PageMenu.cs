/*
 * Menu page: plays the open_page sound on show and hide and shows only the exit button, keeping
 * invite and no-ad hidden. It also offers rating through the store link, quitting, and opening the
 * rank page.
 */
using UAnimation;
using UnityEngine;
using UnityEngine.UI;

public class PageMenu : MonoBehaviour
{
    public Button exitButton;
    public Button inviteFriendButton;
    public Button noADButton;

    private void Awake()
    {
        GetComponent<UIPage>().onShow.AddListener(() =>
            {
                AudioController.Play("open_page", 1f);
            });
        GetComponent<UIPage>().onHide.AddListener(() =>
            {
                AudioController.Play("open_page", 1f);
            });
        exitButton.gameObject.SetActive(true);
        inviteFriendButton.gameObject.SetActive(false);
        noADButton.gameObject.SetActive(false);
        noADButton.onClick.AddListener(() =>
        {
        });
    }

    public void ClearAnimations()
    {
        Tween.RemoveAllAnimations(gameObject);
    }

    public void Rate()
    {
        // The market scheme with the app's own identifier opens its store listing on Android.
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public void Exit()
    {
        // Quit has no effect in the editor.
        Application.Quit();
    }

    public void TryToRank()
    {
        // The ID is cleared here, while PageMain sets it to a level id, and PageRank is opened
        // over the menu rather than replacing it.
        RankController.ID = null;
        if (string.IsNullOrEmpty(GameController.userName))
        {
            UISceneManager.current.ToPageAdditive("PageInput");
        }
        else
        {
            UISceneManager.current.ToPageAdditive("PageRank");
        }
    }
}
