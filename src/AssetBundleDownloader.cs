/*
 * Builds the asset-pack base URL from the server info and build version, then reads the server's
 * list of packs. Each pack path is sorted into a sound, sprite or avatar-parts list. Packs whose
 * stored hash or cached version does not match are downloaded, and the Loading view counts them.
 * Afterwards the sound list and URL are handed to Sound. The sprites and avatar-part renderers are
 * then loaded from the packs and handed to their managers. The three loaders read the fields that
 * AssetsDownLoad fills, so they only run after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine.Networking;

public class AssetBundleDownloader: MonoBehaviour
{
    /// <summary>
    /// Set in AssetsDownLoad before any loader runs; every pack path is combined onto it.
    /// </summary>
    string assetBundleURL;

    /// <summary>
    /// Filled while the hash list is parsed and read later by LoadSound, LoadSprite and
    /// LoadAvatarParts.
    /// </summary>
    List<ABHashSet> SoundABList= new List<ABHashSet>();
    List<ABHashSet> SpriteABList = new List<ABHashSet>();
    List<ABHashSet> AvatarPartsABList = new List<ABHashSet>();

    public IEnumerator AssetsDownLoad(Loading loading)
    {
        // The post-increment compares the old count. Old values 0 to 64 pass, and on the 66th item
        // (old value 65) the loop yields one frame and resets to 0. A long list is therefore
        // spread over frames, 66 items a frame.
        int returnCounter = 0;
        int returnCountMax = 64;

        // ローディングの表示に1秒程度かかるため、次の重いアセットロードが行われるフレームでLoadingがDisableになってしまい、
        // アセットロードしながらローディングが進む事ができない

        loading.gameObject.SetActive(true);
        loading.Show(0.5f);

        while (!Caching.ready) yield return null;

        // Needs a scene object named MainController that carries a ConstLoader.
        GameObject go = GameObject.Find("MainController");
        ConstLoader constLoader = go.GetComponent<ConstLoader>();

        assetBundleURL = MainController.Instance.ServerInfoURL;
        // Appends the major version and a two-digit minor version. For example, 1 and 5 give
        // "1_05/".
        assetBundleURL         += string.Format( "{0}_{1:D2}/", constLoader.BuildVersion.Major, constLoader.BuildVersion.Minor);
        assetBundleURL += "Android/";
        assetBundleURL         += "AssetBundles/";

        // 使いそうなアセットバンドルのサイズ再チェック
        WWW www = new WWW(assetBundleURL + "AssetBundleHashs.txt");
        // Waits until the request ends, with or without an error.
        yield return www;
        if (www.error != null)
        {
            // Without the list no pack can be checked or loaded: as when the server-info XML
            // cannot be had, the alert quits, and the boot goes no further.
            Alerter.Instance.Show(ConstPhrase.NetworkNonConnect, Application.Quit);
            while (true) yield return null;
        }
        List<string> urlList = new List<string>();
        List<string> hashList = new List<string>();

        // 管理上のインデックスすべてのアセットのバージョンをチェック
        string[] data = www.text.Split('\n');
        returnCounter = 0;
        for (int i = 0; i < data.Length; ++i)
        {
            if ( returnCounter++ > returnCountMax) { returnCounter = 0; yield return null; }
            // Lines without a comma are skipped, such as the empty piece after a final newline.
            // Only the first two fields, path and hash, are used.
            if (data[i].Contains(","))
            {
                string[] dataInfo = data[i].Split(',');
                urlList.Add(dataInfo[0]);
                hashList.Add(dataInfo[1]);

                ABHashSet ABSet = new ABHashSet(dataInfo[0], dataInfo[1]);

                // Matching is by substring, in this order, so a path holding both "bgm/" and
                // "avatarparts" counts as sound. Every path that matches nothing goes to the
                // sprite list.
                if (dataInfo[0].Contains("bgm/"))
                {
                    SoundABList.Add(ABSet);
                }
                else if (dataInfo[0].Contains("se/"))
                {
                    SoundABList.Add(ABSet);
                }
                else if (dataInfo[0].Contains("avatarparts"))// AvatarParts
                {
                    AvatarPartsABList.Add(ABSet);
                }
                else// Sprite
                {
                    SpriteABList.Add(ABSet);
                }
            }
        }

        // ダウンロードが必要なアセットのバージョンをチェック
        List<string> updateHashList = new List<string>();
        List<string> updateURLList = new List<string>();
        returnCounter = 0;
        for (int i = 0; i < urlList.Count; ++i)
        {
            if ( returnCounter++ > returnCountMax) { returnCounter = 0; yield return null; }
            // A pack is fetched if no hash is stored under its path, if the stored hash differs
            // from the list, or if Unity's cache lacks that version.
            if (PlayerPrefs.HasKey(urlList[i]) == false ||
                PlayerPrefs.GetString(urlList[i]) != hashList[i] |
                Caching.IsVersionCached(urlList[i], Hash128.Parse(hashList[i])) == false)
            {
                updateURLList.Add(urlList[i]);
                updateHashList.Add(hashList[i]);

                Debugger.Log(urlList[i], hashList[i]);
            }
        }

        // The download progress is only set up and shown when at least one pack needs fetching.
        int dlMax = updateURLList.Count;
        if ( dlMax != 0) {
            loading.InitDownLoadInfo( dlMax );
            loading.ViewDownLoading();
        }

        // ダウンロードが必要なアセットをダウンロード
        returnCounter = 0;
        for (int i = 0; i < updateURLList.Count; ++i)
        {
            if ( returnCounter++ > returnCountMax) { returnCounter = 0; yield return null; }
            var path = Path.Combine(assetBundleURL, updateURLList[i]);

            UnityWebRequest download;
            // Passing the hash makes Unity cache this version of the pack. A CRC of 0 skips the
            // CRC check.
            download = UnityWebRequest.GetAssetBundle(path, Hash128.Parse(updateHashList[i]), 0);
            var ao = download.Send();

            while (!ao.isDone) yield return null;
            // Storing the hash under the pack path makes the check above treat this pack as
            // current on the next start; a failed download is not stored, so it is fetched again.
            if (string.IsNullOrEmpty(download.error)) PlayerPrefs.SetString(updateURLList[i], updateHashList[i]);
            // Counted whether or not the download succeeded, so the progress still reaches dlMax.
            loading.IncCount();
            download.Dispose();
        }

        yield return null;

        // After the downloads, the view switches to plain loading while the packs are read.
        loading.ViewLoading();

        // Each loader runs to its end before the next one starts.
        yield return StartCoroutine(LoadSound());
        yield return StartCoroutine(LoadSprite());
        yield return StartCoroutine(LoadAvatarParts());
    }

    /// <summary>
    /// Only passes the base URL and the sound packs to Sound. Nothing is downloaded or loaded here;
    /// the two yields just let two frames pass.
    /// </summary>
    IEnumerator LoadSound()
    {
        Sound.GetInstance().SetABURL(assetBundleURL);
        Sound.GetInstance().SetABHashSets(SoundABList.ToArray());
        yield return null;
        yield return null;
    }

    IEnumerator LoadSprite()
    {
        List<Sprite> SpriteList = new List<Sprite>();

        Debugger.Log("Length" + SpriteABList.Count);
        // Packs are taken eight at a time and the rest one by one. For example, 19 packs give mod
        // 3 and count 16, so indices 0–15 run as two groups of eight and 16–18 run singly.
        int count = SpriteABList.Count;
        int mod = count % 8;
        count = count - mod;

        for (int i = 0; i < count; i += 8)
        {
            var path1 = Path.Combine(assetBundleURL, SpriteABList[i + 0].path);
            var path2 = Path.Combine(assetBundleURL, SpriteABList[i + 1].path);
            var path3 = Path.Combine(assetBundleURL, SpriteABList[i + 2].path);
            var path4 = Path.Combine(assetBundleURL, SpriteABList[i + 3].path);
            var path5 = Path.Combine(assetBundleURL, SpriteABList[i + 4].path);
            var path6 = Path.Combine(assetBundleURL, SpriteABList[i + 5].path);
            var path7 = Path.Combine(assetBundleURL, SpriteABList[i + 6].path);
            var path8 = Path.Combine(assetBundleURL, SpriteABList[i + 7].path);
            UnityWebRequest download1;
            UnityWebRequest download2;
            UnityWebRequest download3;
            UnityWebRequest download4;
            UnityWebRequest download5;
            UnityWebRequest download6;
            UnityWebRequest download7;
            UnityWebRequest download8;
            download1 = UnityWebRequest.GetAssetBundle(path1, SpriteABList[i + 0].hash, 0);
            download2 = UnityWebRequest.GetAssetBundle(path2, SpriteABList[i + 1].hash, 0);
            download3 = UnityWebRequest.GetAssetBundle(path3, SpriteABList[i + 2].hash, 0);
            download4 = UnityWebRequest.GetAssetBundle(path4, SpriteABList[i + 3].hash, 0);
            download5 = UnityWebRequest.GetAssetBundle(path5, SpriteABList[i + 4].hash, 0);
            download6 = UnityWebRequest.GetAssetBundle(path6, SpriteABList[i + 5].hash, 0);
            download7 = UnityWebRequest.GetAssetBundle(path7, SpriteABList[i + 6].hash, 0);
            download8 = UnityWebRequest.GetAssetBundle(path8, SpriteABList[i + 7].hash, 0);
            // All eight requests are started before any is waited on, so they run side by side.
            // With the hash they load from the cache when that version is already stored.
            var ao1 = download1.Send();
            var ao2 = download2.Send();
            var ao3 = download3.Send();
            var ao4 = download4.Send();
            var ao5 = download5.Send();
            var ao6 = download6.Send();
            var ao7 = download7.Send();
            var ao8 = download8.Send();

            while (!ao1.isDone | !ao2.isDone | !ao3.isDone | !ao4.isDone | !ao5.isDone | !ao6.isDone | !ao7.isDone | !ao8.isDone) yield return null;

            // A request that failed leaves the handler's assetBundle null, which the checks below
            // rely on.
            DownloadHandlerAssetBundle dhab1 = (DownloadHandlerAssetBundle)download1.downloadHandler;
            DownloadHandlerAssetBundle dhab2 = (DownloadHandlerAssetBundle)download2.downloadHandler;
            DownloadHandlerAssetBundle dhab3 = (DownloadHandlerAssetBundle)download3.downloadHandler;
            DownloadHandlerAssetBundle dhab4 = (DownloadHandlerAssetBundle)download4.downloadHandler;
            DownloadHandlerAssetBundle dhab5 = (DownloadHandlerAssetBundle)download5.downloadHandler;
            DownloadHandlerAssetBundle dhab6 = (DownloadHandlerAssetBundle)download6.downloadHandler;
            DownloadHandlerAssetBundle dhab7 = (DownloadHandlerAssetBundle)download7.downloadHandler;
            DownloadHandlerAssetBundle dhab8 = (DownloadHandlerAssetBundle)download8.downloadHandler;

            // This loads the asset named by the bundle path together with its sub-assets, so
            // sliced sprites come back as separate Sprite objects. A bundle that failed has no
            // request, and only its own sprites are missing.
            var abr1 = dhab1 == null || dhab1.assetBundle == null ? null : dhab1.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i + 0].path);
            var abr2 = dhab2 == null || dhab2.assetBundle == null ? null : dhab2.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i + 1].path);
            var abr3 = dhab3 == null || dhab3.assetBundle == null ? null : dhab3.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i + 2].path);
            var abr4 = dhab4 == null || dhab4.assetBundle == null ? null : dhab4.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i + 3].path);
            var abr5 = dhab5 == null || dhab5.assetBundle == null ? null : dhab5.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i + 4].path);
            var abr6 = dhab6 == null || dhab6.assetBundle == null ? null : dhab6.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i + 5].path);
            var abr7 = dhab7 == null || dhab7.assetBundle == null ? null : dhab7.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i + 6].path);
            var abr8 = dhab8 == null || dhab8.assetBundle == null ? null : dhab8.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i + 7].path);

            while ((abr1 != null && !abr1.isDone) | (abr2 != null && !abr2.isDone) | (abr3 != null && !abr3.isDone) | (abr4 != null && !abr4.isDone) |
                   (abr5 != null && !abr5.isDone) | (abr6 != null && !abr6.isDone) | (abr7 != null && !abr7.isDone) | (abr8 != null && !abr8.isDone)) yield return null;

            // A pack with no load request contributes an empty array. Only Sprite objects are
            // kept, and other sub-assets are dropped.
            UnityEngine.Object[] os = abr1 == null ? new UnityEngine.Object[0] : abr1.allAssets;
            foreach (UnityEngine.Object o in os)
            {
                if (o is Sprite)
                {
                    SpriteList.Add(o as Sprite);
                }
            }
            os = abr2 == null ? new UnityEngine.Object[0] : abr2.allAssets;
            foreach (UnityEngine.Object o in os)
            {
                if (o is Sprite)
                {
                    SpriteList.Add(o as Sprite);
                }
            }
            os = abr3 == null ? new UnityEngine.Object[0] : abr3.allAssets;
            foreach (UnityEngine.Object o in os)
            {
                if (o is Sprite)
                {
                    SpriteList.Add(o as Sprite);
                }
            }
            os = abr4 == null ? new UnityEngine.Object[0] : abr4.allAssets;
            foreach (UnityEngine.Object o in os)
            {
                if (o is Sprite)
                {
                    SpriteList.Add(o as Sprite);
                }
            }
            os = abr5 == null ? new UnityEngine.Object[0] : abr5.allAssets;
            foreach (UnityEngine.Object o in os)
            {
                if (o is Sprite)
                {
                    SpriteList.Add(o as Sprite);
                }
            }
            os = abr6 == null ? new UnityEngine.Object[0] : abr6.allAssets;
            foreach (UnityEngine.Object o in os)
            {
                if (o is Sprite)
                {
                    SpriteList.Add(o as Sprite);
                }
            }
            os = abr7 == null ? new UnityEngine.Object[0] : abr7.allAssets;
            foreach (UnityEngine.Object o in os)
            {
                if (o is Sprite)
                {
                    SpriteList.Add(o as Sprite);
                }
            }
            os = abr8 == null ? new UnityEngine.Object[0] : abr8.allAssets;
            foreach (UnityEngine.Object o in os)
            {
                if (o is Sprite)
                {
                    SpriteList.Add(o as Sprite);
                }
            }
            // Unloading with false frees the pack itself but keeps the sprites already loaded from
            // it, which stay in SpriteList. Only packs that got a load request are unloaded.
            if (abr1 != null) dhab1.assetBundle.Unload(false);
            if (abr2 != null) dhab2.assetBundle.Unload(false);
            if (abr3 != null) dhab3.assetBundle.Unload(false);
            if (abr4 != null) dhab4.assetBundle.Unload(false);
            if (abr5 != null) dhab5.assetBundle.Unload(false);
            if (abr6 != null) dhab6.assetBundle.Unload(false);
            if (abr7 != null) dhab7.assetBundle.Unload(false);
            if (abr8 != null) dhab8.assetBundle.Unload(false);
            download1.Dispose();
            download2.Dispose();
            download3.Dispose();
            download4.Dispose();
            download5.Dispose();
            download6.Dispose();
            download7.Dispose();
            download8.Dispose();
        }


        // Handles the up to seven packs left over after the groups of eight, one download at a
        // time.
        for (int i = count; i < count + mod; i++)
        {
            var path1 = Path.Combine(assetBundleURL, SpriteABList[i].path);

            var download1 = UnityWebRequest.GetAssetBundle(path1, SpriteABList[i].hash, 0);
            var ao1 = download1.Send();

            while (!ao1.isDone) yield return null;
            var dhab1 = (DownloadHandlerAssetBundle)download1.downloadHandler;
            // A failed pack is disposed and skipped, and the remaining packs are still loaded.
            if (dhab1 == null || dhab1.assetBundle == null ) { download1.Dispose(); continue; }

            var abr1 = dhab1.assetBundle.LoadAssetWithSubAssetsAsync(SpriteABList[i].path);

            while (!abr1.isDone ) yield return null;

            UnityEngine.Object[] os = abr1.allAssets;
            foreach (UnityEngine.Object o in os)
            {
                if (o is Sprite)
                {
                    SpriteList.Add(o as Sprite);
                }
            }
            dhab1.assetBundle.Unload(false);
            download1.Dispose();
        }

        // Sprites from all packs are handed over in a single call, after every pack has been read.
        SpriteManager.Instance.SetSpriteAll(SpriteList);

        yield return null;
    }

    IEnumerator LoadAvatarParts()
    {
        // This list is never cleared inside the loop, so it holds the renderers of every pack read
        // so far.
        List<SpriteRenderer> AvatarPartsList = new List<SpriteRenderer>();

        Debugger.Log("Length" + AvatarPartsABList.Count);
        int count = AvatarPartsABList.Count;

        // 1個毎に
        for (int i = 0; i < count; i++)
        {
            var path = Path.Combine(assetBundleURL, AvatarPartsABList[i].path);
            var download = UnityWebRequest.GetAssetBundle(path, AvatarPartsABList[i].hash, 0);
            var ao = download.Send();

            while (!ao.isDone) yield return null;
            DownloadHandlerAssetBundle dhab = (DownloadHandlerAssetBundle)download.downloadHandler;
            if (dhab == null || dhab.assetBundle == null) { download.Dispose(); continue; }

            // Loads every asset in the pack, not one named asset as the sprite loader does.
            var abr = dhab.assetBundle.LoadAllAssetsAsync();

            while (!abr.isDone) yield return null;

            UnityEngine.Object[] os = abr.allAssets;
            foreach (UnityEngine.Object o in os)
            {
                if (o is Material)
                {
                    Material mat = (o as Material);
                    // Replaces each material's shader with the one Shader.Find returns for the
                    // same name.
                    if (mat.shader != null) { mat.shader = Shader.Find( mat.shader.name); }
                }

                if (o is GameObject)
                {
                    SpriteRenderer sprite = (o as GameObject).GetComponent<SpriteRenderer>();
                    if( sprite != null ) { AvatarPartsList.Add(sprite); }
                }
            }

            // Called after each pack with the growing list, so the last call carries the renderers
            // from all packs that loaded.
            AvatarPartsManager.Instance.SetAvatarParts(AvatarPartsList);

            dhab.assetBundle.Unload(false);
            download.Dispose();
            // Unused assets are released and a garbage collection runs after every pack, not once
            // at the end.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}

/// <summary>
/// One row of the hash list: the pack path, its file name and its parsed hash.
/// </summary>
public class ABHashSet
{
    public string path;
    public string name;
    public Hash128 hash;

    public ABHashSet( string _path, string _hash)
    {
        path = _path;
        // The file name without its extension; for example, "a/b/icon.pack" gives "icon".
        name = Path.GetFileNameWithoutExtension(_path);
        hash = Hash128.Parse(_hash);
    }
}
