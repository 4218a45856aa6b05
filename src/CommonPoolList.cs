/*
 * Connects a UIHorizontalOrVerticalDynamicList to a GameObject pool. When the list asks for a row,
 * the code takes an object from the pool, activates it and lets the caller fill it from that row's
 * data. Rows the list releases are deactivated and returned to the pool. Setup must run before
 * UpdateDatas, because Setup installs the callbacks and the first data set.
 */
using System.Collections.Generic;
using UnityEngine;
using CynoVik;

public class CommonPoolList : MonoBehaviour
{
    private UIHorizontalOrVerticalDynamicList _dynamicList;

    public UIHorizontalOrVerticalDynamicList dynamicList
    {
        get
        {
            if (_dynamicList == null)
            {
                _dynamicList = GetComponent<UIHorizontalOrVerticalDynamicList>();
            }

            return _dynamicList;
        }
    }

    private Pool<GameObject> _pool = new Pool<GameObject>();

    public class Config {
        public System.Func<GameObject> onNew;
        public List<object> data;
        public System.Action<GameObject, object> onRefresh;
        public int minItemSize;
    }

    public void Setup(Config cfg)
    {
        _pool.onRequestNewElement = cfg.onNew;
        _pool.onElementAllocate = obj =>
        {
            obj.gameObject.SetActive(true);
        };
        _pool.onElementRecycled = obj =>
        {
            obj.gameObject.SetActive(false);
        };

        dynamicList.onRequestItem = (data, i) => {
            var obj = _pool.allocate();
            cfg.onRefresh(obj, data);
            return obj.transform as RectTransform;
        };
        dynamicList.onReleaseItem = obj=> {
            _pool.Recycle(obj.gameObject);
        };
        // cfg.data is copied into an array, and items are matched with ==.
        dynamicList.Setup(cfg.data.ToArray(), cfg.minItemSize, (arg1, arg2)=>arg1 == arg2);
    }

    public void UpdateDatas(object[] datas)
    {
        dynamicList.UpdateDatas(datas);
    }
}
