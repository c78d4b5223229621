/*
 * Drives a shared modal dialog and several shop panels. Start wires every button once, the Put*
 * methods choose which buttons and text are visible, and one-shot callbacks (ActYes, ActNo, ActOk,
 * ActCoin) carry the caller's follow-up work. A Yes, No or Ok click hides goDialog, runs its
 * callback and clears it, so each assignment fires at most once. The coin and X buttons pick an
 * amount, store an ActYes leading to toActCoin or toIAP, and reuse the Yes/No dialog to confirm.
 * The loading state is known only by txQuestion holding strLoading while goDialog is active, which
 * Update, IsLoading and the Remove* variants all rely on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialog : MonoBehaviour
{
    /// <summary>
    /// toIAP overwrites this component's ActSuccess and ActFailed handlers before each BuyProductID
    /// call.
    /// </summary>
    public CompleteProject.Purchaser purchaser;

    [SerializeField] private UIController uiController;
    [SerializeField] private GameObject goDialog;
    [SerializeField] private GameObject goXtoCoin;
    [SerializeField] private GameObject goX;
    [SerializeField] private GameObject goReview;
    [SerializeField] private Text txReview01;
    [SerializeField] private Text txReview02;
    [SerializeField] private Text txBtnReviewYes;
    [SerializeField] private Text txBtnReviewNo;

    [SerializeField] private Button btnYes;
    [SerializeField] private Button btnNo;
    [SerializeField] private Button btnOk;
    [SerializeField] private Button btnReviewYes;
    [SerializeField] private Button btnReviewNo;
    [SerializeField] private Button btnCoin100;
    [SerializeField] private Button btnCoin500;
    [SerializeField] private Button btnCoin1000;
    [SerializeField] private Button btnCoin3000;
    [SerializeField] private Button btnCoinBack;
    [SerializeField] private Button btnX10;
    [SerializeField] private Button btnX50;
    [SerializeField] private Button btnX100;
    [SerializeField] private Button btnX300;
    [SerializeField] private Button btnXBack;

    [SerializeField] private Text txQuestion;
    [SerializeField] private Text txScore;
    [SerializeField] private Text txCoin;

    /// <summary>
    /// One-shot callbacks: the matching click invokes and then nulls each, so callers must assign
    /// them again before every dialog they show.
    /// </summary>
    public System.Action ActYes;
    public System.Action ActNo;
    public System.Action ActOk;
    public System.Action<int> ActCoin;    

    /// <summary>
    /// Seconds spent in the loading state; reset by PutDialogLoading and advanced only in Update.
    /// </summary>
    private float timeLoading;
    /// <summary>
    /// Sentinel text: txQuestion equal to this string is what marks the dialog as loading.
    /// </summary>
    private string strLoading = "LOADING...";

    private void Start()
    {
        // Hide, then invoke, then clear: a callback that opens a new dialog still shows it because
        // the hide came first, but any ActYes assigned from inside the callback is discarded by
        // the null that follows.
        btnYes.onClick.AddListener(() =>
        {
            goDialog.SetActive(false);
            if(ActYes != null)
            {
                ActYes();
            }
            ActYes = null;
        });

        btnNo.onClick.AddListener(() =>
        {
            goDialog.SetActive(false);
            if(ActNo != null)
            {
                ActNo();
            }
            ActNo = null;
        });

        btnOk.onClick.AddListener(() =>
        {
            goDialog.SetActive(false);
            if(ActOk != null)
            {
                ActOk();
            }
            ActOk = null;
        });

        // In BATTLE mode the goReview and shop buttons get no listeners and do nothing;
        // IsDialogActive also ignores goXtoCoin in that mode.
        if(DB.instance.gameMode != DB.GameMode.BATTLE)
        {
            btnReviewYes.onClick.AddListener(() =>
            {
                goReview.SetActive(false);
                // Hides the panel before handing off to the external store page; the result is not
                // checked.
                Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
            });

            btnReviewNo.onClick.AddListener(() =>
            {
                goReview.SetActive(false);
            });

            // Each coin button stores an ActYes for its amount and asks for confirmation; the
            // texts pair COIN with X at 10 to 1, e.g. 500 COIN against X 50, but the exchange
            // itself is whatever ActCoin does.
            btnCoin100.onClick.AddListener(() =>
            {
                ActYes = () =>
                {
                    toActCoin(100);
                };
                if(DB.instance.Lang == "ja")
                {
                    PutDialogYesNo("100 COIN を購入しますか？\nX 10 を消費します");
                }
                else
                {
                    PutDialogYesNo("Would you like to get 100 COIN？\n\nIt is exchange with X 10");
                }
            });

            btnCoin500.onClick.AddListener(() =>
            {
                ActYes = () =>
                {
                    toActCoin(500);
                };
                if(DB.instance.Lang == "ja")
                {
                    PutDialogYesNo("500 COIN を購入しますか？\nX 50 を消費します");
                }
                else
                {
                    PutDialogYesNo("Would you like to get 500 COIN？\n\nIt is exchange with X 50");
                }
            });

            btnCoin1000.onClick.AddListener(() =>
            {
                ActYes = () =>
                {
                    toActCoin(1000);
                };
                if(DB.instance.Lang == "ja")
                {
                    PutDialogYesNo("1000 COIN を購入しますか？\nX 100 を消費します");
                }
                else
                {
                    PutDialogYesNo("Would you like to get 1000 COIN？\n\nIt is exchange with X 100");
                }
            });

            btnCoin3000.onClick.AddListener(() =>
            {
                ActYes = () =>
                {
                    toActCoin(3000);
                };
                if(DB.instance.Lang == "ja")
                {
                    PutDialogYesNo("3000 COIN を購入しますか？\nX 300 を消費します");
                }
                else
                {
                    PutDialogYesNo("Would you like to get 3000 COIN？\n\nIt is exchange with X 300");
                }
            });

            // Back closes goDialog, goXtoCoin and goX together, not only this panel.
            btnCoinBack.onClick.AddListener(() =>
            {
                RemoveDialog();
            });

            // X buttons confirm a store purchase; Yes leads into toIAP with the same amount, e.g.
            // btnX50 passes 50.
            btnX10.onClick.AddListener(() =>
            {
                ActYes = () =>
                {
                    toIAP(10);
                };
                if(DB.instance.Lang == "ja")
                {
                    PutDialogYesNo("X 10\n購入しますか？");
                }
                else
                {
                    PutDialogYesNo("Would you like to purchase X 10 ?");
                }
            });

            btnX50.onClick.AddListener(() =>
            {
                ActYes = () =>
                {
                    toIAP(50);
                };
                if(DB.instance.Lang == "ja")
                {
                    PutDialogYesNo("X 50\n購入しますか？");
                }
                else
                {
                    PutDialogYesNo("Would you like to purchase X 50 ?");
                }
            });

            btnX100.onClick.AddListener(() =>
            {
                ActYes = () =>
                {
                    toIAP(100);
                };
                if(DB.instance.Lang == "ja")
                {
                    PutDialogYesNo("X 100\n購入しますか？");
                }
                else
                {
                    PutDialogYesNo("Would you like to purchase X 100 ?");
                }
            });

            btnX300.onClick.AddListener(() =>
            {
                ActYes = () =>
                {
                    toIAP(300);
                };
                if(DB.instance.Lang == "ja")
                {
                    PutDialogYesNo("X 300\n購入しますか？");
                }
                else
                {
                    PutDialogYesNo("Would you like to purchase X 300 ?");
                }
            });

            btnXBack.onClick.AddListener(() =>
            {
                RemoveDialog();
            });
        }
    }

    /// <summary>
    /// Runs in stages: show loading, record the request with SaveIap and no receipt, and only in
    /// its success callback arm the purchaser handlers and start BuyProductID. On store success the
    /// amount is added to CurrentChargedX and saved with SaveX; only after that save succeeds is
    /// the header refreshed and SaveIap sent again with the receipt. If the first SaveIap fails, a
    /// connection error is shown and the store is never contacted.
    /// </summary>
    private void toIAP(int num)
    {
        PutDialogLoading();
        DB.instance.connect.SaveIap(num, null, () =>
        {
            purchaser.ActSuccess = (string receipt) =>
            {
                // Added before SaveX so the save includes it; the SaveX failure branch below only
                // shows a message and does not undo this increment.
                DB.instance.CurrentChargedX += num;
                DB.instance.connect.SaveX(() =>
                {
                    if(DB.instance.Lang == "ja")
                    {
                        PutDialogOk("購入が完了しました");
                    }
                    else
                    {
                        PutDialogOk("Purchase is complete.");
                    }
                    uiController.uiHeader.ResetHeaderInfo();
                    // This second SaveIap carries the receipt and passes null for both callbacks,
                    // so its outcome is not reported to the player.
                    DB.instance.connect.SaveIap(num, receipt, null, null);
                }, () =>
                {
                    if(DB.instance.Lang == "ja")
                    {
                        PutDialogOk("例外が発生しました\nアプリを閉じると購入したXが失われる可能性があります。その場合は下記までお問い合わせ下さい\n support@app.example");
                    }
                    else
                    {
                        PutDialogOk("Exception occured. Purchased X may be lost. In that case please contact\n support@app.example");
                    }
                });
            };
            // A store failure only shows a message; CurrentChargedX is untouched on this path.
            purchaser.ActFailed = () =>
            {
                if(DB.instance.Lang == "ja")
                {
                    PutDialogOk("購入処理を中断しました");
                }
                else
                {
                    PutDialogOk("Purchase processing has been interrupted.");
                }
            };
            purchaser.BuyProductID(num);
        }, () =>
        {
            if(DB.instance.Lang == "ja")
            {
                PutDialogOk("通信に失敗しました");
            }
            else
            {
                PutDialogOk("Failed to data connection.");
            }
        });
    }

    /// <summary>
    /// Closes the goXtoCoin panel, hands the amount to ActCoin once, then clears it; the
    /// confirmation dialog was already hidden by the Yes click.
    /// </summary>
    private void toActCoin(int num_coin)
    {
        goXtoCoin.SetActive(false);
        if(ActCoin != null)
        {
            ActCoin(num_coin);
        }
        ActCoin = null;
    }

    /// <summary>
    /// While the loading text is shown, the timer grows by frame time; past 20 seconds the text
    /// changes and Ok appears, which also stops the count because the text no longer matches
    /// strLoading.
    /// </summary>
    void Update()
    {
        if(goDialog.activeSelf && txQuestion.text == strLoading)
        {
            timeLoading += Time.deltaTime;
            if(timeLoading > 20)
            {
                if(DB.instance.Lang == "ja")
                {
                    txQuestion.text = "応答がありません\n";
                }
                else
                {
                    txQuestion.text = "No response.";
                }
                btnOk.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The show methods differ only in which of Ok, Yes and No are visible; each overwrites
    /// txQuestion, so calling one while loading ends the loading state for IsLoading and Update.
    /// </summary>
    public void PutDialogOk(string str)
    {
        txQuestion.text = str;
        btnOk.gameObject.SetActive(true);
        btnYes.gameObject.SetActive(false);
        btnNo.gameObject.SetActive(false);
        goDialog.SetActive(true);
    }

    public void PutDialogYesNo(string str)
    {
        txQuestion.text = str;
        btnOk.gameObject.SetActive(false);
        btnYes.gameObject.SetActive(true);
        btnNo.gameObject.SetActive(true);
        goDialog.SetActive(true);
    }

    /// <summary>
    /// Resets the timer so Update measures 20 seconds from this call; with every button hidden, the
    /// player has no way to close it until the timeout shows Ok.
    /// </summary>
    public void PutDialogLoading()
    {
        txQuestion.text = strLoading;
        timeLoading = 0;
        btnOk.gameObject.SetActive(false);
        btnYes.gameObject.SetActive(false);
        btnNo.gameObject.SetActive(false);
        goDialog.SetActive(true);
    }

    public void PutDialogCoin()
    {
        goXtoCoin.SetActive(true);
    }

    public void PutDialogX()
    {
        goX.SetActive(true);
    }

    /// <summary>
    /// Sets the panel texts by language each time it opens, then shows goReview independently of
    /// goDialog.
    /// </summary>
    public void PutDialogReview()
    {
        if(DB.instance.Lang == "ja")
        {
            txReview01.text = " SkateSpace はいかがですか？";
            txReview02.text = "宜しければレビューにご協力をお願いします。";
            txBtnReviewYes.text = "レビューする";
            txBtnReviewNo.text = "閉じる";
        }
        else
        {
            txReview01.text = "Enjoying SkateSpace ?";
            txReview02.text = "Tap a link to rate it on the GooglePlay.";
            txBtnReviewYes.text = "RATE";
            txBtnReviewNo.text = "CLOSE";
        }
        goReview.SetActive(true);
    }

    /// <summary>
    /// Hides goDialog, goXtoCoin and goX but leaves goReview and all callbacks as they are, so a
    /// pending ActYes survives and runs on the next Yes click.
    /// </summary>
    public void RemoveDialog()
    {
        goDialog.SetActive(false);
        goXtoCoin.SetActive(false);
        goX.SetActive(false);
    }

    /// <summary>
    /// Closes everything unless the loading dialog is up, so a pending purchase or save keeps its
    /// loading screen.
    /// </summary>
    public void RemoveDialogWithoutLoad()
    {
        if(!this.IsLoading())
        {
            this.RemoveDialog();
        }
    }

    /// <summary>
    /// Opposite guard: closes only while loading, leaving an Ok or Yes/No question the player still
    /// has to answer.
    /// </summary>
    public void RemoveDialogLoading()
    {
        if(this.IsLoading())
        {
            this.RemoveDialog();
        }
    }

    /// <summary>
    /// Outside BATTLE the goXtoCoin panel also counts as open; goX and goReview never count.
    /// </summary>
    public bool IsDialogActive()
    {
        bool act = goDialog.activeSelf;
        if(DB.instance.gameMode != DB.GameMode.BATTLE)
        {
            act = goDialog.activeSelf || goXtoCoin.activeSelf;
        }
        return act;
    }

    /// <summary>
    /// True only when goDialog is active with the exact loading text; after the timeout message the
    /// dialog is open but no longer counts as loading.
    /// </summary>
    public bool IsLoading()
    {
        return txQuestion.text == strLoading && goDialog.activeSelf;
    }
}
