/*
 * Scene UI panel that holds the text fields, the hint button and the popup canvases, and forwards
 * button presses to GameScene.Inst after a click sound. GameScene drives the view through the
 * setters. Each Btn method is a UI event that hands the decision back to GameScene or, for the
 * video button, to Common's reward routing. Unlike the audio and ad singletons, it is not kept
 * across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameFace : MonoBehaviour
{
    public Text txtSumCount;
    public Text txtShow;
    public Text txtTargetNum;

    public Button btnHint;
    public Text txtCoin;

    public GameObject canvasGuide;
    public GameObject canvasSS;
    public Text txtLevel;

    public GameObject canvasWatchVid;
    public GameObject canvasHint;
    public GameObject canvasNotEnoughCoin;

    public static GameFace Inst;

    /// <summary>
    /// Keeps the first instance as Inst; a second instance created while Inst is still alive
    /// destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        if(Inst == null)
        {
            Inst = this;
        }else if(Inst != this)
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    public void SetTxtSum( string txt)
    {
        txtSumCount.text = txt;
    }

    public void SetTxtShow(string txt)
    {
        txtShow.text = txt;
    }

    public void SetTxtTargetNum(string txt)
    {
        txtTargetNum.text = txt;
    }

    public void SetTxtCoin(string txt)
    {
        txtCoin.text = txt;
    }

    //====================================================================
    //====================================================================
    //====================================================================

    public void BtnHint()
    {
        Common.ClickSound();

        // Coins are read from PlayerPrefs and are 0 when never set. With COIN_PRICE at 10, a
        // balance of 10 or more hides the hint button and opens the hint choice, while 9 or fewer
        // shows the not-enough-coin alert. No coins are taken here.
        int coin = Common.GetInt(Common.KEY_COIN);

        if (coin >= Common.COIN_PRICE)
        {
            SetBtnHintVisible(false);
            GameScene.Inst.ShowHintOption();
        }
        else
        {
            GameScene.Inst.ShowNotEnoughCoin();
        }
    }

    /// <summary>
    /// Toggles the whole button GameObject, so a hidden button also stops receiving clicks.
    /// </summary>
    public void SetBtnHintVisible( bool b)
    {
        btnHint.gameObject.SetActive(b);
    }
    //====================================================================
    //====================================================================

    public void SetCanvasSSVisible(bool b)
    {
        canvasSS.SetActive(b);
    }

    public void SetTxtLevel(string txt)
    {
        txtLevel.text = txt;
    }

    public void BtnNext()
    {
        Common.ClickSound();

        GameScene.Inst.NextLevel();
    }

    public void BtnRate()
    {
        Common.ClickSound();

        Common.Rate();        
    }

    public void BtnWatchVid()
    {
        Common.ClickSound();
        // The choice of ad provider and the reward callback are handled in Common.CallRewardVid,
        // not in this panel.
        Common.CallRewardVid();        
    }

    public void BtnNo()
    {
        Common.ClickSound();
        GameScene.Inst.CoinRequireQuit();
    }

    public void BtnMoreHint()
    {
        Common.ClickSound();
        GameScene.Inst.MoreCoinRequire();
    }

    public void SetCanvasWatchVidVisible(bool b)
    {
        canvasWatchVid.SetActive(b);
    }
    //====================================================================
    //====================================================================
    public void SetCanvasHintVisible(bool b)
    {
        canvasHint.SetActive(b);
    }

    /// <summary>
    /// Both answers of the hint popup are resolved by GameScene; this panel only plays the click.
    /// </summary>
    public void BtnShowHintYes()
    {
        Common.ClickSound();
        GameScene.Inst.ShowHintYes();
    }

    public void BtnShowHintNo()
    {
        Common.ClickSound();
        GameScene.Inst.ShowHintNo();
    }
    //====================================================================
    //====================================================================
    public void SetCanvasNotEnoughCoinVisible(bool b)
    {
        canvasNotEnoughCoin.SetActive(b);
    }
    public void BtnNotEnoughCoin_OK()
    {
        Common.ClickSound();
        GameScene.Inst.CloseNotEnoughCoinAlert();
    }
    //====================================================================
    //====================================================================
    //====================================================================

    public void BtnCloseGuide()
    {
        Common.ClickSound();
        // Closing the guide only hides its canvas and stores nothing, so reopening it depends on
        // whoever calls SetCanvasGuideVisible.
        SetCanvasGuideVisible(false);
    }

    public void SetCanvasGuideVisible(bool b)
    {
        canvasGuide.SetActive(b);
    }
}
