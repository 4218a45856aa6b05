/*
 * Write-only disable switch: it swaps between the two sprites and sets the Button's interactable
 * to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class Button2S : MonoBehaviour {
    public Sprite sprite_normal;
    public Sprite sprite_disable;

    public bool disable {
        set {
            this.GetComponent<Image>().sprite = value ? sprite_disable : sprite_normal;
            this.GetComponent<Button>().interactable = !value;
        }
    }
}
