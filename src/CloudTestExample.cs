/*
 * Demo component: on start it waits for a ranking fetch and logs each entry, and its button posts
 * the number typed into the input field as a score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CloudTestExample : MonoBehaviour
{
    public Button button;
    public InputField input;

    void Awake()
    {
        button.onClick.AddListener(() =>
        {
            var req = CloudSocial.PostScore("A_1_CW_1000", "u0", "testname", int.Parse(input.text));
            // Subscribing after PostScore returns still catches completion, because the coroutine
            // yields on the download before anything calls Complete.
            req.onCompleted += () =>
            {
                Debug.Log("Complete post");
            };
        });
    }

    IEnumerator Start()
    {
        var req = CloudSocial.RequestRank("A_1_CW_1000");
        yield return req;
        if (!req.success)
        {
            yield break;
        }
        for (var i = 0; i < req.items.Count; i++)
        {
            Debug.Log(req.items[i].ToString());
        }
    }

    void Update()
    {

    }
}
