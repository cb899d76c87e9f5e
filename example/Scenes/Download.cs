using UnityEngine;

public static partial class SceneTable
{
    /// <summary>MainController.WaitDownLoad finds the downloader by name.</summary>
    static void BuildDownload()
    {
        new GameObject("AssetBundleDownloader").AddComponent<AssetBundleDownloader>();
    }
}
