/*
 * ObjectTypeAttribute records the type a field must refer to and whether scene objects are
 * allowed. ObjectLightRef keeps only a GUID and an optional scene object reference, and resolves
 * the GUID to a path through AssetGuidCache on every read.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 目标类型约束
/// </summary>
public class ObjectTypeAttribute: System.Attribute {
    Type _type;
    bool _includeSceneObject = true;
    public ObjectTypeAttribute(Type type, bool includeSceneObject = true) {
        _type = type;
        _includeSceneObject = includeSceneObject;
    }

    public bool includeSceneObject {
        get {
            return _includeSceneObject;
        }
    }

    public Type type {
        get {
            return _type;
        }
    }
}

/// <summary>
/// 这个数据结构主要是为了避免启动时加载过多asset浪费内存
/// 该结构仅保存Guid, 真正的Asset对象由特定API在进行访问的时候
/// 动态加载
/// </summary>
[System.Serializable]
public class ObjectLightRef {
    [SerializeField] string _guid;
    [SerializeField] UnityEngine.Object _sceneObject;

    public UnityEngine.Object sceneObject {
        get {
            return _sceneObject;
        }
    }

    public string fileNameWithoutExtension {
        get {
            return Path.GetFileNameWithoutExtension(assetPath);
        }
    }

    /// <summary>
    /// Each read is a lookup in the static cache. An unknown GUID gives an empty path and therefore
    /// an empty file name.
    /// </summary>
    public string assetPath {
        get {
            return AssetGuidCache.GuidToPath(_guid);
        }
    }

    public bool isSceneObject {
        get {
            return _sceneObject != null;
        }
    }
}
