// Stand-in for ShareSDK's Unity plugin (cn.sharesdk.unity3d); the SDK is not available here.
// It shares nothing: each request is logged to stderr and kept in ShareSDK.requests for tests.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        SinaWeibo,
        WeChat,
        WeChatMoments,
        Twitter,
        Facebook
    }

    public enum ContentType
    {
        Text,
        Image,
        WebPage
    }

    public class ShareContent
    {
        public string text;
        public string title;
        public string url;
        public string urlDescription;
        public string imagePath;
        public ContentType shareType;

        public void SetText(string value) { text = value; }
        public void SetTitle(string value) { title = value; }
        public void SetUrl(string value) { url = value; }
        public void SetUrlDescription(string value) { urlDescription = value; }
        public void SetImagePath(string value) { imagePath = value; }
        public void SetShareType(ContentType value) { shareType = value; }

        public override string ToString()
        {
            return "type=" + shareType + " title=" + title + " text=" + text + " url=" + url
                + " urlDescription=" + urlDescription + " image=" + imagePath;
        }
    }

    public class ShareSDK : MonoBehaviour
    {
        public class Request
        {
            public string method;
            public PlatformType platform;
            public ShareContent content;
        }

        // Every request made to this component, in order.
        [NonSerialized] public List<Request> requests = new List<Request>();

        void Keep(string method, PlatformType platform, ShareContent content)
        {
            requests.Add(new Request { method = method, platform = platform, content = content });
            Debug.Log("ShareSDK." + method + "(" + platform + "): " + content);
        }

        public void ShareContent(PlatformType platform, ShareContent content)
        {
            Keep("ShareContent", platform, content);
        }

        public void ShowShareContentEditor(PlatformType platform, ShareContent content)
        {
            Keep("ShowShareContentEditor", platform, content);
        }
    }
}
