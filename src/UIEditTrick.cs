/*
 * Builds and runs the trick-editing panel. It shows two scrolling lists of trick bars, one for
 * grind tricks and one for every other type, a text list of gacha rates, and buttons that start a
 * 1- or 11-pull gacha. Init wires the buttons and then builds both lists. Each bar gets activate
 * and deactivate callbacks that toggle the trick in DB.instance.dbTrick and replay its motion on
 * the skater. Non-grind bars are also kept in listUtbAir, so AdjustScoreByActCnt can push the
 * current minus value to them after each toggle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEditTrick : MonoBehaviour
{
    [SerializeField] GameObject goTrick = default;
    [SerializeField] UIController uiController = default;
    [SerializeField] Button btnGachaList = default;
    [SerializeField] Button btnGachaListClose = default;
    [SerializeField] Button btnNewTrick1 = default;
    [SerializeField] Button btnNewTrick11 = default;
    [SerializeField] Button btnTabAir = default;
    [SerializeField] Button btnTabGrind = default;
    [SerializeField] Image imgTabAir = default;
    [SerializeField] Image imgTabGrind = default;
    [SerializeField] GameObject goListContentAir = default;
    [SerializeField] GameObject goListContentGrind = default;
    [SerializeField] GameObject goGachaList = default;
    [SerializeField] Text txGachaList = default;

    /// <summary>
    /// Holds only the bars of the non-grind list. MakeList rebuilds it and AdjustScoreByActCnt
    /// reads it. Grind bars are not tracked here, so they never receive SetMinus.
    /// </summary>
    private List<UITrickBar> listUtbAir = new List<UITrickBar>();

    public void Init()
    {
        btnGachaList.onClick.AddListener(() => 
        {
            goGachaList.SetActive(true);
        });
        btnGachaListClose.onClick.AddListener(() => 
        {
            goGachaList.SetActive(false);
        });

        btnNewTrick1.onClick.AddListener(() => 
        {
            // A gacha starts only in MYPARK mode. In any other mode an OK dialog is shown and
            // nothing else happens.
            if (DB.instance.gameMode == DB.GameMode.MYPARK) uiController.StartGacha(1);
            else uiController.dialog.PutDialogOk("MyPark以外では無効です");
        });
        btnNewTrick11.onClick.AddListener(() => 
        {
            if (DB.instance.gameMode == DB.GameMode.MYPARK) uiController.StartGacha(11);
            else uiController.dialog.PutDialogOk("MyPark以外では無効です");
        });

        btnTabAir.onClick.AddListener(() => 
        {
            // The grandparent of each content object is toggled rather than the content itself, so
            // the whole container around the list shows or hides.
            goListContentAir.transform.parent.parent.gameObject.SetActive(true);
            goListContentGrind.transform.parent.parent.gameObject.SetActive(false);

            // The selected tab gets a fully transparent overlay and the other tab a translucent
            // dark one, which marks the active tab.
            imgTabAir.color = new Color(0, 0, 0, 0);
            imgTabGrind.color = new Color(0f, 0.03f, 0.12f, 0.3f);
        });
        btnTabGrind.onClick.AddListener(() => 
        {
            goListContentAir.transform.parent.parent.gameObject.SetActive(false);
            goListContentGrind.transform.parent.parent.gameObject.SetActive(true);

            imgTabAir.color = new Color(0f, 0.03f, 0.12f, 0.3f);
            imgTabGrind.color = new Color(0, 0, 0, 0);
        });

        MakeList();
        makeGachaList();
    }

    private void Start()
    {
        // On wide screens the panel moves left by WideMargin and keeps its y position.
        if (DB.instance.IsWide)
        {
            RectTransform rect = goTrick.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x - DB.instance.WideMargin, rect.anchoredPosition.y);
        }
    }

    public void MakeList()
    {
        // Old bars are destroyed first, so MakeList can be called again to rebuild. New bars are
        // placed by explicit counters, not by child count, so children still pending destruction
        // do not shift them.
        foreach (Transform child in goListContentAir.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in goListContentGrind.transform)
        {
            Destroy(child.gameObject);
        }

        if (listUtbAir.Count > 0) listUtbAir.Clear();

        GameObject goTBar = Resources.Load<GameObject>("Prefab/ui/TrickBar");
        RectTransform parentRectAir = goListContentAir.GetComponent<RectTransform>();
        // Content height starts at 800, which covers the first six bars at 120 each. Each bar
        // after the sixth adds 120. For example, 8 air bars give 800 + 2 * 120 = 1040.
        float heightAir = 800;
        RectTransform parentRectGrind = goListContentGrind.GetComponent<RectTransform>();
        float heightGrind = 800;
        int cntAir = 0;
        int cntGrind = 0;
        for (int i = 0; i < DB.instance.dbTrick.TrickInfoes.Length; i++)
        {
            // OTHER tricks and tricks whose Tricks entry is 0 are skipped. The same index i
            // addresses both TrickInfoes and Tricks.
            if (DB.instance.dbTrick.TrickInfoes[i].Type == TrickInfo.TrickType.OTHER) continue;
            if (DB.instance.dbTrick.Tricks[i] == 0) continue;
            TrickInfo ti = DB.instance.dbTrick.GetTrickInfo(i);
            float defY;
            GameObject goParam;
            // Every type except GRIND, NOLLIE included, goes into the air list. Bars stack 120
            // apart below the prefab's own anchored position, so the third air bar (counter 2)
            // sits 240 lower.
            if (ti.Type != TrickInfo.TrickType.GRIND)
            {
                defY = 120 * cntAir;
                goParam = Instantiate(goTBar, goListContentAir.transform);
                RectTransform rect = goParam.GetComponent<RectTransform>();
                rect.anchoredPosition -= new Vector2(0, defY);
            }
            else 
            {
                defY = 120 * cntGrind;
                goParam = Instantiate(goTBar, goListContentGrind.transform);
                RectTransform rect = goParam.GetComponent<RectTransform>();
                rect.anchoredPosition -= new Vector2(0, defY);
            }

            UITrickBar utb = goParam.GetComponent<UITrickBar>();
            utb.SetInfo(DB.instance.dbTrick.Tricks[i], ti);

            string nm = ti.MotionName;
            bool isn = (ti.Type == TrickInfo.TrickType.NOLLIE) ? true : false;
            // The index is copied into tid because a for-loop variable is shared by all closures.
            // Without the copy, every callback would see the final i.
            int tid = i;

            // Deactivating clears the flag before replaying the motion. For air tricks it then
            // refreshes the minus values, because the active count changed.
            utb.DeactivateAction = () => 
            {
                DB.instance.dbTrick.TrickActivate(tid, false);
                if (ti.Type != TrickInfo.TrickType.GRIND)
                {
                    uiController.skater.ShowTrick(nm, isn);
                    AdjustScoreByActCnt();
                }
                else
                {
                    uiController.skater.ShowTrickGrind(nm);
                }
            };

            if (ti.Type != TrickInfo.TrickType.GRIND)
            {
                listUtbAir.Add(utb);
                // Activation plays the motion first and sets the flag second, the reverse of the
                // deactivation order.
                utb.ActivateAction = () => 
                {
                    uiController.skater.ShowTrick(nm, isn);
                    DB.instance.dbTrick.TrickActivate(tid, true);
                    AdjustScoreByActCnt();
                };

                if (cntAir > 5) heightAir += 120f;
                cntAir++;
            }
            else
            {
                utb.ActivateAction = () => 
                {
                    uiController.skater.ShowTrickGrind(nm);
                    DB.instance.dbTrick.TrickActivate(tid, true);
                };

                if (cntGrind > 5) heightGrind += 120f;
                cntGrind++;
            }
        }

        // Runs once after the build so the new air bars show the current minus value.
        AdjustScoreByActCnt();
        
        // Applies the computed heights and keeps each content's width.
        parentRectAir.sizeDelta = new Vector2(parentRectAir.sizeDelta.x, heightAir);
        parentRectGrind.sizeDelta = new Vector2(parentRectGrind.sizeDelta.x, heightGrind);
    }

    public void AdjustScoreByActCnt()
    {
        // A negative value from GetMinusNum leaves every bar as it was.
        int minusnum = DB.instance.dbTrick.GetMinusNum();
        if (minusnum < 0) return;

        foreach (UITrickBar utb in listUtbAir)
        {
            utb.SetMinus(minusnum);
        }

        return;
    }

    public void ShowTrick(bool isshow = true)
    {
        goTrick.SetActive(isshow);
    }

    public bool IsActive()
    {
        return goTrick.activeSelf;
    }

    /// <summary>
    /// Walks TrickInfoes in order, stops at the entry with ID 123 and skips grind tricks. A star
    /// header is written whenever Star differs from curStar, and curStar then drops by one, so
    /// headers come out right only if entries are sorted by falling star. For example, a first
    /// entry of star 5 differs from 6, so "★5" is written and curStar becomes 5. Text is appended,
    /// never cleared.
    /// </summary>
    private void makeGachaList()
    {
        int curStar = 6;
        foreach (TrickInfo ti in DB.instance.dbTrick.TrickInfoes)
        {
            if (ti.ID == 123) break;
            if (ti.Type == TrickInfo.TrickType.GRIND) continue;

            if (ti.Star != curStar)
            {
                txGachaList.text += "★" + ti.Star.ToString() + "\n";
                curStar--;
            }
            // The rate shown depends on star: 5 gives 0.33%, 4 gives 0.55%, and any other value
            // gives 0.85%.
            if (ti.Star == 5) txGachaList.text += "0.33%   ";
            else if (ti.Star == 4) txGachaList.text += "0.55%   ";
            else txGachaList.text += "0.85%   ";

            if (ti.Type == TrickInfo.TrickType.NOLLIE) txGachaList.text += "NOLLIE ";

            txGachaList.text += ti.Name + "\n";
        }
    }
}
