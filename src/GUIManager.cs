using UnityEngine;

public class GUIManager : MonoBehaviour
{
    public static GUIManager singleton;

    public UILabel messageBoxLabel;

    void Awake()
    {
        singleton = this;
    }

    public UILabel InstantiateMessageBox()
    {
        return (UILabel)Instantiate(this.messageBoxLabel);
    }
}
