/*
 * Runs the info panel for one build slot. Awake finds the named child widgets, builds the
 * clear-confirmation image and hides the bubble templates. Update then keeps at most one floating
 * bubble (repair, need, happy or reward), cloned from a template and moved each frame to the
 * slot's projected position. Outside code must first set currentBuildslotData and currentBuildslot
 * and call UpdateMissions, SetModelVOs and UpdateCurrentMicroBuildData, since Update reads all of
 * them. Button handlers raise the panel's events with currentBuildslotData and switch the
 * MoveMissionButton between its vehicle, mission and complete looks.
 */
using System;
using model.vo.legomodel;
using System.Collections.Generic;
using UnityEngine;
using view.components.island;
using view.components.gui;
using System.Linq;
using model.vo.island;

namespace view.components.gui
{
	public class ModelInfoPanel : MonoBehaviour
	{
		/// <summary>
		/// Holds only the active missions, filtered in UpdateMissions.
		/// </summary>
		private List<MissionData> missions;
		private Dictionary<string, LegoModelVO> legomodelVO;
		private MicrobuildData currentMicroBuildData;
		private UIWidget mainWidget;
		[SerializeField] private MoveMissionButton startMovingButton;
		private UIWidget repairButton;
		private UIWidget deleteButton;
		private UIWidget clearWindow;
		private UIWidget clearBlueprint;
		private UITexture clearImage;
		private BuildButton clearAcceptButton;
		private BuildButton clearRejectButton;
		private GameObject repairBubble;
		private GameObject rewardBubble;
		private GameObject needBubble;
		private GameObject happyBubble;
		/// <summary>
		/// The one bubble clone now shown. Update reads its name (e.g. "RepairBubble" or
		/// "NeedBubble_&lt;slot id&gt;") to decide whether it must be replaced.
		/// </summary>
		private GameObject currentBubble;
		
		public event MainGuiMediator.BuildSlotEvent OnClear;
		public event MainGuiMediator.BuildSlotEvent OnStartMove;
		public event MainGuiMediator.BuildSlotEvent OnRepair;
		public event MainGuiMediator.GuiEventId OnCollectYield;
		public event MainGuiMediator.GuiEventBool OnShowClearWindow;
		public event MainGuiMediator.GuiEvent OnNeedBubble;
		
		public BuildslotData currentBuildslotData{get;set;}
		
		// the slot the current build data is refering to
		private BuildSlot _currentBuildslot;
		public BuildSlot currentBuildslot {
			get {
				return _currentBuildslot;
			}
			set {
				_currentBuildslot = value;
			}
		}

		public void Awake() 
		{		
			mainWidget = GetComponent<UIWidget>();
			var uiWidgets = GetComponentsInChildren<UIWidget>();
			// Each lookup uses First, so Awake throws if a named child is missing or inactive.
			repairButton = uiWidgets.Where(g => g.name == "RepairButton").First();
			deleteButton = uiWidgets.Where(g => g.name == "DeleteButton").First();
			repairBubble = uiWidgets.Where(g => g.name == "RepairBubble").First().gameObject;
			rewardBubble = uiWidgets.Where(g => g.name == "RewardBubble").First().gameObject;
			needBubble = uiWidgets.Where(g => g.name == "NeedBubble").First().gameObject;
			happyBubble = uiWidgets.Where(g => g.name == "HappyBubble").First().gameObject;
			
			clearWindow = uiWidgets.Where(g => g.name == "ClearWindow").First();
			clearBlueprint = uiWidgets.Where(g => g.name == "ClearBlueprint").First();
			// This texture widget later shows the large model icon set in OnClearButtonPress; its
			// size and offset are fixed in pixels.
			clearImage = NGUITools.AddWidget<UITexture>(clearBlueprint.gameObject);
			clearImage.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			clearImage.width = 313;
			clearImage.height = 181;
			clearImage.transform.localPosition = new Vector3(5,30,0);
			clearImage.MakePixelPerfect();
			var buildButtons = GetComponentsInChildren<BuildButton>();
			clearAcceptButton = buildButtons.Where(g => g.name == "ClearAcceptButton").First();
			clearAcceptButton.OnRelease += HandleOnAcceptClear;
			clearRejectButton = buildButtons.Where(g => g.name == "ClearRejectButton").First();
			clearRejectButton.OnRelease += HandleOnRejectClear;
			var clearWindowDepth = clearWindow.GetComponent<DepthSort>();
			clearWindowDepth.AddChild(clearImage, 4);
			clearWindowDepth.UpdateDepth(1100);

			// Hidden only after all lookups, because an inactive window would not have been found
			// above. The bubble templates are only copied, never shown themselves.
			clearWindow.gameObject.SetActive(false);
			foreach (GameObject template in new GameObject[] { repairBubble, rewardBubble, needBubble, happyBubble })
			{
				template.SetActive(false);
			}
		}
		
		public void Update() 
		{
			if(!gameObject.activeSelf) return;
			
			if(currentBuildslotData == null) return;
			
			// is something broken?
			if(currentBuildslotData.isBroken)
			{
				// is there no repair bubble yet? create it in place of any other!
				if(currentBubble == null || !currentBubble.name.Contains("Repair"))
				{
					ClearBubble();
					currentBubble = CreateRepairBubble();
					var bubbleButton = currentBubble.GetComponent<BuildButton>();
					bubbleButton.OnRelease += OnRepairBubbleRelease;
					bubbleButton.id = currentBuildslotData.id;
				}
				
				// just update the position
				currentBubble.transform.localPosition = GetScreenPoint(currentBuildslot.GetInfoBubblePosition());
			}
			else if(currentBuildslotData.isBuildOn) 
			{
				// update the current route progress
				if(currentBuildslotData.modelGameData.canMove && currentBuildslotData.isMoving) 
				{
					startMovingButton.SetMissionProgress(currentBuildslotData.currentRouteProgress);
				}

				// check for microbuilds missions
				var microMissions = missions.Where(m => !m.isCompleted && m.goals.Count(g => g.slotId == currentBuildslotData.id) > 0);
				if(microMissions.Count() > 0)
				{
					// When several missions match, a dynamic one is picked first, because
					// OrderByDescending puts true before false.
					var mission = microMissions.OrderByDescending(m => m.isDynamic).First();
					// Only the chosen mission's first goal decides whether the microbuild bubbles
					// apply.
					var goalData = mission.goals.First();
					if(goalData.type == GoalEnum.GOALTYPE.MICROBUILDS)
					{
						// check if this slot is in the microbuild
						if(currentMicroBuildData != null && currentMicroBuildData.connectedBuildSlotIds.Contains(currentBuildslotData.id))
						{
							// do we have a need Bubble? then clean it
							if(currentBubble == null || currentBubble.name.Contains("Need")) { 
								ClearBubble();
								currentBubble = CreateHappyBubble();
								currentBubble.name = currentBubble.name + "_" + currentBuildslotData.id;
							}
						} else {
							// do we have a happy bubble? then clean it
							if(currentBubble == null || currentBubble.name.Contains("Happy")){
								ClearBubble();
								currentBubble = CreateNeedBubble();
								currentBubble.name = currentBubble.name + "_" + currentBuildslotData.id;
								// index picture
								var itemIcon = NGUITools.AddWidget<UITexture>(currentBubble);
								itemIcon.material = new Material(Shader.Find("Unlit/Transparent Colored"));
								
								// The Dictionary indexer throws if SetModelVOs was not given this
								// required microbuild key.
								itemIcon.material.mainTexture = Resources.Load("Images/ModelIcons/" + legomodelVO[goalData.microbuildRequired].id) as Texture2D;
								itemIcon.width = 125;
								itemIcon.height = 81;
								itemIcon.transform.localPosition = new Vector3(60f,90,0);
								itemIcon.MakePixelPerfect();
								
								var bubbleButton = currentBubble.GetComponent<BuildButton>();
								bubbleButton.OnRelease += OnNeedBubbleRelease;
								bubbleButton.id = currentBuildslotData.id;
							}
						}

						currentBubble.transform.localPosition = GetScreenPoint(currentBuildslot.GetInfoBubblePosition());
						// Returning here skips the reward bubble while a microbuild goal for this
						// slot is open.
						return;
					}
				}
				
				// we are just standing here showering in our success
				// we have money
				if(currentBuildslotData.hasReward) 
				{
					// is there already a bubble? create it!
					if(currentBubble == null)
					{
						currentBubble = CreateRewardBubble();
						var bubbleButton = currentBubble.GetComponent<BuildButton>();
						bubbleButton.id = currentBuildslotData.id;
						bubbleButton.OnRelease += HandleOnBrickYieldClick;	
						startMovingButton.SetAsMissionComplete();
					}
					
					currentBubble.transform.localPosition = GetScreenPoint(currentBuildslot.GetInfoBubblePosition());
				}
			}
		}
		
		public void UpdateCurrentMicroBuildData(MicrobuildData microBuildData)
		{
			currentMicroBuildData = microBuildData;
		}
		
		public void SetModelVOs(Dictionary<string,LegoModelVO> modelVo) 
		{
			this.legomodelVO = modelVo;
		}
		
		/// <summary>
		/// subscribe to mission changes
		/// </summary>
		/// <param name="missions">
		/// A <see cref="List<MissionData>"/>
		/// </param>
		public void UpdateMissions(List<MissionData> missions) 
		{
			// first throw away those missions which aren't active
			this.missions = missions.Where((m)=> m.isActive).ToList();
		}
		
		/// <summary>
		/// With show true, sets the action buttons from the slot state; this needs
		/// currentBuildslotData set. The delete button's left anchor is -75 when the move or repair
		/// button is visible, otherwise -50, and its right anchor is 100 further along (e.g. -75 to
		/// 25). With show false, only the bubble is removed.
		/// </summary>
		public void UpdateButtons(bool show)
		{
			if(show) 
			{
				if(currentBuildslotData.isLocked) {
					startMovingButton.gameObject.SetActive(false);
					repairButton.gameObject.SetActive(false);
					deleteButton.gameObject.SetActive(false);
				} else {
					
					// update the vehicle type if it has a moving button
					if(currentBuildslotData.modelGameData.canMove)
					{
						startMovingButton.gameObject.SetActive(true);
						if(currentBuildslotData.isMoving) 
						{
							startMovingButton.SetAsMission();
						}
						else if(currentBuildslotData.moveMissionComplete) 
						{
							startMovingButton.SetAsMissionComplete();
						} else {
							startMovingButton.SetAsNormal(currentBuildslotData.modelGameData.vehicleClass);
						}
					} else {
						startMovingButton.gameObject.SetActive(false);
					}
					
					repairButton.gameObject.SetActive(currentBuildslotData.isBroken);
					clearWindow.gameObject.SetActive(false);
					deleteButton.gameObject.SetActive(true);
					deleteButton.leftAnchor.absolute = ( startMovingButton.gameObject.activeSelf || repairButton.gameObject.activeSelf ? -75 : -50);
					deleteButton.rightAnchor.absolute = deleteButton.leftAnchor.absolute + 100;
				}
			} else 
			{
				if(currentBubble != null)
				{
					ClearBubble();
				}
			}
		}
		
		/// <summary>
		/// Converts a world point to viewport coordinates (0 to 1) and scales them by the panel
		/// size; the cast drops the depth. For example, viewport (0.5, 0.25) on a 1024x768 widget
		/// gives (512, 192).
		/// </summary>
		private Vector2 GetScreenPoint(Vector3 worldPos) {
			var screenPoint = (Vector2) Camera.main.WorldToViewportPoint(worldPos);
			return new Vector2( mainWidget.width * screenPoint.x, mainWidget.height * screenPoint.y);
		}
		
		/// <summary>
		/// Resets the move button to its vehicle icon, reports the slot id for collection and
		/// removes the bubble. OnMoveButtonRelease also calls this when the move mission is
		/// complete. The id argument is not read.
		/// </summary>
		private void HandleOnBrickYieldClick (string id)
		{
			startMovingButton.SetAsNormal(currentBuildslotData.modelGameData.vehicleClass);
			if(OnCollectYield != null) OnCollectYield(currentBuildslotData.id);
			
			ClearBubble();
		}
		
		private void ClearBubble() 
		{
			// The need bubble's icon, added last, has a material made for it alone.
			if(currentBubble != null && currentBubble.name.Contains("Need")) Destroy(currentBubble.GetComponentsInChildren<UITexture>().Last().material);
			Destroy(currentBubble);	
			// Clearing the field lets Update create a fresh bubble on the next frame.
			currentBubble = null;
		}
		
		/// <summary>
		/// Hides the action buttons and shows the confirmation window with the model's large icon.
		/// The window stays open until HandleOnAcceptClear or HandleOnRejectClear closes it.
		/// </summary>
		public void OnClearButtonPress()
		{
			deleteButton.gameObject.SetActive(false);
			startMovingButton.gameObject.SetActive(false);
			repairButton.gameObject.SetActive(false);
			if(OnShowClearWindow != null) OnShowClearWindow(true);
			clearWindow.gameObject.SetActive(true);
			clearImage.material.mainTexture = Resources.Load("Images/ModelIconsLarge/" + currentBuildslotData.modelGameData.id) as Texture2D;
		}
		
		public void OnNeedBubbleRelease(string id)
		{
			if(OnNeedBubble != null) OnNeedBubble();
		}
		
		/// <summary>
		/// A completed move mission is collected like a reward. Otherwise a move starts only if the
		/// slot is not already moving, so presses during a move do nothing.
		/// </summary>
		public void OnMoveButtonRelease() {
			if(currentBuildslotData.moveMissionComplete) {
				HandleOnBrickYieldClick(currentBuildslotData.id);
			} else if(!currentBuildslotData.isMoving && OnStartMove != null) {
				OnStartMove(currentBuildslotData);
			}
		}
		
		public void OnRepairButtonRelease() {
			// Uses the repair bubble's path; OnRepairBubbleRelease ignores its id argument.
			OnRepairBubbleRelease(string.Empty);
		}
		
		public void OnRepairBubbleRelease(string id)
		{
			if(OnRepair != null) OnRepair(currentBuildslotData);
		}
		
		#region bubbles
		
		private GameObject CreateRepairBubble() 
		{
			var clone = MakeCopy(repairBubble);
			clone.name = "RepairBubble";
			return clone;
		}
		
		private GameObject CreateRewardBubble() 
		{
			var clone = MakeCopy(rewardBubble);
			clone.name = "RewardBubble";
			return clone;
		}
		
		private GameObject CreateNeedBubble() 
		{
			var clone = MakeCopy(needBubble);
			clone.name = "NeedBubble";
			return clone;
		}
		
		private GameObject CreateHappyBubble() 
		{
			var clone = MakeCopy(happyBubble);
			clone.name = "HappyBubble";
			return clone;
		}
		
		/// <summary>
		/// The template is switched on only while it is copied, so the clone starts active, and is
		/// then hidden again. Clones become children of this panel, so their localPosition is in
		/// panel space.
		/// </summary>
		private GameObject MakeCopy(GameObject original) 
		{
			original.SetActive(true);
			var clone = NGUITools.AddChild(gameObject, original);
			clone.SetActive(true);
			original.SetActive(false);
			return clone;
		}
		
		#endregion
		
		#region clearModel
		private void HandleOnAcceptClear (string id)
		{
			// The window is closed before OnClear is raised with the current slot.
			if(OnShowClearWindow != null) OnShowClearWindow(false);
			clearWindow.gameObject.SetActive(false);
			if(OnClear != null) OnClear(currentBuildslotData);
		}
		
		private void HandleOnRejectClear (string id)
		{
			if(OnShowClearWindow != null) OnShowClearWindow(false);
			clearWindow.gameObject.SetActive(false);
			// Brings back the action buttons that OnClearButtonPress hid.
			UpdateButtons(true);
		}
		#endregion
	}
}
