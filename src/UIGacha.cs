/*
 * Plays the gacha reveal as a state machine, stepped each frame by the skater's state while the
 * camera is in GACHA mode. Update prepares an ollie for the result at index tapCount. Once the
 * crouch clip has run long enough, it shows the tap button and sets up the card, and it slows time
 * during part of the ollie. tapStart advances tapCount and launches the trick. When tapCount
 * reaches LengthGacha, a single pull shows one OK button and an 11-pull fills the result bars.
 * Either OK calls endGacha, which resets tapCount and hands control back to UIController.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGacha : MonoBehaviour
{
    [SerializeField] UIController uiController = default;
    [SerializeField] GameObject goCard = default;
    [SerializeField] GameObject goResult = default;

    [SerializeField] Text txStar = default;
    [SerializeField] Text txTrick = default;
    [SerializeField] Text txScore = default;
    [SerializeField] Text txCount = default;

    [SerializeField] Button btnTap = default;
    [SerializeField] Button btnOkSingle = default;
    [SerializeField] Button btnOkResult = default;

    [SerializeField] UITrickBar[] resultBars = default;

    /// <summary>
    /// Index into GachaResults of the pull being revealed. It equals the number of taps made so
    /// far.
    /// </summary>
    private int tapCount = 0;
    
    /// <summary>
    /// Only 1 and 11 lead to an end screen. With any other value, Update returns at the end check
    /// without showing one.
    /// </summary>
    public int LengthGacha = 0;

    private TrickInfo trickInfo;
    private Skater skater;
    

    private void Start()
    {
        btnTap.onClick.AddListener(tapStart);
        btnOkResult.onClick.AddListener(endGacha);
        btnOkSingle.onClick.AddListener(endGacha);

    }

    private void Update()
    {
        // Nothing runs outside GACHA camera mode or while OnGachaEnterSec is still positive.
        if (uiController.cameraController.mode != CameraController.ModeCamera.GACHA) return;
        if (uiController.cameraController.OnGachaEnterSec > 0) return;

        // The skater is fetched lazily on the first active frame. tapStart relies on this field,
        // and the tap button it serves is only shown by Update.
        if (skater == null) skater = uiController.skater;
        
        // Any state other than CROUCH, OLLIE and RANDING means the skater sits between pulls. That
        // is where the run ends or the next result is set up.
        if (skater.skst.state != SkaterState.State.CROUCH 
            && skater.skst.state != SkaterState.State.OLLIE 
            && skater.skst.state != SkaterState.State.RANDING)
        {
            // For example, a single pull ends after one tap, because tapCount 1 equals LengthGacha
            // 1. The activeSelf checks make each end step run once, although this branch is
            // reached every frame.
            if (tapCount == LengthGacha)
            {
                if (LengthGacha == 1 && !btnOkSingle.gameObject.activeSelf)
                {
                    btnOkSingle.gameObject.SetActive(true);
                }
                else if (LengthGacha == 11 && !goResult.activeSelf)
                {
                    setResults();
                }
                return;
            }
            trickInfo = DB.instance.dbTrick.GetTrickInfo(DB.instance.dbTrick.GachaResults[tapCount]);
            skater.OllieBtnDown(trickInfo);
            setSkaterEffects(trickInfo.Star);
        }
        
        // Past 0.8 of the crouch clip, the tap button appears and the card is filled in but kept
        // hidden. The guard stops this from repeating every frame.
        if (skater.skst.state == SkaterState.State.CROUCH && skater.skst.GetClipTime() > 0.8f)
        {
            if (!btnTap.gameObject.activeSelf)
            {
                btnTap.gameObject.SetActive(true);
                showCard(false);
                trickInfo = DB.instance.dbTrick.GetTrickInfo(DB.instance.dbTrick.GachaResults[tapCount]);
                setCardInfo(trickInfo);
            }
        }

        if (skater.skst.state == SkaterState.State.OLLIE)
        {
            // Between clip times 0.2 and 0.6 of the ollie, time runs at 0.3; outside that window
            // it runs at 1. The inequality checks avoid rewriting timeScale every frame.
            if (skater.skst.GetClipTime() > 0.2f && skater.skst.GetClipTime() < 0.6f)
            {
                if (Time.timeScale != 0.3f) Time.timeScale = 0.3f;
            }
            else
            {
                if (Time.timeScale != 1f) Time.timeScale = 1f;
            }
        }
    }

    private void tapStart()
    {
        // tapCount advances before the trick starts, so the next Update reads the following
        // result. trickInfo is still the one prepared for this pull.
        tapCount++;
        skater.skst.TrickName = trickInfo.MotionName;
        skater.Ollie(trickInfo);
        setSkaterEffects(0);
        btnTap.gameObject.SetActive(false);
        showCard(true);
    }

    private void showCard(bool isshow)
    {
        goCard.SetActive(isshow);
    }

    private void setCardInfo(TrickInfo trickInfo)
    {
        txStar.text = "★";
        // Shows one star per Star value, so Star 3 gives "★ ★ ★". A Star of 1 or less still shows
        // one star.
        for (int i = 1; i < trickInfo.Star; i++)
        {
            txStar.text += " ★";
        }

        if (trickInfo.Type == TrickInfo.TrickType.NOLLIE)
        {
            txTrick.text = "NOLLIE " + trickInfo.Name;
        }
        else
        {
            txTrick.text = trickInfo.Name;
        }

        txScore.text = trickInfo.Score.ToString();

        if (LengthGacha == 1) 
        {
            txCount.text = string.Empty;
        }
        else 
        {
            // tapCount is zero-based, so the first card reads "1 / 11".
            txCount.text = (tapCount + 1).ToString() + " / 11";
        }
    }

    private void setSkaterEffects(int larerity)
    {
        // The effects container is visible only for rarity 3 or more. All three effects stop
        // first, so only the set for this rarity plays: 5 plays effects 0 and 2, 4 plays 0 and 1,
        // and 3 plays 0 alone. Passing 0 stops and hides them all.
        skater.effectsGacha[0].transform.parent.gameObject.SetActive((larerity >= 3) ? true : false);
        skater.effectsGacha[0].Stop();
        skater.effectsGacha[1].Stop();
        skater.effectsGacha[2].Stop();

        if (larerity == 5)
        {
            skater.effectsGacha[0].Play();
            skater.effectsGacha[2].Play();
        }
        else if (larerity == 4)
        {
            skater.effectsGacha[0].Play();
            skater.effectsGacha[1].Play();
        }
        else if (larerity == 3)
        {
            skater.effectsGacha[0].Play();
        }
    }

    private void setResults()
    {
        // Fills each bar from the GachaResults entry at the same position, passing 1 as the first
        // SetInfo argument. It needs at least as many results as bars.
        for (int i = 0; i < resultBars.Length; i++)
        {
            resultBars[i].SetInfo(1, DB.instance.dbTrick.GetTrickInfo(DB.instance.dbTrick.GachaResults[i]));
            resultBars[i].HideTuta();
        }
        showCard(false);
        goResult.SetActive(true);
    }

    private void endGacha()
    {
        // Resets tapCount to 0 and hides every end-screen element before control returns to
        // UIController.
        tapCount = 0;
        showCard(false);
        goResult.SetActive(false);
        btnOkSingle.gameObject.SetActive(false);
        uiController.EndGacha();
    }
}
