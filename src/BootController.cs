using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes go through here.
/// </summary>
public static class BootController
{
    /// <summary>
    /// Loads the named scene; the engine swaps it in at the end of the frame.
    /// </summary>
    public static void SwitchScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
