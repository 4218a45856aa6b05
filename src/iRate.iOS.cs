/*
 * Static wrapper that forwards each call to a native function bound through
 * DllImport("__Internal"), the form Unity uses for code statically linked into the app, as on iOS.
 * Its members have the same names as iRate's, so callers can swap one class for the other. Setters
 * are write-only and pass their value straight to native code.
 */
using System.Runtime.InteropServices;

public class iRateiOS
{

  /*******************************
   * Prompt
   *******************************/
  [DllImport("__Internal")]
  private static extern void unity_iRate_promptForRating();

  public static void PromptForRating()
  {
    unity_iRate_promptForRating();
  }

  /*******************************
   * Checks
   *******************************/
  [DllImport("__Internal")]
  private static extern bool unity_iRate_shouldPromptForRating();

  public static bool shouldPromptForRating
  {
    // Asks native code on every read; nothing is cached on the C# side.
    get { return unity_iRate_shouldPromptForRating(); }
  }

  /*******************************
   * Get/Sets
   *******************************/
  [DllImport("__Internal")]
  private static extern void unity_iRate_setDaysUntilPrompt(int daysUntilPromomt);

  public static int daysUntilPrompt
  {
    set { unity_iRate_setDaysUntilPrompt(value); }
  }

  [DllImport("__Internal")]
  private static extern void unity_iRate_setUsesUntilPrompt(int usesUntilPromot);

  public static int usesUntilPrompt
  {
    set { unity_iRate_setUsesUntilPrompt(value); }
  }

  [DllImport("__Internal")]
  private static extern void unity_iRate_setRateUrl(string url);

  public static string rateUrl
  {
    set { unity_iRate_setRateUrl(value); }
  }

  [DllImport("__Internal")]
  private static extern void unity_iRate_setPromptAtLaunch(bool value);

  public static bool promptAtLaunch
  {
    set { unity_iRate_setPromptAtLaunch(value); }
  }
}
