/*
 * Plays sound effects and background music, loading each clip on its first request. The enum name,
 * lower-cased, is the key. The key finds the bundle path and hash given earlier to SetABHashSets,
 * the bundle is fetched from the URL given to SetABURL, and the clip is then cached under the key.
 * Both setters must run before the first play, and every play runs as a coroutine on the one Sound
 * instance.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 効果音とBGM。
/// Each clip comes from the asset bundle named after it in lower case (for example "se/button1"),
/// fetched on first use from the URL AssetBundleDownloader hands over.
/// </summary>
public class Sound : MonoBehaviour
{
    public enum SE
    {
        Button1,
        Select1,
        Select4,
        CardDealShort1,
        CardSteal1,
        Unlock,
    }

    public enum BGM
    {
        DarkRoom,
    }

    private static Sound instance;

    [SerializeField]
    private AudioSource seSource;

    [SerializeField]
    private AudioSource bgmSource;

    private string abURL;

    private Dictionary<string, ABHashSet> abHashSets = new Dictionary<string, ABHashSet>();

    private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    public static Sound GetInstance()
    {
        // The first call searches the scene, and later calls reuse the found instance.
        return instance ?? (instance = FindObjectOfType<Sound>());
    }

    public void SetABURL(string url)
    {
        abURL = url;
    }

    public void SetABHashSets(ABHashSet[] sets)
    {
        foreach (ABHashSet s in sets)
        {
            // A later set with the same name replaces the earlier entry.
            abHashSets[s.name] = s;
        }
    }

    public static void PlaySe(SE se)
    {
        Sound s = GetInstance();
        s.StartCoroutine(s.Play(se.ToString().ToLower(), false));
    }

    public static void SwitchBgm(BGM bgm)
    {
        Sound s = GetInstance();
        s.StartCoroutine(s.Play(bgm.ToString().ToLower(), true));
    }

    IEnumerator Play(string name, bool isBgm)
    {
        AudioClip clip;
        if (!clips.TryGetValue(name, out clip))
        {
            ABHashSet set;
            // A key with no known bundle is logged and plays nothing.
            if (!abHashSets.TryGetValue(name, out set))
            {
                Debugger.Log("Sound: no bundle", name);
                yield break;
            }
            var download = UnityWebRequest.GetAssetBundle(Path.Combine(abURL, set.path), set.hash, 0);
            var ao = download.Send();
            while (!ao.isDone) yield return null;
            var dhab = (DownloadHandlerAssetBundle)download.downloadHandler;
            // A failed download ends here before anything is cached, so the next request for this
            // key tries again.
            if (dhab == null || dhab.assetBundle == null) yield break;
            var abr = dhab.assetBundle.LoadAllAssetsAsync();
            while (!abr.isDone) yield return null;
            // If a bundle holds several audio clips, the last one found is kept.
            foreach (Object o in abr.allAssets)
            {
                if (o is AudioClip)
                {
                    clip = o as AudioClip;
                }
            }
            dhab.assetBundle.Unload(false);
            // The result is cached even when the bundle held no clip, so such a key is never
            // fetched again and stays silent.
            clips[name] = clip;
        }
        if (clip == null) yield break;

        if (isBgm)
        {
            bgmSource.clip = clip;
            bgmSource.loop = true;
            bgmSource.Play();
        }
        else
        {
            // Effects use PlayOneShot so that they can overlap, while music replaces the looping
            // clip.
            seSource.PlayOneShot(clip);
        }
    }
}
