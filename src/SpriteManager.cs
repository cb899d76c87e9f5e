/*
 * The static Instance is the latest SpriteManager to wake. SetSpriteAll adds to the sprites
 * already held, and a sprite whose name is already held replaces the earlier one.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アセットバンドルから読み込んだスプライトを名前で引く。
/// </summary>
public class SpriteManager : MonoBehaviour
{
    private static SpriteManager instance;

    private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public static SpriteManager Instance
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

    public void SetSpriteAll(List<Sprite> list)
    {
        foreach (Sprite s in list)
        {
            sprites[s.name] = s;
        }
    }

    /// <summary>
    /// 見つからなければnull
    /// </summary>
    public Sprite GetSprite(string name)
    {
        Sprite s;
        sprites.TryGetValue(name, out s);
        return s;
    }
}
