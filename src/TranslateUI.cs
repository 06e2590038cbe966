/*
 * Fills a UI Text with the translated string for key whenever the object is enabled or UpdateText
 * is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateUI : MonoBehaviour
{
    public string key;

    void OnEnable()
    {
        UpdateText();
    }

    public void UpdateText()
    {
        GetComponent<Text>().text = LanguageManager.GetText(key);
        // Two specific translated strings are replaced with copies that break onto two lines.
        if (LanguageManager.GetText(key) == "当你拿到钥匙时，需要显示相应的笼的方向吗? ")
        {
            GetComponent<Text>().text = "当你拿到钥匙时，\n需要显示相应的笼的方向吗?";
        }
        if (LanguageManager.GetText(key) == "邮箱:support@mail.exampleQQ:100000000")
        {
            GetComponent<Text>().text = "邮箱:support@mail.example\nQQ:100000000";
        }
        Debug.Log("组件TranslateUI--------UpdateText(key)=" + key + "=" + GetComponent<Text>().text);
    }
}
