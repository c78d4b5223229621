/*
 * Shows a grid of other players' park thumbnails in two tabs, New and Pick. MakeList rebuilds a
 * tab's grid and hands its list of Image components to DB.instance.connect.GetOtherUsers, which
 * fills them. The New list is fetched again whenever ShowOtherParks opens the panel and DB reports
 * an update is due; the Pick list is fetched on the first switch to its tab. Tapping a thumbnail
 * opens UIPopGoPark with the entry at the same index in ListParkInfoNew or ListParkInfoPick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;

public class UIOtherPark : MonoBehaviour
{
    [SerializeField] UIController uiController;
    [SerializeField] GameObject goOther;
    [SerializeField] Button btnTabNew, btnTabPick;
    [SerializeField] Text txTabNew, txTabPick;
    [SerializeField] GameObject goNew, goPick, goContentNew, goContentPick;
    GameObject pfbThm;
    int idSelectPark;
	/// <summary>
	/// Index i in each image list is thumbnail i, and it matches entry i of the DB park info list
	/// for that tab.
	/// </summary>
	List<Image> imgThms = new List<Image>();
    List<Image> imgThmsPick = new List<Image>();
	
    void Awake(){
        btnTabNew.onClick.AddListener(toTabNew);
        btnTabPick.onClick.AddListener(toTabPick);
        pfbThm = Resources.Load<GameObject>("Prefab/ui/thmPark");
    }

    void Start()
    {
        // On wide screens the whole panel moves left by the full WideMargin.
        if(DB.instance.IsWide){
            RectTransform rtThm = goOther.GetComponent<RectTransform>();
            rtThm.anchoredPosition = new Vector2(rtThm.anchoredPosition.x - DB.instance.WideMargin, rtThm.anchoredPosition.y);
        }
    }

    private void toTabNew(){
        // Acts only when Pick is showing; the active tab label is full white and the inactive one
        // is at half alpha.
        if(goPick.activeSelf){
            txTabNew.color = new Color(1,1,1,1);
            txTabPick.color = new Color(1,1,1,0.5f);
            goPick.SetActive(false);
            goNew.SetActive(true);
        }
    }
    private void toTabPick(){
        if(goNew.activeSelf) {
            goNew.SetActive(false);
            goPick.SetActive(true);
            txTabPick.color = new Color(1,1,1,1);
            txTabNew.color = new Color(1,1,1,0.5f);
        }
		// The Pick list is fetched only on the first visit; it refills only while imgThmsPick is
		// empty, so it is never refreshed after a load. A failed load empties it for the next visit.
		if(imgThmsPick.Count == 0){
            uiController.dialog.PutDialogLoading();
            imgThmsPick = new List<Image>();
            MakeList(goContentPick, imgThmsPick, 24);
            DB.instance.connect.GetOtherUsers(false, imgThmsPick, () => {
                uiController.dialog.RemoveDialogLoading();
            }, () => {
                if(DB.instance.Lang=="ja"){
                    uiController.dialog.PutDialogOk("通信に失敗しました");
                } else {
                    uiController.dialog.PutDialogOk("Failed to data connection.");
                }
                imgThmsPick = new List<Image>();
            });
        }
    }
    /// <summary>
    /// Always resets to the New tab, even when hiding. The list reloads only when showing and
    /// IsTimeUpdateParkList allows it; success passes true to SetTimeUpdateParkList and failure
    /// passes false.
    /// </summary>
    public void ShowOtherParks(bool isshow = true)
    {
        goOther.SetActive(isshow);
        toTabNew();
        if(isshow && DB.instance.IsTimeUpdateParkList()){
            uiController.dialog.PutDialogLoading();
            // The list is replaced before MakeList, so the thumbnail closures and GetOtherUsers
            // share the same new list.
            imgThms = new List<Image>();
            MakeList(goContentNew, imgThms, 48);

            DB.instance.connect.GetOtherUsers(true, imgThms, () => {
                uiController.dialog.RemoveDialogLoading();
                DB.instance.SetTimeUpdateParkList(true);
            }, () => {
                if(DB.instance.Lang=="ja"){
                    uiController.dialog.PutDialogOk("通信に失敗しました");
                } else {
                    uiController.dialog.PutDialogOk("Failed to data connection.");
                }
                DB.instance.SetTimeUpdateParkList(false);
            });
        }
    }
    public bool IsActive()
    {
        return goOther.activeSelf;
    }

    public void MakeList(GameObject goList, List<Image> listImg, int num){
        RectTransform rtThm = goList.GetComponent<RectTransform>();
        rtThm.sizeDelta = new Vector2(rtThm.sizeDelta.x, 300);
        rtThm.anchoredPosition = new Vector2(rtThm.anchoredPosition.x, 0);
        // Destroy is deferred to the end of the frame, so old thumbnails are removed after this
        // call.
        foreach(Transform item in goList.transform)
        {
            Destroy(item.gameObject);
        }
        float height = rtThm.sizeDelta.y;
        for(int i=0; i<num; i++){
            GameObject goThm = Instantiate(pfbThm, goList.transform);
            listImg.Add(goThm.GetComponent<Image>());
            RectTransform rtThis = goThm.GetComponent<RectTransform>();
            // Rows of four, 300 apart, centred on the row midpoint. For 48 thumbnails subNum is 11
            // and y shifts by -300*(row-5.5), so row 0 rises 1650 and row 11 drops 1650; x moves
            // +300 per column. For 24, rows span +750 to -750.
            int subNum = (num - 4)/4;
            int posVer = i / 4;
            int posHor = i % 4;
            rtThis.anchoredPosition -= new Vector2(300*-posHor, 300*(posVer-subNum/2f));

            // Height starts at 300 and grows 300 per extra row: 48 thumbnails give 3600, and 24
            // give 1800.
            if(i>3 && posHor == 0) {
                height += 300;
            }

            // idpk copies i so each closure keeps its own index. Whichever tab is active at tap
            // time decides which info list is read.
            int idpk = i;
            goThm.GetComponent<Button>().onClick.AddListener(() =>{
                if(goNew.activeSelf) {
                    uiController.uiPopGoPark.ShowPopup(true, DB.instance.ListParkInfoNew[idpk][0], DB.instance.ListParkInfoNew[idpk][1], DB.instance.ListParkInfoNew[idpk][2], DB.instance.ListParkInfoNew[idpk][3], listImg[idpk].sprite);
                } else {
                    uiController.uiPopGoPark.ShowPopup(true, DB.instance.ListParkInfoPick[idpk][0], DB.instance.ListParkInfoPick[idpk][1], DB.instance.ListParkInfoPick[idpk][2], DB.instance.ListParkInfoPick[idpk][3], listImg[idpk].sprite);
                }
            });
        }
        // Overwritten on every MakeList call; when the popup switches park, this hides the whole
        // panel.
        uiController.uiPopGoPark.ActChangePark = () => {
            goOther.SetActive(false);
        };
        // The content gets its final height, and its y is set to minus half of it, for example
        // -1800 for 48 thumbnails.
        rtThm.sizeDelta = new Vector2(rtThm.sizeDelta.x, height);
        rtThm.anchoredPosition = new Vector2(rtThm.anchoredPosition.x, - height/2);
    }
}
