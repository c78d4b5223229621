/*
 * Moves one camera through several modes: following a skater while riding, orbiting and panning
 * over the park editor, fixed menu and capture shots, an orbiting gacha shot, and a fixed
 * battle-pause view. Init must be given a Skater first, because Update and FixedUpdate return at
 * once while it is null, and Init also replaces the menu and gacha locators with children of that
 * skater. Update runs the input-driven modes (skate drag, design pinch and auto zoom, menu
 * turntable), while FixedUpdate places the camera for skating, gacha and battle pause. The
 * Set*Position methods switch mode and place the camera, and the editor drag, pinch and zoom paths
 * report the shared disCamFront to ParkEditor.CursorScaling.
 */
using System;
using System.Linq;
using UnityEngine;
using MK.Glow;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.EventSystems;
public class CameraController : MonoBehaviour {
    [SerializeField] private ParkEditor parkEditor;
    [SerializeField] private Slider sliderH;
    [SerializeField] private Slider sliderV;
	[SerializeField] private Transform menuLocator;
    [SerializeField] private Transform gachaLocator;
    [SerializeField] private Transform gachaNLocator;
    /// <summary>
    /// mode camera.
    /// </summary>
    public enum ModeCamera { 
        SKATE,
        TABPARK,
        TABTRICK,
        TABTOP,
        DESIGN,
        GACHA,
        BATTLEPAUSE,
    };
    /// <summary>
    /// Read every frame by Update and FixedUpdate to pick the behaviour; TABPARK has no per-frame
    /// work, and SetMode changes this without moving the camera.
    /// </summary>
    public ModeCamera mode = ModeCamera.SKATE;
    //menu position
    private Vector3 posMenuLocator;
    /// <summary>
    /// Copies of menuLocator's axes taken in SetMenuPosition. menuUpdate turns the skater that
    /// menuLocator belongs to, so these copies keep the SetWear* shots tied to the pose at menu
    /// entry.
    /// </summary>
    private Vector3 posMenuLocatorRight;
    private Vector3 posMenuLocatorUp;
    private Vector3 posMenuLocatorForward;

    /// <summary>
    /// skate camera value.
    /// </summary>
    public float WaitSkateUpdate = 0f;
	//rotation angle
	private float velocityAngle;
    //camera angle
    private float rotCam = 0f;
    /// <summary>
    /// Follow tuning: distanceRatio is the horizontal distance behind the body centre, addHeight
    /// the height above it, addRotVertical the pitch in degrees that is eased toward per-state
    /// targets, RotOnAir the pitch target in the air, and addRightOnGrind a sideways offset that
    /// ramps during grinds.
    /// </summary>
    private float distanceRatio = 3f;
    private float addHeight = 1f;
    private float addRotVertical = 7f;
    public float RotOnAir = 34f;
    private float addRightOnGrind = 0;
    //skater
    private Skater skater;
    //locator
    public Transform locator;
    /// <summary>
    /// Lerp factor for the follow position. Snapping toward the locator sets it to 0.1, and it then
    /// grows by deltaTime each step; at a 0.02 s step it takes 45 steps to reach 1, after which the
    /// camera jumps straight to nextPos.
    /// </summary>
    private float timeInertiaLocator = 1f;
    /// <summary>
    /// Once set, keeps the locator-follow branch active even after the skater's roll returns
    /// upright, until the local rotation's x component falls below 0.05.
    /// </summary>
    private bool onTunnel = false;
	//ray
    public Camera mainCam;
    private RaycastHit hit;
    private Ray ray;

    /// <summary>
    /// Vector3.zero means no skate drag is in progress: the first held frame stores the pointer
    /// here, later frames derive addRotDrag from it.
    /// </summary>
    private Vector3 startPos;
    private Vector3 nextPos;
    private Vector3 addRotDrag;
    /// <summary>
    /// Drag divisors scale with screen width against 1920 px; at 960 px wide this is 0.5, so the
    /// same pixel drag gives twice the rotation.
    /// </summary>
    private float ScreenRatioDrag;

    /// <summary>
    /// design camera value.
    /// </summary>
    //parameter of Camera
    private Vector3 defPosCamera;
    private Vector3 defPosMouse;
    private Vector3 preFramePoint;
    //pinch in/out camera
    private float startPosX = 0f;
    private float addRotX = 0f;
    private float curRotSkaterY = 0f;//座標取得時の板角度
    private float defRotSkaterY;
    private float disPinchStart;
    private Vector3 posCamPinchStart;
    private float disPinch;
    private MKGlowFree glow;

    public float OnGachaEnterSec = 0f;

    private bool flgAutoZoom = false;
    private float disAutoZoom;
    private float disCamFront;

    //camera
    float camDragX;
    float camDragZ;

    private Transform camTra;

    /// <summary>
    /// Counts down once per design frame after a pinch move; DragCameraUpdate does nothing while it
    /// is above zero, so one-finger panning does not fight the pinch.
    /// </summary>
    private int bufPinch = 0;

    /// <summary>
    /// Rebuilt each gacha step from the skater's axes: mostly the skater's up with a slight forward
    /// tilt.
    /// </summary>
    Vector3 axisOnGacha = new Vector3(0.1f, 0.9f, 0f);

    void Awake()
    {
        // Overwrites the serialized and public tuning values with fixed defaults at load.
        distanceRatio = 3f;
        addHeight = 1f;
        addRotVertical = 7f;
        RotOnAir = 34f;
        onTunnel = false;
        timeInertiaLocator = 1f;

        mainCam = GetComponent<Camera>();
        glow = GetComponent<MKGlowFree>();

        ScreenRatioDrag = Screen.width / 1920f;
        // Each slider change orbits the camera; see sliderHChange and sliderVChange.
        sliderH.onValueChanged.AddListener(sliderHChange);
        sliderV.onValueChanged.AddListener(sliderVChange);

        camTra = transform;
    }
    void Start()
    {
        // On wide screens the vertical slider is shifted right by DB's WideMargin.
        if (DB.instance.IsWide)
        {
            RectTransform rt = sliderV.gameObject.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x + DB.instance.WideMargin, rt.anchoredPosition.y);
        }
    }
    public void Init(Skater s)
    {
        skater = s;

        // Each Find looks up a child by name under the skater; the menu and gacha locators set in
        // the inspector are replaced here.
        locator = skater.transform.Find("defCamLocator");
        menuLocator = skater.transform.Find("menuCamLocator");

        gachaLocator = skater.transform.Find("gachaCamLocator");
        gachaNLocator = skater.transform.Find("gachaNCamLocator");
    }
    void Update()
    {
        if (skater == null) { return; }
        if (mode == ModeCamera.SKATE)
        {
            skateUpdate();
        }
        else if (mode == ModeCamera.DESIGN)
        {
            designUpdate();
        }
        //top camera
        else if (mode == ModeCamera.TABTOP || mode == ModeCamera.TABTRICK)
        {
            menuUpdate();
        }
    }
    void FixedUpdate()
    {
        if (skater == null) { return; }
        if (mode == ModeCamera.SKATE)
        {
            skateFixedUpdate();
        }
        else if (mode == ModeCamera.GACHA)
        {
            gachaFixedUpdate();
        }
        else if (mode == ModeCamera.BATTLEPAUSE)
        {
            battlePauseFixedUpdate();
        }
    }
    /// <summary>
    /// Mouseで上下左右限定色々
    /// </summary>
    private void menuUpdate()
    {
        if (Input.GetMouseButton(0))
        {
            if (Input.touchCount > 0)
            {
                // A touch over a UI element is left to the UI and does not turn the skater.
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) { return; }
            }
            //操作の横取りを抑制
            if (CrossPlatformInputManager.GetAxisRaw("Horizontal") != 0 || CrossPlatformInputManager.GetAxisRaw("Vertical") != 0)
            {
                return;
            }
            // The first held frame only records the start. After that, a 100 px drag at 1920 px
            // wide gives addRotX 20, so the skater's yaw becomes curRotSkaterY − 20.
            if (startPosX == 0)
            {
                startPosX = Input.mousePosition.x;
            }
            else
            {
                addRotX = (Input.mousePosition.x - startPosX) / (5f * ScreenRatioDrag);
            }
            skater.Tra.rotation = Quaternion.Euler(skater.Tra.eulerAngles.x, curRotSkaterY - addRotX, skater.Tra.eulerAngles.z);
        }
        else
        {
            // On release, the drag is cleared and the current yaw becomes the new base, so later
            // drags add to it instead of snapping back.
            if (startPosX != 0)
            {
                startPosX = 0;
            }
            if (addRotX != 0)
            {
                addRotX = 0;
            }
            if (curRotSkaterY != skater.Tra.eulerAngles.y)
            {
                curRotSkaterY = skater.Tra.eulerAngles.y;
            }
        }
    }
    private void battlePauseFixedUpdate()
    {
        // Fixed world pose, reapplied every physics step.
        camTra.position = new Vector3(-72f,5,64f);
        camTra.LookAt(new Vector3(-71f, 0f, 71f));
    }
    /// <summary>
    /// For OnGachaEnterSec seconds (3 from SetGachaPosition) the skater is held in PUSH, and
    /// gachaLocator orbits the skater at 50°/s (150° over 3 s) with the camera riding on it. After
    /// that, the camera keeps its height and takes x/z from gachaNLocator when the skater is
    /// mirrored (localScale.x == −1), or from gachaLocator otherwise.
    /// </summary>
    private void gachaFixedUpdate()
    {
        if (OnGachaEnterSec > 0f)
        {
            OnGachaEnterSec -= Time.deltaTime;

            skater.skst.ToState(SkaterState.State.PUSH, false);

            axisOnGacha = skater.Tra.forward * 0.1f + skater.Tra.up * 0.9f;

            gachaLocator.RotateAround(skater.Tra.position, axisOnGacha, -50f * Time.deltaTime);
            // Mirrors gachaLocator across local z so the mirrored-skater branch has matching
            // framing.
            gachaNLocator.localPosition = new Vector3(
                gachaLocator.localPosition.x,
                gachaLocator.localPosition.y,
                (-gachaLocator.localPosition.z));

            camTra.position = gachaLocator.position;

            // Aims one unit above the skater and one unit to its right; the mirrored branch aims
            // to the left instead.
            camTra.LookAt(skater.Tra.position + Vector3.up + skater.Tra.right);
        }
        else
        {
            if (skater.Tra.localScale.x == -1)
            {
                camTra.position = new Vector3(gachaNLocator.position.x, camTra.position.y, gachaNLocator.position.z);
                camTra.LookAt(skater.Tra.position + Vector3.up - skater.Tra.right);
            }
            else
            {
                camTra.position = new Vector3(gachaLocator.position.x, camTra.position.y, gachaLocator.position.z);
                camTra.LookAt(skater.Tra.position + Vector3.up + skater.Tra.right);
            }
        }
    }
    private void skateUpdate()
    {
        if (Input.GetMouseButton(0))
        {
            if (Input.touchCount > 0)
            {
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) { return; }
            }
            //操作の横取りを抑制
            if (CrossPlatformInputManager.GetAxisRaw("Horizontal") != 0 || CrossPlatformInputManager.GetAxisRaw("Vertical") != 0)
            {
                return;
            }
            // Same start/offset scheme as menuUpdate. At 1920 px wide, a 200 px right drag gives
            // addRotDrag.x 10, which skateFixedUpdate applies as −10° of yaw; vertical drag adds
            // pitch.
            if (startPos == Vector3.zero)
            {
                startPos = Input.mousePosition;
            }
            else
            {
                addRotDrag = (Input.mousePosition - startPos) / (20f * ScreenRatioDrag);
            }
        }
        else
        {
            // Releasing zeroes the offset, so the view eases back through the rotation lerp.
            if (startPos != Vector3.zero)
            {
                startPos = Vector3.zero;
            }
            if (addRotDrag != Vector3.zero)
            {
                addRotDrag = Vector3.zero;
            }
        }
    }
    /// <summary>
    /// Picks a target yaw (velocityAngle) and eases addHeight and addRotVertical by skater state.
    /// Some cases pull the camera toward the locator and return early; otherwise it rotates toward
    /// yaw·pitch·drag and is placed distanceRatio behind the body centre, plus any grind side
    /// offset.
    /// </summary>
    private void skateFixedUpdate()
    {
        // Freezes the follow camera for the given number of seconds.
        if (WaitSkateUpdate > 0f)
        {
            WaitSkateUpdate -= Time.deltaTime;
            return;
        }
        Vector2 velocity = new Vector2(skater.Rigi.velocity.x, skater.Rigi.velocity.z);
        //オーリー時の向きのズレを直す
        if (skater.skst.state != SkaterState.State.COFFIN && (skater.skst.state == SkaterState.State.OLLIE || skater.skst.state == SkaterState.State.AIR))
        {
            //ゆっくりだったら向き直す
            if (velocity.magnitude < 2)
            {
                //ぬけニー以外
                if (skater.Tra.rotation.eulerAngles.x > 180 && skater.Tra.rotation.eulerAngles.x < 310)
                {
                    velocityAngle = Mathf.Atan2(skater.Rigi.velocity.x, skater.Rigi.velocity.z) * Mathf.Rad2Deg;
                }
            }
            //オーリー時の顔の向きのズレを直す
            if (addRotVertical > RotOnAir + 1f)
            {
                addRotVertical -= 0.5f;
            }
            else if (addRotVertical < RotOnAir - 1f)
            {
                addRotVertical += 0.5f;
            }
            //オーリー時の顔のズレを直す
            if (addHeight > 1.22f)
            {
                addHeight -= 0.01f;
            }
            else if (addHeight < 1.20f)
            {
                addHeight += 0.01f;
            }
        }
        else if (skater.skst.state == SkaterState.State.RUN || skater.skst.state == SkaterState.State.RUNWAIT || skater.skst.state == SkaterState.State.RUNEND || skater.skst.state == SkaterState.State.RUNJUMP || skater.skst.state == SkaterState.State.RUNRANDING)
        {
            rotCam = camTra.rotation.eulerAngles.y;
            //座標
            float x = skater.GetCenterOfBodyPosition().x - Mathf.Sin(rotCam * Mathf.Deg2Rad) * distanceRatio;
            float z = skater.GetCenterOfBodyPosition().z - Mathf.Cos(rotCam * Mathf.Deg2Rad) * distanceRatio;
            float y = skater.GetCenterOfBodyPosition().y + addHeight;
            camTra.position = new Vector3(x, y, z);
            //rotation
            velocityAngle = Mathf.Atan2(skater.Tra.forward.x, skater.Tra.forward.z) * Mathf.Rad2Deg;
        }
        else
        {
            // When riding, yaw follows the travel direction, falling back to the facing once speed
            // is 0.1 or less.
            if (velocity.magnitude > 0.1f)
            {
                velocityAngle = Mathf.Atan2(skater.Rigi.velocity.x, skater.Rigi.velocity.z) * Mathf.Rad2Deg;
            }
            else
            {
                velocityAngle = Mathf.Atan2(skater.Tra.forward.x, skater.Tra.forward.z) * Mathf.Rad2Deg;
            }

            // Grinding eases the height into 1.98–2.0 in steps of 0.02 and the pitch into 20–21°
            // in steps of 0.4.
            if (skater.grind.grindType == SkaterGrind.GrindType.RAIL || skater.grind.grindType == SkaterGrind.GrindType.EDGE)
            {
                if (addHeight < 1.98f)
                {
                    addHeight += 0.02f;
                }
                else if (addHeight > 2f)
                {
                    addHeight -= 0.02f;
                }
                if (addRotVertical < 20f)
                {
                    addRotVertical += 0.4f;
                }
                else if (addRotVertical > 21f)
                {
                    addRotVertical -= 0.4f;
                }
            }
            else if (skater.Tra.position.y > 1.5f)
            {
                // The step toward 2.5 peaks mid-range: at height 1.6 the ratio is −0.5, giving a
                // step of 0.052; at 2.4 it is about −0.056, giving 0.0076; at 0.7 it is 0, giving
                // 0.002.
                if (addHeight < 2.5f)
                {
                    float ratio = (2.5f - addHeight) / 1.8f;
                    ratio = Mathf.Abs(ratio - 0.5f);
                    ratio -= 0.5f;
                    if (ratio > 0f) { ratio = 0f; }
                    addHeight += 0.1f * (-ratio + 0.02f);
                }
                if (addRotVertical < 24f)
                {
                    addRotVertical += 0.25f;
                }
                else if (addRotVertical > 25f)
                {
                    addRotVertical -= 0.25f;
                }
            }
            else
            {
                // Near the ground the height drops by 0.1 until it is no longer above 0.8, and the
                // pitch snaps to 3°.
                if (addHeight > 0.8f)
                {
                    addHeight -= 0.1f;
                }
                if (addRotVertical != 3f)
                {
                    addRotVertical = 3f;
                }
            }

            // A local roll with negative cosine (z between 90° and 270°), or an active onTunnel,
            // pulls the camera 20% per step toward the locator. timeInertiaLocator = 0.1 then
            // makes the return to normal follow gradual.
            if (skater.skst.state != SkaterState.State.COFFIN && (Mathf.Cos(skater.Tra.localEulerAngles.z * Mathf.Deg2Rad) < 0f || onTunnel))
            {
                //trueの後false、falseの後trueと連続して呼ばれないようにしている
                if (Mathf.Abs(skater.Tra.localRotation.x) < 0.05f)
                {
                    onTunnel = false;
                }
                else
                {
                    onTunnel = true;
                }
                camTra.position = Vector3.Lerp(camTra.position, locator.position, 0.2f);
                camTra.rotation = Quaternion.Lerp(camTra.rotation, locator.rotation, 0.2f);

                timeInertiaLocator = 0.1f;
                return;
            }
            else
            {
                // When the board is pitched between 30° and 90° and DisHigh is under 0.5, the
                // camera uses the same locator pull.
                if (skater.Tra.localEulerAngles.x > 30f)
                {
                    if (skater.Tra.localEulerAngles.x < 90f)
                    {
                        if (skater.DisHigh < 0.5f)
                        {
                            camTra.position = Vector3.Lerp(camTra.position, locator.position, 0.2f);
                            camTra.rotation = Quaternion.Lerp(camTra.rotation, locator.rotation, 0.2f);

                            timeInertiaLocator = 0.1f;
                            return;
                        }
                    }
                }
            }
        }

        // The target is world-up yaw, then addRotVertical pitch, then the drag offsets; only 5% of
        // the gap is closed each step.
        camTra.rotation = Quaternion.Lerp(camTra.rotation, Quaternion.AngleAxis(velocityAngle, Vector3.up) * Quaternion.Euler(addRotVertical, 0f, 0f) * Quaternion.Euler(addRotDrag.y, -addRotDrag.x, 0f), 0.05f);

        //座標
        rotCam = camTra.rotation.eulerAngles.y;
        float x2 = skater.GetCenterOfBodyPosition().x - Mathf.Sin(rotCam * Mathf.Deg2Rad) * distanceRatio;
        float z2 = skater.GetCenterOfBodyPosition().z - Mathf.Cos(rotCam * Mathf.Deg2Rad) * distanceRatio;
        float y2 = skater.GetCenterOfBodyPosition().y + addHeight;
        nextPos = new Vector3(x2, y2, z2);

        // During a grind the side offset grows by deltaTime/2, reaching 0.5 in about one second.
        // The offset is horizontal velocity turned 90° about Y; it is subtracted when the skater
        // is mirrored.
        if (skater.grind.grindType == SkaterGrind.GrindType.RAIL || skater.grind.grindType == SkaterGrind.GrindType.EDGE)
        {
            if (addRightOnGrind < 0.5f)
            {
                addRightOnGrind += Time.deltaTime / 2f;
            }
            Vector3 dis = (new Vector3(skater.Rigi.velocity.x, 0f, skater.Rigi.velocity.z)).normalized;
            Vector3 testXXX2 = Quaternion.Euler(0, 90f, 0) * dis * addRightOnGrind;

            if (skater.Tra.localScale.x == -1)
            {
                nextPos -= testXXX2;
            }
            else
            {
                nextPos += testXXX2;
            }
        }
        else
        {
            //戻してやる
            if (addRightOnGrind > 0f)
            {
                addRightOnGrind -= Time.deltaTime / 4f;

                Vector3 dis2 = (new Vector3(skater.Rigi.velocity.x, 0f, skater.Rigi.velocity.z)).normalized;
                Vector3 testXXX22 = Quaternion.Euler(0, 90f, 0) * dis2 * addRightOnGrind;

                if (skater.Tra.localScale.x == -1)
                {
                    if (skater.IsNollie)
                    {
                        nextPos += testXXX22;
                    }
                    else
                    {
                        nextPos -= testXXX22;
                    }
                }
                else
                {
                    if (skater.IsNollie)
                    {
                        nextPos -= testXXX22;
                    }
                    else
                    {
                        nextPos += testXXX22;
                    }
                }
            }
        }

        if (timeInertiaLocator < 1f)
        {
            camTra.position = Vector3.Lerp(camTra.position, nextPos, timeInertiaLocator);
            timeInertiaLocator += Time.deltaTime;
        }
        else
        {
            camTra.position = nextPos;
        }
    }
    /// <summary>
    /// Starts a park-editor pan: EndCameraDrag measures against this camera position, and
    /// DragCameraUpdate measures against this pointer.
    /// </summary>
    public void SetCameraDrag()
    {
        defPosCamera = camTra.position;
        defPosMouse = Input.mousePosition;
    }
    /// <summary>
    /// Pans opposite the pointer so the ground follows it, scaled so that dragging across the
    /// screen height moves disCamFront units. At distance 100 and height 1000 px, 50 px moves 5
    /// units. The pointer is re-stored each call, so deltas are incremental, and the result is
    /// clamped to x,z ±500 and y 0–300.
    /// </summary>
    public void DragCameraUpdate()
    {
        if (bufPinch > 0) { return; }
        disCamFront = Vector3.Distance(camTra.position, GetFrontPosition(false));
        camDragX = defPosMouse.x - Input.mousePosition.x;
        camDragZ = defPosMouse.y - Input.mousePosition.y;
        //canvasのy
        camDragX /= Screen.height / disCamFront;
        camDragZ /= Screen.height / disCamFront;
        camTra.Translate(camDragX, camDragZ, 0);
        defPosMouse = Input.mousePosition;

        //制限
        if (camTra.position.x > 500f)
        {
            camTra.position = new Vector3(500f, camTra.position.y, camTra.position.z);
        }
        if (camTra.position.x < -500f)
        {
            camTra.position = new Vector3(-500f, camTra.position.y, camTra.position.z);
        }
        if (camTra.position.z > 500f)
        {
            camTra.position = new Vector3(camTra.position.x, camTra.position.y, 500f);
        }
        if (camTra.position.z < -500f)
        {
            camTra.position = new Vector3(camTra.position.x, camTra.position.y, -500f);
        }
        if (camTra.position.y > 300f)
        {
            camTra.position = new Vector3(camTra.position.x, 300f, camTra.position.z);
        }
        if (camTra.position.y < 0f)
        {
            camTra.position = new Vector3(camTra.position.x, 0f, camTra.position.z);
        }
    }
    /// <summary>
    /// Returns how far the camera moved since SetCameraDrag, clears the start and resizes the
    /// editor cursor; returns 0 when no start is stored.
    /// </summary>
    public float EndCameraDrag()
    {
        if (defPosCamera != Vector3.zero)
        {
            float disMove = Vector3.Distance(camTra.position, defPosCamera);
            defPosCamera = Vector3.zero;

            parkEditor.CursorScaling(disCamFront, false);
            return disMove;
        }
        return 0f;
    }
    /// <summary>
    /// Refreshes disCamFront as a side effect.
    /// </summary>
    public float GetCamDist()
    {
        disCamFront = Vector3.Distance(GetFrontPosition(false), camTra.position);
        return disCamFront;
    }
    private void designUpdate()
    {
        //pinch in/out
        if (bufPinch > 0) { bufPinch--; }
        if (Input.touchCount >= 2)
        {
            Touch t1 = Input.GetTouch(0);
            Touch t2 = Input.GetTouch(1);

            //start pinch time
            if (t2.phase == TouchPhase.Began)
            {
                // Each new pinch records its start spread and camera position, so zoom is measured
                // from these and not frame to frame.
                disPinchStart = Vector2.Distance(t1.position, t2.position);
                posCamPinchStart = camTra.position;
            }
            //second time～
            else if (t1.phase == TouchPhase.Moved || t2.phase == TouchPhase.Moved)
            {
                bufPinch = 20;
                disPinch = Vector2.Distance(t1.position, t2.position);
                // Moves from the pinch start along forward by addPinch/10·disCamFront/100. At 1920
                // px wide, fingers spread 200 px more with the ground point 100 away moves the
                // camera 20 forward. Pinching in only zooms within 300 of the front point, and
                // pinching out only beyond 4.
                float addPinch = (disPinch - disPinchStart) / ScreenRatioDrag;

                //pinch in
                if (addPinch < 0 && Vector3.Distance(GetFrontPosition(false), camTra.position) < 300 ||
                //pinched out
                    addPinch > 0 && Vector3.Distance(GetFrontPosition(false), camTra.position) > 4)
                {
                    disCamFront = Vector3.Distance(GetFrontPosition(false), camTra.position);
                    camTra.position = posCamPinchStart + camTra.forward * (addPinch / 10) * (disCamFront / 100);

                    parkEditor.CursorScaling(disCamFront, false);
                }
            }
        }

        //auto zoom
        if (flgAutoZoom)
        {
            disCamFront = Vector3.Distance(GetFrontPosition(false), camTra.position);
            if (disCamFront > disAutoZoom)
            {
                camTra.position += camTra.forward * 7f;
            }
            else if (disCamFront < disAutoZoom)
            {
                camTra.position -= camTra.forward * 7f;
            }
            if (disCamFront > disAutoZoom - 5 && disCamFront < disAutoZoom + 5)
            {
                flgAutoZoom = false;
            }
            parkEditor.CursorScaling(disCamFront, false);
        }
    }
    /// <summary>
    /// Orbits around the selected object, or else the ground point ahead, by the gap between
    /// 180·val and the current yaw, so the slider sets absolute yaw: val 0.5 gives 90°.
    /// </summary>
    private void sliderHChange(float val)
    {
        if (parkEditor.SelectTransform != null)
        {
            camTra.RotateAround(parkEditor.SelectTransform.position, Vector3.up, 180f * val - camTra.eulerAngles.y);
        }
        else
        {
            camTra.RotateAround(GetFrontPosition(false), Vector3.up, 180f * val - camTra.eulerAngles.y);
        }
    }
    /// <summary>
    /// Same for pitch around the camera's right axis, with 90·val as the target:
    /// SetDesignPosition's 0.6 gives 54°.
    /// </summary>
    private void sliderVChange(float val)
    {
        if (parkEditor.SelectTransform != null)
        {
            camTra.RotateAround(parkEditor.SelectTransform.position, camTra.right, 90f * val - camTra.eulerAngles.x);
        }
        else
        {
            camTra.RotateAround(GetFrontPosition(false), camTra.right, 90f * val - camTra.eulerAngles.x);
        }
    }

    /// <summary>
    /// Sets the skate position.
    /// </summary>
    public void SetSkatePosition()
    {
        if (mode == ModeCamera.SKATE)
        {
            return;
        }
        // Glow is on only outside design mode; SetDesignPosition turns it off.
        glow.enabled = true;
        mode = ModeCamera.SKATE;
    }
    /// <summary>
    /// Sets the design position.
    /// </summary>
    public void SetDesignPosition(float dis)
    {
        // Order matters: place, set pitch, then measure distance so the cursor is scaled for the
        // final pose.
        if (mode == ModeCamera.DESIGN)
        {
            return;
        }
        mode = ModeCamera.DESIGN;
        setDesignDefPosition(dis);
        sliderVChange(0.6f);
        glow.enabled = false;

        disCamFront = Vector3.Distance(GetFrontPosition(false), camTra.position);
        parkEditor.CursorScaling(disCamFront, true);
    }
    private void setDesignDefPosition(float dis)
    {
        // Starts 20 up above the menu locator, faces the origin, then moves forward so the
        // distance to the origin becomes dis + 50. With disLook 120 and dis 30, it moves 40 to end
        // at 80.
        camTra.position = new Vector3(menuLocator.position.x, 20f, menuLocator.position.z);
        SetSlider(true);
        camTra.LookAt(Vector3.zero);

        float disLook = Vector3.Distance(camTra.position, Vector3.zero);
        camTra.position += camTra.forward * (disLook - (dis + 50));

        // Yaw is mapped into −180..180 and divided by 180, matching sliderHChange's 180·val.
        float rotY = camTra.eulerAngles.y;
        if (rotY > 180f)
        {
            rotY = camTra.eulerAngles.y - 360f;
        }
        float sliderValue = rotY / 180f;
        sliderH.value = sliderValue;
    }
    /// <summary>
    /// パークエディタ,jibmenu時,床が見えるように補正
    /// </summary>
    public void PreparePosAddJib()
    {
        // Keeps the camera at least 3 up and pitched at least 30° down.
        if (camTra.position.y < 3f)
        {
            camTra.position = new Vector3(camTra.position.x, 3f, camTra.position.z);
        }
        if (camTra.eulerAngles.x < 30f)
        {
            camTra.eulerAngles = new Vector3(30f, camTra.eulerAngles.y, camTra.eulerAngles.z);
        }
    }
    /// <summary>
    /// Casts forward and returns the first hit tagged Ground, flattened to y = 0, or a point 30
    /// ahead when none is found or the hit is named wallguard. With isNoJib the camera itself is
    /// moved right one unit per try, up to 100 times, while any hit is tagged Jib.
    /// </summary>
    public Vector3 GetFrontPosition(bool isNoJib = false)
    {
        Ray TMP_ray = new Ray(camTra.position, camTra.forward);
        RaycastHit[] hits = Physics.RaycastAll(TMP_ray);
        if (isNoJib)
        {
            for (int i = 0; i < 100; i++)
            {
                if (hits.Where(h => h.transform.tag == "Jib").Count() > 0)
                {
                    camTra.position += camTra.right;
                    TMP_ray = new Ray(camTra.position, camTra.forward);
                    hits = Physics.RaycastAll(TMP_ray);
                }
                else
                {
                    break;
                }
            }
        }

        RaycastHit hit = hits.Where(h => h.transform.tag == "Ground").FirstOrDefault();
        if (hit.transform == null || hit.transform.name == "wallguard")
        {
            return camTra.position + (camTra.forward * 30);
        }
        else
        {
            return new Vector3(hit.point.x, 0f, hit.point.z);
        }
    }
    /// <summary>
    /// Sets a zoom target only when the distance is outside dis ±20, clamping to the nearer edge:
    /// at distance 150 with dis 100 the target is 120.
    /// </summary>
    public void SetAutoZoom(float dis)
    {
        disCamFront = Vector3.Distance(GetFrontPosition(false), camTra.position);
        flgAutoZoom = true;
        if (disCamFront > dis + 20)
        {
            disAutoZoom = dis + 20;
        }
        else if (disCamFront < dis - 20)
        {
            disAutoZoom = dis - 20;
        }
        else
        {
            flgAutoZoom = false;
        }
    }
    /// <summary>
    /// Menus the position.
    /// </summary>
	public void SetMenuPosition()
    {
        // Stores the axes and the skater's yaw at menu entry for SetWear* and
        // SetCaptureFacePosition.
        mode = ModeCamera.TABTOP;
        Vector3 pos = menuLocator.position + menuLocator.right * 0.4f;
        camTra.position = pos;
        camTra.rotation = menuLocator.rotation;

        posMenuLocator = menuLocator.position;
        posMenuLocatorRight = menuLocator.right;
        posMenuLocatorUp = menuLocator.up;
        posMenuLocatorForward = menuLocator.forward;

        defRotSkaterY = skater.Tra.eulerAngles.y;

        SetSlider(false);
    }
    public void SetCaptureFacePosition(int person = 0)
    {
        //正面向かせる
        skater.Tra.rotation = Quaternion.Euler(skater.Tra.eulerAngles.x, defRotSkaterY, skater.Tra.eulerAngles.z);
        //1 敵顔
        if (person == 0)
        {
            camTra.position = menuLocator.position + Vector3.up * 0.37f - menuLocator.right * 0.05f;
        }
        //2 スケータ顔
        else if (person == 1)
        {
            camTra.position = menuLocator.position + Vector3.up * 0.30f - menuLocator.right * 0.06f;
        }
        //3 シルエット
        else if (person == 2)
        {
            // Options 2 and 4 offset along the camera's current forward, so the result depends on
            // its prior rotation; values outside 0–4 leave the position unchanged.
            camTra.position = menuLocator.position - camTra.forward - menuLocator.right * 0.08f;
        }
        //4 スケータ全身
        else if (person == 3)
        {
            camTra.position = menuLocator.position + Vector3.up * 0.37f - menuLocator.right * 0.05f;
        }
        //5 敵全身
        else if (person == 4)
        {
            camTra.position = menuLocator.position - camTra.forward * 1.2f + Vector3.up * 0.5f;
        }
        // Levels the pitch and keeps yaw and roll.
        camTra.rotation = Quaternion.Euler(0f, camTra.eulerAngles.y, camTra.eulerAngles.z);
    }

    public void SetSlider(bool isAct)
    {
        sliderH.gameObject.SetActive(isAct);
        sliderV.gameObject.SetActive(isAct);
    }
    /// <summary>
    /// メニューのスケータ下のTrickへ
    /// </summary>
    public void SetTabTrickPosition()
    {
        mode = ModeCamera.TABTRICK;
        Vector3 pos = menuLocator.position + menuLocator.up * 0.5f - menuLocator.forward * 1.4f;
        camTra.position = pos;
        // Aims at the skater, forces a 9° pitch, then shifts 2 units right.
        camTra.LookAt(skater.Tra);
        camTra.rotation = Quaternion.Euler(9f, camTra.eulerAngles.y, camTra.eulerAngles.z);
        camTra.position += camTra.right * 2;
    }
    /// <summary>
    /// メニューのスケータ下のParkへ
    /// </summary>
    public void SetTabParkPosition()
    {
        mode = ModeCamera.TABPARK;
        Vector3 pos = menuLocator.position + menuLocator.right * 1.58f + menuLocator.up * 0.5f - menuLocator.forward * 1.4f;
        camTra.position = pos;
        // Keeps the current yaw and roll and sets a 30° upward pitch.
        camTra.rotation = Quaternion.Euler(-30f, camTra.eulerAngles.y, camTra.eulerAngles.z);
    }
    public void SetGachaPosition()
    {
        mode = ModeCamera.GACHA;
        // The orbit in gachaFixedUpdate starts from the follow locator and lasts 3 seconds.
        gachaLocator.position = locator.position;
        OnGachaEnterSec = 3f;
    }
    public Vector3 GetHorizontalPosition()
    {
        return new Vector3(camTra.position.x, 0f, camTra.position.z);
    }

    public void SetMode(ModeCamera mc)
    {
        mode = mc;
    }
    /// <summary>
    /// These shots rely on the axes stored in SetMenuPosition.
    /// </summary>
    public void SetWearHeads()
    {
        Vector3 pos = posMenuLocator + posMenuLocatorRight * 0.3f + posMenuLocatorUp * 0.6f + posMenuLocatorForward * 1.1f;
        camTra.position = pos;
    }
    public void SetWearTops()
    {
        Vector3 pos = posMenuLocator + posMenuLocatorRight * 0.45f + posMenuLocatorUp * 0.2f + posMenuLocatorForward * 0.8f;
        camTra.position = pos;
    }
    public void SetWearPants()
    {
        Vector3 pos = posMenuLocator + posMenuLocatorRight * 0.45f + posMenuLocatorUp * -0.25f + posMenuLocatorForward * 0.8f;
        camTra.position = pos;
    }
    public void SetWearDecks()
    {
        Vector3 pos = posMenuLocator + posMenuLocatorRight * 0.1f + posMenuLocatorUp * -0.4f + posMenuLocatorForward * 0.8f;
        camTra.position = pos;
    }
    /// <summary>
    /// Closes rotateSpeed·deltaTime of the gap toward facing the target; the default 10 at 60 fps
    /// is about 0.17 per call.
    /// </summary>
    protected void lookAtLerp(Vector3 at, float rotateSpeed = 10f)
    {
        Vector3 targetRelative = at - camTra.position;
        Quaternion rotation = Quaternion.LookRotation(targetRelative);
        camTra.rotation = Quaternion.Lerp(camTra.rotation, rotation, rotateSpeed * Time.deltaTime);
    }
}
