/*
 * Shows a UI text over a point in the world. Each frame it moves the rect onto the spawn point's
 * screen position and, when rotate is set, eases its rotation back to upright. It grows the text
 * toward full size for two seconds and then shrinks it toward zero. Disabling resets the timer, so
 * enabling it again replays the cycle. Setting plusScore stops all of this, and AmimatePlusScore
 * instead puts the rect back at the position it had in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextAnimate : MonoBehaviour
{
    public RectTransform CanvasRect;

    public Transform spawnPoint;

    public bool rotate;
    public bool plusScore;

    RectTransform thisRect;

    float timer;

    public Vector2 startPos;

    void Awake()
    {
        thisRect = GetComponent<RectTransform>();

        // Records the layout position so that AmimatePlusScore can return to it.
        startPos = thisRect.anchoredPosition;
    }

    void OnDisable()
    {
        timer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // With plusScore set, the timer does not advance either, so the grow and shrink cycle is
        // frozen.
        if (plusScore) { return; }

        timer += Time.deltaTime;

        if (spawnPoint != null)
        {
            thisRect.anchoredPosition = WorldToCanvasPosition(CanvasRect, Camera.main, spawnPoint.transform.position);
        }

        if (rotate)
        {
            thisRect.localRotation = Quaternion.Lerp(thisRect.localRotation, Quaternion.identity, Time.deltaTime * 10f);
        }

        if (timer > 2)
        {
            // Lerping by a per-frame fraction approaches zero quickly but never reaches it
            // exactly.
            thisRect.localScale = Vector3.Lerp(thisRect.localScale, Vector3.zero, Time.deltaTime * 20f);
        }
        else
        {
            thisRect.localScale = Vector2.Lerp(thisRect.localScale, Vector2.one, Time.deltaTime * 10f);
        }
    }

    public void GoToMainScore()
    {
    }

    public void AmimatePlusScore ()
    {
        thisRect.anchoredPosition = startPos;
        thisRect.localScale = Vector3.one;

        Vector3[] tweenPath = new Vector3[] { 
        new Vector3(startPos.x, startPos.y, 0), 
        new Vector3(115,280,0), 
        new Vector3(0,280,0)};
    }

    Vector2 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position)
    {
        Vector2 temp = camera.WorldToViewportPoint(position);

        // Viewport coordinates run from 0 to 1, so scaling by the canvas size gives canvas units
        // from its lower-left corner; subtracting size times pivot makes them relative to the
        // pivot. With a 1080 by 1920 canvas and pivot 0.5, the screen centre (0.5, 0.5) becomes
        // (540, 960) and then (0, 0).
        temp.x *= canvas.sizeDelta.x;
        temp.y *= canvas.sizeDelta.y;

        temp.x -= canvas.sizeDelta.x * canvas.pivot.x;
        temp.y -= canvas.sizeDelta.y * canvas.pivot.y;

        return temp;
    }
}
