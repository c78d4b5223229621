/*
 * Runs the park editor: it builds the park from JSON, lets the user select, move, rotate, scale,
 * duplicate, retexture and remove placed objects by touch or mouse, and records each change in
 * JibList for saving and undo/redo. Objects are named "iii_ppp", a zero-padded deploy index and
 * prefab id, and most methods recover the prefab id from that name. Removed objects are not
 * destroyed: they are parked at y = -100, deactivated, and later reused by AppearJib. Update only
 * acts after InitDesign sets OnDesign, and it works as a three-phase press / drag / release state
 * machine. Selection state in SelectTransform, SelectIdp, modeCursor and the def* values is shared
 * by every editing method.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

/// <summary>
/// Holds the selected object and its press-time pose. Only one object can be selected at a time,
/// and the cursor gizmos follow it.
/// </summary>
public class ParkEditor : MonoBehaviour {
    [SerializeField]
    CameraController cameraController;
    [SerializeField]
    UIEditPark uiParkDesign;
    [SerializeField]
    ParkGenerator generator;
    [SerializeField]
    LineRenderer warpLine;
    [SerializeField]
    GameObject cursorMove;
    [SerializeField]
    GameObject cursorRot;
    [SerializeField]
    GameObject cursorRotHoriz;
    [SerializeField]
    TextMesh txAngle;
    [SerializeField]
    TextMesh txAngleHoriz;
    [SerializeField]
    GameObject cursorScale;
    [SerializeField]
    GameObject cursorScaleAll;
    [SerializeField]
    TextMesh txScale;
    [SerializeField]
    TextMesh txScaleAll;
    [SerializeField]
    GameObject goCys;
    [SerializeField]
    GameObject goCyXinc;
    [SerializeField]
    GameObject goCyXdec;
    [SerializeField]
    GameObject goCyZinc;
    [SerializeField]
    GameObject goCyZdec;
    [SerializeField]
    GameObject goCyYinc;
    [SerializeField]
    GameObject goCyYdec;

    /// <summary>
    /// DIRECT is the mode set right after a selection, and it drags with the move cursor. The _X
    /// values also stand for "this cursor type" when passed to setCursor.
    /// </summary>
    public enum ModeCursor {NONE, DIRECT, MOVE_X, MOVE_Y, MOVE_Z, ROT_X, ROT_Y, ROT_Z, SCALE_X, SCALE_Y, SCALE_Z}
    public ModeCursor modeCursor;

    public JibList jibList;
    public bool OnDesign;
    /// <summary>
    /// Set when a touch begins over UI. It suppresses drag handling until the release clears it.
    /// </summary>
    bool onUiPush;
    Ray ray;
    Transform touchTransform;
    /// <summary>
    /// startHit.transform is null when the current press hit nothing usable, and every later phase
    /// of Update bails out on that.
    /// </summary>
    RaycastHit startHit = new RaycastHit();
    RaycastHit hit = new RaycastHit();
    public Transform SelectTransform;
    public int SelectIdp;
    /// <summary>
    /// Pose of SelectTransform and the ground hit point captured at press time. Drag offsets are
    /// always applied to these, never accumulated frame to frame.
    /// </summary>
    Vector3 defPos, defRot, defScale, defPointGround;
    SphereCollider scol;
    /// <summary>
    /// Vector3.zero counts as "no snap target" in the move code.
    /// </summary>
    Vector3 snapPosition;
    public bool IsSnap;
    /// <summary>
    /// Second warp object created by setWarpTwin. deployPark consumes it for the next saved entry
    /// with prefab id 59, so saved warps pair up in order.
    /// </summary>
    Transform pendingWarp;

    float ratioCursorMove;
    float maxScale = 10f;
    float dragX, dragY, dragZ, dragGround;
    public int NumJibMax = 150;
    /// <summary>
    /// Dead zone in world units around the press point before dragging registers. It is 3.2 times
    /// the guide scale, so a guide scaled to 2 gives 6.4.
    /// </summary>
    float bufRat;

    /// <summary>
    /// Loads the park for the current game mode. In MYPARK it reads the saved file if one exists,
    /// otherwise it generates a park and saves it. In BATTLE it deploys the JSON looked up by
    /// ParkID. In both modes it then resets the undo history, disables snapping and sets the wide
    /// ground tiling used outside design mode.
    /// </summary>
    public void Init() {
        jibList = GetComponent<JibList>();

        if (DB.instance.gameMode == DB.GameMode.MYPARK) {
            if (System.IO.File.Exists(DB.instance.GetParkJsonPath())) {
                string jsonMy = System.IO.File.ReadAllText(DB.instance.GetParkJsonPath());
                DB.instance.dbJib.JsonParkMy = jsonMy;
                deployPark(jsonMy);
                // Deploying from the file may have skipped entries, but deployPark already
                // re-saves in that case; this reserves all objects again.
                jibList.ReserveAllJib();
            } else {
                generator.Generate();
                ReservePark();
            }
        } else if (DB.instance.gameMode == DB.GameMode.BATTLE) {
            string jsonPark = DB.instance.dbJib.GetJsonPark(DB.instance.ParkID);
            deployPark(jsonPark);
        }

        jibList.ResetAction();
        activateSnap(false);
        changeGroundTilling(100f);
    }

    /// <summary>
    /// Reserves every object in JibList and writes the park file.
    /// </summary>
    public void ReservePark() {
        Debug.Log("ReservePark");
        jibList.ReserveAllJib();
        jibList.FileJson();
    }

    /// <summary>
    /// Hides every tagged object the same way removeJib does, so they can be reused. It then clears
    /// materials and textures, deploys the park for ParkID, and frees unused assets.
    /// </summary>
    public void ChangePark() {
        GameObject[] jibs = GameObject.FindGameObjectsWithTag("Jib");
        foreach (GameObject jib in jibs) {
            activateSnapSingle(jib, false);
            removeJib(jib.transform);
        }
        jibList.ClearAllMatTex();

        deployPark(DB.instance.dbJib.GetJsonPark(DB.instance.ParkID));
        activateSnap(false);
        
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Spawns one object per saved entry and applies its position, rotation, scale and four
    /// material ids. The entry's a value is the prefab id and c, d, e are vector strings; an entry
    /// with prefab id 59 right after a warp reuses the twin that AppearJib already created.
    /// </summary>
    void deployPark(string json) {
        JibListForJson jlOld = new JibListForJson();
        
        jlOld = JsonUtility.FromJson<JibListForJson>(json);
        
        bool isSkipDeploy = false;
        foreach (JJ z in jlOld.parkInfo) {
            // AppearJib(59) creates a twin and stores it in pendingWarp, so the following id-59
            // entry only positions that twin instead of spawning a third object.
            if ((pendingWarp != null) && (z.a == 59)) {
                SelectTransform = pendingWarp;
                pendingWarp = null;
            } else {
                if (DB.instance.gameMode == DB.GameMode.MYPARK) {
                    // In MYPARK an entry is dropped when no stock remains for its prefab or
                    // NumJibMax objects already exist. A dropped entry skips its pose and
                    // materials as well.
                    if ((DB.instance.dbJib.GetStockInfo (z.a).Remain <= 0) || (jibList.GetJibsCount () >= NumJibMax)) {
                        isSkipDeploy = true;
                        continue;
                    }
                }

                AppearJib(z.a);
            }

            // SelectTransform is the object just spawned or the twin taken from pendingWarp.
            SelectTransform.position = jibList.strToVec(z.c);
            SelectTransform.eulerAngles = jibList.strToVec(z.d);
            SelectTransform.localScale = jibList.strToVec(z.e);

            // Prefab ids of 500 and above carry their materials on children tagged "JibChild", not
            // on the root.
            if (z.a < 500) {
                setMatToTra(SelectTransform, new int[] {z.f, z.g, z.h, z.i});
            } else {
                for(int i=0; i<SelectTransform.childCount; i++) {
                    Transform next = SelectTransform.GetChild(i);
                    if (next.tag == "JibChild") {
                        setMatToTra(next, new int[] {z.f, z.g, z.h, z.i});
                    }
                }
            }
        }
        // The saved ground id selects the floor texture through changeGround.
        changeGround(jlOld.idmg);

        SelectTransform = null;
        jibList.ResetAction();
        // Re-saves so the file no longer lists the dropped entries.
        if (isSkipDeploy) {
            ReservePark();
        }
    }

    /// <summary>
    /// Applies up to four material ids to one renderer. A slot changes only when both the object's
    /// current id and the requested id are non-negative, so -1 means "leave as is". For example,
    /// {-1, 7, -1, -1} touches only material slot 1, and only if the object already has an id
    /// there.
    /// </summary>
    void setMatToTra(Transform tra, int[] matIds) {
        // Objects with prefab ids 59–62 never have their materials changed. The id comes from
        // characters 4–6 of a name such as "007_059".
        if (isGlowPrefab(int.Parse(tra.name.Substring(4, 3)))) {
            return;
        }
            
        int[] oldMatIds = jibList.GetMatIdsByTra(tra);

        Material[] mats = tra.GetComponent<Renderer>().sharedMaterials;
        // A single-material renderer takes the first usable id from slots 0, 2 or 3, in that
        // order.
        if (mats.Length == 1) {
            // 床、横レール
            if ((oldMatIds[0] >= 0) && (matIds[0] >= 0)) {
                mats[0] = jibList.GetMaterial(matIds[0]);
            } else if ((oldMatIds[2] >= 0) && (matIds[2] >= 0)) {
                mats[0] = jibList.GetMaterial(matIds[2]);
            } else if ((oldMatIds[3] >= 0) && (matIds[3] >= 0)) {
                mats[0] = jibList.GetMaterial(matIds[3]);
            }
        } else {
            // For multi-material renderers, ids from slot 1 and slot 2 both write material index
            // 1; when both apply, slot 2's id is the one kept.
            if ((oldMatIds[0] >= 0) && (matIds[0] >= 0)) {
                mats[0] = jibList.GetMaterial(matIds[0]);
            }
            if ((oldMatIds[1] >= 0) && (matIds[1] >= 0)) {
                mats[1] = jibList.GetMaterial(matIds[1]);
            }
            if ((oldMatIds[2] >= 0) && (matIds[2] >= 0)) {
                mats[1] = jibList.GetMaterial(matIds[2]);
            }
        }
        // The array is a copy, so it has to be assigned back to take effect.
        tra.GetComponent<Renderer>().sharedMaterials = mats;
    }

    /// <summary>
    /// Covers prefab ids 59 to 62 inclusive. These skip material changes and use the "Glow" layer
    /// when deselected.
    /// </summary>
    bool isGlowPrefab(int idp) {
        if ((idp >= 59) && (idp <= 62)) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Enters design mode: it enables snap colliders, lets Update run, and tiles the ground ten
    /// times more coarsely than in play (10 against 100).
    /// </summary>
    public void InitDesign() {
        activateSnap(true);
        OnDesign = true;
        changeGroundTilling(10f);
    }

    /// <summary>
    /// Leaves design mode, reversing InitDesign, and frees unused assets.
    /// </summary>
    public void End() {
        activateSnap(false);
        OnDesign = false;
        changeGroundTilling(100f);

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Returns the largest |x| or |z| position among all tagged objects, or 0 when there are none.
    /// Every object's snap colliders are switched on along the way.
    /// </summary>
    public float GetDistancePark() {
        var jibs = GameObject.FindGameObjectsWithTag("Jib");
        float disX = 0, disZ = 0;
        float x = 0, z = 0;

        foreach (GameObject jib in jibs) {
            activateSnapSingle(jib, true);
            x = Mathf.Abs(jib.transform.position.x);
            z = Mathf.Abs(jib.transform.position.z);

            if ( x > disX ) {
                disX = x;
            }
            if ( z > disZ ) {
                disZ = z;
            }
        }

        if (disX > disZ) {
            return disX;
        } else {
            return disZ;
        }
    }

    /// <summary>
    /// Spawns a prefab or reuses a removed instance, selects it, and in MYPARK decrements its
    /// stock. A warp (id 59) also brings its twin. With zoom in design mode, it zooms the camera,
    /// marks the object and shows its cursor.
    /// </summary>
    public void AppearJib(int idp, bool zoom=false) {
        onUiPush = false;
        // A result of -1 means no reusable instance exists and a new one must be created.
        int idd = jibList.IsExistJibUnder(idp);

        cameraController.PreparePosAddJib();

        GameObject jib;
        // New objects are parented to this editor, which is why transform.Find by name locates
        // them later.
        if (idd == -1) {
            jib = Instantiate(jibList.GetPrefab(idp), transform);
            if (OnDesign) {
                jib.transform.position = cameraController.GetFrontPosition(idp == 59);
            }
            idd = jibList.AddJib(jib.transform, idp);
            jib.name = getJibName(idd, idp);
        } else {
            // A reused object keeps its original deploy index, so its name is rebuilt from it.
            jib = transform.Find(getJibName(idd, idp)).gameObject;

            if (OnDesign) {
                jib.transform.position = cameraController.GetFrontPosition(idp == 59);
            } else {
                // Outside design mode this only undoes removeJib's drop, so an object parked at y
                // -100 returns to y 0. deployPark sets the real pose afterwards.
                jib.transform.position += new Vector3(0f, 100f, 0f);
            }
            activateSnapSingle(jib, true);
            jibList.AddJib(jib.transform, idp, idd);
        }

        jib.SetActive(true);

        SelectTransform = jib.transform;
        SelectIdp = idp;

        if (DB.instance.gameMode == DB.GameMode.MYPARK) {
            // ToRemove and undo of an add give this stock back through IncrementUnlockJib.
            DB.instance.dbJib.DecrementUnlockJib(idp);
        }

        // ワープ地点の場合は一緒に出現
        if (idp == 59) {
            setWarpTwin();
        }

        // エディタから追加・編集(デザイン中)ならズームする
        if (OnDesign && zoom) { 
            cameraController.SetAutoZoom(40f);
            marking();
            activateSnapSingle(jib, true);
            CursorScaling(cameraController.GetCamDist());
        }
    }

    /// <summary>
    /// Copies the selection one unit along +x and +z, with the same rotation, scale and materials.
    /// It returns false and only deselects for glow prefabs and id 511.
    /// </summary>
    public bool Duplicate() {
        if (isGlowPrefab(SelectIdp) || (SelectIdp == 511)) {
            SelectEnd();
            return false;
        }

        // The pose and materials must be captured before SelectEnd clears SelectTransform.
        Vector3 pos = SelectTransform.position + new Vector3(1, 0, 1);
        Quaternion rot = SelectTransform.rotation;
        Vector3 sca = SelectTransform.localScale;
        int idp = SelectIdp;
        int[] matIds = jibList.GetMatIdsByTra(SelectTransform);

        // After AppearJib, SelectTransform is the new copy, so the lines that follow restyle the
        // copy and not the original.
        SelectEnd();

        AppearJib(idp);
        SelectTransform.position = pos;
        SelectTransform.rotation = rot;
        SelectTransform.localScale = sca;
        setMatToTra(SelectTransform, matIds);
        return true;
    }

    /// <summary>
    /// Creates or reuses a second id-59 object at the selected warp's position and links the two
    /// WarpCol.ToWarp references in both directions. The twin becomes the warp line's start point
    /// and is left in pendingWarp for deployPark.
    /// </summary>
    void setWarpTwin() {
        int idd = jibList.IsExistJibUnder(59);

        GameObject jib;
        if (idd == -1) {
            jib = Instantiate(jibList.GetPrefab(59), transform);
            jib.transform.position = SelectTransform.position;
            // Puts the twin on layer 10; unlike the object it pairs with, it is not on the default
            // layer.
            jib.layer = 10;
            idd = jibList.AddJib(jib.transform, 59);
            jib.name = getJibName(idd, 59);
        } else {
            jib = transform.Find(getJibName(idd, 59)).gameObject;

            var tra = jib.transform;
            var pos = SelectTransform.position;
            jib.transform.position = pos;
            tra.position = pos;
            
            activateSnapSingle(jib, true);
            jibList.AddJib(jib.transform, 59, idd);
        }

        jib.SetActive(true);

        activateSnapSingle(jib, true);

        // Each warp points at the other. ToRemove follows this link to remove both.
        SelectTransform.GetComponentInChildren<WarpCol>().ToWarp = jib.transform;
        jib.GetComponentInChildren<WarpCol>().ToWarp = SelectTransform;

        warpLine.SetPosition(0, jib.transform.position);
        // Stays set until deployPark meets the next id-59 entry.
        pendingWarp = jib.transform;
    }

    /// <summary>
    /// Zero-pads both numbers to three digits, so getJibName(7, 59) gives "007_059". Substring(4,
    /// 3) recovers the prefab id and Substring(0, 3) the deploy index. Values of 1000 or more would
    /// break that fixed layout.
    /// </summary>
    string getJibName(int idd, int idp) {
        string strIdd = idd.ToString();
        string strIdp = idp.ToString();
        if (idd < 10) {
            strIdd = "00" + strIdd;
        } else if (idd < 100) {
            strIdd = "0" + strIdd;
        }

        if (idp < 10) {
            strIdp = "00" + strIdp;
        } else if (idp < 100) {
            strIdp = "0" + strIdp;
        }

        return strIdd + "_" + strIdp;
    }

    /// <summary>
    /// Applies activateSnapSingle to every object tagged "Jib".
    /// </summary>
    void activateSnap(bool isSnap=false) {
        GameObject[] jibs = GameObject.FindGameObjectsWithTag("Jib");
        foreach (GameObject jib in jibs) {
            activateSnapSingle(jib, isSnap);
        }
    }

    /// <summary>
    /// Turns an object's snap and touch colliders on or off. Ids of 500 and above, and warps,
    /// toggle the root collider. Others toggle the "snap" child, which must exist. Every child
    /// named "touchCol" is toggled as well, not only the first.
    /// </summary>
    void activateSnapSingle(GameObject go, bool isSnap=false) {
        int idp = int.Parse(go.name.Substring(4, 3));
        if ((idp >= 500) || (idp == 59)) {
            go.GetComponent<Collider>().enabled = isSnap;
        } else {
            go.transform.Find("snap").gameObject.SetActive(isSnap);
        }

        if (go.transform.Find("touchCol") != null) {
            for (int i=0; i<go.transform.childCount; i++) {
                var child = go.transform.GetChild(i).gameObject;
                if (child.name == "touchCol") {
                    child.SetActive(isSnap);
                }
            }
        }
    }

    /// <summary>
    /// Press: raycasts and picks a cursor handle, ground or object into startHit, and records the
    /// press pose. Drag: raycasts against the guide cylinders and turns the distance into a move,
    /// rotate or scale offset from that pose. Release: commits changes to JibList, selects an
    /// object on a short tap, or ends the selection.
    /// </summary>
    void Update() {
        if (!OnDesign) {
            return;
        }
        if (Input.touchCount >= 2) { // 二指タッチの場合は構造物移動はしない
            return;
        }
        
        // タッチ開始
        if (Input.GetMouseButtonDown(0)) {
            // The UI check only runs for real touches, so a mouse click over UI still falls
            // through to the raycasts.
            if (Input.touchCount > 0) {
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
                    // UIをタッチしている
                    onUiPush = true;
                    return;
                }
            }

            // RaycastAll is used so that cursors, ground and objects behind one another can all be
            // matched by tag.
            ray = cameraController.mainCam.ScreenPointToRay(Input.mousePosition);
            var hits = Physics.RaycastAll(ray, Mathf.Infinity);
            startHit = new RaycastHit();

            // タッチ or クリックした位置になにかあるか
            if ( hits.Length == 0 ) {
                return;
            }

            // While something is selected, a cursor handle takes priority over ground, and the X
            // and Z move handles take priority over other cursor parts. Objects are not selectable
            // until the selection ends.
            if (SelectTransform != null) {
                if (hits.Where(h => h.transform.tag == "Cursor").Count() > 0) {
                    // カーソルを触ったら
                    if (hits.Where(h => h.transform.name == "colMoveX").Count() > 0) {
                        startHit = hits.Where(h => h.transform.name == "colMoveX").FirstOrDefault();
                    } else if (hits.Where(h => h.transform.name == "colMoveZ").Count() > 0) {
                        startHit = hits.Where(h => h.transform.name == "colMoveZ").FirstOrDefault();
                    } else {
                        startHit = hits.Where(h => h.transform.tag == "Cursor").FirstOrDefault();
                    }
                } else if ( hits.Where(h => h.transform.tag == "Ground").Count() > 0 ) {
                    startHit = hits.Where(h => h.transform.tag == "Ground").FirstOrDefault();
                    cameraController.SetCameraDrag();
                }
            } else if ( hits.Where(h => h.transform.tag == "Ground").Count() > 0 ) {
                // 地面
                startHit = hits.Where(h => h.transform.tag == "Ground").FirstOrDefault();
                cameraController.SetCameraDrag();

                // With nothing selected the press must also hit ground. A rail or object under it
                // then replaces the ground hit, with rails preferred over objects.
                if ( hits.Where(h => h.transform.tag == "JibRail").Count() > 0 ) {
                    startHit = hits.Where(h => h.transform.tag == "JibRail").LastOrDefault();
                } else if ( hits.Where(h => h.transform.tag == "Jib").Count() > 0 ) {
                    startHit = hits.Where(h => h.transform.tag == "Jib").LastOrDefault();
                }
            }

            // Presses that hit only untagged colliders end the handling here.
            if (startHit.transform == null) {
                return;
            }

            if (startHit.transform.tag == "Cursor") {
                // 既に設置されている構造物に対しての操作
                // どの種類の操作かを設定
                if (startHit.transform.name == "colMoveX") {
                    modeCursor = ModeCursor.MOVE_X;
                } else if (startHit.transform.name == "colMoveY") {
                    modeCursor = ModeCursor.MOVE_Y;
                } else if (startHit.transform.name == "colMoveZ") {
                    modeCursor = ModeCursor.MOVE_Z;
                } else if (startHit.transform.name == "colRotX") {
                    modeCursor = ModeCursor.ROT_X;
                } else if (startHit.transform.name == "colRotY") {
                    modeCursor = ModeCursor.ROT_Y;
                } else if (startHit.transform.name == "colRotZ") {
                    modeCursor = ModeCursor.ROT_Z;
                } else if (startHit.transform.name == "colScaleX") {
                    modeCursor = ModeCursor.SCALE_X;
                } else if (startHit.transform.name == "colScaleY") {
                    modeCursor = ModeCursor.SCALE_Y;
                } else if (startHit.transform.name == "colScaleZ") {
                    modeCursor = ModeCursor.SCALE_Z;
                }

                // Shows the pair of guide cylinders for the pressed axis. Drag distance is
                // measured on these.
                if ((modeCursor == ModeCursor.MOVE_X) || (modeCursor == ModeCursor.ROT_X) || (modeCursor == ModeCursor.SCALE_X)) {
                    goCyXinc.SetActive(true);
                    goCyXdec.SetActive(true);
                } else if ((modeCursor == ModeCursor.MOVE_Z) || (modeCursor == ModeCursor.ROT_Z) || (modeCursor == ModeCursor.SCALE_Z)) {
                    goCyZinc.SetActive(true);
                    goCyZdec.SetActive(true);
                } else if ((modeCursor == ModeCursor.MOVE_Y) || (modeCursor == ModeCursor.ROT_Y) || (modeCursor == ModeCursor.SCALE_Y)) {
                    goCyYinc.SetActive(true);
                    goCyYdec.SetActive(true);
                }
                // The guides start at the press point. For rotate and scale they align to the
                // object; for move they align to the move cursor.
                goCys.transform.position = startHit.point;
                if ((modeCursor != ModeCursor.MOVE_X) && (modeCursor != ModeCursor.MOVE_Z) && (modeCursor != ModeCursor.MOVE_Y)) {
                    goCys.transform.rotation = SelectTransform.transform.rotation;
                } else {
                    goCys.transform.rotation = cursorMove.transform.rotation;
                }
                cursorScalingCys();
                
                // Must follow cursorScalingCys so that the dead zone matches the guides' current
                // scale.
                bufRat = 3.2f * goCys.transform.localScale.x;
                
                if ((modeCursor == ModeCursor.ROT_X) || (modeCursor == ModeCursor.ROT_Y ) || (modeCursor == ModeCursor.ROT_Z)) {
                    if (cursorRotHoriz.activeSelf) {
                        txAngleHoriz.gameObject.SetActive(true);
                    } else {
                        txAngle.gameObject.SetActive(true);
                    }
                } else if ((modeCursor == ModeCursor.SCALE_X) || (modeCursor == ModeCursor.SCALE_Y) || (modeCursor == ModeCursor.SCALE_Z)) {
                    if (cursorScaleAll.activeSelf) {
                        txScaleAll.gameObject.SetActive(true);
                    } else {
                        txScale.gameObject.SetActive(true);
                    }
                }
                

                // These values are what the drag phase offsets from.
                defPos = SelectTransform.position;
                defRot = SelectTransform.rotation.eulerAngles;
                defScale = SelectTransform.localScale;
                defPointGround = startHit.point;
            } else {
                // A press on ground or an object leaves modeCursor at NONE, so dragging pans the
                // camera instead.
                modeCursor = ModeCursor.NONE;
                defPointGround = startHit.point;
            }
        }
        
        // Runs each frame while the button is held. Nothing happens unless the press phase stored
        // a hit.
        if (Input.GetMouseButton(0) && !onUiPush && (startHit.transform != null)) {
            // 押している間に呼ばれる処理
            ray = cameraController.mainCam.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity);

            // タッチ or クリックした位置になにかあるか
            if ( hits.Length == 0 ) {
                return;
            }
            // The offsets are reset every frame and stay 0 when the pointer is off the guide
            // cylinders, which snaps the object back to its press pose.
            dragX = 0;
            dragY = 0;
            dragZ = 0;

            if (hits.Where(h => h.transform.tag == "CursorCys").Count() > 0) {
                // どの程度ドラッグしたかを取る
                hit = hits.Where(h => h.transform.tag == "CursorCys").LastOrDefault(); 
                if ((modeCursor == ModeCursor.DIRECT) || (modeCursor == ModeCursor.MOVE_X) || (modeCursor == ModeCursor.ROT_X) || (modeCursor == ModeCursor.SCALE_X)) {
                    // The offset is the straight-line distance from the press point minus the dead
                    // zone, clamped at 0. It is made negative on the "dec" cylinder. With bufRat
                    // 6.4 and a hit 9 units away, dragX is 2.6.
                    dragX = Vector3.Distance(hit.point, defPointGround) - bufRat;
                    if (dragX < 0) {
                        dragX = 0;
                    }
                    if (hit.transform.gameObject == goCyXdec) {
                        dragX *= -1;
                    }
                } else if ((modeCursor == ModeCursor.DIRECT) || (modeCursor == ModeCursor.MOVE_Z) || (modeCursor == ModeCursor.ROT_Z) || (modeCursor == ModeCursor.SCALE_Z)) {
                    dragZ = Vector3.Distance(hit.point, defPointGround) - bufRat;
                    if (dragZ < 0) {
                        dragZ = 0;
                    }
                    if (hit.transform.gameObject == goCyZdec) {
                        dragZ *= -1;
                    }
                } else if ((modeCursor == ModeCursor.MOVE_Y) || (modeCursor == ModeCursor.ROT_Y) || (modeCursor == ModeCursor.SCALE_Y)) {
                    dragY = Vector3.Distance(hit.point, defPointGround) - bufRat;
                    if (dragY < 0) {
                        dragY = 0;
                    }
                    if (hit.transform.gameObject == goCyYdec) {
                        dragY *= -1;
                    }
                }
            }

            // Rotation needs twice the drag distance per step compared with movement.
            if (modeCursor == ModeCursor.ROT_X) {
                dragX /= 2;  
            } else if (modeCursor == ModeCursor.ROT_Z) {
                dragZ /= 2;
            } else if (modeCursor == ModeCursor.ROT_Y) {
                dragY /= 2;
            }

            // Scaling is seven times less sensitive: a 3.5 unit drag becomes 0.5.
            if (modeCursor == ModeCursor.SCALE_X) {
                dragX /= 7;  
            } else if (modeCursor == ModeCursor.SCALE_Z) {
                dragZ /= 7;
            } else if (modeCursor == ModeCursor.SCALE_Y) {
                dragY /= 7;
            }

            if ((modeCursor == ModeCursor.DIRECT) || (modeCursor == ModeCursor.MOVE_X) || (modeCursor == ModeCursor.MOVE_Y) || (modeCursor == ModeCursor.MOVE_Z)) {
                Vector3 pos = new Vector3(defPos.x + dragX, defPos.y + dragY, defPos.z + dragZ);
                if (modeCursor == ModeCursor.DIRECT) {
                    pos = new Vector3(defPos.x + dragX, defPos.y + dragY, defPos.z + dragZ);
                }
                // Within one unit of the last position reported by SetSnapPosition, the object
                // jumps onto it exactly.
                if ((snapPosition != Vector3.zero) && IsSnap && (Vector3.Distance(pos, snapPosition) < 1f)) {
                    pos = snapPosition;
                }
                // Height is kept between -5 and 100, and anything within 0.5 of the ground snaps
                // to 0.
                if (modeCursor == ModeCursor.MOVE_Y) {
                    if (pos.y < -5) {
                        pos = new Vector3(pos.x, -5f, pos.z);
                    } else if (pos.y > 100) {
                        pos = new Vector3(pos.x, 100f, pos.z);
                    } else if ((pos.y < 0.5f) && (pos.y > -0.5f)) {
                        pos = new Vector3(pos.x, 0, pos.z);
                    }
                }

                SelectTransform.position = pos;
                cursorMove.transform.position = SelectTransform.position;
                CursorScaling(cameraController.GetCamDist());
            } else if ((modeCursor == ModeCursor.ROT_X) || (modeCursor == ModeCursor.ROT_Y) || (modeCursor == ModeCursor.ROT_Z)) {
                if (dragX != 0) {
                    // Steps are multiples of 0.5 and are then multiplied by 10 degrees. A raw drag
                    // of 3.3 halves to 1.65, rounds to 1.5, and turns the object 15 degrees.
                    dragX = Mathf.Round(dragX / 0.5f) * 0.5f;
                } else if (dragY != 0) {
                    dragY = Mathf.Round(dragY / 0.5f) * 0.5f;
                } else if (dragZ != 0) {
                    dragZ = Mathf.Round(dragZ / 0.5f) * 0.5f;
                }

                // Axes are crossed on purpose: the X guide turns around y, the Y guide around z,
                // and the Z guide around x. The readout below follows the same mapping.
                SelectTransform.rotation = Quaternion.Euler(defRot.x + dragZ * 10, defRot.y + dragX * 10, defRot.z + dragY * 10);
                
                // The horizontal rotate cursor is used for ids of 500 and above, and its readout
                // always shows the y angle.
                if (txAngleHoriz.gameObject.activeSelf) {
                    txAngleHoriz.text = Mathf.RoundToInt(SelectTransform.eulerAngles.y).ToString() + "°";
                } else if (modeCursor == ModeCursor.ROT_X) {
                    txAngle.text = Mathf.RoundToInt(SelectTransform.eulerAngles.y).ToString() + "°";
                } else if (modeCursor == ModeCursor.ROT_Y) {
                    txAngle.text = Mathf.RoundToInt(SelectTransform.eulerAngles.z).ToString() + "°";
                } else if (modeCursor == ModeCursor.ROT_Z) {
                    txAngle.text = Mathf.RoundToInt(SelectTransform.eulerAngles.x).ToString() + "°";
                }
                
            } else if ((modeCursor == ModeCursor.SCALE_X) || (modeCursor == ModeCursor.SCALE_Y) || (modeCursor == ModeCursor.SCALE_Z)) {
                // Scale offsets snap to 0.1 steps.
                if (dragX != 0) {
                    dragX = Mathf.Round(dragX / 0.1f) * 0.1f;
                } else if (dragY != 0) {
                    dragY = Mathf.Round(dragY / 0.1f) * 0.1f;
                } else if (dragZ != 0) {
                    dragZ = Mathf.Round(dragZ / 0.1f) * 0.1f;
                }
                if (cursorScaleAll.activeSelf) {
                    // 全方向変更
                    dragY = dragX;
                    dragZ = -dragX;
                }

                // z subtracts dragZ, so in uniform mode, where dragZ = -dragX, all three axes grow
                // by dragX.
                Vector3 sca = new Vector3(defScale.x + dragX, defScale.y + dragY, defScale.z - dragZ);

                // Negative results are mirrored back to positive, so shrinking past zero grows the
                // object again.
                if (sca.x < 0) {
                    sca = new Vector3(sca.x * -1, sca.y, sca.z);
                }
                if (sca.y < 0) {
                    sca = new Vector3(sca.x, sca.y * -1, sca.z);
                }
                if (sca.z < 0) {
                    sca = new Vector3(sca.x, sca.y, sca.z * -1);
                }

                // A uniform scale past 10 clamps every axis to 10. A per-axis clamp rebuilds the
                // vector from the drag values, which drops the sign correction on the other axes.
                if (cursorScaleAll.activeSelf && sca.x > maxScale) {
                    sca = new Vector3(maxScale, maxScale, maxScale);
                } else {
                    if (sca.x > maxScale) {
                        sca = new Vector3(maxScale, defScale.y + dragY, defScale.z - dragZ);
                    }
                    if (sca.y > maxScale) {
                        sca = new Vector3(defScale.x + dragX, maxScale, defScale.z - dragZ);
                    }
                    if (sca.z > maxScale) {
                        sca = new Vector3(defScale.x + dragX, defScale.y + dragY , maxScale);
                    }
                }
                SelectTransform.localScale = sca;

                // Readout in tens of percent: a scale of 1.5 rounds to 15 and shows "150%".
                if (cursorScaleAll.activeSelf) {
                    if (modeCursor == ModeCursor.SCALE_X) {
                        txScaleAll.text = Mathf.RoundToInt(SelectTransform.localScale.x * 10).ToString() + "0%";
                    } else if (modeCursor == ModeCursor.SCALE_Y) {
                        txScaleAll.text = Mathf.RoundToInt(SelectTransform.localScale.y * 10).ToString() + "0%";
                    } else if (modeCursor == ModeCursor.SCALE_Z) {
                        txScaleAll.text = Mathf.RoundToInt(SelectTransform.localScale.z * 10).ToString() + "0%";
                    }
                } else {
                    if (modeCursor == ModeCursor.SCALE_X) {
                        txScale.text = Mathf.RoundToInt(SelectTransform.localScale.x * 10).ToString() + "0%";
                    } else if (modeCursor == ModeCursor.SCALE_Y) {
                        txScale.text = Mathf.RoundToInt(SelectTransform.localScale.y * 10).ToString() + "0%";
                    } else if (modeCursor == ModeCursor.SCALE_Z) {
                        txScale.text = Mathf.RoundToInt(SelectTransform.localScale.z * 10).ToString() + "0%";
                    }
                }
            } else {
                // With no cursor mode active, the drag pans the camera that SetCameraDrag
                // prepared.
                cameraController.DragCameraUpdate();
            }

            // Keeps the warp line's end on the selected warp while it moves.
            if ((SelectIdp == 59) && (SelectTransform != null)) {
                warpLine.SetPosition(1, SelectTransform.position);
            }
        }
        
        // Release: hides all guides, then decides between select, commit and deselect.
        if(Input.GetMouseButtonUp(0)) {
            goCyXinc.SetActive(false);
            goCyXdec.SetActive(false);
            goCyZinc.SetActive(false);
            goCyZdec.SetActive(false);
            goCyYinc.SetActive(false);
            goCyYdec.SetActive(false);

            // マウスを離した位置でタップした場合
            if (onUiPush) {
                // A press that began on UI is consumed without affecting the scene.
                onUiPush = false;
                return;
            }

            // マウスを押した位置になにかがあったか
            if (startHit.transform == null) {
                return;
            }

            // The returned value serves as the drag length; small values count as a tap (below 1
            // to select, below 2 to tap ground).
            float cl = cameraController.EndCameraDrag();

            // Tapping an object only selects it when nothing is selected yet; otherwise the
            // release is handled as an edit.
            if ((startHit.transform.tag == "Jib") || (startHit.transform.tag == "JibRail")) {
                // 設置されている構造物の場合
                if (SelectTransform == null) {
                    // 未選択状態だった場合
                    if (cl < 1f) {
                        // While the design UI reports a capture, the tap selects nothing.
                        if (uiParkDesign.OnCapture()) {
                            return;
                        }
                        // 置いてある構造物を選択状態にする
                        if (startHit.transform.tag == "JibRail") {
                            // Rails are children, so the parent object is what gets selected.
                            SelectTransform = startHit.transform.parent;
                        } else {
                            SelectTransform = startHit.transform;
                        }
                        // The prefab id is read from the name layout set by getJibName.
                        SelectIdp = int.Parse(SelectTransform.name.Substring(4, 3));
                        
                        cursorRot.transform.rotation = SelectTransform.rotation;
                        cursorRotHoriz.transform.rotation = SelectTransform.rotation;
                        cursorScale.transform.rotation = SelectTransform.rotation;
                        cursorScaleAll.transform.rotation = SelectTransform.rotation;

                        // 座標、角度など基本情報をUI側に反映。さらにマーキングまで行う
                        marking();
                        
                        // A selected warp shows a line from its twin to itself.
                        if (SelectIdp == 59) {
                            warpLine.gameObject.SetActive(true);
                            warpLine.SetPosition(0, SelectTransform.GetComponentInChildren<WarpCol>().ToWarp.position);
                            warpLine.SetPosition(1, SelectTransform.position);
                        }

                        return;
                    }
                }
            }

            // 地面、空中含めた空間をタッチした
            if ( SelectTransform == null ) {
                // 未選択状態でタップした場合はメニューを消すのみ
                if ((startHit.transform.tag == "Ground") && (cl < 2f)) {
                    // With nothing selected only a near-still ground tap notifies the UI; drags
                    // are ignored.
                    uiParkDesign.TapGround();    
                }
                return;
            }
            
            // ここから下は構造物選択中の処理 

            // 一度スナップした対象にならないようにしておく
            if (SelectIdp < 500) {
                // Only ids below 500 have a "snap" child carrying Snap.
                SelectTransform.Find("snap").GetComponent<Snap>().ResetSnapTarget();            
            }

            // 出ていたときのみ消す(ここで消さないと、付けたい場所のスナップ処理がうまくいかない)
            txAngle.gameObject.SetActive(false);
            txAngleHoriz.gameObject.SetActive(false);
            txScale.gameObject.SetActive(false);
            txScaleAll.gameObject.SetActive(false);

            // DIRECT counts too, so a release right after selecting records the pose again.
            if (modeCursor != ModeCursor.NONE) {
                // 変更が生じたのでjibListにセット
                jibList.SetInfo(SelectTransform);
                cursorRot.transform.rotation = SelectTransform.rotation;
                cursorRotHoriz.transform.rotation = SelectTransform.rotation;
                cursorScale.transform.rotation = SelectTransform.rotation;
                cursorScaleAll.transform.rotation = SelectTransform.rotation;
            }
            modeCursor = ModeCursor.NONE;

            // A second raycast at the release point decides whether the selection ends.
            ray = cameraController.mainCam.ScreenPointToRay(Input.mousePosition);
            var hits = Physics.RaycastAll(ray, Mathf.Infinity);

            // 何かあるか
            if ( hits.Length > 0 ) {
                if (hits.Where(h => h.transform.tag == "Cursor").Count() > 0) {
                    // カーソル上なら何もしない
                    return;
                } else if ( hits.Where(h => h.transform.tag == "Ground").Count() > 0 ) {
                    // ここから先は地面をタッチした場合
                    hit = hits.Where(h => h.transform.tag == "Ground").FirstOrDefault();
                    // 移動前と同じ位置を押したら設定終了
                    if ( Vector3.Distance(defPointGround, hit.point) < 0.1f ) {
                        // Releasing within 0.1 of the press point on ground deselects; a drag
                        // keeps the selection.
                        SelectEnd();
                    }
                }
            } else {
                // Releasing over empty space deselects.
                SelectEnd();
            }
        }
    }

    /// <summary>
    /// Scales the visible cursors in proportion to camera distance (60 units gives scale 3) so they
    /// keep a steady on-screen size. Hidden cursors are skipped unless all is true.
    /// </summary>
    public void CursorScaling(float dis, bool all=false) {
        float ratCursor = dis / 20.0f;
        if (cursorMove.activeSelf || all) {    
            cursorMove.transform.localScale = new Vector3(ratCursor, ratCursor, ratCursor);
        }
        if (cursorRot.activeSelf || all) {       
            cursorRot.transform.localScale = new Vector3(ratCursor ,ratCursor ,ratCursor);
        }
        if (cursorRotHoriz.activeSelf || all) {       
            cursorRotHoriz.transform.localScale = new Vector3(ratCursor ,ratCursor ,ratCursor);
        }
        if (cursorScale.activeSelf || all) {
            cursorScale.transform.localScale = new Vector3(ratCursor ,ratCursor ,ratCursor);
        }
        if (cursorScaleAll.activeSelf || all) {
            cursorScaleAll.transform.localScale = new Vector3(ratCursor ,ratCursor ,ratCursor);
        }
    }

    /// <summary>
    /// Scales the drag guides by the camera's distance to the selection, or to the origin when
    /// nothing is selected.
    /// </summary>
    void cursorScalingCys() {
        float dis = 0.0f;
        if (SelectTransform == null) {
            dis = Vector3.Distance(cameraController.mainCam.transform.position, Vector3.zero);
        } else {
            dis = Vector3.Distance(cameraController.mainCam.transform.position, SelectTransform.position);
        }

        float ratCursor = dis / 20.0f;
        goCys.transform.localScale = new Vector3(ratCursor, ratCursor, ratCursor);
        
    }

    /// <summary>
    /// Makes SelectTransform the edit target. It moves it or its JibChild children to
    /// TransparentFX, keeps its snap cursor on, opens the selection UI, records the press pose, and
    /// shows the move cursor in DIRECT mode.
    /// </summary>
    void marking() {
        if (SelectIdp < 500) {
            SelectTransform.gameObject.layer = LayerMask.NameToLayer("TransparentFX"); // スナップと地面検知を回避するため
            if (SelectIdp >= 0) {
                SelectTransform.GetComponentInChildren<Snap>(true).onCursor = true; // カーソルを消さないようにする  
            }
        } else {
            for (int i=0; i<SelectTransform.childCount; i++) {
                GameObject child = SelectTransform.GetChild(i).gameObject;
                if (child.tag == "JibChild") {
                    child.layer = LayerMask.NameToLayer("TransparentFX"); // スナップと地面検知を回避するため
                }
            }
        }
        uiParkDesign.Select();
        defPos = SelectTransform.position;
        defRot = SelectTransform.rotation.eulerAngles;
        defScale = SelectTransform.localScale;
        modeCursor = ModeCursor.DIRECT;
        setCursor(modeCursor);
    }

    /// <summary>
    /// Undoes marking: restores the Default or Glow layers, turns off Snap.onCursor, hides the warp
    /// line for warps, and hides every cursor. It is safe to call with nothing selected.
    /// </summary>
    public void SelectEnd() {
        if (SelectTransform != null) {
            if (SelectIdp < 500) {
                if (isGlowPrefab(SelectIdp)) {
                    SelectTransform.gameObject.layer = LayerMask.NameToLayer("Glow");
                } else {
                    SelectTransform.gameObject.layer = LayerMask.NameToLayer("Default");
                }
                if (SelectIdp >= 0) {
                    SelectTransform.GetComponentInChildren<Snap>(true).onCursor = false;
                }
            } else {
                for (int i=0; i<SelectTransform.childCount; i++) {
                    GameObject child = SelectTransform.GetChild(i).gameObject;
                    if (child.tag == "JibChild") {
                        int idp = int.Parse(child.name.Substring(4, 3));
                        if (isGlowPrefab(idp)) {
                            child.layer = LayerMask.NameToLayer("Glow");
                        } else {
                            child.layer = LayerMask.NameToLayer("Default");
                        }
                    }
                }
            }

            // Both line points are zeroed so a hidden line keeps no stale positions.
            if (SelectIdp == 59) {
                warpLine.SetPosition(0, Vector3.zero);
                warpLine.SetPosition(1, Vector3.zero);
                warpLine.gameObject.SetActive(false);
            }
            SelectTransform = null;
        }
        uiParkDesign.SelectEndUI();
        modeCursor =ModeCursor.NONE;
        setCursor(modeCursor);
    }

    /// <summary>
    /// Stores the target that the move code snaps to within one unit. Vector3.zero disables it.
    /// </summary>
    public void SetSnapPosition(Vector3 spos) {
        snapPosition = spos;
    }

    /// <summary>
    /// Hides all cursors, then shows the one family for m at the selection: move for DIRECT or
    /// MOVE_X, rotate for ROT_X, scale for SCALE_X. Ids that restrict rotation or scale get the
    /// horizontal or uniform variant.
    /// </summary>
    void setCursor(ModeCursor m) {
        cursorMove.SetActive(false);
        cursorRot.SetActive(false);
        cursorRotHoriz.SetActive(false);
        cursorScale.SetActive(false);
        cursorScaleAll.SetActive(false);
        if (m == ModeCursor.NONE) {
            return;
        }
        if ( SelectTransform != null ) {
            cursorMove.transform.position = SelectTransform.position;
            cursorRot.transform.position = SelectTransform.position;
            cursorRotHoriz.transform.position = SelectTransform.position;
            cursorScale.transform.position = SelectTransform.position;
            cursorScaleAll.transform.position = SelectTransform.position;
        }
        if ((m == ModeCursor.DIRECT) || (m == ModeCursor.MOVE_X)) {
            cursorMove.SetActive(true);
        } else if (m == ModeCursor.ROT_X) {
            // Ids of 500 and above only rotate horizontally.
            if (isRestrictRotate(SelectIdp)) {
                cursorRotHoriz.SetActive(true);                
            } else {
                cursorRot.SetActive(true);
            }
        } else if (m == ModeCursor.SCALE_X) {
            if (isRestrictScale(SelectIdp)) {
                cursorScaleAll.SetActive(true);                
            } else {
                cursorScale.SetActive(true);
            }
        }
        CursorScaling(cameraController.GetCamDist());
    }


    /// <summary>
    /// Each To* switch is ignored while its cursor is already showing, which avoids resetting
    /// positions.
    /// </summary>
    public void ToMove() {
        if (cursorMove.activeSelf) {
            return;
        }
        setCursor(ModeCursor.MOVE_X);
    }

    public void ToRot() {
        if (cursorRot.activeSelf || cursorRotHoriz.activeSelf) {
            return;
        }
        setCursor(ModeCursor.ROT_X);
    }

    public void ToScale() {
        if (cursorScale.activeSelf || cursorScaleAll.activeSelf) {
            return;
        }
        setCursor(ModeCursor.SCALE_X);
    }

    /// <summary>
    /// Removes the selection, and for a warp its linked twin too. Stock is returned once, for
    /// SelectIdp, and the UI is updated before deselecting.
    /// </summary>
    public void ToRemove() {
        if (SelectIdp == 59) {
            removeJib(SelectTransform.GetComponentInChildren<WarpCol>().ToWarp);
        }
        removeJib(SelectTransform);
        DB.instance.dbJib.IncrementUnlockJib(SelectIdp);
        uiParkDesign.UpdateAddBoardInfo(SelectIdp);
        SelectEnd();
    }

    /// <summary>
    /// Parks an object at y -100 with its pose reset and deactivates it, then records it in
    /// JibList. The -100 height is the removed marker that ToUnRedo checks.
    /// </summary>
    private void removeJib(Transform t) {
        t.position = new Vector3(t.position.x, -100, t.position.z);
        t.eulerAngles = Vector3.zero;
        t.localScale = Vector3.one;
        t.gameObject.SetActive(false);
        jibList.SetInfo(t);
    }

    /// <summary>
    /// Tab 0 changes the ground texture. Tabs 1–4 set one material slot, either on the selection or
    /// on every object when nothing is selected.
    /// </summary>
    public void ToChangeTex(int tab, int id) {
        if (tab == 0) {
            changeGround(id);
            return;
        }

        // Only slot tab-1 gets an id; tab 2 with id 7 gives {-1, 7, -1, -1}. A tab above 4 is out
        // of range for this array.
        int[] matIds = {-1,-1,-1,-1};
        matIds[tab-1] = id;
        if (SelectTransform == null) {
            GameObject[] jibs = GameObject.FindGameObjectsWithTag("Jib");
            foreach (GameObject jib in jibs) {
                int idDeploy = int.Parse(jib.name.Substring(4, 3));
                toChangeTexEach(idDeploy, jib.transform, matIds);
            }
        } else {
            toChangeTexEach(SelectIdp, SelectTransform, matIds);
        }
    }

    /// <summary>
    /// Loads "Texture/jib/floor_NN" with the id padded to two digits (5 gives "floor_05") into the
    /// shared ground and backfield materials. Being shared, it changes every renderer using them.
    /// </summary>
    void changeGround(int id) {
        Material ground = transform.Find("ground").GetComponent<MeshRenderer>().sharedMaterial;
        Material backfield = transform.Find("backfield").GetComponent<MeshRenderer>().sharedMaterial;

        string strId =  id.ToString();
        if (id < 10) {
            strId = "0" + strId;
        }
        Texture tex = Resources.Load<Texture>("Texture/jib/floor_" + strId);
        ground.mainTexture = tex;        
        backfield.mainTexture = tex;
    }

    /// <summary>
    /// Sets texture repeat on the shared ground material: 100 outside design, 10 while designing.
    /// </summary>
    void changeGroundTilling(float s) {
        Material ground = transform.Find("ground").GetComponent<MeshRenderer>().sharedMaterial;
        Vector2 v2 = new Vector2(s, s);
        ground.mainTextureScale = v2;        
    }

    /// <summary>
    /// Applies material ids to the root for ids below 500, or to each JibChild child otherwise.
    /// </summary>
    void toChangeTexEach(int idp, Transform tra, int[] ids) {
        if (idp < 500) {
            setMatToTra(tra, ids);
        } else {
            for (int j=0; j<tra.childCount; j++) {
                Transform child = tra.GetChild(j);
                if (child.tag == "JibChild") {
                    setMatToTra(child, ids);
                }
            }
        }
    }

    /// <summary>
    /// Returns the positions of the WarpCol parents whose ToWarp is unset, in ascending order of
    /// deploy index from the name's first three characters.
    /// </summary>
    public System.Collections.Generic.List<Vector3> GetAllWarps() {
        var warps = new System.Collections.Generic.List<Vector3>();

        var warpCols = GetComponentsInChildren<WarpCol>();
        var warpColsWarp = warpCols.Where(c => c.ToWarp == null);
        var warpOrder = warpColsWarp.OrderBy(c => int.Parse(c.transform.parent.name.Substring(0,3)) );
        foreach (var warp in warpOrder) {
            warps.Add(warp.transform.parent.position);
        }
        return warps;
    }

    /// <summary>
    /// Ids of 500 and above use the horizontal-only rotate cursor.
    /// </summary>
    bool isRestrictRotate(int idp) {
        if (idp >= 500) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ids 30–34, 40 and everything from 500 up use the uniform scale cursor.
    /// </summary>
    bool isRestrictScale(int idp) {
        if ((idp == 30) ||  (idp == 31) || (idp == 32) || (idp == 33) || (idp == 34)  || (idp == 40)) {
            return true;
        }
        if (idp >= 500) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes every tagged object as removeJib does, leaving stock and UI untouched; AppearPark
    /// redeploys.
    /// </summary>
    public void HidePark() {
        GameObject[] jibs = GameObject.FindGameObjectsWithTag("Jib");
        foreach (GameObject jib in jibs) {
            activateSnapSingle(jib, false);
            removeJib(jib.transform);
        }
    }

    /// <summary>
    /// Redeploys the ParkID park and leaves snapping off.
    /// </summary>
    public void AppearPark() {
        deployPark(DB.instance.dbJib.GetJsonPark(DB.instance.ParkID));
        activateSnap(false);
    }

    /// <summary>
    /// Steps JibList's history and applies the returned state to the object found by its name.
    /// Stock and UI are adjusted when the step removes an object or brings one back from removal. A
    /// null step does nothing.
    /// </summary>
    public void ToUnRedo(bool isUndo) {
        Jib j;
        if (isUndo) {
            j = jibList.Undo();
        } else {
            j = jibList.Redo();
        }
        if (j == null) {
            return;
        }

        SelectEnd();

        // The object is located by the name layout from getJibName, so it must still be a child of
        // this editor.
        Transform t = transform.Find(getJibName(j.idDeploy, j.idPrefab));
        bool isRemoveNow = false;
        // y -100 means removeJib had parked this object before this step.
        if (t.position.y == -100) {
            isRemoveNow = true;
        }

        t.position = j.pos;
        t.eulerAngles = j.rot;
        t.localScale = j.sca;
        SelectTransform = t;
        SelectIdp = int.Parse(SelectTransform.name.Substring(4, 3));

        marking();

        // The restored state is a removal, so the object is hidden and its stock returned.
        if (j.pos.y == -100) {
            SelectTransform.gameObject.SetActive(false);
            DB.instance.dbJib.IncrementUnlockJib(SelectIdp);
            uiParkDesign.UpdateAddBoardInfo(SelectIdp);
            SelectEnd();
        } else {
            // Bringing back a removed object takes its stock again.
            if (isRemoveNow) {
                DB.instance.dbJib.DecrementUnlockJib(SelectIdp);
                uiParkDesign.UpdateAddBoardInfo(SelectIdp);
            }
            SelectTransform.gameObject.SetActive(true);
        }
    }
}
