using UnityEngine;

/// <summary>
/// 再起動の窓口。
/// RestartMain drops the player's session, shows the Restart scene and runs the login again
/// with the server list read at first boot.
/// </summary>
public class StartMain : MonoBehaviour
{
    public void RestartMain()
    {
        MainController.Instance.GotoStart();
        MainController.Instance.Restart();
    }
}
