/*
 * Drives the main menu. Init wires each button to a handler, and most handlers hide the main
 * button group and ask UIController to open another panel. Init also fills the class, visitor and
 * EX labels from DB.instance, and Start nudges the corner buttons on wide screens. Entering an
 * online battle is a chain of callbacks: a yes/no dialog, a stamina check, a server time fetch, a
 * daily park file download, then a scene load. Other code can refresh the labels through the
 * Set*OnBtn methods, and SetInfoVisit pops a summary of visits earned.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIMainMenu : MonoBehaviour
{
    [SerializeField] UIController uiController;
    [SerializeField] GameObject goMainBtns;
    [SerializeField] Button btnEditSkater, btnEditTrick, btnEditPark, btnGoMy, btnGoOther, btnGoOnline, btnClass, btnSetting, btnVisitor, btnEx;
    [SerializeField] GameObject goInfoVisit;
    [SerializeField] Text txInfoVisit;
    [SerializeField] Button btnCloseInfoVisit;
    /// <summary>
    /// Found by child name in Init and cached there; SetVisitorOnBtn and SetExOnBtn dereference
    /// them, so calling either before Init throws NullReferenceException.
    /// </summary>
    Text txVisitor, txEx;

    /// <summary>
    /// AddListener stacks, so Init must run only once; a second call would make every button fire
    /// its handler twice.
    /// </summary>
    public void Init()
    {
        btnEditSkater.onClick.AddListener(ToEditSkater);
        btnEditTrick.onClick.AddListener(ToEditTrick);
        btnEditPark.onClick.AddListener(ToEditPark);
        btnGoMy.onClick.AddListener(toGoMyPark);
        btnGoOther.onClick.AddListener(toGoOtherPark);
        btnGoOnline.onClick.AddListener(toOnlineBattle);
        btnClass.onClick.AddListener(toClass);
        btnSetting.onClick.AddListener(toSetting);
        btnVisitor.onClick.AddListener(toVisitor);
        btnEx.onClick.AddListener(toEx);
        btnCloseInfoVisit.onClick.AddListener(() => {goInfoVisit.SetActive(false);});

        // The class label is derived from the rank history by DB.GetClass; the visit popup opens
        // only when VisitAddVisitor is above zero.
        SetClassOnBtn(DB.instance.GetClass(DB.instance.CurrentRankHistory));
        txVisitor = btnVisitor.transform.Find("txVisitor").GetComponent<Text>();
        SetVisitorOnBtn(DB.instance.CurrentVisitor);
        txEx = btnEx.transform.Find("txEx").GetComponent<Text>();
        SetExOnBtn(DB.instance.CurrentEx);
        if(DB.instance.VisitAddVisitor > 0){
            SetInfoVisit();
        }
    }

    void Start()
    {
        // On wide screens the class, setting, visitor and EX buttons shift right by 70% of
        // WideMargin; a margin of 100 moves each by +70 in x. It runs in Start, so the offset is
        // applied once.
        if(DB.instance.IsWide){
            float wideMargin = DB.instance.WideMargin;
            RectTransform rtBtnClass = btnClass.gameObject.GetComponent<RectTransform>();
            RectTransform rtBtnSetting = btnSetting.gameObject.GetComponent<RectTransform>();
            RectTransform rtBtnVisitor = btnVisitor.gameObject.GetComponent<RectTransform>();
            RectTransform rtBtnEx = btnEx.gameObject.GetComponent<RectTransform>();
            rtBtnClass.anchoredPosition = new Vector2(rtBtnClass.anchoredPosition.x + wideMargin * 0.7f, rtBtnClass.anchoredPosition.y);
            rtBtnSetting.anchoredPosition = new Vector2(rtBtnSetting.anchoredPosition.x + wideMargin * 0.7f, rtBtnSetting.anchoredPosition.y);
            rtBtnVisitor.anchoredPosition = new Vector2(rtBtnVisitor.anchoredPosition.x + wideMargin * 0.7f, rtBtnVisitor.anchoredPosition.y);
            rtBtnEx.anchoredPosition = new Vector2(rtBtnEx.anchoredPosition.x + wideMargin * 0.7f, rtBtnEx.anchoredPosition.y);
        }
    }

    public void ShowBtns(bool isShow = true)
    {
        goMainBtns.SetActive(isShow);
    }
    public bool IsActive()
    {
        return goMainBtns.activeSelf;
    }
    public void ToEditSkater()
    {
        goMainBtns.SetActive(false);
        uiController.OpenEditSkater(true);
    }
    public void ToEditTrick()
    {
        goMainBtns.SetActive(false);
        uiController.OpenEditTrick(true);
    }
    public void ToEditPark()
    {
        // In OTHERPARK mode the shown park belongs to another player, so the editor is refused
        // with a dialog and the main buttons stay visible.
        if(DB.instance.gameMode == DB.GameMode.OTHERPARK){
            if(DB.instance.Lang == "ja"){
                uiController.dialog.PutDialogOk("他人のパークは変更出来ません");
            } else {
                uiController.dialog.PutDialogOk("Other skater's park cannot be changed.");
            }
        } else {
            goMainBtns.SetActive(false);
            uiController.OpenEditPark(true);
        }
    }
    private void toGoMyPark(){
        // In OTHERPARK, GoOtherPark(0) takes the player back to their own park; in other modes
        // OpenSkate starts skating in the current park. The buttons hide in both cases.
        if(DB.instance.gameMode==DB.GameMode.OTHERPARK){
            uiController.GoOtherPark(0);
        } else {
            uiController.OpenSkate();
        }
        goMainBtns.SetActive(false);
    }
    private void toGoOtherPark(){
        goMainBtns.SetActive(false);
        uiController.OpenOtherPark(true);
    }
    private void toOnlineBattle(){
        if(DB.instance.Lang=="ja"){
            uiController.dialog.PutDialogYesNo("10人同時バトルです\nスタミナを30消費します\n入場しますか?");
        } else {
            uiController.dialog.PutDialogYesNo("10 skaters online battle simultaneously are taking place here. This consumes 30 stamina. Would you like to enter?");
        }
        // The confirm handler checks stamina again; below 30 it only shows a message, so nothing
        // is spent.
        uiController.dialog.ActYes = () => {
            if(DB.instance.CurrentSta < 30){
                if(DB.instance.Lang=="ja"){
                    uiController.dialog.PutDialogOk("スタミナが足りません");
                } else {
                    uiController.dialog.PutDialogOk("Sorry, your stamina are not enough.");
                }
            } else {
                // The loading dialog stays up across both network calls. DB state changes only in
                // the innermost success callback, so a failure at either step leaves stamina and
                // mode untouched.
                uiController.dialog.PutDialogLoading();
                int parkNumber = 1;
                DB.instance.connect.GetUtcTime(() => {
                    // Maintenance is judged after the server time has been refreshed; during it no
                    // park file is requested.
                    if(DB.instance.IsBattleMente()){
                        if(DB.instance.Lang=="ja"){
                            uiController.dialog.PutDialogOk("現在バトルパークの入れ替え中です\n数分お待ちください");
                        } else {
                            uiController.dialog.PutDialogOk("We are replacing park facilities now. Please wait a few minutes");
                        }
                    } else {
                        // For a non-negative day, day % 8 gives 0 to 7, and 0 maps to 8, so the
                        // park rotates daily through 1 to 8. Day 16 gives 8 and loads
                        // pj_battle_8.json; day 17 gives 1.
                        parkNumber = DB.instance.GetUtcDay() % 8;
                        if(parkNumber == 0){
                            parkNumber = 8;
                        }
                        Debug.Log("parkNumber : " + parkNumber);
                        string strFile = "pj_battle_" + parkNumber.ToString() + ".json";
                        DB.instance.connect.GetParkJson(strFile, () => {
                            // Stamina, the skater list and the game mode are all set before
                            // LoadScene, so BattlePark starts with battle state already in place.
                            DB.instance.FluctStamina(-30);
                            DB.instance.Skaters.Clear();
                            DB.instance.gameMode = DB.GameMode.BATTLE;
                            uiController.dialog.RemoveDialogLoading();
                            SceneManager.LoadScene("BattlePark");
                        }, () => {
                            if(DB.instance.Lang=="ja"){
                                uiController.dialog.PutDialogOk("通信に失敗しました");
                            } else {
                                uiController.dialog.PutDialogOk("Failed to data connection.");
                            }
                        });
                    }
                }, () => {
                    if(DB.instance.Lang=="ja"){
                        uiController.dialog.PutDialogOk("通信に失敗しました");
                    } else {
                        uiController.dialog.PutDialogOk("Failed to data connection.");
                    }
                });
            }
        };
    }
    private void toClass(){
        if(DB.instance.Lang=="ja"){
            uiController.dialog.PutDialogOk("S - A - B - C - D - E - F - G - N\n\n現在のあなたの評価です\n過去のバトル結果から算出されます");
        } else {
            uiController.dialog.PutDialogOk("S - A - B - C - D - E - F - G - N\n\nYour current rating calculated from past battle results.");
        }
    }
    private void toSetting(){
        goMainBtns.SetActive(false);
        uiController.uiSetting.SetInfo();
        uiController.uiSetting.gameObject.SetActive(true);
    }
    /// <summary>
    /// Unlike the other panels, the visitor panel also hides the header.
    /// </summary>
    private void toVisitor(){
        goMainBtns.SetActive(false);
        uiController.uiHeader.ShowHeader(false);
        uiController.uiVisitor.SetInfo();
        uiController.uiVisitor.gameObject.SetActive(true);
    }
    private void toEx(){
        goMainBtns.SetActive(false);
        uiController.uiEx.gameObject.SetActive(true);
    }

    /// <summary>
    /// Looks up the txClass child on every call, whereas the visitor and EX labels are cached in
    /// Init.
    /// </summary>
    public void SetClassOnBtn(string c){
        btnClass.transform.Find("txClass").GetComponent<Text>().text = c;
    }
    public void SetRankOnBtn(int r){

    }
    public void SetVisitorOnBtn(int v){
        txVisitor.text = v.ToString();
    }
    public void SetExOnBtn(int e){
        txEx.text = e.ToString();
    }

    /// <summary>
    /// The message combines VisitAddVisitor and VisitAddEx; the listener added in Init for
    /// btnCloseInfoVisit hides it again.
    /// </summary>
    public void SetInfoVisit(){
        if(DB.instance.Lang == "ja"){
            txInfoVisit.text = DB.instance.VisitAddVisitor.ToString() + "人が遊びに来ました\n" + DB.instance.VisitAddEx.ToString() + " EX 獲得しました";
        } else {
            txInfoVisit.text = DB.instance.VisitAddVisitor.ToString() + " skater came to my park.\nGot " + DB.instance.VisitAddEx.ToString() + " EX.";
        }
        goInfoVisit.SetActive(true);
    }
}
