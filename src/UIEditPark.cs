/*
 * Drives the park editor's on-screen controls: it wires buttons to ParkEditor, CameraController
 * and DB calls, and shows or hides panels to match the editing state. Init must run before use,
 * because it registers every click handler and loads the stock counts into the add-object
 * thumbnails. Selection, texture, add and capture panels are switched in place, and BackAction
 * closes whichever one is open, in a fixed priority order. Adding an object passes through a
 * confirm popup that may charge coins through DB before ParkEditor.AppearJib runs. Releasing saves
 * the park online, then takes a thumbnail after short Invoke delays and restores the panels.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// パークエディタの制御クラス
/// </summary>
public class UIEditPark : MonoBehaviour
{
    /// <summary>
    /// Scene references set in the Inspector; every handler below dereferences them without null
    /// checks, so each must be assigned.
    /// </summary>
    [SerializeField] private CameraController cameraController;
    [SerializeField] private UIController uiController;
    [SerializeField] private GameObject goOutline;
    [SerializeField] private GameObject RightBoard;
    [SerializeField] private GameObject onNoSelectBoard;
    [SerializeField] private GameObject onSelectBoard;
    [SerializeField] private GameObject AddBoard;
    [SerializeField] private GameObject TextureBoard;
    [SerializeField] private GameObject texBankBoard;
    [SerializeField] private GameObject texRailBoard;
    [SerializeField] private GameObject texCtnBoard;
    [SerializeField] private GameObject UndoRedoBoard;
    [SerializeField] private GameObject captureBoard;
    [SerializeField] private RectTransform rectBlackL;
    [SerializeField] private RectTransform rectBlackR;

    [SerializeField] private Button btnAdd;
    [SerializeField] private Button btnMove;
    [SerializeField] private Button btnRot;
    [SerializeField] private Button btnScale;
    [SerializeField] private Button btnRelease;
    [SerializeField] private Button btnReserve;
    [SerializeField] private Button btnTexAll;
    [SerializeField] private Button btnTexEach;
    [SerializeField] private Button btnRemove;
    [SerializeField] private Button btnSnap;
    [SerializeField] private Button btnCopy;
    [SerializeField] private Button btnUndo;
    [SerializeField] private Button btnRedo;
    [SerializeField] private Button btnEnd;
    [SerializeField] private Button btnCapture;
    [SerializeField] private Button btnCaptureCancel;

    /// <summary>
    /// One thumbnail button per addable object; its index is mapped to a stock id in Init, and its
    /// sprite name gives the id in addJibSelect.
    /// </summary>
    [SerializeField] private Button[] btnsThmObject;
    [SerializeField] private Button[] btnsTabTex;
    [SerializeField] private Image[] imgsTabTex;
    [SerializeField] private Button[] btnsThmTex;
    [SerializeField] private Text txCoinHeaderNum;
    [SerializeField] private Button btnCoinHeader;

    [SerializeField] private GameObject addPop;
    [SerializeField] private Image imgAddPopThm;
    [SerializeField] private GameObject goAddPopCoinThm;
    [SerializeField] private Text txAddPopCoinNum;
    [SerializeField] private Button btnAddPopYes;
    [SerializeField] private Button btnAddPopNo;

    /// <summary>
    /// Editor model holding the selection, the object list (jibList) and the undo history that most
    /// handlers read or change.
    /// </summary>
    public ParkEditor parkEditor;

    /// <summary>
    /// Index of the current texture tab, passed to ParkEditor.ToChangeTex; it starts at 0, so the
    /// first toChangeTexTab(1) call is never skipped.
    /// </summary>
    private int nowTabTex = 0;

    private UIParkJibAddThm[] thmsAddSection = new UIParkJibAddThm[100];
    /// <summary>
    /// Filled in Init from btnsThmObject, so at most 100 buttons fit; slots past the button count
    /// stay null, which UpdateAddBoardInfo checks for.
    /// </summary>
    private UIParkJibAddThm[] thmsAddObject = new UIParkJibAddThm[100];
    /// <summary>
    /// Object id picked in addJibSelect and read later by exeAddJib, so the popup's confirm acts on
    /// the last thumbnail tapped.
    /// </summary>
    private int idAdd = 0;

    /// <summary>
    /// Set by any texture change and cleared on save; together with jibList.IsUndo it decides
    /// whether Save (Reserve) or Release is offered.
    /// </summary>
    private bool isChangeTex = false;

    /// <summary>
    /// スイッチに対応するボタンクリックイベント追加
    /// </summary>
    public void Init()
    {
        // インスペクタからハードコーディング
        btnMove.onClick.AddListener(toMove);
        btnRot.onClick.AddListener(toRot);
        btnScale.onClick.AddListener(toScale);

        btnTexAll.onClick.AddListener(toTexAll);
        btnTexEach.onClick.AddListener(toTexEach);
        btnAdd.onClick.AddListener(toAdd);
        btnRemove.onClick.AddListener(toRemove);
        btnCopy.onClick.AddListener(toCopy);

        btnRelease.onClick.AddListener(toRelease);
        btnReserve.onClick.AddListener(toReserve);
        btnSnap.onClick.AddListener(toSnap);
        btnUndo.onClick.AddListener(toUndo);
        btnRedo.onClick.AddListener(toRedo);
        btnEnd.onClick.AddListener(toEnd);
        btnCapture.onClick.AddListener(toCapture);
        btnCaptureCancel.onClick.AddListener(toCaptureCancel);

        btnAddPopYes.onClick.AddListener(toAddPopYes);
        btnAddPopNo.onClick.AddListener(toAddPopNo);
        btnCoinHeader.onClick.AddListener(() => { uiController.uiHeader.ShowAddCoin(); });

        // タブボタン追加
        for (int i = 0; i < btnsTabTex.Count(); i++)
        {
            // The loop variable is copied so each lambda keeps its own tab index instead of the
            // final value of i.
            int tid = i;
            btnsTabTex[i].onClick.AddListener(()=> { toChangeTexTab(tid); });
        }

        // テクスチャボタン登録
        for (int i = 0; i < btnsThmTex.Count(); i++)
        {
            int tid = i;
            btnsThmTex[i].onClick.AddListener(()=> { toChangeTex(tid); });
        }

        // For each object thumbnail, registers the popup opener, caches its UIParkJibAddThm and
        // shows its current stock.
        for (int i = 0; i < btnsThmObject.Count(); i++)
        {
            int t = i;
            btnsThmObject[i].onClick.AddListener(() => { addJibSelect(t); });
            thmsAddObject[i] = btnsThmObject[i].gameObject.GetComponent<UIParkJibAddThm>();

            // Stock ids equal the button index except for two ranges: indexes 45 to 55 map to 500
            // to 510 (for example index 47 gives 502), and index 58 maps to 511.
            int gid = i;
            if (t >= 45 && t <= 55) { gid = 500 + (i - 45); }
            else if (t == 58) { gid = 511; }

            thmsAddObject[i].SetNum(DB.instance.dbJib.GetStockInfo(gid));
        }
    }

    // 初期化
    private void Start()
    {
        // On wide screens the right and add panels and the redo button move left by WideMargin and
        // the undo button moves right, keeping them inside the wider frame.
        if (DB.instance.IsWide)
        {
            RectTransform rRight = RightBoard.GetComponent<RectTransform>();
            RectTransform rAdd = AddBoard.GetComponent<RectTransform>();
            RectTransform rUndo = btnUndo.gameObject.GetComponent<RectTransform>();
            RectTransform rRedo = btnRedo.gameObject.GetComponent<RectTransform>();
            rRight.anchoredPosition = new Vector2(rRight.anchoredPosition.x - DB.instance.WideMargin, rRight.anchoredPosition.y);
            rAdd.anchoredPosition = new Vector2(rAdd.anchoredPosition.x - DB.instance.WideMargin, rAdd.anchoredPosition.y);
            rUndo.anchoredPosition = new Vector2(rUndo.anchoredPosition.x + DB.instance.WideMargin, rUndo.anchoredPosition.y);
            rRedo.anchoredPosition = new Vector2(rRedo.anchoredPosition.x - DB.instance.WideMargin, rRedo.anchoredPosition.y);
        }

        // When width/height is below 1.777, both black side bars are pushed outward in proportion.
        // Example: a 4:3 screen gives 1.333, a shortfall of about 0.444, so each bar's x is
        // multiplied by about 1.222.
        float ta = (float)Screen.width / (float)Screen.height;
        if (ta < 1.777f)
        {
            float tal = 1.777f - ta;
            rectBlackR.anchoredPosition = new Vector2(rectBlackR.anchoredPosition.x * (1.0f + tal / 2.0f), rectBlackR.anchoredPosition.y);
            rectBlackL.anchoredPosition = new Vector2(rectBlackL.anchoredPosition.x * (1.0f + tal / 2.0f), rectBlackL.anchoredPosition.y);
        }
    }

    private void Update()
    {
        // The Z key removes the selected object, but only while something is selected.
        if (Input.GetKeyDown(KeyCode.Z) && parkEditor.SelectTransform != null)
        {
            toRemove();
            return;
        }
    }

    /// <summary>
    /// パークエディタ開始
    /// </summary>
    public void StartDesign()
    {
        // Opens the editor with nothing selected and the full button set; showButtons also sets
        // Reserve or Release, and the check below does the same again after InitDesign.
        RightBoard.SetActive(true);
        onNoSelectBoard.SetActive(true);
        onSelectBoard.SetActive(false);
        UndoRedoBoard.SetActive(true);
        
        parkEditor.InitDesign();
        goOutline.SetActive(true);
        showButtons(true);
        // Unsaved work, meaning a texture change or any undo step, offers Save (Reserve);
        // otherwise Release is offered.
        if (isChangeTex || parkEditor.jibList.IsUndo())
        {
            btnReserve.gameObject.SetActive(true);
            btnRelease.gameObject.SetActive(false);
        }
        else
        {
            btnReserve.gameObject.SetActive(false);
            btnRelease.gameObject.SetActive(true);
        }

        // Moves the camera to the design view at a distance worked out from the park's size.
        cameraController.SetDesignPosition(parkEditor.GetDistancePark());
    }

    /// <summary>
    /// パークエディタが動いているかチェック
    /// </summary>
    /// <returns></returns>
    public bool IsActive()
    {
        // The editor counts as active only while the camera is in DESIGN mode, since toEnd
        // switches the camera back to the menu position.
        return cameraController.mode == CameraController.ModeCamera.DESIGN;
    }

    /// <summary>
    /// 戻るボタン動作
    /// </summary>
    public void BackAction()
    {
        // Handles the back action in priority order: undo if the undo button is showing, then
        // capture, add panel, texture panel, selection, and finally leaving the editor. When undo
        // is possible, back undoes instead of closing panels.
        if(btnUndo.gameObject.activeInHierarchy)
        {
            toUndo();
        }
        else if(captureBoard.activeSelf)
        {
            toCaptureCancel();
        }
        else if (AddBoard.activeSelf)
        {
            toAdd();
        }        
        else if (TextureBoard.activeSelf)
        {
            endTex();
        }
        else if (onSelectBoard.activeSelf)
        {
            SelectEndUI();
        }
        else
        {
            toEnd();
        }
    }

    //EDIT系
    /// <summary>
    /// エディット終了
    /// </summary>
    public void toEnd()
    {
        Debug.Log("toEnd");
        TextureBoard.SetActive(false);
        AddBoard.SetActive(false);
        RightBoard.SetActive(false);
        goOutline.SetActive(false);
        UndoRedoBoard.SetActive(false);

        // The camera is sent back to the menu before ParkEditor.End runs, and then the UI
        // controller closes this editor.
        cameraController.SetMenuPosition();
        parkEditor.End();
        uiController.OpenEditPark(false);
    }

    private void toReserve()
    {
        // Saves the park, reports the number of recorded actions to DB, then clears the action
        // history so undo and redo start empty again.
        parkEditor.ReservePark();
        DB.instance.SetParkMove(parkEditor.jibList.GetActionCount());
        parkEditor.jibList.ResetAction();
        btnReserve.gameObject.SetActive(false);
        btnRelease.gameObject.SetActive(true);
        btnUndo.gameObject.SetActive(false);
        btnRedo.gameObject.SetActive(false);

        // A saved park has no pending texture change, so Release becomes available on the next
        // refresh.
        isChangeTex = false;
        if (DB.instance.Lang == "ja") { uiController.dialog.PutDialogOk("保存しました"); }
        else { uiController.dialog.PutDialogOk("The current park has been saved."); }
    }

    private void toRelease()
    {
        // Release is allowed only when DB reports the release interval has passed; the English and
        // Japanese messages give it as once per hour.
        if (DB.instance.IsParkReleaseDate())
        {
            RightBoard.SetActive(false);
            goOutline.SetActive(false);
            UndoRedoBoard.SetActive(false);
            // Hides the editor panels and the camera slider so the thumbnail capture shows only
            // the park.
            cameraController.SetSlider(false);
            if (DB.instance.Lang == "ja") { uiController.dialog.PutDialogOk("サムネイルを撮影します\nその後自動で公開されます"); }
            else { uiController.dialog.PutDialogOk("Please take capture for a thumbnail. It will be published automatically afterwards"); }

            // The capture board opens only once the player closes the info dialog.
            uiController.dialog.ActOk = delegate {
                captureBoard.SetActive(true);            
            };
        }
        else
        {
            if (DB.instance.Lang == "ja") { uiController.dialog.PutDialogOk("パークの公開は1時間に1回までです。前回の公開から1時間経つまでお待ち下さい"); }
            else { uiController.dialog.PutDialogOk("Release is up to once per hour. Please wait until one hour has passed since the last release."); }
            return;
        }
    }

    /// <summary>
    /// 公開実施
    /// </summary>
    private void toCapture()
    {
        // Uploads the park first; the thumbnail is taken only after the upload succeeds.
        uiController.dialog.PutDialogLoading();

        DB.instance.connect.SaveParkJson(
              // 成功時
              delegate {
                  // Records the release time, which IsParkReleaseDate checks next time, then
                  // captures after a 0.1 s delay through Invoke.
                  DB.instance.SetLastRelease();
                  uiController.dialog.RemoveDialog();
                  captureBoard.SetActive(false);
                  // Invoke finds the method by its name as a string, so renaming capturePark means
                  // changing this string too.
                  Invoke("capturePark", 0.1f); 
              },
              // 失敗時
              delegate {
                  // On failure the capture board stays open and the editor panels stay hidden, so
                  // the player can try again or cancel.
                  if (DB.instance.Lang == "ja") { uiController.dialog.PutDialogOk("通信に失敗しました\nパーク情報を送れませんでした"); }
                  else { uiController.dialog.PutDialogOk("Failed to data connection. Park information was not sent."); }
              }
        );
    }

    private void capturePark()
    {
        uiController.pictureController.TakePark();
        // Waits one second after the picture request before restoring the editor and showing the
        // release message.
        Invoke("endRelease", 1);
    }

    private void endRelease()
    {        
        RightBoard.SetActive(true);
        goOutline.SetActive(true);
        UndoRedoBoard.SetActive(true);
        cameraController.SetSlider(true);
        captureBoard.SetActive(false);
        if (DB.instance.Lang == "ja") { uiController.dialog.PutDialogOk("公開しました"); }
        else { uiController.dialog.PutDialogOk("Park was released."); }
    }

    /// <summary>
    /// Undoes the hiding done by toRelease without uploading anything.
    /// </summary>
    private void toCaptureCancel()
    {
        captureBoard.SetActive(false);
        RightBoard.SetActive(true);
        goOutline.SetActive(true);
        UndoRedoBoard.SetActive(true);
        cameraController.SetSlider(true);
    }

    public bool OnCapture()
    {
        return captureBoard.activeSelf;
    }

    //EDIT共通系
    public void Select()
    {
        // A negative SelectIdp means nothing is selected, so the selection UI is left as it is.
        if (parkEditor.SelectIdp < 0) return;
        onNoSelectBoard.SetActive(false);
        onSelectBoard.SetActive(true);
        // Rotation is hidden for object id 50; scale is shown only for ids below 47 or from 500 to
        // 544.
        btnRot.gameObject.SetActive(parkEditor.SelectIdp != 50);
        btnScale.gameObject.SetActive(parkEditor.SelectIdp >= 500 && parkEditor.SelectIdp < 545 || parkEditor.SelectIdp < 47);
        btnUndo.gameObject.SetActive(parkEditor.jibList.IsUndo());
        btnRedo.gameObject.SetActive(parkEditor.jibList.IsRedo());

    }

    public void SelectEndUI()
    {
        // Returns early when the no-selection board already shows, so the selection is not ended
        // twice.
        if (onNoSelectBoard.activeSelf) return;
        onNoSelectBoard.SetActive(true);
        onSelectBoard.SetActive(false);

        if (parkEditor.SelectIdp > -1)
        {
            // Closes a texture panel that is still open before the selection ends.
            if (texBankBoard.activeSelf || texRailBoard.activeSelf || texCtnBoard.activeSelf)
            {
                TapGround();
            }
        }

        parkEditor.SelectEnd();

        // Undo and redo buttons reflect the history after SelectEnd, which may have recorded the
        // finished edit.
        btnUndo.gameObject.SetActive(parkEditor.jibList.IsUndo());
        btnRedo.gameObject.SetActive(parkEditor.jibList.IsRedo());

        if (isChangeTex || parkEditor.jibList.IsUndo())
        {
            btnReserve.gameObject.SetActive(true);
            btnRelease.gameObject.SetActive(false);
        }
        else
        {
            btnReserve.gameObject.SetActive(false);
            btnRelease.gameObject.SetActive(true);
        }
    }

    public void TapGround()
    {
        // Tapping empty ground closes an open texture panel and refreshes undo and redo.
        if (TextureBoard.activeSelf)
        {
            endTex();            
        }

        btnUndo.gameObject.SetActive(parkEditor.jibList.IsUndo());
        btnRedo.gameObject.SetActive(parkEditor.jibList.IsRedo());
    }

    //移動回転スケール系
    private void toMove()
    {
        parkEditor.ToMove();
    }
    private void toRot()
    {
        parkEditor.ToRot();
    }

    private void toScale()
    {
        parkEditor.ToScale();
    }

    private void toCopy()
    {
        // Refuses to copy once the object count has reached NumJibMax.
        if(parkEditor.jibList.GetJibsCount() >= parkEditor.NumJibMax)
        {
            if (DB.instance.Lang == "ja") { uiController.dialog.PutDialogOk("オブジェクトの数が最大値です\nこれ以上は増やせません"); }
            else { uiController.dialog.PutDialogOk("You cannot increase more than this. The number of objects is maximum."); }            
            return;
        }

        // Duplicate returns false for objects that cannot be copied; the message points the player
        // to the add panel instead.
        if(!parkEditor.Duplicate())
        {
            if (DB.instance.Lang == "ja") { uiController.dialog.PutDialogOk("これはコピー出来ません\n[ADD]ボタンから追加して下さい"); }
            else { uiController.dialog.PutDialogOk("This can not be copied. Please use the [ADD] button."); }
        }
    }

    //ADD系    
    private void toAdd()
    {
        // The count check runs before the toggle below, so at the object limit this button neither
        // opens nor closes the add panel.
        if (parkEditor.jibList.GetJibsCount() >= parkEditor.NumJibMax)
        {
            if (DB.instance.Lang == "ja") { uiController.dialog.PutDialogOk("オブジェクトの数が最大値です\nこれ以上は増やせません"); }
            else { uiController.dialog.PutDialogOk("You cannot increase more than this. The number of objects is maximum."); }
            return;
        }

        // Toggles the add panel: the slider and main buttons come back when the panel was open
        // (now closing) and are hidden when it opens. The Add button stays visible either way so
        // it can close the panel again.
        cameraController.SetSlider(AddBoard.activeSelf);
        txCoinHeaderNum.text = DB.instance.CurrentCoin.ToString();
        showButtons(AddBoard.activeSelf);
        btnAdd.gameObject.SetActive(true);
        AddBoard.SetActive(!AddBoard.activeSelf);
    }

    private void addJibSelect(int id) {
        imgAddPopThm.sprite = btnsThmObject[id].gameObject.GetComponent<Image>().sprite;
        // Reads characters 3 to 5 of the sprite name as the object id; the name must be at least
        // six characters long with digits there, or Substring or int.Parse throws.
        idAdd = int.Parse(imgAddPopThm.sprite.name.Substring(3, 3));
        JibStockInfo tinfo = DB.instance.dbJib.GetStockInfo(idAdd);
        // The popup text holds the price; toAddPopYes parses it back, so this text decides what is
        // charged.
        txAddPopCoinNum.text = tinfo.Cost.ToString();

        // Free when stock remains or when Stock is 999.
        if (tinfo.Remain > 0 || tinfo.Stock == 999)
        {
            txAddPopCoinNum.text = "0";
        }
        // For limited stock the coin icon and price show only once Remain reaches zero; with Stock
        // 999 they stay hidden.
        if (tinfo.Stock < 999)
        {
            goAddPopCoinThm.SetActive(tinfo.Remain <= 0);
            txAddPopCoinNum.gameObject.SetActive(tinfo.Remain <= 0);
        }
        else
        {
            goAddPopCoinThm.SetActive(false);
            txAddPopCoinNum.gameObject.SetActive(false);
        }

        addPop.SetActive(true);
    }

    private void toAddPopYes()
    {
        // The price comes from the popup text set in addJibSelect, for example "0" for an object
        // still in stock.
        int tNum = int.Parse(txAddPopCoinNum.text);
        if (tNum > DB.instance.CurrentCoin)
        {
            if (DB.instance.Lang == "ja") { uiController.dialog.PutDialogOk("コインが足りません"); }
            else { uiController.dialog.PutDialogOk("Sorry, your COIN are not enough."); }
        }
        else if(tNum > 0)
        {
            uiController.dialog.PutDialogLoading();
            // A non-zero price is paid through DB, and the object appears only after the server
            // confirms; the header coins refresh first.
            DB.instance.UnlockJibSave(idAdd, tNum,
               // 成功時
               delegate {
                   uiController.dialog.RemoveDialog();
                   uiController.uiHeader.ResetHeaderInfo();
                   exeAddJib();
               },
               // 失敗時
               delegate {
                   if (DB.instance.Lang == "ja") { uiController.dialog.PutDialogOk("通信に失敗しました"); }
                   else { uiController.dialog.PutDialogOk("Failed to data connection."); }
               }
            );
        }
        else
        {
            // Free objects are placed right away without contacting the server.
            exeAddJib();
        }
    }

    private void exeAddJib()
    {
        // Places the object chosen in addJibSelect, closes the popup and add panel, and restores
        // the normal buttons and slider.
        parkEditor.AppearJib(idAdd, true);
        addPop.SetActive(false);
        AddBoard.SetActive(false);
        showButtons(true);
        btnAdd.gameObject.SetActive(true);
        cameraController.SetSlider(true);

        UpdateAddBoardInfo(idAdd);
    }

    public void UpdateAddBoardInfo(int idp)
    {
        // Refreshes the stock count on every thumbnail whose id matches idp; null slots are the
        // unused array entries beyond the button count.
        for (int i = 0; i < thmsAddObject.Count(); i++)
        {
            if (thmsAddObject[i] != null)
            {
                if (thmsAddObject[i].id == idp)
                {
                    thmsAddObject[i].SetNum(DB.instance.dbJib.GetStockInfo(idp));
                }
            }
        }
    }

    private void toAddPopNo()
    {
        addPop.SetActive(false);
    }

    //Remove系
    private void toRemove()
    {
        parkEditor.ToRemove();
    }


    //Snap系
    private void toSnap()
    {
        // Flips snapping and shows the new state on the button's "txOnOff" child label, which must
        // exist.
        parkEditor.IsSnap = !parkEditor.IsSnap;
        if(parkEditor.IsSnap)
        {
            btnSnap.transform.Find("txOnOff").GetComponent<Text>().text = "ON";
        }
        else
        {
            btnSnap.transform.Find("txOnOff").GetComponent<Text>().text = "OFF";
        }
    }

    //Undo系
    private void toUndo()
    {
        // true asks ParkEditor for an undo and false for a redo.
        parkEditor.ToUnRedo(true);
    }
    private void toRedo()
    {
        parkEditor.ToUnRedo(false);
    }

    //Texture系
    private void toTexAll()
    {
        // Pressing either texture button while the panel is open closes it; otherwise it opens the
        // panel and keeps the pressed button visible so it can close it again.
        if (TextureBoard.activeSelf) { endTex(); return; }
        toTex();
        btnTexAll.gameObject.SetActive(true);
    }

    private void toTexEach()
    {
        if (TextureBoard.activeSelf) { endTex(); return; }
        toTex();
        btnTexEach.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the main buttons, shows every tab and selects tab 1; if tab 1 is already current,
    /// toChangeTexTab returns early and the boards keep their last state.
    /// </summary>
    private void toTex()
    {
        showButtons(false);
        TextureBoard.SetActive(true);
        foreach (Button t in btnsTabTex) { t.gameObject.SetActive(true); }
        toChangeTexTab(1);
    }
    private void endTex()
    {
        showButtons(true);
        TextureBoard.SetActive(false);
    }

    private void toChangeTexTab(int ti)
    {
        // Selecting the current tab again does nothing.
        if (ti == nowTabTex) { return; }
        for (int i = 0; i < imgsTabTex.Count(); i++)
        {
            // The selected tab gets the higher alpha (0.71) and the others 0.55.
            if (i == ti) { imgsTabTex[i].color = new Color(0f, 0.02f, 0.08f, 0.71f); }
            else { imgsTabTex[i].color = new Color(0f, 0.02f, 0.08f, 0.55f); }
        }
        // Tabs 0 to 2 share one texture board, while tabs 3 and 4 each have their own.
        texBankBoard.SetActive(ti <= 2);
        texRailBoard.SetActive(ti == 3);
        texCtnBoard.SetActive(ti == 4);
        nowTabTex = ti;
    }

    private void toChangeTex(int id)
    {
        // Applies texture id to the current tab and marks the park as changed, so Save (Reserve)
        // replaces Release.
        parkEditor.ToChangeTex(nowTabTex,id);
        isChangeTex = true;
    }
    //サブ
    private void showButtons(bool isshow)
    {
        // Shows or hides the main editing controls together; Release and Save are both hidden when
        // the rest is hidden and otherwise follow the unsaved-work rule.
        btnEnd.gameObject.SetActive(isshow);
        btnTexAll.gameObject.SetActive(isshow);
        btnAdd.gameObject.SetActive(isshow);
        btnRemove.gameObject.SetActive(isshow);
        btnMove.gameObject.SetActive(isshow);
        btnRot.gameObject.SetActive(isshow);
        btnScale.gameObject.SetActive(isshow);
        btnTexEach.gameObject.SetActive(isshow);
        UndoRedoBoard.SetActive(isshow);
        if (isshow)
        {
            if (isChangeTex || parkEditor.jibList.IsUndo())
            {
                btnReserve.gameObject.SetActive(true);
                btnRelease.gameObject.SetActive(false);
            }
            else
            {
                btnReserve.gameObject.SetActive(false);
                btnRelease.gameObject.SetActive(true);
            }
        }
        else
        {
            btnReserve.gameObject.SetActive(false);
            btnRelease.gameObject.SetActive(false);
        }
    }
}
