/*
 * Toggles GameController.isMusicOn on click and mirrors the flag by showing the forbidden overlay
 * and setting the source volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicButton : MonoBehaviour
{
    [SerializeField] private Image _forbidden;
    [SerializeField] private AudioSource _source;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            GameController.isMusicOn = !GameController.isMusicOn;
            isOn = GameController.isMusicOn;
        });
        isOn = GameController.isMusicOn;
    }

    private bool isOn
    {
        set
        {
            _forbidden.gameObject.SetActive(!value);
            // Muting sets the volume to 0 instead of stopping the source; on means a volume of
            // 0.5.
            _source.volume = value ? 0.5f : 0;
        }
    }
}
