/*
 * Gives static access to the selected channel name, which is stored in a ChannelSettings asset
 * loaded from Resources on first use and then cached.
 */
using UnityEngine;

namespace CrossChannel
{
    /// <summary>
    /// 当前选中的设置
    /// </summary>
    [CreateAssetMenu(menuName = "Channel/ChannelSettings")]
    public class ChannelSettings : ScriptableObject
    {
        [SerializeField]
        string _channelName;
        static ChannelSettings _instance;
        public static string channelName
        {
            get { return Instance._channelName; }
            set { Instance._channelName = value; }
        }
        public static ChannelSettings Instance
        {
            get
            {
                if (_instance != null) return _instance;
                // Needs an asset named "group" in a Resources folder; without one, Instance stays
                // null, the load is retried on each access, and channelName throws.
                _instance = Resources.Load<ChannelSettings>("group");
                return _instance;
            }
        }
    }
}
