/*
 * Holds shared lookup tables as a scene component reached through the static Instance. It has a
 * list of colours, which GetColorHex turns into six-digit hex strings. It also has two name lists
 * indexed by character number, each with an empty entry at index 0. CharacterAbNameSet is filled
 * at construction with fixed names, while CharacterNameSet stays null until InitializeLocalization
 * fills it with I2 translations.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using I2.Loc;

public class ULConstant : MonoBehaviour
{
    /// <summary>
    /// The name list built here has index 0 empty and character numbers 1 to 75 after it, in the
    /// same order as the localized list. Numbers 55 and 56 share one name in both lists, so a name
    /// does not identify a single number.
    /// </summary>
    public ULConstant()
    {
        // Capacity 6 only reserves space and the list starts empty; because the field is
        // serialized, Unity replaces it with the values saved on the component when it loads.
        ColorSet = new List<Color>(6);

        // CharacterNo
        CharacterAbNameSet = new List<string>()
        {
            string.Empty, // 0

            "Evarist", // 1
            "Izac", // 2
            "Grunwald", // 3
            "Abel", // 4
            "Leon", // 5
            "Kronig", // 6
            "Jead", // 7
            "Archibald", // 8
            "Max", // 9
            "Blaise", // 10
            "Sheri", //11
            "Ayn", // 12
            "Bernhard", // 13
            "Friedrich", // 14
            "Marguerite", // 15
            "Donita", // 16
            "Sprout", // 17
            "Belinda", // 18
            "Rosso", // 19
            "Ada", // 20
            "Melen", // 21
            "Salgado", // 22
            "Redgrave", // 23
            "Riesz", // 24
            "Milian", // 25
            "Walken", // 26
            "Florence", // 27
            "Palmo", // 28
            "Asura", // 29
            "Browning", // 30
            "Marseus", // 31
            "Rood", // 32
            "Luka", // 33
            "Stacia", //34
            "Voland", // 35
            "C.C", // 36
            "Cobb", // 37
            "Evelyn", // 38
            "Blau", // 39
            "Karenberg", // 40
            "Nenem", // 41
            "Konrad", // 42
            "Birgit", // 43
            "Kuhn", // 44
            "Shalott", // 45
            "Tyrrell", // 46
            "Rudia", // 47
            "Wilhelm", // 48
            "Mary", // 49
            "Gustave", // 50
            "Eureka", // 51
            "Linnaeus", // 52
            "Nadine", // 53
            "Dino", // 54
            "Orang", // 55
            "Orang", // 56
            "Noichrome", // 57
            "Ideriha", // 58
            "Schillerlee", // 59
            "Clovis", // 60
            "Alicetaria", // 61
            "Hugo", // 62
            "Ariane", // 63
            "Gregor", // 64
            "Leta", // 65
            "Epsilon", // 66
            "Paulette", // 67
            "Juhani", // 68
            "Noella", // 69
            "Raul", // 70
            "Jamie", // 71
            "Servaas", // 72
            "Veronica", // 73
            "Ricardo", // 74
            "Marinella", // 75
        };
    }
    /// <summary>
    /// Gets the instance.
    /// </summary>
    public static ULConstant Instance
    {
        // Returns null until some ULConstant has run Awake; with several in the scene it returns
        // whichever ran Awake last.
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // Registering in Awake lets other scripts read Instance from their Start onward; reading
        // it from another Awake depends on script execution order.
        instance = this;
    }

    public string GetColorHex(int i)
    {
        // i must be a valid ColorSet index, or ArgumentOutOfRangeException is thrown. The Color32
        // conversion clamps each channel and scales it to 0-255, so (1, 0, 0) gives "FF0000".
        return ColorToHex(ColorSet[i]);
    }

    private string ColorToHex(Color32 color)
    {
        // Each byte becomes two uppercase hex digits and alpha is dropped, so Color32(255, 128, 0,
        // 64) gives "FF8000".
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }

    /// <summary>
    /// Reads the first six characters as red, green and blue pairs with no leading '#'. For
    /// example, "1A2B3C" gives bytes 26, 43 and 60 with alpha 255, returned as a Color of about
    /// (0.10, 0.17, 0.24, 1).
    /// </summary>
    private Color HexToColor(string hex)
    {
        // A string shorter than six characters throws ArgumentOutOfRangeException from Substring,
        // and a pair that is not hex throws FormatException; characters after the sixth are
        // ignored.
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    /// <summary>
    /// I2翻訳
    /// </summary>
    public void InitializeLocalization()
    {
        // Each name is looked up in I2 when this runs, so the list reflects the language current
        // at that moment and must be rebuilt after a language change. Its indexes match
        // CharacterAbNameSet, so a new character has to go at the same position in both lists.
        CharacterNameSet = new List<string>()
        {
			// NOTE:未選択時
			string.Empty,

			ScriptLocalization.Get("エヴァリスト"),
            ScriptLocalization.Get("アイザック"),
            ScriptLocalization.Get("グリュンワルド"),
            ScriptLocalization.Get("アベル"),
            ScriptLocalization.Get("レオン"),
            ScriptLocalization.Get("クレーニヒ"),
            ScriptLocalization.Get("ジェッド"),
            ScriptLocalization.Get("アーチボルト"),
            ScriptLocalization.Get("マックス"),
            ScriptLocalization.Get("ブレイズ"),
            ScriptLocalization.Get("シェリ"),
            ScriptLocalization.Get("アイン"),
            ScriptLocalization.Get("ベルンハルト"),
            ScriptLocalization.Get("フリードリヒ"),
            ScriptLocalization.Get("マルグリッド"),
            ScriptLocalization.Get("ドニタ"),
            ScriptLocalization.Get("スプラート"),
            ScriptLocalization.Get("ベリンダ"),
            ScriptLocalization.Get("ロッソ"),
            ScriptLocalization.Get("エイダ"),
            ScriptLocalization.Get("メレン"),
            ScriptLocalization.Get("サルガド"),
            ScriptLocalization.Get("レッドグレイヴ"),
            ScriptLocalization.Get("リーズ"),
            ScriptLocalization.Get("ミリアン"),
            ScriptLocalization.Get("ウォーケン"),
            ScriptLocalization.Get("フロレンス"),
            ScriptLocalization.Get("パルモ"),
            ScriptLocalization.Get("アスラ"),
            ScriptLocalization.Get("ブロウニング"),
            ScriptLocalization.Get("マルセウス"),
            ScriptLocalization.Get("ルート"),
            ScriptLocalization.Get("リュカ"),
            ScriptLocalization.Get("ステイシア"),
            ScriptLocalization.Get("ヴォランド"),
            ScriptLocalization.Get("C.C."),
            ScriptLocalization.Get("コッブ"),
            ScriptLocalization.Get("イヴリン"),
            ScriptLocalization.Get("ブラウ"),
            ScriptLocalization.Get("カレンベルク"),
            ScriptLocalization.Get("ネネム"),
            ScriptLocalization.Get("コンラッド"),
            ScriptLocalization.Get("ビアギッテ"),
            ScriptLocalization.Get("クーン"),
            ScriptLocalization.Get("シャーロット"),
            ScriptLocalization.Get("タイレル"),
            ScriptLocalization.Get("ルディア"),
            ScriptLocalization.Get("ヴィルヘルム"),
            ScriptLocalization.Get("メリー"),
            ScriptLocalization.Get("ギュスターヴ"),
            ScriptLocalization.Get("ユーリカ"),
            ScriptLocalization.Get("リンナエウス"),
            ScriptLocalization.Get("ナディーン"),
            ScriptLocalization.Get("ディノ"),

            ScriptLocalization.Get("オウラン"),
            ScriptLocalization.Get("オウラン"),
            ScriptLocalization.Get("ノイクローム"),
            ScriptLocalization.Get("イデリハ"),
            ScriptLocalization.Get("シラーリー"),
            ScriptLocalization.Get("クロヴィス"),
            ScriptLocalization.Get("アリステリア"),
            ScriptLocalization.Get("ヒューゴ"),
            ScriptLocalization.Get("アリアーヌ"),
            ScriptLocalization.Get("グレゴール"),
            ScriptLocalization.Get("レタ"),
            ScriptLocalization.Get("エプシロン"),
            ScriptLocalization.Get("ポレット"),
            ScriptLocalization.Get("ユハニ"),
            ScriptLocalization.Get("ノエラ"),
            ScriptLocalization.Get("ラウル"),
            ScriptLocalization.Get("ジェミー"),
            ScriptLocalization.Get("セルファース"),
            ScriptLocalization.Get("ベロニカ"),
            ScriptLocalization.Get("リカルド"),
            ScriptLocalization.Get("マリネラ"),
        };
    }

    /// <summary>
    /// 色.
    /// </summary>
    [SerializeField]
    public List<Color> ColorSet;

    /// <summary>
    /// Null until InitializeLocalization has run, so indexing it earlier throws
    /// NullReferenceException.
    /// </summary>
    public List<string> CharacterNameSet;
    /// <summary>
    /// readonly fixes only the reference set in the constructor; any caller can still change the
    /// list contents.
    /// </summary>
    public readonly List<string> CharacterAbNameSet;

    private static ULConstant instance;
}
