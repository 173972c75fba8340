/*
 * Deactivates its game object one second after every enable, restarting the timer on each reuse.
 */
using System.Collections;
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(TimeLeftDeActive());
    }

    private IEnumerator TimeLeftDeActive()
    {
        yield return new WaitForSeconds(1);
        gameObject.SetActive(false);
    }
}
