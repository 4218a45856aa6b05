/*
 * Turns a Button into an on/off switch: each click flips isOn. The isOn setter does all the
 * visible work: it moves the _toggle knob to the onPosition or offPosition anchor, sets the
 * background Image color, shows the matching text and invokes onAction or offAction. Start forces
 * the on state only if isOn was not assigned before it.
 */
using UnityEngine;
using UnityEngine.UI;
using UAnimation;
using UnityEngine.Events;

public class ToggleButton : MonoBehaviour
{
    [SerializeField]
    private Image _toggle;

    [SerializeField]
    private Text _onText;

    [SerializeField]
    private Text _offText;

    [SerializeField]
    private RectTransform onPosition;
    [SerializeField]
    private RectTransform offPosition;

    [SerializeField]
    private Color _onColor;
    [SerializeField]
    private Color _offColor;

    public UnityEvent onAction;
    public UnityEvent offAction;

    // Use this for initialization
    void Start ()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            isOn = !isOn;
        });
        // If a caller set isOn before Start, _initilized is already true and that state is kept;
        // otherwise this first assignment applies the on visuals and fires onAction.
        if (!_initilized)
        {
            isOn = true;
            _initilized = true;
        }
    }

    private bool _initilized = false;
    private bool _isOn = true;

    public bool isOn
    {
        get { return _isOn; }
        set
        {
            // Equal values are skipped only after the first assignment, so the first set always
            // applies its visuals and event, even for the default true.
            if (_isOn == value && _initilized)
            {
                return;
            }
            _initilized = true;
            _isOn = value;

            var tfPos = value ? onPosition.anchoredPosition : offPosition.anchoredPosition;
            var bgColor = value ? _onColor : _offColor;
            // On an active object the change animates over 0.2 seconds; otherwise position and
            // color are set at once.
            if (gameObject.activeInHierarchy)
            {
                //animation play
                Tween.Make(_toggle.gameObject, true).Duration(0.2f).AnchorTo(tfPos).Go();
                Tween.Make(gameObject).GraphicColorTo(bgColor).Duration(0.2f).Go();
            }
            else
            {
                _toggle.rectTransform.anchoredPosition = tfPos;
                gameObject.GetComponent<Image>().color = bgColor;
            }
            _onText.gameObject.SetActive(value);
            _offText.gameObject.SetActive(!value);
            if (value)
            {
                onAction.Invoke();
            }
            else
            {
                offAction.Invoke();
            }
        }
    }
}
