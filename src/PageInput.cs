/*
 * Checks a typed user name for flagged words. On a match it shows the first offending word in a
 * dialog; otherwise it stores the name and goes from the input page to the rank page.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PageInput : MonoBehaviour
{
    [SerializeField] private InputField _input;

    public void SaveUserName()
    {
        var illegalWords = IllegalWordDetection.DetectIllegalWords(_input.text);
        if (illegalWords.Count > 0)
        {
            var pair = illegalWords.First();
            // Each detection pair is read as a start index (Key) and a length (Value) into the
            // input text.
            var word = _input.text.Substring(pair.Key, pair.Value);
            PageDialog.Show(string.Format("存在敏感词:{0},请重新输入", word));
            return;
        }
        Debug.Log("Check name passed");

        GameController.userName = _input.text;
        // A name that is empty or whitespace only is replaced with a fixed default name.
        if (string.IsNullOrEmpty(GameController.userName.Trim()))
        {
            GameController.userName = "无名";
        }
        UISceneManager.current.Back();
        UISceneManager.current.ToPage("PageRank");
    }
}
