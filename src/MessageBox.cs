/*
 * Logs each message and appends it as a new line to one shared on-screen label, which is created
 * on first use and kept across scene loads.
 */
using UnityEngine;

public class MessageBox
{
    static UILabel msgbox;

    public static void Show(string msg)
    {
        Debug.Log(msg);
        if (!msgbox) {
            msgbox = GUIManager.singleton.InstantiateMessageBox();
            MonoBehaviour.DontDestroyOnLoad(msgbox.gameObject);
        }

        msgbox.text = msgbox.text + msg + System.Environment.NewLine;
    }
}
