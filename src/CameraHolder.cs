/*
 * Drives a camera holder along a closed rail around an island, or lets it roam inside one
 * IslandArea. In RAIL state Update advances a 0–1 path position from decaying force. It places the
 * holder between the rail point and the matching look-path point according to zoom. In RESTRICTED
 * state the holder is parented to the area and eased toward roamingPosition, a local offset that
 * MoveBy and the zoom calls change and that the area clamps. Transitions set TRANSISTION and hand
 * movement to iTween, whose completion callback calls SetState by name to enter the next state.
 * GetCameraPosition and SetCameraPosition save and restore this state as a CameraPositionVO.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using view.components.island;
using helpers;

public class CameraHolder : MonoBehaviour {

    /// <summary>
    /// Raised from MoveBy while roaming. Its argument is the accumulated world-space vector by
    /// which the requested offset went past the area's limit, that is, the requested offset minus
    /// what RestrictPosition allowed.
    /// </summary>
    public delegate void CameraHolderEvent(Vector3 amount);
    public event CameraHolderEvent OnDragOutArea;

    private const float MIN_ZOOM = 0.15f;   //Min camerazoomlevel of 15%
    private const float MAX_ZOOM = 1.0f;    //Max Camerazoomlevel (100%)

    /*
     * All GameObjects referenced in the path is used to get the positions
     * That the Camera should use as a rail*/
    [SerializeField]
    private List<GameObject> path = new List<GameObject>();
    [SerializeField]
    private List<GameObject> lookPath = new List<GameObject>();

    /// <summary>
    /// Closed loops built in Awake or the setters. The last point repeats the first so iTween path
    /// sampling wraps, and the getters strip that extra point again.
    /// </summary>
    Vector3[] navigationPath = new Vector3[0];
    Vector3[] navigationLookPath = new Vector3[0];

    /*
     * Reference to the Camera that is moved in this script. There may be 
     * offsets applied to the Camera in relation to the CameraHolders.*/
    public Camera mainCamera;


    /*How quickly the camera moves along the rails*/
    public float speed = 0.2f;
    /// <summary>
    /// Fraction of rail force lost per second in Update; at 60 fps that is about 6.7% per frame.
    /// </summary>
    private float drag = 4.0f;

    /*
     *  Zoom level denotes the position of the camera in relation to its line of sight
     *    0.0 is down directly in front of the focus point(should be ground height)
     *    1.0 is as far out as possible
     * */

    [SerializeField] private float targetZoom = 1.0f; //Target Zoom State 
    private float zoomLevel = 1.0f; //Current Zoom Level

    /// <summary>
    /// Eased offset added to the look-path point when aiming on the rail. A lookAtTarget of
    /// Vector3.zero means no target, so a target exactly at the world origin cannot be chosen.
    /// </summary>
    private Vector3 lookAtOffset = Vector3.zero;
    private Vector3 lookAtTarget = Vector3.zero;

    /// <summary>
    /// Area-local offset from the roaming point at full zoom. It is scaled by zoomLevel in
    /// roamingPosition, and negated it gives the camera's viewing direction in the area
    /// transitions.
    /// </summary>
    public Vector3 roamingZoomOffset = new Vector3(-240.0f, 80.0f, -10.0f);

    /// <summary>
    /// Area-local holder position while roaming, valid as localPosition only while the holder is
    /// parented to currentArea. Example: offset (10,0,5) at zoom 0.5 gives (10,0,5) + (-120,40,-5)
    /// = (-110,40,0).
    /// </summary>
    Vector3 roamingPosition {
        get {
            return roamingPlaneOffset  //position on the hexagon grid plane (x = right/left, y = forward/backwards, z = up/down)
                + roamingZoomOffset    //offset used to zoom in on camera - static  
                * zoomLevel;           //zooomLevel changes depending on the zoom, camera moves forward towards or backwards from Hexagon.
        }
    }

    /// <summary>
    /// Needs currentArea set. The view direction is -roamingZoomOffset shifted by 50 on x, i.e.
    /// (290,-80,10) in area space with the default offset.
    /// </summary>
    Quaternion targetRotation {
        get {
            return Quaternion.LookRotation(
                    currentArea.transform.TransformDirection(
                        -roamingZoomOffset + new Vector3(50f, 0f, 0f)
                ));
        }
    }

    /*Current State of the Camera*/
    public enum CAMERA_STATE {
        RAIL = 0,
        FREE = 1,
        RESTRICTED = 2,
        TRANSISTION = 3
    }
    public CAMERA_STATE state;

    /*The percentage of the rail that has passed.*/
    private float pathLength = 0.0f;
    /// <summary>
    /// Rail momentum: MoveAlongRail adds to it, Brake halves it, and each RAIL frame decays it. Its
    /// sign sets the travel direction.
    /// </summary>
    private float force = 0.0f;
    private float currentPathPercent = 0.0f;
    private float screenWidthCM = 20.0f;


    /*
     * Restricted Camera Variables below*/
    private Rect rotationRect;
    private Rect rotationRectHitarea;   //larger area to rotate within
    private Vector2 lastPos;
    private bool resetOffset = false;
    /// <summary>
    /// Running total of clamped-away drag while the user keeps pushing past the area edge in one
    /// direction. A direction change or FlyToArea resets it.
    /// </summary>
    private Vector3 dragBeyondArea = Vector3.zero;

    /// <summary>
    /// Area the holder is parented to while roaming. ChangeToArea and FlyToArea set it and
    /// FlyToRail clears it. MoveBy, MoveToAreaPos and FlyToAreaPos read it without a null check.
    /// </summary>
    private IslandArea currentArea;

    private CharacterController controller;

    public Vector3 roamingPlaneOffset {
        get { return _roamingPlaneOffset; }
        set { _roamingPlaneOffset = value; }
    }
    public Vector3 _roamingPlaneOffset = Vector3.zero;

    void Awake() {
        screenWidthCM = UIElementScaleByScreenSize.screenWidthCM;

        mainCamera = GetComponent<Camera>();
        if (mainCamera == null) {
            mainCamera = GetComponentInChildren<Camera>();
        }

        LookAtCenter();

        if (path.Count > 0) {
            List<Vector3> pathConverter =  path.Select(g => g.transform.position).ToList();
            // Closing point appended, so a rail with n markers has n+1 points.
            pathConverter.Add(pathConverter[0]);
            navigationPath = pathConverter.ToArray();
            pathLength = iTween.PathLength( navigationPath );
        }
        else {
            // Two coincident points keep iTween sampling valid while pathLength stays 0, which
            // idles the rail.
            navigationPath = new Vector3[] {Vector3.zero, Vector3.zero};
        }
        
        if (lookPath.Count > 0) {
            List<Vector3> lpathConverter = lookPath.Select(g => g.transform.position).ToList();
            lpathConverter.Add(lpathConverter[0]);
            // Every look point is replaced by the position of the first look object's parent, so
            // the look path is a single repeated point. lookPath[0] must have a parent.
            for (int i = 0; i < lpathConverter.Count; i++)
                lpathConverter[i] = lookPath[0].transform.parent.position;
            navigationLookPath = lpathConverter.ToArray();
        }
        else {
            navigationLookPath = new Vector3[] {Vector3.zero, Vector3.zero};
        }


        // CharacterController created on the holder with zero height and a 10-unit radius.
        controller = gameObject.AddComponent<CharacterController>();
        controller.height = 0.0f;
        controller.radius = 10.0f;
        
       
    }

    public void DoShrinkPath() {
        StartCoroutine(ShrinkPath());
    }
    
    /// <summary>
    /// After 2 s, each rail point is eased 25% toward the look point at the same share of the
    /// look path, over 8 s. Each frame interpolates from the saved original, so steps do not
    /// compound. pathLength is left unchanged.
    /// </summary>
    private IEnumerator ShrinkPath() {
        yield return new WaitForSeconds(2.0f);

        float duration = 8.0f;
        float time = 0.0f;
        float shrinkto = 0.75f;

        Vector3[] origPath = navigationPath.ToArray();
        Vector3[] destPath = navigationPath.ToArray();
        for (int i = 0; i < destPath.Length; i++) {
            // Maps a rail index to the look point at the same share of the path. With 9 rail and 5
            // look points, i=4 gives 4/9*5 = 2.2, so look index 2.
            int navpidx = (int)((float)i / destPath.Length * navigationLookPath.Length);
            destPath[i] += (navigationLookPath[navpidx] - destPath[i]) * (1.0f - shrinkto);
        }


        while (time < duration) {
            // Cosine ease-in-out: factor is 0 at the start, 0.5 halfway (4 s) and approaches 1 as
            // time nears 8 s.
            float factor = (Mathf.Cos(Mathf.PI + time / duration * Mathf.PI) + 1.0f) / 2.0f;

            for (int i = 0; i < origPath.Length; i++) {
                navigationPath[i] = origPath[i] + (destPath[i] - origPath[i]) * factor;
            }

            time += Time.deltaTime;
            yield return null;
        }
    }

    //used in the microbuilding when prompted
    public void SetCameraPath( Vector3[] newPath) {
        // Requires a non-empty array. An open path gets its first point appended; an already
        // closed one is kept as is, so GetCameraPath then returns the points without the repeat.
        if (newPath[0] != newPath[newPath.Length - 1]) {
            Vector3[] shouldClose = new Vector3[newPath.Length + 1];
            newPath.CopyTo(shouldClose, 0);
            shouldClose[shouldClose.Length - 1] = shouldClose[0];
            newPath = shouldClose;
        }
        navigationPath = newPath;
        // Update divides rail speed by this length, so it has to be recomputed whenever the rail
        // changes.
        pathLength = iTween.PathLength(navigationPath);
    }

    public Vector3[] GetCameraPath() {
        return navigationPath.Take(navigationPath.Length - 1).ToArray();
    }

    public void SetCameraLookPath(Vector3[] newPath) {
        if (newPath[0] != newPath[newPath.Length - 1]) {
            Vector3[] shouldClose = new Vector3[newPath.Length + 1];
            newPath.CopyTo(shouldClose, 0);
            shouldClose[shouldClose.Length - 1] = shouldClose[0];
            newPath = shouldClose;
        }
        // pathLength is not touched here; only the rail's length affects speed.
        navigationLookPath = newPath;
    }
    public Vector3[] GetCameraLookPath() {
        return navigationLookPath.Take(navigationLookPath.Length - 1).ToArray();
    }

    public model.vo.CameraPositionVO GetCameraPosition() {        
        // TRANSISTION is saved as RESTRICTED so a restore never waits on a tween that is not
        // running. On the rail there is no area.
        model.vo.CameraPositionVO vo = new model.vo.CameraPositionVO(){
            state =           state == CAMERA_STATE.TRANSISTION ? CAMERA_STATE.RESTRICTED : state,
            worldPosition =  transform.position,
            worldRotation =  transform.rotation,
            cameraWorldRotation =  mainCamera.transform.rotation,
            railPosition =   currentPathPercent,
            zoomLevel =      zoomLevel,
            roamingOffset =  roamingPlaneOffset,
            area=            currentArea,
            areaId=          currentArea != null ? currentArea.id : null
        };

        return vo;
    }

    public void SetCameraPosition(model.vo.CameraPositionVO pos) {
        // Non-rail states take roamingPosition as localPosition relative to the current parent.
        // The rail takes the world point at the saved percent.
        state =              pos.state;
        currentPathPercent = pos.railPosition;
        roamingPlaneOffset = pos.roamingOffset;
        zoomLevel = targetZoom = pos.zoomLevel;
            
        if (state != CAMERA_STATE.RAIL) {
            transform.localPosition = roamingPosition;
        }
        else {
            transform.position = iTween.PointOnPath(navigationPath, currentPathPercent);
        }
            
        // The saved world transform is applied first. FlyToArea with time 0 then reparents to the
        // saved area and snaps to roamingPosition and RESTRICTED at once, with no tween.
        if (state == CAMERA_STATE.RESTRICTED) {
            mainCamera.transform.rotation =     pos.cameraWorldRotation;
            transform.position =                pos.worldPosition;
            transform.rotation =                pos.worldRotation;
            FlyToArea(pos.area, 0.0f);
        }
    }

    void Update() {
        // Only RAIL and RESTRICTED move the holder here. TRANSISTION and FREE leave it alone, so
        // iTween or other code can move it without interference.
        switch (state) {
            case CAMERA_STATE.RAIL:
                if (pathLength > 0.0f) {
                    float forceModifier = 1.5f;
                    // Example: speed 0.2, pathLength 1000 and force 1 add 0.2/1000*450 = 0.09 of
                    // the loop this frame. The step scales with force and is not multiplied by
                    // deltaTime.
                    float addedDistance = speed / pathLength * (force * forceModifier * 300.0f);

                    currentPathPercent += addedDistance;
                    // C# % keeps the sign, so -0.3 stays -0.3 and the loop below lifts it to 0.7.
                    // The position always ends in [0,1).
                    currentPathPercent %= 1.0f;
                    while (currentPathPercent < 0) {
                        currentPathPercent += 1.0f;
                    }
                    force = force * (1.0f - Time.deltaTime * drag);
                    if (navigationPath.Length > 0) {
                        // Closes about six times the remaining zoom gap per second, clamped so a
                        // long frame reaches the target instead of overshooting.
                        zoomLevel += (targetZoom - zoomLevel) * Mathf.Clamp01(Time.deltaTime * 6.0f);
                        // zoomLevel 1 puts the holder on the rail; 0.15 moves it 85% of the way
                        // toward the look point.
                        transform.position = Vector3.Lerp(
                            iTween.PointOnPath(navigationPath, currentPathPercent),
                            iTween.PointOnPath(navigationLookPath, currentPathPercent),
                            1.0f - zoomLevel
                        );

                        Vector3 lookPosition = iTween.PointOnPath(navigationLookPath, currentPathPercent);
                        // With a target, the offset eases toward target minus look point, so the
                        // camera ends up facing the target. With none, it eases back to zero.
                        if (lookAtTarget != Vector3.zero)
                            lookAtOffset = Vector3.Lerp(lookAtOffset, lookAtTarget - lookPosition, 2.0f * Time.deltaTime);
                        else
                            lookAtOffset = Vector3.Lerp(lookAtOffset, lookAtTarget, 2.0f * Time.deltaTime);

                        mainCamera.gameObject.transform.LookAt(
                            iTween.PointOnPath(navigationLookPath, currentPathPercent) + lookAtOffset
                        );

                    }
                }
                break;

            case CAMERA_STATE.TRANSISTION:
                break;

            /*Camera not attached to grid for debug*/
            case CAMERA_STATE.FREE:
                break;

            case CAMERA_STATE.RESTRICTED:
                // Per-frame easing: each frame closes a sixth of the zoom gap and 30% of the
                // position gap, so speed depends on frame rate.
                zoomLevel += (targetZoom - zoomLevel) / 6f;
                transform.localPosition = Vector3.Lerp(transform.localPosition, roamingPosition, 0.3f);

                break;
        }
    }

    /// <summary>
    /// Also the iTween oncomplete callback, found by name. Renaming it stops transitions from ever
    /// leaving TRANSISTION.
    /// </summary>
    private void SetState(CAMERA_STATE state) {
        this.state = state;
    }


    /// <summary>
    /// Projects both screen points onto a horizontal plane at the area collider's center height,
    /// then moves the offset by old minus new in area space, so the ground under the finger follows
    /// the finger. Nothing happens unless RESTRICTED, or if either ray misses the plane.
    /// </summary>
    public void MoveBy(Vector2 pos, Vector2 delta) {
        if (state == CAMERA_STATE.RESTRICTED) {


            Plane hPlane = new Plane(Vector3.up, new Vector3(0f, currentArea.collider.bounds.center.y, 0f));
            Ray oldPos = Camera.main.ScreenPointToRay(pos);
            float rDistance;
            Ray newPos = Camera.main.ScreenPointToRay(pos + delta);
            float tDistance;
            if (hPlane.Raycast(oldPos, out rDistance) && hPlane.Raycast(newPos, out tDistance)) {
                Vector3 oldPoint = currentArea.transform.InverseTransformPoint(oldPos.GetPoint(rDistance));
                Vector3 newPoint = currentArea.transform.InverseTransformPoint(newPos.GetPoint(tDistance));
                Vector3 dir = oldPoint - newPoint;
                roamingPlaneOffset += dir;
                // Whatever RestrictPosition removes becomes the overflow passed to
                // CheckForLeaveArea; it is zero while the offset stays inside the limits.
                Vector3 offsetInv = currentArea.RestrictPosition(roamingPlaneOffset, true);
                Vector3 drag = offsetInv - roamingPlaneOffset;
                roamingPlaneOffset = offsetInv;

                CheckForLeaveArea(drag);
             }
        }
    }

    /// <summary>
    /// Accumulates overflow while each new piece points within 15° of the total, then blends the
    /// total halfway toward the latest piece. Example: (2,0,0) twice gives (2,0,0), then (4,0,0)
    /// blended to (3,0,0). A sharper turn resets the total to zero without raising the event. While
    /// the total is zero, the event fires even for a zero overflow.
    /// </summary>
    void CheckForLeaveArea(Vector3 drag) {
        if (dragBeyondArea == Vector3.zero ||
            Vector3.Angle(drag, dragBeyondArea) < 15.0f) {
            dragBeyondArea += drag;
            dragBeyondArea = Vector3.Lerp(dragBeyondArea, drag, 0.5f);

            if (state != CAMERA_STATE.TRANSISTION && OnDragOutArea != null) {
                OnDragOutArea( currentArea.transform.TransformDirection(-dragBeyondArea));
            }
        }
        else {
            dragBeyondArea = Vector3.zero;
        }
        
    }

    /// <summary>
    /// Puts the offset at the world point shifted by -50 on x and +20 on y in area space, and
    /// targets MIN_ZOOM. State is unchanged, so the RESTRICTED branch of Update eases the holder
    /// there.
    /// </summary>
    public void MoveToAreaPos(Vector3 worldpos) {
        Vector3 restrictedInArea = currentArea.transform.InverseTransformPoint(worldpos);
        roamingPlaneOffset = new Vector3(restrictedInArea.x - 50f, restrictedInArea.y + 20f, restrictedInArea.z);
        targetZoom = MIN_ZOOM;
    }

    /// <summary>
    /// Unlike FlyToArea, the point is not clamped and zoom jumps to 0.8 at once. The tween moves
    /// the local position, and its callback sets RESTRICTED after delay plus time.
    /// </summary>
    public void FlyToAreaPos(Vector3 worldpos, float delay, float time) {
        state = CAMERA_STATE.TRANSISTION;
        Vector3 restrictedInArea = currentArea.transform.InverseTransformPoint(worldpos);

        roamingPlaneOffset = restrictedInArea;
        zoomLevel = targetZoom = 0.8f;

        iTween.MoveTo(gameObject, iTween.Hash(
            "position", roamingPosition,
            "islocal", true,
            "time", time,
            "delay", delay,
            "oncompletetarget", gameObject,
            "oncomplete", "SetState", 
            "oncompleteparams", CAMERA_STATE.RESTRICTED
        ));

    }

    /// <summary>
    /// Not wrapped here; Update wraps out-of-range values on the next RAIL frame while pathLength
    /// is non-zero.
    /// </summary>
    public void SetRailPos(float percent) {
        currentPathPercent = percent;
    }
    public float GetRailPos() {
        return currentPathPercent;
    }

    public void SetForce(float force) {
    }

    public void DebugSpin() {
        MoveAlongRail(140f);
    }

    /// <summary>
    /// Forces accumulate: two calls of 140 leave 280 before decay.
    /// </summary>
    public void MoveAlongRail(float force) {
            this.force += force;
    }

    public void Brake() {
        force /= 2f;
    }

    public void SetFree() {
        state = CAMERA_STATE.FREE;
    }

    /// <summary>
    /// Snaps zoom to 1 before tweening, so the holder arrives on the rail at full distance from the
    /// look path.
    /// </summary>
    public void FlyToRail() {
        targetZoom = zoomLevel = 1f;
        FlyToRail(1.0f, 0.0f);
    }

    public void FlyToRail(float time, float delay) {
        state = CAMERA_STATE.TRANSISTION;
        // Rail position nearest the current world position, so the camera rejoins the rail where
        // it is closest.
        currentPathPercent = PathHelper.GetClosestPercentageOnPath(transform.position, navigationPath);

        // Reparenting reads currentArea, which is only cleared at the end of this method.
        if (currentArea != null) transform.parent = currentArea.transform.parent;

        iTween.MoveTo(
            gameObject, iTween.Hash(
                "position", iTween.PointOnPath(navigationPath, currentPathPercent),
                "time", time,
                "delay", delay,
                "oncompletetarget", gameObject,
                "oncomplete", "SetState",
                "oncompleteparams", CAMERA_STATE.RAIL
          )
        );

        // The camera turns to face from the rail point toward the look point at the same percent,
        // matching how Update aims it.
        Vector3 rotateTo = Quaternion.LookRotation(iTween.PointOnPath(navigationLookPath, currentPathPercent) - iTween.PointOnPath(navigationPath, currentPathPercent)).eulerAngles;
        iTween.RotateTo(mainCamera.gameObject, iTween.Hash(
            "rotation", rotateTo,
            "time", time,
            "delay", delay));

        currentArea = null;
    }

    public void ChangeToArea(IslandArea area, Vector3 pos) {
        currentArea = area;
        state = CAMERA_STATE.TRANSISTION;

        // Centers the offset on the area's collider center, clamped by the area, before the
        // one-second tween below moves the holder there.
        roamingPlaneOffset = area.RestrictPosition(area.transform.InverseTransformPoint(currentArea.collider.bounds.center), true);
        
        
        transform.parent = area.transform;

        // -roamingZoomOffset in area space is the direction from the zoomed-out holder back to the
        // roaming point.
        Vector3 rotateTo = Quaternion.LookRotation(currentArea.transform.TransformDirection(-roamingZoomOffset)).eulerAngles;

        float time = 1.0f;

        if (time == 0.0f) {
            transform.localPosition = roamingPosition;
            transform.localRotation = Quaternion.identity;

            mainCamera.transform.rotation = Quaternion.Euler(rotateTo);

            SetState(CAMERA_STATE.RESTRICTED);
        }
        else {
            Vector3 hexPosition = area.transform.TransformPoint(roamingPosition);

            Vector3 original = transform.position;

            Vector3 diff = hexPosition - original;
            Vector3 cross = Quaternion.Euler(0.0f, 90.0f, 0.0f) * diff;
            cross = cross.normalized;

            Vector3[] path = new Vector3[] {
            original, 
            original + diff * 0.5f + cross + Vector3.up * 100.0f,
            hexPosition
        };

            iTween.MoveTo(gameObject, iTween.Hash(
            "position", roamingPosition, "islocal", true,
            "time", time,
            "oncompletetarget", gameObject,
            "oncomplete", "SetState",
            "oncompleteparams", CAMERA_STATE.RESTRICTED
        ));

            iTween.RotateTo(gameObject, iTween.Hash(
            "rotation", Vector3.zero, "islocal", true,
            "time", time
        ));

            iTween.RotateTo(mainCamera.gameObject, iTween.Hash(
            "rotation", rotateTo,
            "time", time
        ));
        }
    }

    void UpdateCameraLookAt() {
        Quaternion lastRot = mainCamera.transform.rotation;

        mainCamera.transform.LookAt(currentArea.transform.TransformPoint(roamingPlaneOffset));

        mainCamera.transform.rotation = Quaternion.Lerp(lastRot, mainCamera.transform.rotation, 0.2f);
    }

    public void FlyToArea(IslandArea area, Vector3 pos) {
        // Flying to the current area again is skipped, which keeps the present offset and zoom.
        if (area == currentArea) return;

        SetZoomLevel(0.8f);

        roamingPlaneOffset = area.RestrictPosition(area.transform.InverseTransformPoint(pos), true);


        // Clears overflow from the previous area so the first push in the new one starts a fresh
        // total.
        dragBeyondArea = Vector3.zero;
        FlyToArea(area, 1.0f);
    }

    /// <summary>
    /// time 0 snaps position, rotations and state at once, which is how SetCameraPosition uses it.
    /// Otherwise three parallel tweens move the holder's local position, reset its local rotation
    /// and turn the camera, and only the position tween's callback sets RESTRICTED.
    /// </summary>
    private void FlyToArea(IslandArea area, float time) {
        currentArea = area;
        state = CAMERA_STATE.TRANSISTION;

        transform.parent = area.transform;

        Vector3 rotateTo = Quaternion.LookRotation(currentArea.transform.TransformDirection(-roamingZoomOffset)).eulerAngles;

        if (time == 0.0f) {
            transform.localPosition = roamingPosition;
            transform.localRotation = Quaternion.identity;

            mainCamera.transform.rotation = Quaternion.Euler(rotateTo);

            SetState(CAMERA_STATE.RESTRICTED);
        }
        else {
            iTween.MoveTo(gameObject, iTween.Hash(
            "position", roamingPosition, "islocal", true,
            "time", time,
            "oncompletetarget", gameObject,
            "oncomplete", "SetState",
            "oncompleteparams", CAMERA_STATE.RESTRICTED
        ));

            iTween.RotateTo(gameObject, iTween.Hash(
            "rotation", Vector3.zero, "islocal", true,
            "time", time
        ));

            iTween.RotateTo(mainCamera.gameObject, iTween.Hash(
            "rotation", rotateTo,
            "time", time
        ));
        }
    }

    public void AdjustZoom(float force) {
        // Positive force zooms in: target 0.5 with force 0.4 gives 0.1, clamped to 0.15.
        targetZoom = Mathf.Clamp(targetZoom - force, MIN_ZOOM, MAX_ZOOM);
    }

    public void AdjustZoomAbsolute(float units) {
        // Converts world units to a zoom fraction using the distance between the first rail point
        // and the first look point: with 200 apart, 50 units lower the target by 0.25. If the two
        // points coincide, positive units drive the target to MIN_ZOOM.
        float maxDist = (navigationPath[0] - navigationLookPath[0]).magnitude;

        targetZoom = Mathf.Clamp(targetZoom - units/maxDist, MIN_ZOOM, MAX_ZOOM);
    }

    public float GetZoomLevel() {
        return zoomLevel;
    }
    /// <summary>
    /// Sets both values, so no easing occurs.
    /// </summary>
    public void SetZoomLevel(float zoom) {
        targetZoom = zoomLevel = zoom;
    }

    public void AdjustFOV(float force) {

    }


    /// <summary>
    /// Vector3.zero clears the target; only the RAIL branch of Update uses it.
    /// </summary>
    public void LookAt(Vector3 lookAt) {
        lookAtTarget = lookAt;
    }

    public void ResetOffset() {
        resetOffset = true;
    }

    private void LookAtCenter() {
    }

}
