/*
 * Destroys the GameObject of a UIAssembly when a chosen UI event fires, so content loaded for a
 * page can be dropped. Awake subscribes to the assembly's hide-end event, and also to its popup
 * event when the assembly is a UIPage. Each handler compares the serialized strategy with its own
 * case before destroying. With Never, neither handler destroys anything.
 */
using UnityEngine;

namespace CynoVik
{
    /// <summary>
    /// 动态加载页面组件时负责卸载资源的组件
    /// </summary>
    [RequireComponent(typeof(UIAssembly))]
    public class UnloadStrategy : MonoBehaviour
    {
        public enum Strategy
        {
            Never,
            WhenHide,
            WhenPop,
        }

        [SerializeField]
        private Strategy _strategy;

        public Strategy stragegy
        {
            get { return _strategy; }
        }

        void Awake()
        {
            var assembly = GetComponent<UIAssembly>();
            // Only pages are subscribed to OnPopup, so on any other assembly WhenPop never leads
            // to destruction.
            if (assembly is UIPage)
            {
                assembly.EnsureUIEvent(UIAssembly.UIEventType.OnPopup).AddListener(OnPopup);
            }
            assembly.EnsureUIEvent(UIAssembly.UIEventType.OnHideEnd).AddListener(OnHideEnd);
        }
        /// <summary>
        /// Removes the listeners that Awake added, using the same UIPage test so the two sets
        /// match.
        /// </summary>
        void OnDestroy()
        {
            var assembly = GetComponent<UIAssembly>();
            if (assembly is UIPage)
            {
                assembly.EnsureUIEvent(UIAssembly.UIEventType.OnPopup).RemoveListener(OnPopup);
            }
            assembly.EnsureUIEvent(UIAssembly.UIEventType.OnHideEnd).RemoveListener(OnHideEnd);
        }

        void OnPopup()
        {
            if (stragegy == Strategy.WhenPop)
            {
                Destroy(this.gameObject);
            }
        }
        void OnHideEnd()
        {
            if (stragegy == Strategy.WhenHide)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
