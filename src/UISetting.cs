/*
 * Runs the settings panel, writing each choice straight into DB.instance. SetInfo shows the first
 * ten characters of the user ID, places the language, sound and bot knobs to match DB.instance,
 * and wires the buttons. Each setting is a two-position knob at x 45 or 215, moved when one of a
 * pair of ButtonUD buttons is released. A release switches to the other side only if its drag
 * passed 20 units toward it; otherwise it selects the released button's own side.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UISetting : MonoBehaviour
{
    [SerializeField] UIController uiController;
    [SerializeField] Text txId;
    [SerializeField] ButtonUD btnLangJa, btnLangEn;
    [SerializeField] RectTransform rectLang;
    [SerializeField] ButtonUD btnSoundOn, btnSoundOff;
    [SerializeField] RectTransform rectSound;
    [SerializeField] ButtonUD btnBotOn, btnBotOff;
    [SerializeField] RectTransform rectBot;
    [SerializeField] Button btnPolicy;
    [SerializeField] GameObject goPolicy;
    [SerializeField] GameObject goTxPolicyJa, goTxPolicyEn;
    [SerializeField] Button btnPolicyDetail;
    static UnityAction nd;
    
    public void SetInfo()
    {
        // Substring(0,10) throws ArgumentOutOfRangeException if UserID is shorter than ten
        // characters.
        txId.text = DB.instance.UserID.Substring(0,10);
        resetPolicyText();
        
        // Knob positions: Japanese sits at 215 and English at 45; sound and bot on sit at 45 and
        // off at 215.
        if(DB.instance.Lang == "ja"){
            rectLang.anchoredPosition = new Vector2(215, rectLang.anchoredPosition.y);
        } else {
            rectLang.anchoredPosition = new Vector2(45, rectLang.anchoredPosition.y);
        }

        if(DB.instance.IsSound){
            rectSound.anchoredPosition = new Vector2(45, rectSound.anchoredPosition.y);
        } else {
            rectSound.anchoredPosition = new Vector2(215, rectSound.anchoredPosition.y);
        }

        if(DB.instance.IsBot){
            rectBot.anchoredPosition = new Vector2(45, rectBot.anchoredPosition.y);
        } else {
            rectBot.anchoredPosition = new Vector2(215, rectBot.anchoredPosition.y);
        }

        // Listeners are cleared before being added, and ActBtnUp is assigned rather than added, so
        // repeated SetInfo calls keep one handler per button.
        btnPolicy.onClick.RemoveAllListeners();
        btnPolicy.onClick.AddListener(() => {
            goPolicy.SetActive(true);
        });
        btnPolicyDetail.onClick.RemoveAllListeners();
        btnPolicyDetail.onClick.AddListener(() => {
            Application.OpenURL("https://policies.google.com/technologies/ads");
        });

        btnLangJa.ActBtnUp = () => {
            // A release after dragging the Ja button 30 units left (x -30) selects English; a tap
            // or a 10-unit drag keeps Japanese.
            if(btnLangJa.DistanceDrag.x < -20){
                // 英語にする
                rectLang.anchoredPosition = new Vector2(45, rectLang.anchoredPosition.y);
                DB.instance.Lang= "en";
            } else {
                // 日本語にする
                rectLang.anchoredPosition = new Vector2(215, rectLang.anchoredPosition.y);
                DB.instance.Lang = "ja";
            }
            resetPolicyText();
        };
        btnLangEn.ActBtnUp = () => {
            if(btnLangEn.DistanceDrag.x > 20){
                // 日本語にする
                rectLang.anchoredPosition = new Vector2(215, rectLang.anchoredPosition.y);
                DB.instance.Lang = "ja";
            } else {
                // 英語にする
                rectLang.anchoredPosition = new Vector2(45, rectLang.anchoredPosition.y);
                DB.instance.Lang = "en";
            }
            resetPolicyText();
        };
        btnSoundOff.ActBtnUp = () => {
            // Dragging the off button more than 20 units left turns sound on; the bot pair below
            // follows the same rule.
            if(btnSoundOff.DistanceDrag.x < -20){
                // 音を鳴らす
                rectSound.anchoredPosition = new Vector2(45, rectSound.anchoredPosition.y);
                DB.instance.IsSound = true;
            } else {
                // 音を鳴らさない
                rectSound.anchoredPosition = new Vector2(215, rectSound.anchoredPosition.y);
                DB.instance.IsSound = false;
            }
            Debug.Log(DB.instance.IsSound);
        };
        btnSoundOn.ActBtnUp = () => {
            if(btnSoundOn.DistanceDrag.x > 20){
                rectSound.anchoredPosition = new Vector2(215, rectSound.anchoredPosition.y);
                DB.instance.IsSound = false;
            } else {
                rectSound.anchoredPosition = new Vector2(45, rectSound.anchoredPosition.y);
                DB.instance.IsSound = true;
            }
            Debug.Log(DB.instance.IsSound);
        };
        btnBotOff.ActBtnUp = () => {
            if(btnBotOff.DistanceDrag.x < -20){
                rectBot.anchoredPosition = new Vector2(45, rectBot.anchoredPosition.y);
                DB.instance.IsBot = true;
            } else {
                rectBot.anchoredPosition = new Vector2(215, rectBot.anchoredPosition.y);
                DB.instance.IsBot = false;
            }
        };
        btnBotOn.ActBtnUp = () => {
            if(btnBotOn.DistanceDrag.x > 20){
                rectBot.anchoredPosition = new Vector2(215, rectBot.anchoredPosition.y);
                DB.instance.IsBot = false;
            } else {
                rectBot.anchoredPosition = new Vector2(45, rectBot.anchoredPosition.y);
                DB.instance.IsBot = true;
            }
        };
    }
    private void resetPolicyText(){
        goTxPolicyJa.SetActive(DB.instance.Lang == "ja");
        goTxPolicyEn.SetActive(DB.instance.Lang == "en");
    }
    /// <summary>
    /// Returns true when it closed an open policy panel, letting the caller treat the back action
    /// as used; returns false if the panel was already hidden.
    /// </summary>
    public bool IsPolicyBack(){
        if(goPolicy.activeSelf){
            goPolicy.SetActive(false);
            return true;
        }
        return false;
    }
}
