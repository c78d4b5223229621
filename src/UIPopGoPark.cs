/*
 * Pops up a player's park card. ShowPopup fills the name, dresses a SkaterEdit preview in that
 * player's outfit and sets the park image. btnGoPark leads to toChangePark, which either offers a
 * return home or downloads the chosen park and switches to it. The last shown user name is
 * remembered, so reopening the same card skips reloading. ActChangePark is a callback set by the
 * opener and run just before UIController.GoOtherPark.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UIPopGoPark : MonoBehaviour
{
    [SerializeField] UIController uiController;
    public UnityAction ActChangePark;
    public string CurrentStrWear, CurrentStrTrick;
    [SerializeField] GameObject goPop;
    [SerializeField] Text txName;
    [SerializeField] RectTransform rectTxPark;
    [SerializeField] Image imgPark;
    [SerializeField] SkaterEdit skaterEdit;
    [SerializeField] Button btnGoPark;
    [SerializeField] GameObject goNotOpen;
    string currentUserName;
    
    void Awake(){
        btnGoPark.onClick.AddListener(toChangePark);
        skaterEdit.SetSkater();
    }
    public void ShowPopup(bool isOpen, string uname, string dname, string wear, string trick, Sprite sprite=null)
    {
        // Same user as last time: the card only reappears and is re-posed, and isOpen and sprite
        // are ignored.
        if(uname == currentUserName){
            goPop.SetActive(true);
            Invoke("setPose",0.01f);            
            return;
        }
        // Clearing the sprite keeps the previous park's image from showing while a new one loads.
        imgPark.sprite = null;
        currentUserName = uname;

        txName.text = dname;
        CurrentStrWear = wear;
        CurrentStrTrick = trick;

        skaterEdit.SetAllTex(DB.instance.GetHashByStrWear(wear));
        // Places the park label 50 units to the right of the rendered name width.
        rectTxPark.anchoredPosition = new Vector2(50 + txName.preferredWidth, rectTxPark.anchoredPosition.y);
        // A closed park loads no image, hides the go button and shows the not-open marker.
        if(isOpen){
            if(sprite==null) {
                DB.instance.connect.GetParkImage(imgPark, uname);
            } else {
                imgPark.sprite = sprite;
            }
        }
        rectTxPark.gameObject.SetActive(isOpen);
        goNotOpen.SetActive(!isOpen);
        btnGoPark.gameObject.SetActive(isOpen);
        goPop.SetActive(true);
        // The pose is applied 0.01 s later, after the popup is active. Invoke finds setPose by its
        // string name, so renaming the method breaks the call.
        Invoke("setPose",0.01f);
    }
    private void setPose(){
        skaterEdit.SetPose();
    }
    public bool IsPop(){
        return goPop.activeSelf;
    }
    public void ToPopClose()
    {
        goPop.SetActive(false);
    }
    private void toChangePark()
    {
        goPop.SetActive(false);
        uiController.uiVisitor.gameObject.SetActive(false);
        uiController.dialog.PutDialogLoading();
        // The player's own park: in OTHERPARK a yes/no dialog offers to go home, and in MYPARK
        // only a notice appears.
        if(currentUserName == DB.instance.UserID) {
            if(DB.instance.gameMode == DB.GameMode.OTHERPARK){
                uiController.dialog.ActYes = () => {
                    DB.instance.CurrentParkOwnerName = currentUserName;
                    DB.instance.connect.ClearVisitCache();
                    ActChangePark();
                    uiController.GoOtherPark(0);
                };
                if(DB.instance.Lang == "ja"){
                    uiController.dialog.PutDialogYesNo("自分のパークです\n帰りますか？");
                } else {
                    uiController.dialog.PutDialogYesNo("This is my park.\nWould you like to go back to my park？");
                }
            } else if(DB.instance.gameMode == DB.GameMode.MYPARK){
                if(DB.instance.Lang == "ja"){
                    uiController.dialog.PutDialogOk("自分のパークです");
                } else {
                    uiController.dialog.PutDialogOk("This is my park.");
                }
            }
        } else {
            // Another player's park comes from pj_<name>.json. On success the owner is recorded,
            // the visit cache is cleared, one visit is sent and GoOtherPark(1) runs; on failure
            // only a message appears.
            string strFile = "pj_" + currentUserName + ".json";
            DB.instance.connect.GetParkJson(strFile, () => {
                DB.instance.CurrentParkOwnerName = currentUserName;
                DB.instance.connect.ClearVisitCache();
                DB.instance.connect.Visit(1);
                uiController.dialog.RemoveDialogLoading();
                ActChangePark();
                uiController.GoOtherPark(1);
            }, () => {
                if(DB.instance.Lang=="ja"){
                    uiController.dialog.PutDialogOk("通信に失敗しました");
                } else {
                    uiController.dialog.PutDialogOk("Failed to data connection.");
                }
            });
        }
    }
}
