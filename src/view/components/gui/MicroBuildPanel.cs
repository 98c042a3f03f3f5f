/*
 * Keeps status bubbles over build slots for microbuild missions and relays the accept, delete and
 * switch buttons as events. Callers feed it through three methods. UpdateMissions groups open
 * missions by slot. UpdateBuildSlots supplies slot views and their data, matched by id.
 * UpdateMicroBuildData sets the microbuild in hand and shows or hides accept and delete. Update
 * does nothing until that microbuild is non-null, so the slot arrays must be set before it. Each
 * frame, Update picks a happy or attention bubble per slot, places it, and hides it while the
 * slot's creature is smashing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using model.vo.island;
using UnityEngine;
using view.components.island;

namespace view.components.gui
{
	public class MicroBuildPanel : MonoBehaviour
	{
		public delegate void MicroBuildGuiEvent(MicrobuildData data);
		public event MainGuiMediator.GuiEvent OnShowMicroBuild;
		public event MicroBuildGuiEvent OnAcceptMicroBuild;
		public event MicroBuildGuiEvent OnDeleteMicroBuild;

		[SerializeField] private GameObject happyBubbleOriginal;
		[SerializeField] private GameObject attentionBubbleOriginal;

		[SerializeField] private BuildButton acceptButton;
		[SerializeField] private BuildButton deleteButton;
		[SerializeField] private BuildButton switchButton;

		private MicrobuildData microBuildData;

		private List<MissionData> missions;
		private BuildSlot[] buildslots;
		private BuildslotData[] buildslotsData;

		private Dictionary<string, List<MissionData>> slotMissions = new Dictionary<string, List<MissionData>>();

		private Dictionary<string, Bubble> bubbles = new Dictionary<string, Bubble>();

		/// <summary>
		/// Initializes buttons, hiding them and adding event handlers.
		/// </summary>
		public virtual void Awake()
		{
			BuildButton[] buttons = GetComponentsInChildren<BuildButton>();
			switchButton.OnRelease += OnSwitchButton;

			//Accept Button
			acceptButton.gameObject.SetActive(false);
			acceptButton.OnRelease += OnAcceptPress;
			

			//Delete Button
			deleteButton.gameObject.SetActive(false);
			deleteButton.OnRelease += OnDeletePress;
		}

		/// <summary>
		/// When the GO is enabled show button
		/// </summary>
		private void OnEnable()
		{
			switchButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// When the GO is disabled hide button
		/// </summary>
		private void OnDisable()
		{
			switchButton.gameObject.SetActive(false);
		}

		public void Update()
		{
			if (microBuildData == null)
			{
				return;
			}

			int nBuildSlots = buildslots.Length;

			for (int i = 0; i < nBuildSlots; i++)
			{
				BuildSlot buildslot = buildslots[i];
				BuildslotData buildslotData = GetBuildSlotData(buildslot.id);

				// Only slots with a build on them and missions listed for them take part. The
				// first mission in the slot's list decides, and only its first goal is looked at.
				if (buildslotData.isBuildOn && slotMissions.ContainsKey(buildslot.id))
				{
					MissionData mission = slotMissions[buildslot.id][0];

					if (!mission.isActive || mission.isCompleted)
					{
						continue;
					}

					GoalData goal = mission.goals[0];

					if (goal.type != GoalEnum.GOALTYPE.MICROBUILDS)
					{
						continue;
					}

					// When the microbuild in hand is not the one the goal needs, the slot's
					// existing bubble, if any, is left as it is and is still positioned below.
					if (microBuildData.modelGameData.id == goal.microbuildRequired)
					{
						// If we have been given the correct build info!
						if (microBuildData.connectedBuildSlotIds.Contains(buildslot.id))
						{
							// A bubble is rebuilt only when it is missing or of the other kind.
							// The kinds are told apart by the name prefix set in CreateHappyBubble
							// and CreateAttentionBubble; otherwise the same bubble is reused every
							// frame.
							if (!bubbles.ContainsKey(buildslot.id) || bubbles[buildslot.id].name.Contains("AttentionBubble"))
							{
								ClearBubble(buildslot.id);
								GameObject copy = CreateHappyBubble();

								copy.name = copy.name + "_" + buildslot.id;
								BuildButton bb = copy.GetComponent<BuildButton>();
								bb.id = buildslotData.id;

								Bubble bubble = copy.AddComponent<Bubble>();
								bubbles.Add(buildslot.id, bubble);
							}
						}
						// We have been given some build info, but its not completed
						else
						{
							if (!bubbles.ContainsKey(buildslot.id) || bubbles[buildslot.id].name.Contains("HappyBubble"))
							{
								ClearBubble(buildslot.id);
								GameObject copyAttention = CreateAttentionBubble();

								copyAttention.name = copyAttention.name + "_" + buildslot.id;
								BuildButton bbAttention = copyAttention.GetComponent<BuildButton>();
								bbAttention.id = buildslotData.id;

								Bubble bubbleAttention = copyAttention.AddComponent<Bubble>();
								bubbles.Add(buildslot.id, bubbleAttention);
							}
						}
					}

					if (!bubbles.ContainsKey(buildslot.id))
					{
						continue;
					}

					bubbles[buildslot.id].PositionBubble(buildslot.GetInfoBubblePosition());

					Creature creature = buildslot.model.GetComponentInChildren<Creature>();
					bool isCreatureActuallyWorking = creature != null && creature.state == Creature.CreatureState.SMASHING;
					// A bubble is also hidden while the dictionary holds a key of "ac_" followed
					// by the slot id.
					bool bubbleActive = !isCreatureActuallyWorking && !bubbles.ContainsKey("ac_"+buildslot.id);

					// SetActive is called only when the state changes.
					if (bubbleActive != bubbles[buildslot.id].gameObject.activeSelf)
					{
						bubbles[buildslot.id].gameObject.SetActive(bubbleActive);
					}
				}

			}
		}

		/// <summary>
		/// Updates the mission dictionaries on this island.
		/// </summary>
		/// <param name="missions">Missions.</param>
		public void UpdateMissions(List<MissionData> missions)
		{
			// The field keeps active missions only; the loop below goes over the full list passed
			// in, skipping inactive and completed ones.
			this.missions = missions.Where(m => m.isActive).ToList();

			// Rebuilt from scratch on each call, so slots whose missions are gone lose their
			// entries.
			slotMissions = new Dictionary<string, List<MissionData>>();
			int nMissions = missions.Count;
			for (int i = 0; i < nMissions; i++) {
				MissionData mission = missions[i];
				if (mission.isCompleted || !mission.isActive)
				{
					continue;
				}

				bool found = false;
				string slotId = string.Empty;
				// A mission belongs to the slot of its first goal with a non-empty slotId;
				// missions without one are left out.
				foreach(GoalData goal in mission.goals)
				{
					if (goal.slotId != string.Empty)
					{
						found = true;
						slotId = goal.slotId;
						break;
					}
				}

				if (found)
				{
					if(!slotMissions.ContainsKey(slotId))
					{
						slotMissions.Add(slotId, new List<MissionData>());
					}

					// Dynamic missions are appended and others are inserted at the front. For A
					// dynamic, then B and C not dynamic, the list ends as C, B, A, and C drives
					// the bubble.
					if (mission.isDynamic)
					{
						slotMissions[slotId].Add(mission);
					}
					else //We force flask quests to the top
					{
						slotMissions[slotId].Insert(0, mission);
					}

				}

			}
		}

		public Vector3 GetMicroBuildButtonPosition()
		{
			return switchButton.transform.localPosition;
		}

		/// <summary>
		/// Updates the buildslots in this microbuild panel mediator
		/// </summary>
		/// <param name="buildslots">The BuildSlots to update with</param>
		public void UpdateBuildSlots(BuildSlot[] buildslots, BuildslotData[] buildslotsData)
		{
			this.buildslots = buildslots;
			this.buildslotsData = buildslotsData;
		}

		public BuildSlot GetBuildSlot(string id)
		{
			 IEnumerable<BuildSlot> query =  buildslots.Where(b => b.id == id);
			if(query.Count() == 0)
			{
				// With no match, the warning lists every known id and the count, and then First
				// throws InvalidOperationException.
				Debug.LogWarning("No slot with id: '" + id + "' (" + id.Length + ") in " + string.Join(",", buildslots.Select(b=> b.id).ToArray()) + " (" + buildslots.Length + ")");
			}
			return query.First();
		}
		
		public BuildslotData GetBuildSlotData(string id)
		{
			IEnumerable<BuildslotData> query = buildslotsData.Where(b => b.id == id);
			if (query.Count() == 0)
			{
				// As in GetBuildSlot, the warning comes first and then First throws when no data
				// has the id.
				Debug.LogWarning("No slot data with id: '" + id + "' (" + id.Length + ") in " + string.Join(",", buildslotsData.Select(b => b.id).ToArray()) + " (" + buildslotsData.Length + ")");
			}

			return query.First();
		}

		/// <summary>
		/// Updates the micro build data in this microbuild panel mediator.
		/// </summary>
		/// <param name="microBuildData">The MicroBuildData to update data with</param>
		public void UpdateMicroBuildData(MicrobuildData microBuildData)
		{
			this.microBuildData = microBuildData;
			// A null microbuild hides accept and delete and also stops Update.
			SetButtonsActive(microBuildData != null);
		}

		public void SetButtonsActive(bool status)
		{
			// show/active buttons?
			acceptButton.gameObject.SetActive(status);
			deleteButton.gameObject.SetActive(status);
		}

		/// <summary>
		/// Raises the switch button event. Invokes OnShowMicroBuild
		/// </summary>
		/// <param name="id">Id.</param>
		private void OnSwitchButton(string id)
		{
			if (OnShowMicroBuild != null)
			{
				OnShowMicroBuild();
			}
		}


		private void OnAcceptPress(string id)
		{
			if (OnAcceptMicroBuild != null)
			{
				// Listeners receive whatever microbuild is current at the time of the press.
				OnAcceptMicroBuild(microBuildData);
			}
		}

		private void OnDeletePress(string id)
		{
			if (OnDeleteMicroBuild != null)
			{
				OnDeleteMicroBuild(microBuildData);
			}
		}

		public void FlashButton()
		{
			// Punches the switch button's scale by 2 on x and y over one second.
			iTween.PunchScale(switchButton.gameObject, iTween.Hash("amount", new Vector3(2.0f, 2.0f, 0.0f), "time", 1));
		}

		public void Clear()
		{
			foreach(KeyValuePair<string, Bubble> kvp in bubbles)
			{
				if (kvp.Value.gameObject != null)
				{
					Destroy(kvp.Value.gameObject);
				}
			}
			// The dictionary is replaced rather than emptied inside the loop, because removing
			// entries during the enumeration would throw.
			bubbles = new Dictionary<string, Bubble>();
		}
		private void ClearBubble(string id)
		{
			if (bubbles.ContainsKey(id) && bubbles[id].gameObject != null)
			{
				Destroy(bubbles[id].gameObject);
			}
			// Remove runs even when nothing was destroyed, and does nothing for an absent id.
			bubbles.Remove(id);
		}

		private GameObject CreateHappyBubble()
		{
			GameObject copy = MakeCopy(happyBubbleOriginal);
			copy.name = "HappyBubble";
			return copy;
		}

		private GameObject CreateAttentionBubble()
		{
			GameObject copy = MakeCopy(attentionBubbleOriginal);
			copy.name = "AttentionBubble";
			return copy;
		}

		private GameObject MakeCopy(GameObject original)
		{
			// The original is switched on for the copy and left off afterwards, whatever its state
			// before. NGUITools.AddChild parents the copy under this panel, and the copy is kept
			// active.
			original.SetActive(true);

			GameObject copy = NGUITools.AddChild(this.gameObject, original);
			copy.SetActive(true);
			
			original.SetActive(false);
			
			return copy;
		}
	}
}
