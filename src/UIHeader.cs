/*
 * Runs the top header. It shows the user name, total X, coins and stamina from DB.instance, lets
 * the user rename, and offers X, coin and stamina purchases through the shared dialog. Init wires
 * the buttons and places the name button just after the name text. ResetHeaderInfo re-reads all
 * four values and is called by other panels after they change DB values. Coin and stamina
 * purchases hand callbacks to the dialog (ActCoin, ActYes) that check the X balance, update DB,
 * save, and then refresh the header.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHeader : MonoBehaviour
{
    [SerializeField] UIController uiController = default;
    [SerializeField] GameObject goHeader = default;
    [SerializeField] Text txName = default;
    [SerializeField] GameObject goX = default;
    [SerializeField] GameObject goCoin = default;
    [SerializeField] GameObject goSta = default;
    [SerializeField] Text txX = default;
    [SerializeField] Text txCoin = default;
    [SerializeField] Text txSta = default;
    [SerializeField] InputField inputName = default;
    [SerializeField] Button btnName = default;
    [SerializeField] Button btnAddX = default;
    [SerializeField] Button btnAddCoin = default;
    [SerializeField] Button btnAddSta = default;

    /// <summary>
    /// Both are cached in Init. The name button's x is defRectX_btnName plus the name text's
    /// preferred width, so the button follows the end of the name.
    /// </summary>
    private RectTransform rectBtnName;
    private float defRectX_btnName;

    private void Start()
    {
        // On wide screens the three currency boxes move left by half the margin, and the name
        // input, text and button move right by half. A margin of 100 shifts each by 50.
        if (DB.instance.IsWide)
        {
            float margin = DB.instance.WideMargin;

            RectTransform rectSta = goSta.GetComponent<RectTransform>();
            RectTransform rectCoin = goCoin.GetComponent<RectTransform>();
            RectTransform rectX = goX.GetComponent<RectTransform>();

            RectTransform rectInput = inputName.gameObject.GetComponent<RectTransform>();
            RectTransform rectName = txName.gameObject.GetComponent<RectTransform>();
            RectTransform rectBtn = btnName.gameObject.GetComponent<RectTransform>();

            rectSta.anchoredPosition = new Vector2(rectSta.anchoredPosition.x - (margin / 2), rectSta.anchoredPosition.y);
            rectCoin.anchoredPosition = new Vector2(rectCoin.anchoredPosition.x - (margin / 2), rectCoin.anchoredPosition.y);
            rectX.anchoredPosition = new Vector2(rectX.anchoredPosition.x - (margin / 2), rectX.anchoredPosition.y);
            rectInput.anchoredPosition = new Vector2(rectInput.anchoredPosition.x + (margin / 2), rectInput.anchoredPosition.y);
            rectName.anchoredPosition = new Vector2(rectName.anchoredPosition.x + (margin / 2), rectName.anchoredPosition.y);
            rectBtn.anchoredPosition = new Vector2(rectBtn.anchoredPosition.x + (margin / 2), rectBtn.anchoredPosition.y);
        }
    }

    public void Init()
    {
        btnName.onClick.AddListener(changeName);
        btnAddX.onClick.AddListener(showAddX);
        btnAddCoin.onClick.AddListener(ShowAddCoin);
        btnAddSta.onClick.AddListener(showAddSta);
        inputName.onEndEdit.AddListener((string str) => { endEdit(str); });

        ResetHeaderInfo();
        rectBtnName = btnName.gameObject.GetComponent<RectTransform>();
        // The starting x is recorded before the first move, so every rename recomputes from it and
        // offsets never add up.
        defRectX_btnName = rectBtnName.localPosition.x;
        rectBtnName.localPosition = new Vector3(defRectX_btnName + txName.preferredWidth, rectBtnName.localPosition.y, rectBtnName.localPosition.z);
    }

    public void ResetHeaderInfo()
    {
        txName.text = DB.instance.UserDisplayName;
        txX.text = DB.instance.GetTotalX().ToString();
        txCoin.text = DB.instance.CurrentCoin.ToString();
        txSta.text = DB.instance.CurrentSta.ToString() + " / 100";
    }

    /// <summary>
    /// Showing the header re-reads DB first, so it appears with current values. Hiding leaves the
    /// texts untouched.
    /// </summary>
    public void ShowHeader(bool isShow = true)
    {
        if (isShow)
        {
            ResetHeaderInfo();
        }
        goHeader.SetActive(isShow);
    }

    public void ShowNameBtn(bool isShow = true)
    {
        btnName.gameObject.SetActive(isShow);
    }
    
    /*以下イベントリスナ*/
    private void changeName()
    {
        // Swaps the name button for the input field, prefilled with the current name. endEdit
        // swaps them back.
        btnName.gameObject.SetActive(false);
        inputName.gameObject.SetActive(true);
        inputName.ActivateInputField();
        inputName.text = DB.instance.UserDisplayName;
    }

    private void endEdit(string str)
    {
        // The swap back happens before validation, so a rejected name leaves the old name shown
        // and unchanged in DB.
        inputName.gameObject.SetActive(false);
        btnName.gameObject.SetActive(true);

        if (str == string.Empty)
        {
            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("無効な文字列です");
            }
            else
            {
                uiController.dialog.PutDialogOk("Invalid string");
            }
            return;
        }
        // Names over 30 characters are rejected, and the dialog reports the excess: 33 characters
        // reports 3.
        if (str.Length > 30) 
        {
            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("30字以内で入力してください\n" + (str.Length - 30).ToString() + "文字オーバーしています");
            }
            else
            {
                uiController.dialog.PutDialogOk("Please enter within 30 characters. You exceeds the specified number by " + (str.Length - 30).ToString() + " characters.");
            }
            return;
        }
        // A match of the negated character class anywhere in the string rejects the whole name.
        if (System.Text.RegularExpressions.Regex.IsMatch(str, @"[^a-zA-Z0-9-_.]"))
        {
            Debug.Log(str);
            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("英数字 . - _ 以外は使用できません");
            }
            else
            {
                uiController.dialog.PutDialogOk("It cannot be used except alphanumeric or . - _ characters");
            }
            return;
        }
        // Only a name that passes all three checks updates the label, goes to ChangeName and moves
        // the button to the new end of the text.
        txName.text = str;
        DB.instance.ChangeName(str);
        rectBtnName.localPosition = new Vector3(defRectX_btnName + txName.preferredWidth, rectBtnName.localPosition.y, rectBtnName.localPosition.z);
    }

    private void showAddX()
    {
        uiController.dialog.PutDialogX();
    }

    public void ShowAddCoin()
    {
        uiController.dialog.ActCoin = (int nc) =>
        {
            // Coins cost one X per 10, so 50 coins need 5 X. Integer division drops the remainder,
            // so 55 coins also need 5.
            int need_x = nc / 10;
            if (DB.instance.GetTotalX() < need_x) 
            {
                if (DB.instance.Lang == "ja")
                {
                    uiController.dialog.PutDialogOk("X が足りません");
                }
                else
                {
                    uiController.dialog.PutDialogOk("Sorry, your X are not enough.");
                }
                return;
            }

            uiController.dialog.PutDialogLoading();
            // Coins and X change locally before the save. On success the header is refreshed.
            DB.instance.CurrentCoin += nc;
            DB.instance.PayX(need_x); 
            DB.instance.connect.SaveChangeParam(() =>
            {
                if (DB.instance.Lang == "ja")
                {
                    uiController.dialog.PutDialogOk(nc.ToString() + " COIN を取得しました");
                }
                else
                {
                    uiController.dialog.PutDialogOk("Got " + nc.ToString() + " COIN.");
                }
                ResetHeaderInfo();
            },
            () => 
            {
                if (DB.instance.Lang == "ja")
                {
                    uiController.dialog.PutDialogOk("通信に失敗しました");
                }
                else
                {
                    uiController.dialog.PutDialogOk("Failed to data connection.");
                }
            });
        };

        // ActCoin is assigned before PutDialogCoin, so the callback is already in place when the
        // coin dialog opens.
        uiController.dialog.PutDialogCoin();
    }

    private void showAddSta()
    {
        // Full stamina stops the purchase before any dialog asks for X.
        if (DB.instance.CurrentSta == 100) 
        {
            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("スタミナが最大です\nこれ以上増やす事は出来ません");
            }
            else
            {
                uiController.dialog.PutDialogOk("Stamina is full.\n");
            }
            return;
        }
        
        if (DB.instance.Lang == "ja")
        {
            uiController.dialog.PutDialogYesNo("スタミナを全回復しますか？\n\nX 5 消費します");
        }
        else
        {
            uiController.dialog.PutDialogYesNo("Would you like to recover stamina ？\nIt is exchange with X 5");
        }
        // ActYes is set after the Yes/No dialog is shown. The X balance is checked only when Yes
        // runs it, so it uses the balance at that moment.
        uiController.dialog.ActYes = () => 
        {
            if (DB.instance.GetTotalX() < 5) 
            {
                if (DB.instance.Lang == "ja")
                {
                    uiController.dialog.PutDialogOk("X が足りません");
                }
                else
                {
                    uiController.dialog.PutDialogOk("Sorry, your X are not enough.");
                }
                return;
            }

            uiController.dialog.PutDialogLoading();
            // Here PayX gets its own success and failure callbacks instead of a separate
            // SaveChangeParam call. Stamina is raised only on success.
            DB.instance.PayX(5, true, () => {
                DB.instance.FluctStamina(100);

                if (DB.instance.Lang == "ja")
                {
                    uiController.dialog.PutDialogOk("スタミナを回復しました");
                }
                else
                {
                    uiController.dialog.PutDialogOk("Recovered stamina.");
                }
                ResetHeaderInfo();
            },
            () => {
                if (DB.instance.Lang == "ja")
                {
                    uiController.dialog.PutDialogOk("通信に失敗しました");
                }
                else
                {
                    uiController.dialog.PutDialogOk("Failed to data connection.");
                }
            });
        };
    }
}
