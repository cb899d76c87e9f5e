using UnityEngine;

public class CharactorThumbnail : MonoBehaviour {

    Sprite[] sprites;

    private static CharactorThumbnail instance;
    int charactorId = 0;

    public static CharactorThumbnail Instance { get { return instance; } }

    // Use this for initialization
    void Start () {
        instance = this;
    }
	
	// Update is called once per frame
	void Update () {

    }

    public Sprite GetSprite(int charaId = 0)
    {
        // Sprite names are the id padded to three digits, so 7 becomes "007".
        return SpriteManager.Instance.GetSprite(string.Format("{0:D3}", charaId));
    }
}
