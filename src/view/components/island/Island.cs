using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using model.vo;
using model.vo.island;
using model.vo.legomodel;

namespace view.components.island
{
	/// <summary>
	/// Root of an island scene. It matches the scene's build slots, obstacles, decorations and exits
	/// by id with the island's data, puts the models on them, turns input into camera moves and
	/// selections, and runs the clearing creatures, the vehicles and the micro builds. What changes
	/// the game's state is raised as an event for IslandMediator.
	/// </summary>
	public class Island : StandardScene, ISceneRoot
	{
		public delegate void IslandModeEvent (IslandModeVO vo);
		public delegate void IslandEvent (string id);
		public delegate void MicroBuildEvent (MicroBuildSlot slot);

		public event IslandModeEvent OnIslandModeChange;
		/// <summary>
		/// The creature has smashed the obstacle with this id; the player may accept the clearing.
		/// </summary>
		public event IslandEvent OnObstacleSmashed;
		/// <summary>
		/// The vehicle of the build slot with this id is back home.
		/// </summary>
		public event IslandEvent OnRouteComplete;
		/// <summary>
		/// An open exit was tapped.
		/// </summary>
		public event IslandEvent OnExit;
		/// <summary>
		/// A micro build was let go; it stands on its last valid spot.
		/// </summary>
		public event MicroBuildEvent OnMicroBuildMoved;

		// The overshoot past an area's edge that leaves it, in world units.
		private const float AREA_LEAVE_DISTANCE = 30f;
		// A horizontal drag under this many pixels brakes the rail instead of spinning it.
		private const float MIN_SPIN_DRAG = 0.2f;
		private const float SPIN_FORCE = 100f;
		// The rail speed that goes with SPIN_FORCE, as the builder sets it.
		private const float SPIN_SPEED = 0.0015f;
		// Clearing creatures get this speed when their model has no agent of its own, as MiniFig.
		private const float CREATURE_SPEED = 9f;
		private const float REACHED_DISTANCE = 2f;

		#region Properties

		private CameraHolder cameraHolder;
		private IslandArea[] areas;
		private BuildSlot[] buildSlots;
		private List<Obstacle> obstacles;
		private List<IslandExit> exits;
		private RoadNetwork[] roadNetworks;
		private ActivityArea activityArea;
		private List<MicroBuildSlot> microBuildSlots = new List<MicroBuildSlot> ();
		private Dictionary<string, LegoModelVO> models;

		private IslandArea currentArea;
		private BuildSlot touchedSlot;
		private MicroBuildSlot movingMicroBuild;
		private bool isDraggingMicroBuild;
		private int modelCount;

		#endregion

		#region Unity Methods

		void Start ()
		{
			// Starts Main if this scene was opened directly.
			base.Init ();
		}

		#endregion

		#region Scene

		public override void InitializeScene ()
		{
			cameraHolder = GetComponentInChildren<CameraHolder> ();
			// An island scene may hold no camera holder; it then has no camera jobs.
			if (cameraHolder != null) {
				cameraHolder.speed = SPIN_SPEED;
				cameraHolder.OnDragOutArea += HandleOnDragOutArea;
			}
			areas = GetComponentsInChildren<IslandArea> ();
			buildSlots = GetComponentsInChildren<BuildSlot> ();
			obstacles = GetComponentsInChildren<Obstacle> (true).ToList ();
			exits = GetComponentsInChildren<IslandExit> (true).ToList ();
			roadNetworks = GetComponentsInChildren<RoadNetwork> ();
			activityArea = GetComponentInChildren<ActivityArea> ();
		}

		/// <summary>
		/// Puts the models on the built slots (a moving vehicle back on its route) and creates the
		/// dynamic obstacles and the micro builds. models must hold every model the data names.
		/// </summary>
		public void SetupIsland (IslandData data, Dictionary<string, LegoModelVO> models)
		{
			this.models = models;
			foreach (BuildSlot slot in buildSlots) {
				BuildslotData slotData = data.GetBuildSlotData (slot.id);
				if (slotData != null && slotData.isBuildOn) {
					BuildModel (slot, slotData.modelGameData);
					if (slotData.isBroken) {
						slot.ShowAsBroken ();
					}
					if (slotData.isMoving) {
						ResumeDriveMission (slot, slotData, data);
					}
				}
				slot.AddBoxCollider ();
			}
			foreach (ObstacleData obstacleData in data.GetAllObstacleData ().Where (o => o.isDynamic && !o.isCleared)) {
				obstacles.Add (CreateObstacle (obstacleData));
			}
			foreach (MicrobuildData microBuildData in data.GetAllMicrobuildData ()) {
				CreateMicroBuild (microBuildData);
			}
			// A smashed obstacle waits for the player's accept with its creature on it.
			foreach (ObstacleData obstacleData in data.GetAllObstacleData ().Where (o => o.isReadyToBeCleared && !o.isCleared)) {
				Obstacle obstacle = GetObstacle (obstacleData.id);
				Creature creature = TakeClearer (obstacle, obstacleData.modelRequired);
				obstacle.AddModel (creature.gameObject, obstacle.id, creature.parentBuildSlot == null);
			}
			UpdateIsland (data);
		}

		/// <summary>
		/// Shows what is open as the data has it: locked slots and exits inactive, cleared obstacles
		/// and locked decorations hidden.
		/// </summary>
		public void UpdateIsland (IslandData data)
		{
			foreach (BuildSlot slot in buildSlots) {
				BuildslotData slotData = data.GetBuildSlotData (slot.id);
				slot.isActive = slotData != null && !slotData.isLocked;
				slot.areaId = slot.islandArea != null ? slot.islandArea.id : string.Empty;
			}
			foreach (Obstacle obstacle in obstacles) {
				ObstacleData obstacleData = data.GetObstacleData (obstacle.id);
				obstacle.isActive = obstacleData != null && !obstacleData.isCleared;
				obstacle.gameObject.SetActive (obstacle.isActive);
			}
			foreach (Decoration decoration in GetComponentsInChildren<Decoration> (true)) {
				DecorationData decorationData = data.GetAllDecorationData ().Find (d => d.id == decoration.id);
				decoration.isActive = decorationData != null && !decorationData.isLocked;
				decoration.gameObject.SetActive (decoration.isActive);
			}
			foreach (IslandExit exit in exits) {
				ExitData exitData = data.GetAllExitData ().Find (e => e.id == exit.id);
				exit.isActive = exitData != null && !exitData.isLocked;
			}
		}

		public BuildSlot[] GetAllBuildSlot ()
		{
			return buildSlots;
		}

		public BuildSlot GetBuildSlot (string id)
		{
			return buildSlots.Concat (microBuildSlots.Cast<BuildSlot> ()).FirstOrDefault (s => s.id == id);
		}

		public Obstacle GetObstacle (string id)
		{
			return obstacles.Find (o => o.id == id);
		}

		/// <summary>
		/// The area of a camera position kept from an earlier visit is looked up again by its id,
		/// since that area object went with the scene; without it the camera goes back to the rail.
		/// </summary>
		public void SetCameraPosition (CameraPositionVO position)
		{
			position.area = areas.FirstOrDefault (a => a.id == position.areaId);
			if (position.area == null) {
				position.state = CameraHolder.CAMERA_STATE.RAIL;
			}
			currentArea = position.state == CameraHolder.CAMERA_STATE.RAIL ? null : position.area;
			if (cameraHolder != null) {
				cameraHolder.SetCameraPosition (position);
			}
			if (currentArea != null) {
				ChangeMode (IslandEnum.MODE.AREA, currentArea.id);
			} else {
				ChangeMode (IslandEnum.MODE.OVERVIEW, string.Empty);
			}
		}

		public void ChangeMode (IslandEnum.MODE mode, string id)
		{
			if (OnIslandModeChange != null) {
				IslandModeVO vo = new IslandModeVO ();
				vo.mode = mode;
				vo.id = id;
				vo.buildslots = buildSlots;
				vo.obstacles = obstacles;
				vo.microbuildslots = microBuildSlots;
				vo.exits = exits;
				vo.microBuildSelected = microBuildSlots.Any (m => m.id == id);
				OnIslandModeChange (vo);
			}
		}

		#endregion

		#region Input

		/// <summary>
		/// A tap selects what it hits: a reward brick, a build slot or micro build, an exit, or the
		/// ground of an area. A drag moves the micro build being placed when it starts on it, and
		/// otherwise spins the camera on the rail or pans it inside an area.
		/// </summary>
		public void HandleInput (InputVO input)
		{
			Ray ray = Camera.main.ScreenPointToRay (input.position);
			switch (input.type) {
			case InputVO.INPUT_TYPE.DOWN:
				touchedSlot = GetHit<BuildSlot> (ray);
				if (touchedSlot != null) {
					touchedSlot.TouchDown ();
				}
				break;
			case InputVO.INPUT_TYPE.CLICK:
				if (touchedSlot != null) {
					touchedSlot.TouchRelease ();
				}
				Tap (ray);
				break;
			case InputVO.INPUT_TYPE.DRAG:
				if (input.onDown && movingMicroBuild != null) {
					isDraggingMicroBuild = GetHit<MicroBuildSlot> (Camera.main.ScreenPointToRay (input.position - input.totalDelta)) == movingMicroBuild;
				}
				if (isDraggingMicroBuild) {
					DragMicroBuild (ray, input.onUp);
				} else if (cameraHolder.state == CameraHolder.CAMERA_STATE.RAIL) {
					Spin (input);
				} else {
					cameraHolder.MoveBy (input.position - input.delta, input.delta);
				}
				break;
			case InputVO.INPUT_TYPE.ZOOM:
				cameraHolder.AdjustZoom (input.zoomDelta);
				break;
			}
		}

		private void Tap (Ray ray)
		{
			RewardBrick brick = GetHit<RewardBrick> (ray);
			BuildSlot slot = GetHit<BuildSlot> (ray);
			IslandExit exit = GetHit<IslandExit> (ray);
			if (brick != null) {
				CollectRewardBrick (brick);
			} else if (slot != null && slot.isActive) {
				SelectBuildSlot (slot.id);
			} else if (exit != null) {
				if (exit.isActive && OnExit != null) {
					OnExit (exit.id);
				}
			} else {
				foreach (IslandArea area in areas) {
					Vector3 point = area.GetBasePlanePos (ray);
					if (area.IsPointInsideArea (point)) {
						FlyToArea (area, point);
						ChangeMode (IslandEnum.MODE.AREA, area.id);
						return;
					}
				}
			}
		}

		/// <summary>
		/// The nearest hit object that carries T itself or on a parent (a model on a slot, a brick of
		/// a model); a combined mesh answers for its slot.
		/// </summary>
		private T GetHit<T> (Ray ray) where T : Component
		{
			foreach (RaycastHit hit in Physics.RaycastAll (ray).OrderBy (h => h.distance)) {
				T found = hit.collider.GetComponentInParent<T> ();
				BuildSlotClickeable clickeable = hit.collider.GetComponent<BuildSlotClickeable> ();
				if (found == null && clickeable != null) {
					found = clickeable.parentSlot as T;
				}
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Sideways drags spin the rail, the way round decided by the turn around the screen centre;
		/// short moves brake it.
		/// </summary>
		private void Spin (InputVO input)
		{
			if (Mathf.Abs (input.delta.x) < MIN_SPIN_DRAG) {
				cameraHolder.Brake ();
			} else {
				Vector2 center = new Vector2 (Screen.width / 2, Screen.height / 2);
				Vector2 from = input.position - input.delta;
				bool clockwise = (from.x - center.x) * (input.position.y - center.y) - (from.y - center.y) * (input.position.x - center.x) > 0;
				cameraHolder.MoveAlongRail (input.relativeDelta.magnitude * (clockwise ? -SPIN_FORCE : SPIN_FORCE));
			}
		}

		#endregion

		#region Camera

		public void SelectBuildSlot (string id)
		{
			BuildSlot slot = GetBuildSlot (id);
			if (slot.islandArea != null) {
				FlyToArea (slot.islandArea, slot.transform.position);
			}
			ChangeMode (IslandEnum.MODE.MODEL, id);
		}

		private void FlyToArea (IslandArea area, Vector3 position)
		{
			if (area == currentArea && cameraHolder.state == CameraHolder.CAMERA_STATE.RESTRICTED) {
				cameraHolder.MoveToAreaPos (position);
			} else {
				cameraHolder.FlyToArea (area, position);
			}
			currentArea = area;
		}

		/// <summary>
		/// Back to the overview, on the rail.
		/// </summary>
		public void Back ()
		{
			if (currentArea != null) {
				cameraHolder.FlyToRail ();
				currentArea = null;
			}
			ChangeMode (IslandEnum.MODE.OVERVIEW, string.Empty);
		}

		/// <summary>
		/// Dragging well past the edge of an area moves on to the area that way, or out to the rail
		/// when there is none.
		/// </summary>
		private void HandleOnDragOutArea (Vector3 amount)
		{
			if (amount.magnitude < AREA_LEAVE_DISTANCE) {
				return;
			}
			IslandArea next = areas.Where (a => a != currentArea && Vector3.Angle (amount, a.center - currentArea.center) < 45f)
				.OrderBy (a => Vector3.Distance (a.center, currentArea.center)).FirstOrDefault ();
			if (next != null) {
				FlyToArea (next, next.center);
				ChangeMode (IslandEnum.MODE.AREA, next.id);
			} else {
				Back ();
			}
		}

		#endregion

		#region Models

		private GameObject CreateModel (string modelId)
		{
			GameObject model = (GameObject)Instantiate (models [modelId].prebuildModel);
			// Creatures and vehicles take their clip names from the part before the last "_".
			model.name = modelId + "_" + modelCount++;
			return model;
		}

		/// <summary>
		/// The model, on its baseplate when there is one. Creatures and vehicles get the agent and
		/// the behaviour their category asks for when their prefab has none.
		/// </summary>
		private void BuildModel (BuildSlot slot, ModelGameData gameData)
		{
			slot.modelGameData = gameData;
			slot.isBuildOn = true;
			GameObject baseplate = Resources.Load ("Baseplates/" + gameData.baseplateId) as GameObject;
			if (baseplate != null) {
				slot.AddBaseplate ((GameObject)Instantiate (baseplate));
				if (slot.minifig != null) {
					slot.minifig.GetComponent<MiniFig> ().buildslot = slot.gameObject;
					slot.minifig.GetComponent<MiniFig> ().parentBuildSlot = slot;
				}
			}
			GameObject model = CreateModel (gameData.id);
			slot.AddModel (model);
			if (gameData.category == ModelEnum.CATEGORY.CREATURE || gameData.category == ModelEnum.CATEGORY.VEHICLE) {
				AddCreature (model, gameData).parentBuildSlot = slot;
			}
		}

		private Creature AddCreature (GameObject model, ModelGameData gameData)
		{
			NavMeshAgent agent = model.GetComponent<NavMeshAgent> ();
			if (agent == null) {
				agent = model.AddComponent<NavMeshAgent> ();
				agent.speed = gameData.speed > 0 ? gameData.speed : CREATURE_SPEED;
			}
			Creature creature = model.GetComponent<Creature> ();
			if (creature == null && gameData.category == ModelEnum.CATEGORY.CREATURE) {
				creature = model.AddComponent<Creature> ();
			} else if (creature == null) {
				bool flying = gameData.vehicleClass == VehicleEnum.VEHICLE_CLASS.PLANE || gameData.vehicleClass == VehicleEnum.VEHICLE_CLASS.HELICOPTER;
				creature = flying ? model.AddComponent<FlyingVehicle> () : model.AddComponent<Vehicle> ();
			}
			creature.area = activityArea;
			Vehicle vehicle = creature as Vehicle;
			if (vehicle != null) {
				vehicle.vehicleClass = gameData.vehicleClass;
				vehicle.OnRouteComplete += HandleOnRouteComplete;
			} else {
				creature.OnSmashComplete += HandleOnSmashComplete;
			}
			return creature;
		}

		public void ClearBuildSlot (string id)
		{
			BuildSlot slot = GetBuildSlot (id);
			slot.RemoveModel ();
			if (slot.HasBaseplate ()) {
				Destroy (slot.baseplate);
				slot.minifig = null;
			}
			slot.isBuildOn = false;
			slot.modelGameData = null;
		}

		/// <summary>
		/// A dynamic obstacle made from its kind's model; a prefab without its own collapse steps
		/// sinks as a whole.
		/// </summary>
		private Obstacle CreateObstacle (ObstacleData data)
		{
			GameObject go = (GameObject)Instantiate (models [data.modelId].prebuildModel);
			go.name = data.id;
			go.transform.parent = transform;
			go.transform.position = data.position;
			Obstacle obstacle = go.AddComponent<Obstacle> ();
			obstacle.id = data.id;
			if (go.GetComponentInChildren<ObstacleAnimation> (true) == null) {
				ObstacleAnimation animation = go.AddComponent<ObstacleAnimation> ();
				animation.targets = new Transform[] { go.transform };
				animation.nonAnimationYOffset = -Mathf.Max (ModelFactory.GetBounds (go).size.y, REACHED_DISTANCE);
			}
			return obstacle;
		}

		#endregion

		#region Obstacles

		/// <summary>
		/// The creature built to clear this kind walks from its slot to the obstacle and smashes
		/// it; without one on the island it appears at the obstacle and goes when it is removed.
		/// </summary>
		public void ClearObstacle (string obstacleId, string modelRequired)
		{
			Obstacle obstacle = GetObstacle (obstacleId);
			Creature creature = TakeClearer (obstacle, modelRequired);
			StartCoroutine (ClearSequence (creature, obstacle, creature.parentBuildSlot == null));
		}

		private Creature TakeClearer (Obstacle obstacle, string modelRequired)
		{
			BuildSlot home = buildSlots.FirstOrDefault (s => s.HasModel () && s.modelGameData.id == modelRequired);
			if (home != null) {
				return home.model.GetComponent<Creature> ();
			}
			GameObject model = CreateModel (modelRequired);
			model.transform.position = obstacle.transform.position;
			return AddCreature (model, models [modelRequired].modelGameData);
		}

		private IEnumerator ClearSequence (Creature creature, Obstacle obstacle, bool destroyOnRemove)
		{
			Vector3 target = obstacle.transform.position;
			// A creature that stops short or wanders off is sent on again.
			while (Vector3.Distance (creature.transform.position, target) > REACHED_DISTANCE) {
				if (creature.state != Creature.CreatureState.WALKING || creature.GetCurrentTargetDestination () != target) {
					creature.SetCurrentDestination (target);
				}
				yield return null;
			}
			obstacle.AddModel (creature.gameObject, obstacle.id, destroyOnRemove);
			creature.DoAction (Creature.CreatureAction.SMASH, obstacle.id, obstacle);
		}

		private void HandleOnSmashComplete (Creature creature, string id)
		{
			if (OnObstacleSmashed != null) {
				OnObstacleSmashed (id);
			}
		}

		/// <summary>
		/// The creature leaves the smashed obstacle and goes home.
		/// </summary>
		public void FinishClearing (string obstacleId)
		{
			Obstacle obstacle = GetObstacle (obstacleId);
			Creature creature = obstacle.model.GetComponent<Creature> ();
			obstacle.RemoveModel ();
			creature.GoHome ();
		}

		#endregion

		#region Vehicles

		/// <summary>
		/// The slot's vehicle drives the route on the road network it names.
		/// </summary>
		public void StartDriveMission (string slotId, RouteData route)
		{
			Vehicle vehicle = GetBuildSlot (slotId).model.GetComponent<Vehicle> ();
			vehicle.StartDriveMission (roadNetworks.First (r => r.id == route.network), route);
		}

		/// <summary>
		/// The route is driven again from the kept sub-route, waypoint and position; the time
		/// since it was kept is driven at once.
		/// </summary>
		private void ResumeDriveMission (BuildSlot slot, BuildslotData slotData, IslandData data)
		{
			RouteData route = slotData.activityIds.Select (a => data.GetActivityData (a)).Where (a => a != null)
				.SelectMany (a => a.GetAllRoutes ()).FirstOrDefault (r => r.id == slotData.currentModelRoute);
			if (route == null) {
				return;
			}
			StartDriveMission (slot.id, route);
			if (slotData.currentRouteSubRoute >= 0) {
				Vehicle vehicle = slot.model.GetComponent<Vehicle> ();
				vehicle.transform.position = slotData.currentModelPosition;
				vehicle.SetCurrentRouteProgress (slotData.currentRouteSubRoute, slotData.currentRouteWaypoint, Time.time - slotData.currentRouteTime);
			}
		}

		/// <summary>
		/// Keeps in the slot's data how far its vehicle has come, so the trip goes on when the
		/// island is entered again.
		/// </summary>
		public void StoreRouteProgress (BuildslotData slotData)
		{
			BuildSlot slot = GetBuildSlot (slotData.id);
			Vehicle vehicle = slot != null && slot.HasModel () ? slot.model.GetComponent<Vehicle> () : null;
			if (vehicle == null || !slotData.isMoving || string.IsNullOrEmpty (vehicle.currentRoute)) {
				return;
			}
			slotData.currentModelRoute = vehicle.currentRoute;
			slotData.currentRouteSubRoute = vehicle.currentSubRouteIndex;
			slotData.currentRouteWaypoint = vehicle.currentTargetIndex;
			slotData.currentRouteProgress = vehicle.GetCurrentRouteProgress ();
			slotData.currentModelPosition = vehicle.transform.position;
			slotData.currentRouteTime = Time.time;
		}

		private void HandleOnRouteComplete (Vehicle vehicle)
		{
			if (OnRouteComplete != null) {
				OnRouteComplete (vehicle.parentBuildSlot.id);
			}
		}

		#endregion

		#region Micro builds

		private MicroBuildSlot CreateMicroBuild (MicrobuildData data)
		{
			GameObject go = new GameObject (Config.MICROBUILDSLOT_NAME + "_" + data.id);
			go.transform.parent = transform;
			go.transform.position = data.position;
			go.transform.rotation = data.rotation;
			MicroBuildSlot slot = go.AddComponent<MicroBuildSlot> ();
			slot.id = data.id;
			slot.isActive = true;
			BuildModel (slot, data.modelGameData);
			slot.AddBoxCollider ();
			microBuildSlots.Add (slot);
			return slot;
		}

		/// <summary>
		/// A micro build not built yet, placed on a free spot for the player to move.
		/// </summary>
		public void PlaceMicroBuild (MicrobuildData data)
		{
			data.position = activityArea.GetRandomPositionNoHit (REACHED_DISTANCE);
			StartMicroBuildMove (CreateMicroBuild (data).id);
		}

		/// <summary>
		/// The micro build jumps and can be dragged on the island's ground, kept off the no-build
		/// ground and away from the slots and the other micro builds.
		/// </summary>
		public void StartMicroBuildMove (string id)
		{
			StopMicroBuildMove ();
			movingMicroBuild = microBuildSlots.Find (m => m.id == id);
			// The hit test swaps the tap box for a tall trigger box of the same footprint, which
			// stays the micro build's tap box afterwards.
			BuildSlotHitareTest hitTest = movingMicroBuild.GetComponent<BuildSlotHitareTest> ();
			if (hitTest == null) {
				hitTest = movingMicroBuild.gameObject.AddComponent<BuildSlotHitareTest> ();
				hitTest.SetBoxCollider (movingMicroBuild.GetComponent<BoxCollider> ().bounds);
			}
			foreach (BuildSlot other in buildSlots.Concat (microBuildSlots.Cast<BuildSlot> ()).Where (s => s != movingMicroBuild)) {
				hitTest.AddAvoidAble (other.GetComponent<BoxCollider> ());
			}
			movingMicroBuild.StartJumpAnim ();
		}

		private void DragMicroBuild (Ray ray, bool release)
		{
			BuildSlotHitareTest hitTest = movingMicroBuild.GetComponent<BuildSlotHitareTest> ();
			Vector3 point = activityArea.GetIslandMeshPoint (ray);
			if (point != Vector3.zero) {
				hitTest.MoveToPoint (point);
			}
			if (release) {
				isDraggingMicroBuild = false;
				if (!activityArea.IsPositionInsideActivityArea (movingMicroBuild.transform.position) || !hitTest.CheckPosition ()) {
					movingMicroBuild.transform.position = hitTest.lastOkPos;
				}
				if (OnMicroBuildMoved != null) {
					OnMicroBuildMoved (movingMicroBuild);
				}
			}
		}

		public void StopMicroBuildMove ()
		{
			if (movingMicroBuild == null) {
				return;
			}
			movingMicroBuild.StopJumpAnim ();
			movingMicroBuild.RemoveDragVisuals ();
			movingMicroBuild = null;
		}

		public void RemoveMicroBuild (string id)
		{
			MicroBuildSlot slot = microBuildSlots.Find (m => m.id == id);
			if (slot == movingMicroBuild) {
				StopMicroBuildMove ();
			}
			microBuildSlots.Remove (slot);
			Destroy (slot.gameObject);
		}

		#endregion

		#region Rewards

		/// <summary>
		/// A spinning brick pops up over the slot or obstacle that gave the reward; tapping it
		/// collects it.
		/// </summary>
		public void SpawnRewardBrick (RewardVO reward)
		{
			Vector3 position = reward.type == RewardVO.SPAWN_TYPE.BUILDSLOT ? GetBuildSlot (reward.id).GetInfoBubblePosition () : GetObstacle (reward.id).transform.position;
			GameObject go = new GameObject ("RewardBrick");
			go.transform.parent = transform;
			go.transform.position = position;
			go.AddComponent<BoxCollider> ();
			go.AddComponent<RewardBrick> ();
			helpers.StandardAnimation.BrickAppearAnimation (go, Vector3.up, 1f, 0f);
		}

		private void CollectRewardBrick (RewardBrick brick)
		{
			if (brick.hasBeenCollected) {
				return;
			}
			brick.hasBeenCollected = true;
			helpers.StandardAnimation.JumpPosition (brick.gameObject, Vector3.up * 5f, 0.5f, 0f);
			Destroy (brick.gameObject, 0.5f);
		}

		#endregion
	}
}
