/*
 * Runs a brick-building scene. Build instantiates a model, moves each group that still has to be
 * built out to a start position and makes a ghost copy of the finished model. HandleInput then
 * lets the player assemble groups, drag them and snap them into slots, and pans the camera along a
 * rail when no group is dragged. Real groups and their ghost counterparts are kept in two
 * dictionaries keyed by the same id, and most steps look a group up in both. A drag starts on
 * pointer down, follows the pointer on a horizontal plane, snaps near a free slot of a group in
 * the same similarity list, and ends with a camera zoom or a shake back to the group's last spot.
 * When Main is not initialized, Awake defers Init until a model is picked from an on-screen list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using model.vo;
using model.vo.legomodel;
using UnityEngine;
using view.components.sound;

namespace view.components.build
{
    public class ModelBuilder : StandardScene, ISceneRoot
    {
        #region public member variables
        public Material ghostMaterial;
        public Material ghostMaterialClear;
        /// <summary>
        /// Tint applied to every ghost renderer; HighlightShadow switches between this and the
        /// selected colour below.
        /// </summary>
        public UnityEngine.Color32 ghostMaterialColor = new UnityEngine.Color32(65, 87, 116, 128);
        public UnityEngine.Color32 ghostMaterialColorSelectedBricks = new UnityEngine.Color32(255, 255, 255, 255);
        public Transform renderTargetPlane;
        public Transform renderTargetPlaneTargetObj;
        public string debugModel = string.Empty;
        #endregion
        #region public member functions
        public delegate void EventHandler();
        public event EventHandler OnBuildComplete;
        #endregion
        #region public static member variables
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before the scene wakes and after it
        /// is destroyed.
        /// </summary>
        public static ModelBuilder instance = null;
        #endregion
        #region private member variables
        /// <summary>
        /// Real groups of the model being built, keyed by group id and filled at the end of Build;
        /// CheckBuildDone counts over these.
        /// </summary>
        private Dictionary<string, BrickGroup> groups = new Dictionary<string, BrickGroup>();
        /// <summary>
        /// Ghost groups from the translucent clone, keyed by the same ids as groups and filled by
        /// DrawClone, which Build runs before its group loop needs these entries.
        /// </summary>
        private Dictionary<string, BrickGroup> shadowGroups = new Dictionary<string, BrickGroup>();
        private RenderTexture rtShapes;
        private RenderTexture rtSelectedShape;
        private LegoModelVO model;
        private Brick[] bricks;//all bricks - private
        private GameObject mainModel; //the full model to build - private
        /// <summary>
        /// Bounds of all groups in their finished slots, while mainBuildBounds covers them after
        /// the unbuilt ones are moved to their start positions; the drop test on release uses both.
        /// </summary>
        private Bounds mainCompleteBounds;
        private Bounds mainBuildBounds;
        private GameObject shadow;
        /// <summary>
        /// Group following the pointer; non-null only between a drag start and the release block at
        /// the end of HandleInput.
        /// </summary>
        private BrickGroup dragTarget;
        /// <summary>
        /// Horizontal plane through the first hit point, so a dragged group keeps the height where
        /// it was grabbed.
        /// </summary>
        private Plane dragPlane;
        private Vector3 dragOffset;
        /// <summary>
        /// Level time of the last drag or assembly, read through timeSinceLastDrag.
        /// </summary>
        private float lastDrag;
        private CameraHolder cameraHolder;
        /// <summary>
        /// Turned on by CheckBuildDone to spin the camera after completion and turned off by
        /// HandleInput once completedTime is past one second.
        /// </summary>
        private bool panCamera;
        private Vector2 lastPos;
        public GhostModelCamera cameraGhost;
        public GhostModelCamera cameraGhostSel;
        private bool buildComplete;
        private bool isMovingCamera = false;
        private Shader alphadiffuseShader;
        private Vector3 outTransformPos;
        /// <summary>
        /// True while the model picker in OnGUI is shown; InitializeScene and the debug skip button
        /// both depend on it being false.
        /// </summary>
        private bool waitForModelSelect;
        #endregion
        private string[] modelList;
        private bool isDown = false;
        /// <summary>
        /// Seconds of automatic panning since completion; Update only advances it while panCamera
        /// is set.
        /// </summary>
        private float completedTime = 0;
        /// <summary>
        /// Spin speed from the last camera drag, which Update decays after the pointer is released.
        /// </summary>
        private float dragSpinSpeed = 0;
        private float turdCountdown = 0;

        #region unity functions
        private void OnDestroy()
        {
            instance = null;
        }
        public void Awake()
        {
            instance = this;

            // Without Main initialized, the last picked model is restored from PlayerPrefs and
            // deleted, so it is restored only once, and Init waits for a pick in OnGUI.
            if(!Main.INITIALIZED)
            {
                if(PlayerPrefs.HasKey("LastConfigModel"))
                {
                    debugModel = PlayerPrefs.GetString("LastConfigModel");
                    PlayerPrefs.DeleteKey("LastConfigModel");
                }

                Config.DEBUG_MODEL = debugModel;
                waitForModelSelect = true;
            }

            if (!waitForModelSelect)
                Init();
        }

        void OnGUI()
        {
            if(!waitForModelSelect)
            {
                // Debug shortcut: every group is set to its module's finished local position and
                // marked placed, then completion is checked.
                if (Config.ALLOW_DEBUGGING && GUI.Button(new Rect(Screen.width - 105, Screen.height - 125, 90, 50), "Skip ->\n(DEBUG)"))
                {
                    foreach (BrickGroup g in groups.Values)
                    {
                        g.transform.localPosition = model.modelBuildData.GetModule(g.id).localPosition;
                        g.isPlacedCorrect = true;
                        g.PlaceBricksCorrect(0, 0, 0, 0);
                    }
                    CheckBuildDone();
                }
            }
            else
            {
                GUILayout.Space(10);
                GUILayout.BeginHorizontal();
                int inrow = 0;
                // Lays out one button per model, five to a row, with the current choice in yellow.
                foreach(string m in modelList) {
                    string s = string.Empty;
                    // Keeps the text between the last backslash and the last dot, e.g.
                    // "models\\house.xml" becomes "house".
                    s = m.Substring(m.LastIndexOf("\\")+1);
                    s = s.Substring(0, s.LastIndexOf("."));
                    GUI.color = debugModel == s ? Color.yellow : Color.white;

                    if (GUILayout.Button(s, GUILayout.Width(200)))
                    {
                        // Picking a model stores it for the next start and runs Init; returning at
                        // once skips the rest of this frame's layout.
                        Config.DEBUG_MODEL = debugModel = s;
                        //store last model
                        PlayerPrefs.SetString("LastConfigModel", debugModel);
                        waitForModelSelect = false;
                        Init();
                        return;
                    }

                    inrow++;
                    if (inrow == 5)
                    {
                        inrow = 0;
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                    }

                    GUI.color = Color.white;
                }
                GUILayout.EndHorizontal();
            }

        }

        public override void InitializeScene()
        {
            // Nothing is set up until a model has been chosen.
            if (waitForModelSelect)
                return;

            lastDrag = Time.timeSinceLevelLoad;
            cameraHolder = GetComponentInChildren<CameraHolder>();
            cameraHolder.speed = 0.0015f;
            Camera ghostcam = cameraGhost.GetComponent<Camera>();
            Camera ghostcamsel = cameraGhostSel.GetComponent<Camera>();
            // Each ghost camera renders into its own target texture, and those textures are shown
            // on two planes: all ghost shapes on one and the selected ghost shapes on the other.
            rtShapes = ghostcam.targetTexture;
            rtSelectedShape = ghostcamsel.targetTexture;

            Material shapesMaterial = renderTargetPlane.GetComponent<MeshRenderer>().sharedMaterial;
            // A render queue of -1 makes the material use the queue of its shader.
            shapesMaterial.renderQueue = -1;
            shapesMaterial.SetTexture(0, rtShapes);

            // Reading .material gives this renderer its own material instance; it is then stored
            // back as the shared material so both references point to that instance.
            Material selectedShapesMaterial = renderTargetPlaneTargetObj.GetComponent<MeshRenderer>().material;
            selectedShapesMaterial.renderQueue = -1;
            selectedShapesMaterial.SetTexture(0, rtSelectedShape);
            renderTargetPlaneTargetObj.GetComponent<MeshRenderer>().sharedMaterial = selectedShapesMaterial;
        }
        #endregion

        private float Get2DHitDistance()
        {
            // Snap radius in pixels, a quarter of the dpi value; e.g. a dpi of 160 gives 40
            // pixels, and 60 pixels for the 1.5 times factor used on release.
            return TouchGesture.dpi / 4f;
        }

        private float timeSinceLastDrag => Time.timeSinceLevelLoad - lastDrag;

        private void ResetLastDragTime() => lastDrag = Time.timeSinceLevelLoad;

        #region input functions
        /// <summary>
        /// Handles one input event in four stages: selecting or assembling the group under the
        /// pointer, panning the camera when nothing is dragged, moving and snapping the dragged
        /// group, and the release. The stages run in this order so that a drag started in the first
        /// stage is moved in the same call.
        /// </summary>
        public void HandleInput(InputVO input)
        {
            // isDown tracks whether the pointer is held; Update pauses the automatic spin while it
            // is true.
            if (input.onDown)
            {
                isDown = true;
            }
            else if (input.onUp)
            {
                isDown = false;
            }

            // completedTime starts at 0 and only grows while panning, so any input more than one
            // second after completion stops the automatic spin.
            if(completedTime < 0 || completedTime > 1)//this means we are not in the pan mode!
            {
                panCamera = false;
            }

            if(input.type == InputVO.INPUT_TYPE.ZOOM && cameraHolder.state == CameraHolder.CAMERA_STATE.RAIL)
            {
                cameraHolder.AdjustZoom(input.zoomDelta / 20f);
                // Marking the zoom as a release makes the release block below end any drag and
                // hide the ghost model.
                input.onUp = true;
            }

            List<RaycastHit> groupHits = GetGroupsHitAt(input.position);


            if (groupHits.Count > 0)
            {
                // Only groups not yet placed can be picked; hits are ordered by screen distance to
                // the pointer, so First is the group whose hit point is closest on screen.
                var notDonegroupHits = groupHits.Where(g => !g.collider.gameObject.GetComponent<BrickGroup>().isPlacedCorrect);

                //define top most invisible element, which is to be dragged
                if (notDonegroupHits.Count() > 0)
                {
                    switch (input.type)
                    {
                        case InputVO.INPUT_TYPE.CLICK:
                            // A click assembles the nearest unassembled multi-brick group; once
                            // its bricks are in place the handler rebuilds its box collider.
                            var hitgroups = notDonegroupHits.Select(g => g.collider.gameObject.GetComponent<BrickGroup>()).Where(g => !g.isAssembled);
                            if (hitgroups.Count() > 0)
                            {
                                BrickGroup compgr = hitgroups.First();
                                if (!compgr.isAssembled && !compgr.singleBrick)
                                {
                                    compgr.OnBricksPlacedCorrect += HandleOnBricksPlacedCorrect;
                                    compgr.PlaceBricksCorrect();
                                    ResetLastDragTime();
                                }
                            }
                            break;
                        case InputVO.INPUT_TYPE.DRAG:
                        case InputVO.INPUT_TYPE.HOLD:
                            // Select single part (brick) or group
                            RaycastHit hitInfo = notDonegroupHits.First();
                            BrickGroup group = hitInfo.collider.gameObject.GetComponent<BrickGroup>();

                            //place group
                            if (input.onDown && !group.isAssembled && !group.singleBrick)
                            {
                                group.OnBricksPlacedCorrect += HandleOnBricksPlacedCorrect;
                                group.PlaceBricksCorrect();
                                ResetLastDragTime();
                            }

                            //check for drags and click
                            if (input.onDown && dragTarget == null && group.dragable)
                            {
                                // Only assembled groups or single bricks can be dragged. Any
                                // running tween is stopped and the group is put back at
                                // lastPlacedPos before the pointer offset is measured.
                                if (group.isAssembled || group.singleBrick)
                                {
                                    dragTarget = group;
                                    iTween.Stop(dragTarget.gameObject);
                                    dragTarget.transform.position = group.lastPlacedPos;
                                    dragOffset = dragTarget.transform.position - hitInfo.point;
                                    dragPlane = new UnityEngine.Plane(Vector3.up, hitInfo.point);

                                    // The group's own ghost is highlighted only when all groups it
                                    // depends on are already placed.
                                    if (CheckDependencies(group.id))
                                    {
                                        HighlightShadow(group.id, true);
                                    }
                                }
                            }

                            break;
                    }
                }
            }

            //camera pan start
            if (dragTarget == null)
            {
                switch (input.type)
                {
                    case InputVO.INPUT_TYPE.CLICK:
                        break;

                    case InputVO.INPUT_TYPE.DRAG:

                        if (input.onDown)
                        {
                            isMovingCamera = true;
                        }

                        if (isMovingCamera)
                        {
                            // Only the horizontal move is checked: below 0.2 the camera brakes,
                            // otherwise it spins.
                            float moveamount = Mathf.Abs(input.delta.x);

                            if (moveamount < 0.2f)
                            {
                                cameraHolder.Brake();
                            }
                            else
                            {
                                Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
                                // The turn direction comes from the cross-product sign of the
                                // pointer's move around the screen centre, and its size from the
                                // relative move length, scaled by 100 for MoveAlongRail.
                                dragSpinSpeed = input.relativeDelta.magnitude * (isClockwise(center, input.position, input.position + input.delta) ? -1 : 1);
                                cameraHolder.MoveAlongRail(dragSpinSpeed * 100);
                            }
                        }
                        break;
                }
                // camera pan end
            }

            // move dragged groups start
            if (dragTarget != null)
            {
                ResetLastDragTime();
                Ray ray = Camera.main.ScreenPointToRay(input.position);
                float distance;
                // The plane hit uses Camera.main, but the final point is taken on a ray from
                // cameraHolder.camera at the resulting distance.
                if (dragPlane.Raycast(ray, out distance))
                {
                    BrickGroup targetGroup = dragTarget;
                    // Candidate slots are the groups in the dragged group's similarity list, which
                    // includes its own id, that are neither placed nor locked.
                    IList<BrickGroup> others = targetGroup.dragable ? targetGroup.similarGroupIds.Select(id => groups[id]).Where(g => !g.isPlacedCorrect && !g.locked).ToList() : null;
                    if (targetGroup.dragable)
                    {
                        foreach (BrickGroup bg in others)
                        {
                            // Caps the distance along the ray at 5 less than each candidate's
                            // distance from the camera; e.g. with a slot 30 units away and a plane
                            // hit at 40, the distance becomes 25.
                            float start = Vector3.Distance(cameraHolder.camera.transform.position, bg.startPosition);
                            distance = Mathf.Min(start - 5, distance);
                        }
                    }
                    dragTarget.transform.position = cameraHolder.camera.ScreenPointToRay(input.position).GetPoint(distance) + dragOffset;

                    // Keeps the dragged group from going below ground level.
                    if (dragTarget.transform.position.y < 0)
                    {
                        Vector3 explor = dragTarget.transform.position;
                        explor.y = 0;
                        dragTarget.transform.position = explor;
                    }

                    //check for similar locations (nosmooth)
                    if (targetGroup.dragable)
                    {
                        string hitId = string.Empty;
                        foreach (BrickGroup other in others)
                        {
                            Vector3 worldPos = other.startPosition;
                            Vector2 o = new Vector2(worldPos.x, worldPos.z);
                            Vector2 d = new Vector2(dragTarget.transform.position.x, dragTarget.transform.position.z);

                            // A candidate counts as hit when its finished position and the dragged
                            // group are within Get2DHitDistance of each other on screen, or when
                            // its debug flag is set.
                            if (other.debugSnappedIntoPlace || Vector2.Distance(cameraHolder.camera.WorldToScreenPoint(worldPos), cameraHolder.camera.WorldToScreenPoint(dragTarget.transform.position)) < Get2DHitDistance())
                            {
                                if (CheckDependencies(other.id))
                                {
                                    hitId = other.id;

                                    // Snapping into the slot of a different group swaps the two
                                    // groups. The dragged group takes the other's current position
                                    // and brick poses, and the other group becomes the drag target
                                    // at the pointer position and is then placed in its own slot.
                                    if (other.id != targetGroup.id)
                                    {
                                        Vector3 compensate = dragTarget.transform.position;
                                        dragTarget.transform.position = other.gameObject.transform.position;

                                        // Bricks are paired after sorting both groups by designId
                                        // + materialId, which needs the other group to have at
                                        // least as many bricks as the dragged one.
                                        List<Brick> targetBricks = targetGroup.brickChildren.OrderBy(brick => brick.brickdata.designId + brick.brickdata.materialId).ToList();
                                        List<Brick> otherBricks = other.brickChildren.OrderBy(brick => brick.brickdata.designId + brick.brickdata.materialId).ToList();

                                        for (int i = 0; i < targetBricks.Count(); i++)
                                        {
                                            targetBricks[i].transform.localPosition = otherBricks[i].isAtStartpos ? otherBricks[i].startPosition : otherBricks[i].transform.localPosition;
                                            targetBricks[i].transform.localRotation = otherBricks[i].isAtStartpos ? otherBricks[i].startRotation : otherBricks[i].transform.localRotation;

                                            targetBricks[i].isAtStartpos = otherBricks[i].isAtStartpos;
                                        }

                                        //switch dragable and start position of group, update last placed pos
                                        other.CreateCombinedCopy(0);
                                        targetGroup.CreateCombinedCopy(0);

                                        AddBoxCollider(dragTarget.gameObject);

                                        //switch objects
                                        dragTarget = other;
                                        dragTarget.transform.position = compensate;


                                        // The original group also inherits the other's dragable
                                        // flag and lastPlacedPos, so it now behaves as the piece
                                        // left behind.
                                        targetGroup.dragable = other.dragable;
                                        targetGroup.lastPlacedPos = other.lastPlacedPos;
                                        targetGroup = other;
                                    }

                                    if (targetGroup.singleBrick)
                                        targetGroup.PlaceBricksCorrectLinear();

                                    //place dragtarget on top of targetgroup
                                    if (!targetGroup.singleBrick)
                                    {
                                        // Removing tweens and resetting rotation clears any shake
                                        // still running before the group settles.
                                        iTween[] tweens = targetGroup.gameObject.GetComponents<iTween>();
                                        foreach (iTween itween in tweens)
                                        {
                                            UnityEngine.Object.Destroy(itween);
                                        }
                                        targetGroup.transform.rotation = Quaternion.identity;
                                    }
                                    // Two tweens lift the group 0.3 units over 0.1 s and then
                                    // lower it into the slot starting at 0.12 s.
                                    iTween.MoveTo(dragTarget.gameObject, iTween.Hash("position", targetGroup.startPosition + new Vector3(0, 0.3f, 0), "time", 0.1f, "easetype", iTween.EaseType.easeOutQuad));
                                    iTween.MoveTo(dragTarget.gameObject, iTween.Hash("position", targetGroup.startPosition, "delay", 0.12f, "time", 0.1f, "easetype", iTween.EaseType.linear));

                                    targetGroup.dragable = false;
                                    // Once the group is placed and no longer dragable, the release
                                    // check at the end of this call ends the drag even while the
                                    // pointer is still down.
                                    targetGroup.isPlacedCorrect = true;
                                    MeshRenderer[] meshes = shadowGroups[targetGroup.id].gameObject.GetComponentsInChildren<MeshRenderer>();
                                    foreach (MeshRenderer m in meshes)
                                    {
                                        m.sharedMaterial = ghostMaterialClear;
                                    }

                                    if (!targetGroup.singleBrick)
                                    {
                                        // The 0.12 s delay lets the bricks settle together with
                                        // the drop tween.
                                        targetGroup.PlaceBricksCorrect(0, 0, 0, 0.12f);
                                        targetGroup.CreateCombinedCopy(1);
                                    }
                                    CheckBuildDone();
                                    // Only the first candidate in range is snapped.
                                    break;
                                }
                            }
                            else
                            {
                                // A candidate out of range puts targetGroup back into the unplaced
                                // state with a visible ghost, so a group that was snapped can be
                                // pulled out of its slot again.
                                targetGroup.dragable = true;
                                targetGroup.isPlacedCorrect = false;
                                shadowGroups[targetGroup.id].gameObject.SetActive(true);

                                MeshRenderer[] meshes = shadowGroups[targetGroup.id].gameObject.GetComponentsInChildren<MeshRenderer>();
                                foreach (MeshRenderer m in meshes)
                                {
                                    m.sharedMaterial = ghostMaterial;
                                }

                                foreach (string otherGroup in targetGroup.similarGroupIds)
                                {
                                    HighlightShadow(otherGroup, CheckDependencies(otherGroup));
                                }
                            }
                        }
                        // The filled slot's id is removed from each candidate's list. Build gives
                        // every group in a bucket the same list object, so each removal shrinks
                        // the list for the whole bucket.
                        if (hitId != string.Empty)
                        {
                            foreach (BrickGroup other in others)
                            {
                                HighlightShadow(other.id, false);
                                other.similarGroupIds.Remove(hitId);
                            }
                        }
                    }
                }
                ShowGhostModel(true);
            }

            // A drag ends on release, or as soon as the dragged group stops being dragable after a
            // snap.
            if (input.onUp || (dragTarget != null && !dragTarget.GetComponent<BrickGroup>().dragable))
            {
                if (dragTarget != null)
                {
                    var group = dragTarget.GetComponent<BrickGroup>();
                    HighlightShadow(group.id, false);
                    foreach (string s in group.similarGroupIds)
                    {
                        HighlightShadow(s, false);
                    }
                    if (!group.isPlacedCorrect)
                    {
                        var others = group.similarGroupIds.Select(id => groups[id]).ToList();
                        float closest = float.MaxValue;
                        foreach (BrickGroup other in others)
                        {
                            // Screen distance from the dragged group to the nearest free similar
                            // slot, used to tell a deliberate drop from a near miss.
                            closest = Mathf.Min(closest, Vector2.Distance(cameraHolder.camera.WorldToScreenPoint(other.startPosition), cameraHolder.camera.WorldToScreenPoint(dragTarget.transform.position)));
                        }
                        Bounds bounds = group.GetComponent<Collider>().bounds;
                        Bounds cbounds = group.bounds;
                        Vector3 cboundscenter = bounds.center;

                        // Both bounds are moved to y = 0 so that height does not affect the
                        // intersection tests.
                        cboundscenter.y = 0;
                        bounds.center = cboundscenter;

                        cboundscenter = cbounds.center;
                        cboundscenter.y = 0;
                        cbounds.center = cboundscenter;

                        // A drop inside the build area, clear of the finished model and at least
                        // 1.5 snap radii from any slot, becomes the new rest spot.
                        // ShakeModelAndMoveBack reads lastPlacedPos one frame later, after it is
                        // set below, so the group shakes and stays where it was dropped at ground
                        // level.
                        if (mainBuildBounds.Intersects(cbounds) && !mainCompleteBounds.Intersects(bounds) && closest >= (Get2DHitDistance()*1.5f))
                        {
                            Vector3 fixpos = group.gameObject.transform.position;
                            fixpos.y = 0;
                            StartCoroutine(ShakeModelAndMoveBack(group));
                            group.lastPlacedPos = fixpos;
                        }
                        else
                        {
                            // Every other drop shakes the group and sends it back to its previous
                            // lastPlacedPos.
                            StartCoroutine(ShakeModelAndMoveBack(group));
                        }
                    }
                    else
                    {
                        // After a successful placement the camera zoom is recomputed.
                        AdjustCameraZoom();
                    }
                }
                dragTarget = null;
                ShowGhostModel(false);
                isMovingCamera = false;
            }
        }
        /// <summary>
        /// Finds the group furthest off the camera's forward axis and sets an absolute zoom from
        /// how far that group sits from the axis. The view width at a depth of 40 gives dotval, the
        /// cosine of half the horizontal view angle.
        /// </summary>
        private void AdjustCameraZoom()
        {
            Camera c = cameraHolder.camera;
            float nearFinal = 40;
            float h = 2.0f * nearFinal * Mathf.Tan(cameraHolder.camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float w = cameraHolder.camera.aspect * h;
            Vector3 cameraRight = Vector3.Cross(cameraHolder.camera.transform.forward, cameraHolder.camera.transform.up);
            Vector3 mid = cameraHolder.camera.transform.position + (cameraHolder.camera.transform.forward * nearFinal) + cameraRight * w * 0.5f;

            float dotval = Vector3.Dot(cameraHolder.camera.transform.forward, (mid - cameraHolder.camera.transform.position).normalized);

            float min = 1f;
            BrickGroup minGroup = null;

            foreach (var k in groups.Keys)
            {
                var g = groups[k];

                //check distance
                Vector3 pos = g.transform.position;
                Bounds rb = g.GetCalculatedBounds();
                float radius = rb.size.magnitude;

                Vector3 ml = (pos - c.transform.position).normalized * nearFinal;
                float dot = Vector3.Dot(c.transform.forward, ml.normalized);

                // Keeps the group with the smallest absolute cosine to the forward axis, i.e. the
                // widest angle. Starting at 1 means a group exactly on the axis is never chosen.
                if (Mathf.Abs(dot) < min)
                {
                    min = Mathf.Abs(dot);
                    minGroup = g;
                }

                // Red debug boxes mark groups outside the horizontal view angle and yellow boxes
                // mark groups inside it; the boxes stay drawn for 5 seconds.
                if (Mathf.Abs(dot) < Mathf.Abs(dotval))
                {
                    DrawBounds(rb, g.transform, Color.red);

                }
                else
                {
                    DrawBounds(rb, g.transform, Color.yellow);
                }
            }

            if (minGroup == null)
                return;

            // Projects the chosen group onto the camera's forward axis, up to 1000 units ahead.
            Vector3 objpos = GetClosestPointOnLineSegment(c.transform.position, c.transform.position + (c.transform.forward * 1000f), minGroup.transform.position);

            //new near
            float field = 20;
            // View height and width at the projected depth less 20 units.
            float h2 = 2.0f * ((objpos - c.transform.position).magnitude - field) * Mathf.Tan(cameraHolder.camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float w2 = cameraHolder.camera.aspect * h2;

            // The group's sideways offset from the axis minus half that width is turned into a
            // height through the aspect ratio and then into a zoom distance through the half-angle
            // tangent, halved again.
            float backPlaneDist = ((objpos - minGroup.transform.position).magnitude - w2 / 2);
            float totalHeightOnBackPlane = backPlaneDist / c.aspect;
            float finalDist = totalHeightOnBackPlane / Mathf.Tan(cameraHolder.camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * 0.5f;

            cameraHolder.AdjustZoomAbsolute(-finalDist);
        }


        /// <summary>
        /// Returns the point of segment AB closest to P by projecting P and clamping the parameter
        /// to 0..1; e.g. A=(0,0,0), B=(10,0,0), P=(4,3,0) gives a parameter of 0.4 and returns
        /// (4,0,0), while P=(-2,3,0) returns A.
        /// </summary>
        public Vector3 GetClosestPointOnLineSegment(Vector3 A, Vector3 B, Vector3 P)
        {
            Vector3 AP = P - A;       //Vector from A to P   
            Vector3 AB = B - A;       //Vector from A to B   

            float magnitudeAB = AB.sqrMagnitude;     //Magnitude of AB vector (it's length squared)     
            float ABAPproduct = Vector3.Dot(AP, AB);    //The DOT product of a_to_p and a_to_b     
            float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  

            if (distance < 0)     //Check if P projection is over vectorAB     
            {
                return A;

            }
            else if (distance > 1)
            {
                return B;
            }
            else
            {
                return A + AB * distance;
            }
        }

        /// <summary>
        /// Draws the twelve edges of an axis-aligned box from its eight corners in the given colour
        /// for five seconds; Debug.DrawLine output is only visible in the editor.
        /// </summary>
        private void DrawBounds(Bounds bounds, Transform t, Color col)
        {
            Color color = col;
            float dur = 5;

            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;

            Vector3 v3Front_top_left = new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z);  // Front top left corner
            Vector3 v3Front_top_right = new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z);  // Front top right corner
            Vector3 v3Front_bottom_left = new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z);  // Front bottom left corner
            Vector3 v3Front_bottom_right = new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z);  // Front bottom right corner
            Vector3 v3Back_top_left = new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z);  // Back top left corner
            Vector3 v3Back_top_right = new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z);  // Back top right corner
            Vector3 v3Back_bottom_left = new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z);  // Back bottom left corner
            Vector3 v3Back_bottom_right = new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z);  // Back bottom right corner

            Debug.DrawLine(v3Front_top_left, v3Front_top_right, color, dur);
            Debug.DrawLine(v3Front_top_right, v3Front_bottom_right, color, dur);
            Debug.DrawLine(v3Front_bottom_right, v3Front_bottom_left, color, dur);
            Debug.DrawLine(v3Front_bottom_left, v3Front_top_left, color, dur);

            Debug.DrawLine(v3Back_top_left, v3Back_top_right, color, dur);
            Debug.DrawLine(v3Back_top_right, v3Back_bottom_right, color, dur);
            Debug.DrawLine(v3Back_bottom_right, v3Back_bottom_left, color, dur);
            Debug.DrawLine(v3Back_bottom_left, v3Back_top_left, color, dur);

            Debug.DrawLine(v3Front_top_left, v3Back_top_left, color, dur);
            Debug.DrawLine(v3Front_top_right, v3Back_top_right, color, dur);
            Debug.DrawLine(v3Front_bottom_right, v3Back_bottom_right, color, dur);
            Debug.DrawLine(v3Front_bottom_left, v3Back_bottom_left, color, dur);
        }

        /// <summary>
        /// Shakes a group four times by 20 degrees either side of its rotation, then tweens it back
        /// to lastPlacedPos.
        /// </summary>
        private IEnumerator ShakeModelAndMoveBack(BrickGroup dragGroup)
        {
            bool deltween = true;

            // Destroys iTween components one at a time until none remain, so no earlier motion
            // competes with the shake.
            while (deltween)
            {
                var testit = dragGroup.gameObject.GetComponent<iTween>();
                if (testit != null)
                {
                    UnityEngine.Object.DestroyImmediate(testit);
                    deltween = true;
                }
                else
                {
                    deltween = false;
                }
            }

            // A rotation saved by an earlier shake is restored first, so repeated shakes start
            // from the same orientation and do not drift.
            if (dragGroup.origRotSet)
            {
                dragGroup.transform.rotation = dragGroup.origRot;
            }

            var currot = dragGroup.transform.rotation;
            dragGroup.origRot = currot;
            dragGroup.origRotSet = true;

            Quaternion roty1 = Quaternion.AngleAxis(20, Vector3.up);
            Quaternion roty2 = Quaternion.AngleAxis(20, -Vector3.up);

            // Four 0.1 s turns alternating +20 and -20 degrees about the up axis, queued 0.1 s
            // apart.
            iTween.RotateTo(dragGroup.gameObject, iTween.Hash("rotation", (currot * roty1).eulerAngles, "time", 0.1f, "delay", 0.0));
            iTween.RotateTo(dragGroup.gameObject, iTween.Hash("rotation", (currot * roty2).eulerAngles, "time", 0.1f, "delay", 0.1f));
            iTween.RotateTo(dragGroup.gameObject, iTween.Hash("rotation", (currot * roty1).eulerAngles, "time", 0.1f, "delay", 0.2f));
            iTween.RotateTo(dragGroup.gameObject, iTween.Hash("rotation", (currot * roty2).eulerAngles, "time", 0.1f, "delay", 0.3f));
            // Everything above runs in the caller's frame; the move and rotation back start a
            // frame later, which lets HandleInput update lastPlacedPos first.
            yield return null;
            iTween.MoveTo(dragGroup.gameObject, iTween.Hash("position", dragGroup.lastPlacedPos, "time", 0.3f, "delay", 0.4f));
            iTween.RotateTo(dragGroup.gameObject, iTween.Hash("rotation", currot.eulerAngles, "time", 0.1f, "delay", 0.4f));

            SoundManager.instance.PlaySound(SoundNames.FX_ALERT);
        }

        /// <summary>
        /// Sign of the 2D cross product of b-a and c-a; e.g. a=(0,0), b=(1,0), c=(1,1) gives 1 &gt;
        /// 0 and so returns true.
        /// </summary>
        private bool isClockwise(Vector2 a, Vector2 b, Vector2 c)
        {
            return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x) > 0;
        }

        public void RotateCamera(float amount)
        {
            // Turns the caller's amount into a rail offset at one hundredth scale.
            cameraHolder.SetRailPos(cameraHolder.GetRailPos() + amount / 100);
        }

        private void AssembleGroup(BrickGroup group)
        {
        }

        private void HandleOnBricksPlacedCorrect(BrickGroup group)
        {
            // Assembling changes the group's brick layout, so its box collider is rebuilt to fit
            // the new shape.
            AddBoxCollider(group.gameObject);
        }

        private void CheckAtRightPosition(BrickGroup group)
        {
            // Marks the group placed and hides its ghost once it sits exactly at its start
            // position.
            if (group.transform.position == group.startPosition)
            {
                group.dragable = false;
                group.isPlacedCorrect = true;
                shadowGroups[group.id].gameObject.SetActive(false);
            }
        }

        private List<RaycastHit> GetGroupsHitAt(Vector2 screenPos)
        {
            var ray = UnityEngine.Camera.main.ScreenPointToRay(screenPos);
            var raycastHits = new List<RaycastHit>();
            // A sphere cast of radius 1 also picks up groups next to the ray, so touches that land
            // a little off a group still hit it.
            var sphereHits = Physics.SphereCastAll(ray, 1f);
            foreach (var hit in sphereHits)
            {
                if (hit.collider.gameObject.GetComponent<BrickGroup>() != null)
                {
                    raycastHits.Add(hit);
                }
            }
            // Sorts by the pointer's screen distance to each hit point rather than by depth, so
            // the group drawn closest to the finger comes first.
            raycastHits.Sort((p1, p2) => Vector2.Distance(screenPos, UnityEngine.Camera.main.WorldToScreenPoint(p1.point)).CompareTo(Vector2.Distance(screenPos, UnityEngine.Camera.main.WorldToScreenPoint(p2.point))));

            return raycastHits;
        }

        private List<RaycastHit> GetBricksHitAt(Vector2 screenPos)
        {
            var ray = Camera.main.ScreenPointToRay(screenPos);
            var hits = Physics.RaycastAll(ray);

            // Unlike GetGroupsHitAt, this casts a thin ray and orders the hits by depth.
            return hits.Where(raycasthit => raycasthit.collider.gameObject.GetComponent<BrickGroup>() != null)
                .OrderBy(r => r.distance).ToList();
        }
        #endregion

        /// <summary>
        /// Builds the scene for a model. repairCount above zero limits the groups to be built to
        /// the modules returned by GetModuleRepairOrder; otherwise every module is scattered.
        /// Calling it twice adds group ids that already exist in the dictionaries.
        /// </summary>
        public void Build(LegoModelVO model, int repairCount)
        {
            this.model = model;
            mainCompleteBounds = new Bounds();
            mainBuildBounds = new Bounds();

            List<string> repairList = new List<string>();
            if (repairCount > 0) {
				repairList = model.modelBuildData.GetModuleRepairOrder(repairCount);
			} else
            {
                repairList = model.modelBuildData.modules.Select(m => m.id).ToList();
			}

            //Camera data
            cameraHolder.SetCameraPath(model.modelBuildData.camera.path);
            // Changes the model's own look path, so each call raises it by another 3 units.
            for(int i = 0; i < model.modelBuildData.camera.lookPath.Length; i++) 
            {
                //raise look up a bit
                model.modelBuildData.camera.lookPath[i].y = model.modelBuildData.camera.lookPath[i].y + 3f;
            }
            cameraHolder.SetCameraLookPath(model.modelBuildData.camera.lookPath);
			cameraHolder.SetRailPos (0.25f);
			cameraHolder.MoveAlongRail(-50);

            //Main model data
			mainModel = ModelFactory.Instance.BuildModel (model, ModelFactory.LOD_LEVEL.FULL);
			mainModel.transform.parent = gameObject.transform;
			mainModel.transform.localPosition = new Vector3 (0,0,0);
			// The ghost clone is made before any group moves, so it shows the finished layout and
			// shadowGroups is filled before the loop below reads it.
			DrawClone (mainModel);

			bricks = mainModel.GetComponentsInChildren<Brick>();
			var groups = mainModel.GetComponentsInChildren<BrickGroup>();

            //Define identical groups so they can be switched if placed in incorrect position
            var groupsByDesignId = groups.GroupBy(g => g.GetHashCode());
            foreach (var groupGrp in groupsByDesignId)
            {
                List<string> ids = groupGrp.Select(group => group.id).ToList();
                foreach (var group in groupGrp)
                {
                    group.similarGroupIds = ids;
                }
            }

            //setup models
            for (int j = 0; j < bricks.Length; j++)
            {
                // Start positions are saved while every brick is still in its finished pose.
                bricks[j].SaveStartPosition();
                bricks[j].isAtStartpos = true;
            }
            
            for(int i = 0; i < groups.Length; i++)
            {
				//Set for game logic
				groups[i].SaveStartPosition();
				groups[i].isPlacedCorrect = false;
				ModuleData m = model.modelBuildData.GetModule(groups[i].id);

				groups[i].singleBrick = m.bricks.Length == 1;

				groups[i].dragable = !m.buildLocked;

				// Complete bounds are taken in the finished pose and build bounds after the move
				// below.
				mainCompleteBounds.Encapsulate(ModelFactory.GetBounds(groups[i].gameObject));
				// Locked groups, and groups not in the repair list, stay in their slots as placed
				// with their ghosts hidden.
				if(m.buildLocked || !repairList.Contains(m.id))
				{
					groups[i].transform.localPosition = m.localPosition;
					groups[i].isPlacedCorrect = true;
					shadowGroups[m.id].gameObject.SetActive(false);
				} else {
					//Set to build position
					groups[i].transform.localPosition = m.buildStartLocalPosition;
                    Brick[] childbricks = groups[i].GetComponentsInChildren<Brick>();
                    for (int j = 0; j < childbricks.Length; j++)
                    {
                        childbricks[j].isAtStartpos = false;
                        BrickData d = model.modelBuildData.GetBrick(childbricks[j].id);
                        childbricks[j].transform.localPosition = d.buildStartLocalPosition;
                        childbricks[j].transform.localRotation = d.buildStartLocalRotation;
                    }

                    //Add invisible box collider to model to allow drag it when separated
                    ModelFactory.AddBoxCollider(groups[i].gameObject, false);
				}

				//Set for bounds calculation
				mainBuildBounds.Encapsulate(ModelFactory.GetBounds(groups[i].gameObject));
				// Every group's rest spot starts as its module's build start position, even for
				// groups that stay in their slots.
				groups[i].lastPlacedPos = m.buildStartLocalPosition;
				groups[i].CreateCombinedCopy(0);

				//save for later lookup
				this.groups.Add(groups[i].id, groups[i]);
			}
        }

        /// <summary>
        /// Replaces the group's box collider with one fitted to its current bounds. World rotation
        /// is zeroed during the measurement so the axis-aligned bounds match the object's local
        /// axes, then restored.
        /// </summary>
        private BoxCollider AddBoxCollider(GameObject go)
        {
            //quickly remove collider to refresh bounds
            BoxCollider c = go.GetComponent<BoxCollider>();
            if (c != null)
            {
                Destroy(c);
            }
            Quaternion q = go.transform.rotation;
            go.transform.rotation = Quaternion.Euler(0, 0, 0);
            Bounds bounds = ModelFactory.GetBounds(go);
            BoxCollider cc = go.AddComponent<BoxCollider>();
            // Bounds are in world space, so the centre is converted to local space; the size is
            // used as measured.
            cc.center = go.transform.InverseTransformPoint(bounds.center);
            cc.size = bounds.size;
            go.transform.rotation = q;

            return cc;
        }

        private void DrawClone(GameObject original)
        {
            // Clones the finished model as the ghost; every child is moved to the Ghostmodel
            // layer.
            shadow = (GameObject)Instantiate(original);
            int layer = LayerMask.NameToLayer("Ghostmodel");

            Transform[] ts = shadow.GetComponentsInChildren<Transform>();
            foreach (Transform t in ts)
            {
                t.gameObject.layer = layer;
            }

            Renderer[] rs = shadow.GetComponentsInChildren<Renderer>();

            for (int i = 0; i < rs.Length; i++)
            {
                // Renderers whose material name contains DecorationBase lose their texture and are
                // hidden.
                if (rs[i].sharedMaterial.name.Contains("DecorationBase"))
                {
                    rs[i].material.mainTexture = null;
                    rs[i].enabled = false;
                }
                rs[i].sharedMaterial = ghostMaterial;

                // Setting the colour on the shared material changes it for every renderer that
                // uses ghostMaterial.
                rs[i].sharedMaterial.color = ghostMaterialColor;
            }

            BrickGroup[] bgs = shadow.GetComponentsInChildren<BrickGroup>();
            for (int i = 0; i < bgs.Length; i++)
            {
                bgs[i].CreateCombinedCopy(0);
                shadowGroups.Add(bgs[i].id, bgs[i]);
                // Each ghost group starts unhighlighted, and the whole clone is hidden until a
                // drag begins.
                HighlightShadow(bgs[i].id,false);
            }
            ShowGhostModel(false);
        }

        private void ShowGhostModel(bool value)
        {
            // The clone exists only after DrawClone, so it is checked before use; the ghost camera
            // is toggled together with it.
            if (shadow) shadow.SetActive(value);
            cameraGhost.SetActive(value);
        }

        private void HighlightShadow(string groupname, bool value)
        {
            // Throws if the name has no ghost group. Reading .material gives each renderer its own
            // instance, so only this group changes colour.
            Renderer[] r = shadowGroups[groupname].GetComponentsInChildren<Renderer>();
            for (int i = 0; i < r.Length; i++)
            {
                r[i].material.color = value ? ghostMaterialColorSelectedBricks : ghostMaterialColor;

                if (value)
                {
                    // Highlighted ghosts move to GhostmodelSel and return to Ghostmodel when
                    // unhighlighted.
                    r[i].gameObject.layer = LayerMask.NameToLayer("GhostmodelSel");
                }
                else {
                    r[i].gameObject.layer = LayerMask.NameToLayer("Ghostmodel");
                }
            }
        }


        private void Update()
        {
			// After completion the camera creeps along the rail at 0.1 per second plus the
			// decaying drag spin, and stops while the pointer is held. The spin shrinks by a
			// factor of 1 - 5·deltaTime each frame, about 0.92 at 60 fps.
			if (panCamera) {
                if(!isDown)
                {
                    cameraHolder.SetRailPos(cameraHolder.GetRailPos() + ((0.1f * Time.deltaTime) + (dragSpinSpeed * Time.deltaTime)));
                    dragSpinSpeed *= (1 - Time.deltaTime * 5);
                }
                this.completedTime += Time.deltaTime;
			}

            // While building, the drag timer is reset whenever it passes 5 seconds.
            if (model != null && timeSinceLastDrag > 5 && !buildComplete) {
                ResetLastDragTime();
            }

            // One-second countdown that restarts each time it drops below zero.
            turdCountdown -= Time.deltaTime;

            if (turdCountdown < 0)
            {
                turdCountdown = 1;
            }
		}

        private bool CheckBuildDone()
        {
            // Raises OnBuildComplete and starts the automatic pan every time it finds all groups
            // placed; nothing stops it from firing again on a later call.
            if (GetNumGroupsPlacedCorrect() == GetNumTotalGroups())
            {
                if (OnBuildComplete != null)
                {
                    OnBuildComplete();
                }
                
				buildComplete = true;
				panCamera = true;

                PlaySound("build_success");
				return true;
            } else
            {
                return false;
            }
        }

        public int GetNumTotalGroups()
        {
            return groups.Count();
        }

        public int GetNumGroupsPlacedCorrect()
        {
            int count = 0;
            foreach (BrickGroup g in groups.Values)
            {
                count += g.isPlacedCorrect ? 1 : 0;
            }
            return count;
        }

        private bool CheckDependencies(string groupName)
        {
            // True only when every dependency module is placed; an empty dependency list passes,
            // and an id missing from groups throws.
            string[] deps = model.modelBuildData.GetModule(groupName).buildGroupDependencies;
            for (int i = 0; i < deps.Length; i++)
            {
                if (!groups[deps[i]].isPlacedCorrect)
                {
                    return false;
                }
            }
            return true;
        }

        private void DoExplodeAnim(GameObject go)
        {
        }
    }
}
