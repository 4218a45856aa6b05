/*
 * Simple message dialog: Show fills the text of the page named PageDialog and opens it over the
 * current page, and OK leaves it with Back.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageDialog : MonoBehaviour
{
    public Text text;
    public Button btnOK;

    private void Awake()
    {
        btnOK.onClick.AddListener(() =>
        {
            UISceneManager.current.Back();
        });
    }

    public static void Show(string txt)
    {
        var comp = UISceneManager.current.FindUIByName("PageDialog").GetComponent<PageDialog>();
        comp.text.text = txt;
        UISceneManager.current.ToPageAdditive("PageDialog");
    }
}
