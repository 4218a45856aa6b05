/*
 * Wraps Unity's Social API so callers can show leaderboards or post a score without first checking
 * sign-in. Both methods authenticate the local user when needed.
 */
using System;
using UnityEngine;

public class SocialExt
{
    public static void AuthenticateToLeaderboard()
    {
        if (!Social.localUser.authenticated)
        {
            // If sign-in fails, nothing is shown and no error is raised.
            Social.localUser.Authenticate( ( success) =>
            {
                if (success)
                {
                    Social.ShowLeaderboardUI();
                }
            } );
        }
        else
        {
            Social.ShowLeaderboardUI();
        }
    }

    public static void AuthenticatePostScore(long score, string boardID, bool showLeaderBoard = false, System.Action<bool> onDone = null)
    {
        // Kept as a delegate so the same post runs either right away or inside the sign-in
        // callback.
        Action actionPostScore = () =>
        {
            Social.ReportScore(score, boardID, (result) =>
            {
                Debug.Log("ReportScore:" + result);
                if (showLeaderBoard)
                {
                    Social.ShowLeaderboardUI();
                }
                if (onDone != null)
                {
                    onDone(result);
                }
            });
        };

        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate( (success) =>
            {
                if (success)
                {
                    actionPostScore();
                }
                else
                {
                    if (onDone != null)
                    {
                        onDone(false);
                    }
                }
            } );
            return;
        }

        actionPostScore();
    }
}
