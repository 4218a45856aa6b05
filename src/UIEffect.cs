/*
 * Adds grey and glow effects to a UI Graphic in two ways. The mesh pass writes the glow strength
 * into every vertex, and the material pass swaps in a material with shader keywords enabled. The
 * flags come from this component, or from an enabled UIEffectGroup on this object or an ancestor
 * when one is found. Materials are shared through a static cache keyed by base material and
 * keywords.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[DisallowMultipleComponent]
public class UIEffect : BaseMeshEffect ,IMaterialModifier
{
    [SerializeField]
    private bool _enableGrey;

    [SerializeField]
    private bool _enableGlow;

    private UIEffectGroup _effectGroup;

    private bool _enabled;

    [SerializeField]
    private float _glow = 1.5f;

    /// <summary>
    /// Starts true so that the first read of effectGroup runs the lookup. Parent changes and
    /// SetDirty set it to true again.
    /// </summary>
    private bool _isEffectGroupDirty = true;

    public bool enableGrey
    {
        get { return _enableGrey; }
        set
        {
            if (_enableGrey == value)
            {
                return;
            }
            _enableGrey = value;
            GetComponent<Graphic>().SetMaterialDirty();
        }
    }

    public bool enableGlow
    {
        get { return _enableGlow; }
        set
        {
            if (_enableGlow == value)
            {
                return;
            }
            _enableGlow = value;
            // Glow needs both passes: the material gains or loses its keyword, and ModifyMesh
            // rewrites the vertices.
            GetComponent<Graphic>().SetMaterialDirty();
            GetComponent<Graphic>().SetVerticesDirty();
        }
    }

    public float glow
    {
        get { return _glow; }
        set
        {
            if (_glow == value)
            {
                return;
            }
            _glow = value;
            GetComponent<Graphic>().SetVerticesDirty();
        }
    }

    public bool drivenByGroup
    {
        // A group counts only when one is found and it is enabled. Otherwise GetModifiedMaterial
        // uses this component's own flags.
        get { return effectGroup != null && effectGroup.enabled; }
    }

    private UIEffectGroup effectGroup
    {
        get
        {
            if (_isEffectGroupDirty)
            {
                UpdateParentGroup();
            }
            return _effectGroup;
        }
    }

    private void UpdateParentGroup()
    {
        if (!_isEffectGroupDirty) return;

        // A group on this same object takes precedence over any group found among the ancestors.
        var group = GetComponent<UIEffectGroup>();
        if (group)
        {
            _effectGroup = group;
        }
        else
        {
            _effectGroup = GetComponentInParent<UIEffectGroup>();
        }
        _isEffectGroupDirty = true;
    }

    private void OnTransformParentChanged()
    {
        _isEffectGroupDirty = true;
    }

    /// <summary>
    /// Shared by every UIEffect, so Graphics with the same base material and flags use one material
    /// instance.
    /// </summary>
    private static Dictionary<string, Material> _cachedMaterials = new Dictionary<string, Material>();

    public Material FindMaterial(List<string> keywords, Material baseMaterial)
    {
        // When no effect is requested, the base material is returned unchanged and nothing is
        // cached.
        if (keywords.Count == 0)
        {
            return baseMaterial;
        }
        StringBuilder sb = new StringBuilder();
        // The key is the base material's instance ID followed by each keyword, each with a
        // trailing colon. For example, ID 512 with glow and grey gives "512:UI_GLOW:UI_GREY:".
        sb.Append(baseMaterial.GetInstanceID()); sb.Append(":");
        for (int i = 0; i < keywords.Count; ++i)
        {
            sb.Append(keywords[i]);
            sb.Append(":");
        }
        string key = sb.ToString();
        if (_cachedMaterials.ContainsKey(key))
        {
            return _cachedMaterials[key];
        }
        else
        {
            Material material = new Material(baseMaterial);
            material.shader = Shader.Find("UI/Default-Advanced");
            for (int i = 0; i < keywords.Count; ++i)
            {
                material.EnableKeyword(keywords[i]);
            }
            _cachedMaterials.Add(key, material);
            return material;
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            UIVertex vertex;

            vertex = new UIVertex();
            vh.PopulateUIVertex(ref vertex, i);
            // The glow strength reaches the shader through the vertex normal. A glow of 1.5 gives
            // (1.5, 1.5, 1.5) on every vertex.
            vertex.normal = new Vector3(glow, glow, glow);
            vh.SetUIVertex(vertex, i);
        }
    }

    public Material GetModifiedMaterial(Material baseMaterial)
    {
        List<string> keywords = new List<string>();
        // While this component is disabled the list stays empty, so the base material comes back.
        if (_enabled)
        {
            if (drivenByGroup ? effectGroup.enableGlow : enableGlow)
            {
                keywords.Add("UI_GLOW");
            }
            if (drivenByGroup ? effectGroup.enableGrey : enableGrey)
            {
                keywords.Add("UI_GREY");
            }
        }
        return FindMaterial(keywords, baseMaterial);
    }

    private void OnEnable()
    {
        _enabled = true;
        // Marking the material dirty makes the Graphic ask GetModifiedMaterial again with the new
        // _enabled value.
        GetComponent<Graphic>().SetMaterialDirty();
    }

    private void OnDisable()
    {
        _enabled = false;
        GetComponent<Graphic>().SetMaterialDirty();
    }

    public void SetDirty()
    {
        this._isEffectGroupDirty = true;
        GetComponent<Graphic>().SetMaterialDirty();
        GetComponent<Graphic>().SetVerticesDirty();
    }
}
