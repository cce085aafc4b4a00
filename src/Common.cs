/*
 * Static helpers shared by the game: PlayerPrefs keys and settings, sound and rating shortcuts, a
 * background grid of random digits, and routing of rewarded and interstitial ads to the ad
 * singletons. Each value written through SetInt is saved at once, and reading a key that was never
 * set returns 0. Reward videos alternate between two providers according to the parity of a stored
 * counter.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class Common : MonoBehaviour {
    public static string KEY_CURR_LEVEL = "CURR_LEVEL";
    public static string KEY_MAX_REACH_LEVEL = "MAX_REACH_LEVEL";
    public static string KEY_COIN = "COIN";
    public static string KEY_FIRST_PLAY = "FIRST_PLAY";
    public static string KEY_REWARD_COUNT = "REWARD_COUNT";
    public static string KEY_ADS_SHOW_COUNT = "ADS_SHOW_COUNT";

    public static int COIN_PRICE = 10;

    public static int MAX_LEVEL = 350;

    public static int LETTER_ZORDER = 20;

    /// <summary>
    /// Every palette entry has alpha 96, so these colors render translucent.
    /// </summary>
    public static Color32[] colors = new Color32[] {
	new Color32( 235,	197,	124,	96	),
	new Color32( 254,	88,	88,	96	),
	new Color32( 226,	158,	147,	96	),
	new Color32( 237,	188,	122,	96	),
	new Color32( 3,	132,	189,	96	),
	new Color32( 53,	92,	125,	96	),
	new Color32( 170,	97,	30,	96	),
	new Color32( 84,	121,	128,	96	),
	new Color32( 135,	196,	136,	96	),
	new Color32( 170,	100,	30,	96	),
	new Color32( 229,	252,	194,	96	),
	new Color32( 252,	157,	154,	96	),
	new Color32( 249,	205,	173,	96	),
	new Color32( 200,	200,	169,	96	),
	new Color32( 80,	41,	195,	96	),
	new Color32( 112,	111,	171,	96	),
	new Color32( 214,	108,	68,	96	),
	new Color32( 219,	90,	154,	96	)
};

    public static string androidUrl = "https://play.google.com/store/apps/details?id=com.example.numberpuzzle";


    public static Color32 red = new Color32(255, 0, 0, 255);
    public static Color32 white = new Color32(255, 255, 255, 255);

    public static string[] phrases = new string[] { "Great!", "Nice Work!", "Fantastic!", "Brilliant!", "Wonderful!", "Exellent!", "Super!", "Perfect!", "Amazing!", "Beautiful!", "Well Done!" };

    //===============================================================================
    //===============================================================================
    //===============================================================================
    static public void SetInt(string keyStr, int val)
    {
        PlayerPrefs.SetInt(keyStr, val);
        PlayerPrefs.Save();
    }

    static public int GetInt(string keyStr)
    {
        return PlayerPrefs.GetInt(keyStr);
    }

    static public void RightSound()
    {
        AudioPlay.Inst.PlayTouch();
        
    }
    static public void ClickSound()
    {
        AudioPlay.Inst.PlayClick();
    }

    static public void Rate()
    {
        Application.OpenURL(androidUrl);
    }

    /// <summary>
    /// Fills the screen with a grid of rotated digit sprites. widthBlock uses integer division
    /// before it becomes a float. For example, a 1080x1920 screen with col 4 gives 1080/5 = 216, so
    /// row = (int)(1920/216.0) = 8, which becomes 11 rows and 6 columns after the margins. Points
    /// start at the screen's bottom-left corner, step 216 pixels each way, and are converted to
    /// world space through Camera.main.
    /// </summary>
    static public void ShowTxtBg(int col, GameObject _bgTxtPrefab)
    {
        float widthBlock = Screen.width / (col + 1);

        int row = (int) ( Screen.height / widthBlock );

        // เผื่อพื้นที่ล้นจอ
        row += 3;
        col += 2;

        Vector2[,] vecArr = new Vector2[row, col];

        float h = 0;
        for ( int r = 0; r < row; r++)
		{
			float w = 0;
			for (int c = 0; c < col; c++)
			{
                vecArr[r, c] = Camera.main.ScreenToWorldPoint(new Vector2(w, h));
                w += widthBlock;
			}
            h += widthBlock;
		}

        // Scales the prefab so that its sprite spans a tenth of the screen width, measured against
        // the sprite's pixel rect.
        float sc = (Screen.width * 0.1f) / _bgTxtPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;

        for ( int r = 0; r < row; r++)
        {
            for ( int c = 0; c < col; c++)
            {
                // Random.Range on ints excludes the upper bound, so angles run from -45 to -11 and
                // digits from 0 to 9.
                InstGO(_bgTxtPrefab, vecArr[r, c], Common.RndInt(-45,-10), Common.RndInt(0,10).ToString(),sc, 0);
            }
        }
    }
    //===============================================================================
    //===============================================================================
    //===============================================================================

    static public GameObject InstGO( GameObject _go, Vector2 pos, int rot, string s, float sc, int zOrder)
    {
        // The prefab needs a SpriteRenderer on its root and a TextMeshPro in its children. The
        // rotation is applied as a zero-length DOTween, and the Vector2 scale sets z to 0.
        GameObject go = Instantiate(_go, pos, Quaternion.identity);
        go.transform.DORotate(new Vector3(0, 0, rot), 0);
        go.GetComponent<SpriteRenderer>().sortingOrder = zOrder;
        go.GetComponentInChildren<TextMeshPro>().text = s;
        
        go.transform.localScale = new Vector2(sc, sc);

        return go;
    }


    static public int RndInt(int start, int end)
    {
        return Random.Range(start, end);
    }

    /// <summary>
    /// Even counts go to RewardAds and odd ones to AdmobRewardedAds, and each call raises the count
    /// by one. RewardSuccess adds one more. Starting from 0, a rewarded view leaves the count at 2,
    /// so the next call goes to RewardAds again; an unrewarded view leaves it at 1, so the next
    /// call goes to AdmobRewardedAds.
    /// </summary>
    static public void CallRewardVid()
    {
        int count = GetInt(KEY_REWARD_COUNT);

        if (count % 2 == 0)
        {
            RewardAds.instance.CallRewarded();
        }
        else
        {
            AdmobRewardedAds.Inst.CallAdmobReward();
        }

        SetInt(KEY_REWARD_COUNT, count + 1);
    }

    static public void RewardSuccess()
    {
        int count = GetInt(KEY_REWARD_COUNT);
        SetInt(KEY_REWARD_COUNT, count + 1);

        GameScene.Inst.RewardSuccess();
    }

    static public void RewardFail()
    {
       
    }

    //===============================================================================
    //===============================================================================
    //===============================================================================
    static public void ShowAds()
    {
        Ads.Inst.ShowInter0();
    }

    static public void HideBanner()
    {
        Ads.Inst.HideBanner();
    }

    static public void ShowBanner()
    {
        Ads.Inst.ShowBanner();
    }

    static public void CreateAds()
    {
        Ads.Inst.RequestInter0();
    }

}
