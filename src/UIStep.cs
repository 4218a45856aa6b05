/*
 * Shows the current move count as the localized "step" label plus the number, and keeps it updated
 * through GameController.onStepUpdate.
 */
using UnityEngine;
using ULocalization;
using UnityEngine.UI;

public class UIStep : MonoBehaviour
{
    private void OnStepUpdate(int step)
    {
        this.step = step;
    }

    void OnEnable()
    {
        step = GameController.currentStep;
        // Subscribing in OnEnable and unsubscribing in OnDisable means only enabled instances
        // receive step events.
        GameController.onStepUpdate += OnStepUpdate;
    }

    void OnDisable()
    {
        GameController.onStepUpdate -= OnStepUpdate;
    }

    public int step
    {
        set { GetComponent<Text>().text = Localize.GetValue("step") + ":" + value; }
    }
}
