/*
 * Drives a drag-to-aim bow. A mouse press records a viewport start point. Each LateUpdate turns
 * the drag into a clamped launch vector in ThrowForce, poses the pooled arrow and the bow's hinge
 * springs from it, and draws a dotted arc or a crosshair. On release, Shoot frees the kinematic
 * arrow using that vector as a velocity change. Arrows come from a grow-on-demand pool filled by
 * SpawnArrow, which must run before aiming so that currentArrow, arrowRigidbody, startPos and
 * bowStringMiddle are set. The interactive mode aims from i_pos without the mouse; the RTM mode
 * sends each local shot as a network message or, when inactive, only mirrors a ThrowForce written
 * by other code.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;


public class Shooter : MonoBehaviour
{
    /// <summary>
    /// Pool of arrow objects; it only grows, in AddPoolArrow, and SpawnArrow reuses the first
    /// inactive entry before adding another.
    /// </summary>
    private List<GameObject> Arrows;
    public GameObject TrajectoryPointPrefab;
    public GameObject CrossHair;
    public GameObject ArrowPrefab;
    public GameObject Bow;
    private Vector3 mouseStartPos;
    public GameObject currentArrow;
    [HideInInspector]
    public Rigidbody arrowRigidbody;
    public bool isPressed;
    public bool isArrowShooted;
    public int MaxTarjectoryPoints = 30;
    /// <summary>
    /// Shared by every Shooter instance; UpdateTrajectory indexes the dot pool with it, so it must
    /// not exceed MaxTarjectoryPoints, and at 0 or 1 the crosshair is drawn instead of dots.
    /// </summary>
    public static int TarjectoryPointsNum;
    /// <summary>
    /// Arms the bow-string creak: ArrowTransform clears it after playing the clip once and
    /// ClearDots sets it again, so each aim creaks at most once.
    /// </summary>
    private bool needBowStringSound = true;

    private List<GameObject> trajectoryPoints;
    private GameObject SpawnedObjects;
    public Vector3 ThrowForce;
    /// <summary>
    /// minPower.x is both the smallest leftward launch speed allowed and the zero point of
    /// normalizedPower.
    /// </summary>
    private Vector2 minPower = new Vector2(10f, 5f);
    public float maxPower = 45f;
    private bool outOfscreen;
    public float power;
    public float normalizedPower;
    private Vector3 startPos;
    public HingeJoint bowJoint_1;
    public HingeJoint bowJoint_2;
    public JointSpring js;
    public LineRenderer bowString;
    public GameObject bowStringStart;
    public GameObject bowStringMiddle;
    public GameObject bowStringEnd;
    public bool fpMode = false;

    public bool interactive = false;
    public Vector2 i_pos;
    public bool RTM = false;
    public float currentDistance = 1;
    public bool active = true;

    void Awake()
    {
        SpawnedObjects = new GameObject("SpawnedObjects");
        isPressed = isArrowShooted = false;
        Arrows = new List<GameObject>();

        // Bow needs at least two HingeJoints among its children; the first two found act as the
        // two limbs.
        var hinges = Bow.GetComponentsInChildren<HingeJoint>();
        bowJoint_1 = hinges[0];
        bowJoint_2 = hinges[1];
        // One spring value shared by both limbs; edits only take effect when it is assigned back
        // to the joints.
        js = new JointSpring();
        js.spring = 1000;
    }

    void Start()
    {
        GameObject Dots = new GameObject("Dots");
        Dots.transform.parent = SpawnedObjects.transform;

        trajectoryPoints = new List<GameObject>();
        for (int i = 0; i < MaxTarjectoryPoints; i++)
        {
            // Dots are created once, hidden, and later only moved and toggled, never destroyed.
            var point = Instantiate(TrajectoryPointPrefab);
            point.transform.parent = Dots.transform;
            point.GetComponent<Renderer>().enabled = false;
            trajectoryPoints.Insert(i, point);
        }
    }

    void Update()
    {
        // The string is redrawn before any early return, so it keeps following the limbs while
        // paused, interactive or in RTM mode; once shot, its middle collapses onto its start.
        bowString.SetPosition(0, bowStringStart.transform.position);
        bowString.SetPosition(2, bowStringEnd.transform.position);
        if (bowStringMiddle != null && bowStringMiddle.activeInHierarchy && !isArrowShooted)
        {
            bowString.SetPosition(1, bowStringMiddle.transform.position);
        }
        else
        {
            bowString.SetPosition(1, bowStringStart.transform.position);
        }

        if (interactive) return;

        if (GameController.data != null && !GameController.data.isPlaying) return;

        if (RTM)
        {
            UpdateRTM();
            return;
        }

        if (Input.GetMouseButtonDown(0) && !isPressed)
        {
            // A press that begins on a UI element does not start aiming.
            if (EventSystem.current.currentSelectedGameObject != null || EventSystem.current.IsPointerOverGameObject(0))
                return;
            isPressed = true;

            // Viewport coordinates run 0..1, so the drag length does not depend on screen
            // resolution.
            mouseStartPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0) && isPressed)
        {
            // Shoot resets isPressed on a shot; a release while the arrow flies resets it here.
            if (!isArrowShooted && !outOfscreen)
            {
                Shoot();
                ClearDots();
            }
            else
            {
                isPressed = false;
                ClearDots();
            }
        }
    }

    void LateUpdate()
    {
        if (interactive)
        {
            UpdateInteractive();
            return;
        }
        if (!active) return;

        if (GameController.data != null && !GameController.data.isPlaying) return;

        if (isPressed && !isArrowShooted)
        {
            ThrowForce = GetForceFrom(mouseStartPos, Camera.main.ScreenToViewportPoint(Input.mousePosition));
            power = ThrowForce.magnitude;
            // With minPower.x 10 and maxPower 45, a power of 27.5 gives (27.5 - 10) / 35 = 0.5,
            // and anything at or below 10 gives 0.
            normalizedPower =  (Mathf.Clamp(power, minPower.x, maxPower) - minPower.x) / (maxPower - minPower.x);

            if (fpMode)
                AdaptiveCamera.instance.UpdateFieldOfView(normalizedPower);

            // ThrowForce.x is at most -10, so the angle lies in the left half-plane; for example
            // (-20, 6) gives about 163.3 degrees.
            float angle = Mathf.Atan2(ThrowForce.y, ThrowForce.x) * Mathf.Rad2Deg;
            ArrowTransform(startPos, angle, power);
            BowTransform(angle, power);
            if (currentArrow != null)
                UpdateTrajectory(currentArrow.transform.position, ThrowForce / arrowRigidbody.mass);

            float mx = Camera.main.ScreenToViewportPoint(Input.mousePosition).x;
            float my = Camera.main.ScreenToViewportPoint(Input.mousePosition).y;
            // Within 2% of any screen edge the aim is cancelled; isPressed is now false, so the
            // later button release takes no shot.
            if (my < 0.02f || my > 0.98f || mx < 0.02f || mx > 0.98f)
            {
                outOfscreen = true;
                isPressed = false;
                ClearDots();
            }
            else outOfscreen = false;
        }
    }

    void UpdateInteractive()
    {
        // The interactive mode counts as permanently aiming; its pose comes from i_pos instead of
        // a drag.
        isPressed = true;
        if (bowStringMiddle != null && !isArrowShooted)
        {
            bowString.SetPosition(1, bowStringMiddle.transform.position);
        }
        else
        {
            bowString.SetPosition(1, bowStringStart.transform.position);
        }
        bowString.SetPosition(0, bowStringStart.transform.position);
        bowString.SetPosition(2, bowStringEnd.transform.position);

        if (!isArrowShooted)
        {
            // i_pos is measured from the viewport centre and scaled like GetForceFrom, but without
            // the sensitivity setting.
            ThrowForce = new Vector2(i_pos.x, i_pos.y) - new Vector2(0.5f, 0.5f);

            ThrowForce = -new Vector2(ThrowForce.x * 100, ThrowForce.y * 60);
            ThrowForce = new Vector2(Mathf.Clamp(ThrowForce.x, float.NegativeInfinity, -minPower.x), ThrowForce.y);
            ThrowForce = Vector2.ClampMagnitude(ThrowForce, maxPower);
            power = ThrowForce.magnitude;
            normalizedPower =  (Mathf.Clamp(power, minPower.x, maxPower) - minPower.x) / (maxPower - minPower.x);

            float angle = Mathf.Atan2(ThrowForce.y, ThrowForce.x) * Mathf.Rad2Deg;
            ArrowTransform(startPos, angle, power);
            BowTransform(angle, power);
        }
    }

    void UpdateRTM()
    {
        // When active, local mouse input aims and shoots; otherwise the bow only follows
        // ThrowForce as set by other code.
        if (active)
        {
            if (Input.GetMouseButtonDown(0) && !isPressed)
            {
                if (EventSystem.current.currentSelectedGameObject != null || EventSystem.current.IsPointerOverGameObject(0))
                    return;
                isPressed = true;

                mouseStartPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0) && isPressed)
            {
                // Unlike the plain mode, isPressed is cleared before deciding whether to shoot.
                isPressed = false;
                if (!isArrowShooted && !outOfscreen)
                {
                    Shoot();
                    ClearDots();
                }
                else
                {
                    ClearDots();
                }
            }
        }
        else
        {
            power = ThrowForce.magnitude;

            // A zero vector is skipped so the pose is not forced to the rest position before any
            // aim arrives.
            if (!isArrowShooted && (power != 0))
            {
                float angle = Mathf.Atan2(ThrowForce.y, ThrowForce.x) * Mathf.Rad2Deg;
                BowTransform(angle, power);
                ArrowTransform(startPos, angle, power);
            }
        }
    }

    void UpdateBowString()
    {
        bowString.SetPosition(0, bowStringStart.transform.position);
        bowString.SetPosition(2, bowStringEnd.transform.position);
        if (bowStringMiddle != null && !isArrowShooted)
        {
            bowString.SetPosition(1, bowStringMiddle.transform.position);
        }
        else
        {
            bowString.SetPosition(1, bowStringStart.transform.position);
        }
    }

    public void ArrowTransform(Vector3 pivot, float angle, float power)
    {
        if (currentArrow == null)
            return;

        // The arrow is drawn back by one twentieth of the launch vector. Example: power 20.88 at
        // 163.3 degrees gives p = 1.044, horizontalLeg = -1.0, verticalLeg = 0.30, so the arrow
        // sits at startPos + (1.0, -0.30, 0).
        power = power / 20;

        float horizontalLeg = Mathf.Cos(angle * Mathf.Deg2Rad) * power;
        // This is power squared times sine squared; its root loses the sign, so Mathf.Sign(angle)
        // restores it on the next line.
        float verticalLeg = power * power - horizontalLeg * horizontalLeg;

        verticalLeg = Mathf.Sqrt(verticalLeg);

        currentArrow.transform.position = startPos - new Vector3(horizontalLeg, verticalLeg * Mathf.Sign(angle), 0);
        currentArrow.transform.eulerAngles = new Vector3(180f + angle, -90, 0);

        
        AudioSource source = currentArrow.GetComponent<Arrow>().audioSource;
        // The creak plays on the first posed frame of each aim; once scaled power passes 0.98 of
        // 2.25 (raw power above about 44.1 of 45), it is stopped.
        if (power > 0 && needBowStringSound)
        {
            source.clip = SoundController.data.bowString;
            source.volume = IO.data.sound_volume;
            source.Play();
            needBowStringSound = false;
        }
        else if (power / 2.25f > 0.98f)
        {
            source.Stop();
        }
    }

    public void BowTransform(float angle, float power)
    {
        Bow.transform.eulerAngles = new Vector3(0, -180, 180 - angle);
        // Limb bend rises with draw power, reaching 30 at maxPower 45.
        js.targetPosition = power / 1.5f;
        js.damper = 40;
        // JointSpring is a struct, so the modified copy must be written back to each joint.
        bowJoint_1.spring = bowJoint_2.spring = js;
    }

    public void SpawnArrow(Vector3 newPos, float lifeTime = 1)
    {
        isArrowShooted = false;
        for (int i = 0; i < Arrows.Count; i++)
        {
            if (!Arrows[i].activeInHierarchy)
            {
                // startPos is recorded here and used as the fixed pivot for every ArrowTransform
                // pose until the next spawn.
                Arrows[i].transform.position = startPos = newPos;
                if (!RTM)
                {
                    Arrows[i].transform.parent = SpawnedObjects.transform;
                }
                Arrows[i].transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
                Arrows[i].SetActive(true);
                
                // The arrow stays kinematic until Shoot, so physics doesn't move it while
                // ArrowTransform positions it by hand.
                Arrows[i].GetComponent<Rigidbody>().isKinematic = true;
                Arrows[i].GetComponent<Arrow>().arrowLifeTime = lifeTime;
                currentArrow = Arrows[i];
                arrowRigidbody = currentArrow.GetComponent<Rigidbody>();

                Bow.transform.position = newPos;
                Bow.transform.rotation = Quaternion.Euler(new Vector3(0, -180, 0));

                // Depends on the arrow prefab's child layout; the string's middle point follows
                // this grandchild.
                bowStringMiddle = currentArrow.transform.GetChild(0).GetChild(2).gameObject;
                return;
            }
        }
        // The recursive call in AddPoolArrow spawns with the default lifeTime, so it is set again here.
        AddPoolArrow(newPos);
        currentArrow.GetComponent<Arrow>().arrowLifeTime = lifeTime;
    }

    void AddPoolArrow(Vector3 newPos)
    {
        GameObject newArrow = Instantiate(ArrowPrefab);
        newArrow.SetActive(false);
        Arrows.Add(newArrow);
        // All older arrows were active when this runs, so the recursive call picks the new one and
        // recurses only once.
        SpawnArrow(newPos);
    }

    public void Shoot()
    {
        isPressed = false;

        arrowRigidbody.isKinematic = false;
        // VelocityChange applies ThrowForce directly as a velocity change, regardless of the
        // arrow's mass.
        arrowRigidbody.AddForce(ThrowForce, ForceMode.VelocityChange);
        arrowRigidbody.AddRelativeTorque(0, 0, -150, ForceMode.VelocityChange);

        isArrowShooted = true;
        currentArrow.GetComponent<Arrow>().SetThrown(ThrowForce);
        currentArrow.GetComponent<Arrow>().audioSource.Stop();

        currentArrow.GetComponent<Arrow>().audioSource.clip = null;

        currentArrow.GetComponent<Arrow>().audioSource.pitch = 1f;
        currentArrow.GetComponent<Arrow>().audioSource.volume = IO.data.sound_volume;

        if (AdaptiveCamera.instance != null && AdaptiveCamera.instance.specialMode)
        {
            currentArrow.GetComponent<Arrow>().audioSource.PlayOneShot(SoundController.data.arrowSpecialShot);
        }
        else
        {
            currentArrow.GetComponent<Arrow>().audioSource.PlayOneShot(SoundController.data.ArrowShots[Random.Range(0, SoundController.data.ArrowShots.Length)], 1);
        }

        // The spring target drops to zero with a low damper, so the limbs spring back quickly
        // after release.
        js.targetPosition = 0;
        js.damper = 1;
        bowJoint_1.spring = bowJoint_2.spring = js;
        bowString.SetPosition(1, bowStringStart.transform.position);

        if (RTM && active)
        {
            // The message format is "shoot;x;y;". x and y use the invariant culture, as Network reads them.
            string msg = "shoot;";
            msg += ThrowForce.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";";
            msg += ThrowForce.y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";";
            Network.net.SendReliableMessage(msg);
        }
    }


    Vector2 GetForceFrom(Vector3 fromPos, Vector3 toPos)
    {
        // Example with sensivity 1: dragging from (0.5, 0.5) to (0.7, 0.4) gives (0.2, -0.1),
        // scaled to (20, -6) and negated to (-20, 6), a pull-back that launches the opposite way.
        float x = 100 * IO.data.sensivity;
        float y = 60 * IO.data.sensivity;

        Vector2 force = new Vector2(toPos.x, toPos.y) - new Vector2(fromPos.x, fromPos.y);
        force = -new Vector2(force.x * x, force.y * y);
        // Every shot goes toward negative x at least 10 fast; the whole vector is then capped at
        // maxPower.
        force = new Vector2(Mathf.Clamp(force.x, float.NegativeInfinity, -minPower.x), force.y);
        force = Vector2.ClampMagnitude(force, maxPower);
        return force;
    }

    void UpdateTrajectory(Vector3 startPos, Vector3 forceVector)
    {
        if (RTM) return;

        float forceMagnitude = Mathf.Sqrt(forceVector.x * forceVector.x + forceVector.y * forceVector.y);
        float angle = Mathf.Rad2Deg * Mathf.Atan2(forceVector.y, forceVector.x);

        float t = 0;
        // Dot i sits at time 0.05 × (i + 1); dots 0 and 1 are never placed or shown.
        t += 0.05f;
        if (TarjectoryPointsNum > 1)
        {
            for (int i = 0; i < TarjectoryPointsNum; i++)
            {
                if (i > 1)
                {
                    float offsetX = forceMagnitude * t * Mathf.Cos(angle * Mathf.Deg2Rad);
                    // Standard projectile offset: velocity times t, minus half of gravity's
                    // magnitude times t squared.
                    float offsetY = forceMagnitude * t * Mathf.Sin(angle * Mathf.Deg2Rad) - Physics2D.gravity.magnitude * t * t / 2.0f;
                    Vector3 pos = new Vector3(startPos.x + offsetX, startPos.y + offsetY, 0);

                    trajectoryPoints[i].transform.position = pos;

                    // Dots shrink linearly along the arc; with 30 dots, dot 2 is about 0.93 and
                    // the last about 0.03.
                    float s = 1f - ((float)i / TarjectoryPointsNum);
                    trajectoryPoints[i].transform.localScale = new Vector3(s, s, 1f);

                    trajectoryPoints[i].GetComponent<Renderer>().sortingOrder = i;
                    trajectoryPoints[i].GetComponent<Renderer>().enabled = true;
                    // Each dot is turned to the arc's tangent, with vertical speed reduced by
                    // gravity times t.
                    trajectoryPoints[i].transform.eulerAngles = new Vector3(0, fpMode ? 30 : 0, Mathf.Atan2(forceVector.y - Physics.gravity.magnitude * t, forceVector.x) * Mathf.Rad2Deg);
                }
                t += 0.05f;
            }
        } else if (currentDistance > 0)
        {
            // The crosshair marks the arc at a time proportional to currentDistance; a distance of
            // 1 gives t = 0.05.
            t = (currentDistance / 20);
            float offsetX = forceMagnitude * t * Mathf.Cos(angle * Mathf.Deg2Rad);
            float offsetY = forceMagnitude * t * Mathf.Sin(angle * Mathf.Deg2Rad) - Physics2D.gravity.magnitude * t * t / 2.0f;

            CrossHair.transform.position = new Vector3(startPos.x + offsetX, startPos.y + offsetY, 0);
            // Size grows from zero at minimum power to currentDistance / 3 at full power, and the
            // marker turns one full revolution across that range.
            CrossHair.transform.localScale = new Vector3(
                Mathf.Lerp(0, currentDistance / 3, normalizedPower), 
                Mathf.Lerp(0, currentDistance / 3, normalizedPower), 1);
            CrossHair.transform.localRotation = Quaternion.Euler(0f, fpMode ? 30 : 0, 360f * normalizedPower);

            Color goodColor = CrossHair.transform.GetChild(0).GetComponent<SpriteRenderer>().color;
            // The blue channel fades as power rises, reaching 0 at full power.
            goodColor.b = 1f - normalizedPower;
            CrossHair.transform.GetChild(0).GetComponent<SpriteRenderer>().color = goodColor;

            CrossHair.SetActive(true);
        }
    }

    void ClearDots()
    {
        for (int i = 0; i < trajectoryPoints.Count; i++)
            trajectoryPoints[i].GetComponent<Renderer>().enabled = false;
        CrossHair.SetActive(false);
        // Each cleared aim lets the next aim play the creak again.
        needBowStringSound = true;
    }
}
