using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アセットバンドルから読み込んだアバターパーツを名前で持つ。
/// </summary>
public class AvatarPartsManager : MonoBehaviour
{
    private static AvatarPartsManager instance;

    private Dictionary<string, SpriteRenderer> parts = new Dictionary<string, SpriteRenderer>();

    public static AvatarPartsManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Called after each bundle with every part loaded so far; parts already held are kept.
    /// </summary>
    public void SetAvatarParts(List<SpriteRenderer> list)
    {
        foreach (SpriteRenderer r in list)
        {
            parts[r.name] = r;
        }
    }
}
