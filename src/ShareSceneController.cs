/*
 * Passes a fixed text to ShareBunch's singleton for sharing when Share is invoked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareSceneController : MonoBehaviour
{       
    public void Share()
    {
        ShareBunch.GetInstance().ShareText("Native Sharing Test");
    }
}
