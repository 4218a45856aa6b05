/*
 * Keeps an ordered stack of page URLs for one group of a scene, each with a visible flag, and
 * turns navigation into Show and Hide calls on the scene's pages. ToPage and ToPageAsync push a
 * page according to a page mode, Back and BackUntil pop back down, and Hide and Show hide every
 * stacked page or show again those flagged visible. Pages are looked up or created through the
 * scene by URL. Each push, each Back and each successful BackUntil reports the previous and the
 * new URL to the scene's onPageTransition.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIPageGroup
{
    private List<UIPageMeta> _pageStack = new List<UIPageMeta>();
    private UIScene _scene;

    private int _index;

    public UIPageGroup(UIScene uiScene, int index)
    {
        _scene = uiScene;
        _index = index;
    }

    /// <summary>
    /// Copies the given list, so later changes to the caller's list and to this stack stay
    /// separate.
    /// </summary>
    public UIPageGroup(UIScene uiScene, int index, List<UIPageMeta> initPageStack)
    {
        _scene = uiScene;
        _index = index;
        _pageStack = new List<UIPageMeta>(initPageStack);
    }

    public bool debugOn { get; set; }

    public int index { get { return _index; } }

    private void LogFormat(string log, params object[] ps)
    {
        var pre = string.Format("[UIPageGroup-{0}] ", index);
        Debug.LogFormat(pre + log, ps);
    }

    /// <summary>
    /// Hides the top page and clears its visible flag but leaves it on the stack; returns false
    /// when the stack is empty or the scene has no page for the top URL.
    /// </summary>
    private bool HideCurrentPage()
    {
        var hasCurrent = false;
        if (currentPage != null)
        {
            currentPage.Hide();
            hasCurrent = true;
            //make invisible
            var item = _pageStack[_pageStack.Count - 1];
            item.visible = false;
            _pageStack[_pageStack.Count - 1] = item;
        }
        return hasCurrent;
    }

    /// <summary>
    /// Single hides the current page but keeps it on the stack for Back, Replace hides and removes
    /// it, and Additive leaves it shown underneath. The previous URL is read before the stack
    /// changes, so the transition reports the page that was left.
    /// </summary>
    private void Push(string pageURL, UIScene.PageMode mode)
    {
        var preName = currentPageURL;
        switch (mode)
        {
            case UIScene.PageMode.Single:
                HideCurrentPage();
                break;
            case UIScene.PageMode.Replace:
                if (HideCurrentPage())
                {
                    Pop();
                }
                break;
            case UIScene.PageMode.Additive:
                break;
        }

        _pageStack.Add(new UIPageMeta() { pageUrl = pageURL, visible = true });
        if (_scene.onPageTransition != null)
        {
            _scene.onPageTransition(preName, pageURL);
        }
        if (debugOn)
        {
            preName = preName == null ? "Empty" : preName;
            LogFormat("{0} ==> {1} ,mode = {2} ", preName, pageURL, mode);
        }
    }

    /// <summary>
    /// The page is ensured before the push, so the pushed URL has a page to show.
    /// </summary>
    public void ToPage(string pageURL, UIScene.PageMode mode)
    {
        var target = _scene.EnsurePage(pageURL);
        Push(pageURL, mode);
        target.Show();
    }

    /// <summary>
    /// The stack changes only when loading completes, so until then currentPageURL still reports
    /// the old page.
    /// </summary>
    internal AsyncAction ToPageAsync(string pageURL, UIScene.PageMode mode)
    {
        var asyncAction = _scene.LoadPageAsync(pageURL);
        asyncAction.OnCompleted(() =>
        {
            Push(pageURL, mode);
            var ui = asyncAction.value as UIPage;
            ui.Show();
        });
        return asyncAction;
    }

    //pop but do not hide
    private string Pop()
    {
        // Callers check that the stack is not empty before calling this.
        var preURL = currentPageURL;
        var prePage = _scene.GetPage(preURL);
        _pageStack.RemoveAt(_pageStack.Count - 1);
        return preURL;
    }

    public UIPage currentPage
    {
        get
        {
            var cpurl = currentPageURL;
            if (cpurl == null) return null;
            return _scene.GetPage(cpurl);
        }
    }

    public string currentPageURL
    {
        get
        {
            if (_pageStack.Count == 0)
            {
                return null;
            }
            return _pageStack[_pageStack.Count - 1].pageUrl;
        }
    }

    /// <summary>
    /// Example: stack A, B becomes A, B is hidden, A is shown and the result is true; with A alone
    /// the stack empties, A is hidden and the result is false. The revealed page is flagged visible
    /// again because a Single push had cleared its flag.
    /// </summary>
    public bool Back()
    {
        if (isEmpty)
        {
            if (debugOn)
            {
                Debug.LogWarning("[UIPageGroup] PageGroup is Empty");
            }
            return false;
        }
        string preURL = currentPageURL;
        var current = _scene.GetPage(preURL);
        Pop();
        string curURL = null;
        string targetUrl = currentPageURL;

        if (!isEmpty)
        {
            var item = _pageStack[_pageStack.Count - 1];
            item.visible = true;
            _pageStack[_pageStack.Count - 1] = item;
            curURL = currentPageURL;
        }
        if (current != null)
        {
            current.Hide();//as this code revoked after call pop
        }
        if (targetUrl != null)
        {
            _scene.EnsurePage(targetUrl).Show();
        }
        if (_scene.onPageTransition != null)
        {
            _scene.onPageTransition(preURL, targetUrl);
        }

        if (debugOn)
        {
            curURL = curURL == null ? "Empty" : curURL;
            LogFormat("{0} ==> {1}", preURL, curURL);
        }
        return !isEmpty;
    }

    /// <summary>
    /// Returns true at once, with no transition, when the target is already on top. Otherwise it
    /// hides and pops one page at a time; example: A, B, C back to A hides C and B, then shows A.
    /// If the target is never found the stack ends empty with every page hidden, no transition
    /// fires and the result is false.
    /// </summary>
    public bool BackUntil(string pageName)
    {
        if (isEmpty)
        {
            if (debugOn)
            {
                Debug.LogWarning("[UIPageGroup] PageGroup is Empty");
            }
            return false;
        }
        if (pageName == currentPageURL)
        {
            return true;
        }
        if (debugOn)
        {
            LogFormat("BackUntil ==> {0}", pageName);
        }
        string fromURL = currentPageURL;
        while (!isEmpty)
        {
            string preName = currentPageURL;
            var current = _scene.GetPage(preName);
            if (current != null)
            {
                current.Hide();
            }
            Pop();
            if (pageName == currentPageURL)
            {
                var item = _pageStack[_pageStack.Count - 1];
                item.visible = true;
                _pageStack[_pageStack.Count - 1] = item;
                _scene.EnsurePage(currentPageURL).Show();
                if (_scene.onPageTransition != null)
                {
                    _scene.onPageTransition(fromURL, pageName);
                }
                return true;
            }
        }
        return false;
    }

    public bool isEmpty { get { return _pageStack.Count == 0; } }

    /// <summary>
    /// Leaves the stack and its visible flags unchanged, so Show can later bring back exactly the
    /// pages that were visible.
    /// </summary>
    public void Hide()
    {
        for (int i = _pageStack.Count - 1; i >= 0; i--)
        {
            var page = _scene.GetPage(_pageStack[i].pageUrl);
            if (page != null)
            {
                page.Hide();
            }
        }
    }

    /// <summary>
    /// Missing pages are created through EnsurePage; pages whose flag was cleared by a Single push
    /// stay hidden.
    /// </summary>
    public void Show()
    {
        for (int i = 0; i < _pageStack.Count; i++)
        {
            var item = _pageStack[i];
            if (item.visible)
            {
                var page = _scene.EnsurePage(item.pageUrl);
                page.Show();
            }
        }
    }

    /// <summary>
    /// Negative indexes count from the top, so -1 is the current page; values out of range throw
    /// from the list.
    /// </summary>
    public string GetPageName(int index)
    {
        if (index < 0)
        {
            index = _pageStack.Count + index;
        }
        return _pageStack[index].pageUrl;
    }

    /// <summary>
    /// Returns -1 when the page is absent; this search runs from the bottom of the stack, and
    /// LastIndexOfPage runs from the top.
    /// </summary>
    public int IndexOfPage(string pageName)
    {
        for (int i = 0; i < Count; i++)
        {
            if (_pageStack[i].pageUrl == pageName)
            {
                return i;
            }
        }
        return -1;
    }

    public int LastIndexOfPage(string pageName)
    {
        for (int i = Count - 1; i >= 0; i--)
        {
            if (_pageStack[i].pageUrl == pageName)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Removes every entry with this URL, not only the top one, and fires no transition; the page
    /// beneath is not shown again.
    /// </summary>
    public void RemovePage(string pageName)
    {
        var page = _scene.GetPage(pageName);
        if (page != null)
        {
            page.Hide();
        }
        for (int i = _pageStack.Count - 1; i >= 0; i--)
        {
            if (_pageStack[i].pageUrl == pageName)
            {
                _pageStack.RemoveAt(i);
            }
        }
    }

    public int Count { get { return _pageStack.Count; } }

    /// <summary>
    /// A shallow copy that can be passed to the constructor taking an initial stack.
    /// </summary>
    public List<UIPageMeta> ClonePageStack()
    {
        return new List<UIPageMeta>(_pageStack);
    }

    /// <summary>
    /// Example output: [UIPageGroup - 0] A,B.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.AppendFormat("[UIPageGroup - {0}] ", index);
        for (int i = 0; i < _pageStack.Count; i++)
        {
            sb.Append(_pageStack[i].pageUrl);
            if (i < _pageStack.Count - 1)
            {
                sb.Append(",");
            }
        }
        return sb.ToString();
    }
}
