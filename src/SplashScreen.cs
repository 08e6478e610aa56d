/*
 * Shrinks the assigned logo to half size when the scene starts.
 */
using UnityEngine;
using DG.Tweening;

public class SplashScreen : MonoBehaviour
{
    public GameObject logo;
    void Start()
    {
        logo.transform.localScale = new Vector3(0.5f, 0.5f, 1);
    }
}
