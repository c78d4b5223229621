/*
 * Trades the EX currency for stamina, coins or free X through three buttons wired in Awake. Each
 * handler checks its precondition, shows a loading dialog, changes the DB values locally and then
 * calls SaveChangeParam with a success and a failure callback. The EX labels here and on the main
 * menu update only in the success callback. Dialog text is Japanese when Lang is "ja" and English
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEx : MonoBehaviour
{
    [SerializeField] UIController uiController = default;
    [SerializeField] Button btnExSta = default;
    [SerializeField] Button btnExCoin = default;
    [SerializeField] Button btnExX = default;
    [SerializeField] Text txEx = default;


    private void Awake()
    {
        btnExSta.onClick.AddListener(toChangeSta);
        btnExCoin.onClick.AddListener(toChangeCoin);
        btnExX.onClick.AddListener(toChangeX);
    }

    private void Start()
    {
        // Shows the starting EX value, formatted as the number followed by " EX".
        txEx.text = DB.instance.CurrentEx.ToString() + " EX";
    }

    private void toChangeSta()
    {
        // Stamina of exactly 100 counts as full, and no EX is spent.
        if (DB.instance.CurrentSta == 100) 
        {
            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("スタミナが最大です\nこれ以上増やす事は出来ません");
            }
            else
            {
                uiController.dialog.PutDialogOk("Stamina is full.");
            }
            return;
        }
        // Costs 200 EX. A balance below 200 stops here before any value changes.
        if (DB.instance.CurrentEx < 200) 
        {
            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("EX が足りません");
            }
            else
            {
                uiController.dialog.PutDialogOk("Sorry, your EX are not enough.");
            }
            return;
        }

        uiController.dialog.PutDialogLoading();
        // EX is deducted before the save call, while stamina is raised only inside the success
        // callback.
        DB.instance.CurrentEx -= 200;
        DB.instance.connect.SaveChangeParam(() => {
            // Passes 100 to FluctStamina, the same amount the header's full-stamina purchase uses.
            DB.instance.FluctStamina(100);

            txEx.text = DB.instance.CurrentEx.ToString() + " EX";
            // Keeps the main menu's EX display in step with this panel's label.
            uiController.uiMainMenu.SetExOnBtn(DB.instance.CurrentEx);

            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("スタミナを回復しました");
            }
            else
            {
                uiController.dialog.PutDialogOk("Recovered stamina.");
            }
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
    }

    private void toChangeCoin()
    {
        // Costs 500 EX for 100 coins. Both values change locally before the save call.
        if (DB.instance.CurrentEx < 500) 
        {
            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("EX が足りません");
            }
            else
            {
                uiController.dialog.PutDialogOk("Sorry, your EX are not enough.");
            }
            return;
        }

        uiController.dialog.PutDialogLoading();
        DB.instance.CurrentCoin += 100;
        DB.instance.CurrentEx -= 500;
        DB.instance.connect.SaveChangeParam(() => {

            txEx.text = DB.instance.CurrentEx.ToString() + " EX";
            uiController.uiMainMenu.SetExOnBtn(DB.instance.CurrentEx);
            // The header re-reads coins and other values from DB, so it shows the new coin count.
            uiController.uiHeader.ResetHeaderInfo();

            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("100 COIN を獲得しました");
            }
            else
            {
                uiController.dialog.PutDialogOk("Got 100 COIN.");
            }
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
    }

    private void toChangeX()
    {
        // Costs 500 EX for 10 free X, changed locally before the save call.
        if (DB.instance.CurrentEx < 500) 
        {
            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("EX が足りません");
            }
            else
            {
                uiController.dialog.PutDialogOk("Sorry, your EX are not enough.");
            }
            return;
        }

        uiController.dialog.PutDialogLoading();
        DB.instance.CurrentFreeX += 10;
        DB.instance.CurrentEx -= 500;
        DB.instance.connect.SaveChangeParam(() => {
            txEx.text = DB.instance.CurrentEx.ToString() + " EX";
            uiController.uiMainMenu.SetExOnBtn(DB.instance.CurrentEx);
            // Refreshes the header so its X total includes the 10 added free X.
            uiController.uiHeader.ResetHeaderInfo();

            if (DB.instance.Lang == "ja")
            {
                uiController.dialog.PutDialogOk("X 10 を獲得しました");
            }
            else
            {
                uiController.dialog.PutDialogOk("Got X 10.");
            }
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
    }
}
