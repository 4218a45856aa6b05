/// <summary>
/// Static API with the same members as iRateiOS, but prompting does nothing, the check always
/// returns false, and every setter discards its value.
/// </summary>
public class iRate
{
  public static void PromptForRating()
  {
  }

  public static bool shouldPromptForRating
  {
    get { return false; }
  }

  /*******************************
   * Get/Sets
   *******************************/
  public static int daysUntilPrompt
  {
    set { }
  }

  public static int usesUntilPrompt
  {
    set { }
  }

  public static string rateUrl
  {
    set { }
  }

  public static bool promptAtLaunch
  {
    set { }
  }
}
