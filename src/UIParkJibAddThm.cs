/*
 * Labels one jib thumbnail in the park editor: SetNum copies a JibStockInfo into public fields,
 * then showNum picks between a coin price and a stock label.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIParkJibAddThm : MonoBehaviour
{
    public int id, numCost, numMax, numLast;
    public float numSize;
    [SerializeField] GameObject goCoin;
    [SerializeField] Text txCoinNum, txHaveNum;
    
    public void SetNum(JibStockInfo jsi){
        id = jsi.IdPrefab;
        numCost = jsi.Cost;
        numMax = jsi.Stock;
        numLast = jsi.Remain;
        numSize = jsi.Size;
        showNum();
    }
    private void showNum(){
        // With none remaining, the coin and cost appear instead of the stock label.
        if(numLast == 0) {
            txHaveNum.gameObject.SetActive(false);
            goCoin.SetActive(true);
            txCoinNum.text = numCost.ToString();
        } else {
            txHaveNum.gameObject.SetActive(true);
            goCoin.SetActive(false);
            // A stock of 999 shows the item size in meters, in gray; any other stock shows
            // remaining over total, such as "3 / 5".
            if(numMax == 999){
                txHaveNum.text = numSize.ToString() + " m";
                // 灰色にする
                txHaveNum.color = Color.gray;
            } else {
                txHaveNum.text = numLast.ToString() + " / " + numMax.ToString();
                txHaveNum.color = Color.white;
            }
        }
    }
}
