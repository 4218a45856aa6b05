/*
 * Asset type holding per-channel editor data (package name, icon, plugin objects and extra define
 * symbols), created from the Channel/Setting menu.
 */
using UnityEngine;

namespace CrossChannel
{
    /// <summary>
    /// 各渠道应在的编辑数据
    /// </summary>
    [CreateAssetMenu(menuName = "Channel/Setting")]
    public class ChannelEditorSetting : ScriptableObject
    {
        public string packagename;
        public Texture2D icon;
        public Object[] plugins = new Object[0];
        public string AppendDefineSymbols = string.Empty;
    }
}
