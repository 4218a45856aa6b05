/*
 * Makes the attached Button call InviteFriends on the nearest ShareBehaviour above it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuInviteButton : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            GetComponentInParent<ShareBehaviour>().InviteFriends();
        });
    }
}
