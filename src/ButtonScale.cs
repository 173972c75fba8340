/*
 * Shrinks the RectTransform to 90% on press and restores full size on release, as press feedback.
 */
using UnityEngine;

public class ButtonScale : MonoBehaviour
{
    public void ButtonKeyDown()
    {
        gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f, 1);
    }

    public void ButtonKeyUp()
    {
        gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
    }
}
