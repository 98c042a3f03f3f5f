/*
 * Checks that a world state written to XML by WorldStateParser reads back as the same state, and
 * that Separator and CommaSeparator turn vectors and quaternions into strings and back.
 * OneIslandOfEveryKind fills one entry of each island sub-state, with fields set away from their
 * defaults, so any field lost on the round trip shows up. The reading side is always given the
 * saved element wrapped in a "world" element. One test repeats the round trip under a culture
 * whose decimal mark is a comma.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using model.parsers;
using model.vo.state;
using UnityEngine;
using Xunit;

public class SaveFormatTests
{
	/// <summary>
	/// Booleans are mixed, strings are empty or set, and vector parts are fractional and negative,
	/// so a swapped or dropped field changes the output. currentIsland differs from the island's
	/// own id, so the two cannot be confused.
	/// </summary>
	static WorldState OneIslandOfEveryKind()
	{
		IslandState island = new IslandState {
			id = "HomeIsland", isLocked = false, lastVisit = new DateTime(2026, 1, 2, 3, 4, 5), numVisits = 3,
			missionStates = new List<MissionState> { new MissionState {
				id = "dyn1", isCompleted = true, isDynamic = true,
				rewardStates = new List<RewardState> { new RewardState { hasBeenAwarded = false, brickAmount = 12,
					modelId = new[] { "Car", "Boat" }, type = RewardEnum.REWARDTYPE.BLUEPRINT, rewardTargetBuildSlot = "slot1" } },
				goalStates = new List<GoalState> { new GoalState { type = GoalEnum.GOALTYPE.MICROBUILDS, slotId = "slot1",
					modelRequired = "", microbuildRequired = "Flowerbed", obstacleId = "" } } } },
			buildSlotStates = new List<BuildslotState> { new BuildslotState { id = "slot1", brokenModules = 2, modelId = "House",
				isLocked = false, wasLocked = true, lastYieldReset = new DateTime(2026, 5, 6, 7, 8, 9, DateTimeKind.Utc),
				isMoving = true, moveMissionComplete = false, currentModelRoute = "r1", currentRouteSubRoute = 1, currentRouteWaypoint = 2,
				currentRouteTimeElapsed = 1.5f, currentModelPosition = new Vector3(2, 0, -1.25f), currentRouteProgress = 0.4f } },
			obstacleStates = new List<ObstacleState> { new ObstacleState { id = "obs1", isCleared = true, isLocked = true,
				isDynamic = true, modelId = "Rock", modelRequired = "31008_Mech", position = new Vector3(1.5f, -2, 3.25f) } },
			decorationStates = new List<DecorationState> { new DecorationState { id = "deco1", isLocked = true } },
			exitStates = new List<ExitState> { new ExitState { id = "exit1", isLocked = false } },
			microBuildStates = new List<MicrobuildState> { new MicrobuildState { id = "mb1", modelId = "MailBox",
				connectedBuildSlotIds = new List<string> { "slot1", "slot2" }, position = new Vector3(4, 0, -5.5f),
				rotation = new Quaternion(0, 0.7071f, 0, 0.7071f) } }
		};
		return new WorldState { currentIsland = "DesertIsland", islandStates = new List<IslandState> { island } };
	}

	[Fact]
	public void SavedWorldStateReadsBackAsTheSameState()
	{
		XElement saved = WorldStateParser.GetXmlDocument(OneIslandOfEveryKind());

		// The saved element is wrapped in a world element before reading, the shape GetWorldState
		// is given in every test here.
		WorldState loaded = WorldStateParser.GetWorldState(new XElement("world", saved));

		// Saving the loaded state again and comparing the text covers every field at once; the
		// typed checks below guard values the text alone could hide.
		Assert.Equal(saved.ToString(), WorldStateParser.GetXmlDocument(loaded).ToString());
		IslandState island = loaded.islandStates[0];
		Assert.Equal("DesertIsland", loaded.currentIsland);
		Assert.Equal(new[] { "Car", "Boat" }, island.missionStates[0].rewardStates[0].modelId);
		Assert.Equal(GoalEnum.GOALTYPE.MICROBUILDS, island.missionStates[0].goalStates[0].type);
		// The yield reset time reads back to the same instant.
		Assert.Equal(new DateTime(2026, 5, 6, 7, 8, 9, DateTimeKind.Utc), island.buildSlotStates[0].lastYieldReset);
		Assert.Equal(new Vector3(1.5f, -2, 3.25f), island.obstacleStates[0].position);
		Assert.Equal(new List<string> { "slot1", "slot2" }, island.microBuildStates[0].connectedBuildSlotIds);
	}

	[Fact]
	public void AnEmptyCurrentIslandIsSavedAsHomeIsland()
	{
		WorldState state = OneIslandOfEveryKind();
		// With currentIsland emptied, the save writes HomeIsland in its place, which is what reads
		// back.
		state.currentIsland = string.Empty;

		Assert.Equal("HomeIsland", WorldStateParser.GetWorldState(new XElement("world", WorldStateParser.GetXmlDocument(state))).currentIsland);
	}

	[Fact]
	public void SeparatorReadsBackTheVectorsAndQuaternionsItWrites()
	{
		Vector3 vector = new Vector3(-1.25f, 0, 1024.5f);
		Quaternion rotation = new Quaternion(0.5f, -0.5f, 0.5f, 0.5f);

		// Separator writes four decimal places: -1.25 becomes "-1.2500" and 0 becomes "0.0000".
		// These values are exact in binary, so the round trip compares equal.
		Assert.Equal("-1.2500,0.0000,1024.5000", Separator.Separate(vector));
		Assert.Equal(vector, Separator.AsVector3(Separator.Separate(vector)));
		Assert.Equal(rotation, Separator.AsQuaternion(Separator.Separate(rotation)));
		// An empty string yields an empty array, not one holding a single empty element.
		Assert.Empty(string.Empty.AsStringArray());
	}

	[Fact]
	public void ASaveMadeWhereTheDecimalMarkIsACommaReadsBackTheSamePositions()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE writes its decimal mark as a comma, the same character that separates the
		// components.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			// The full save and load runs under that culture, and the positions and rotation must
			// come back unchanged.
			XElement saved = WorldStateParser.GetXmlDocument(OneIslandOfEveryKind());
			IslandState island = WorldStateParser.GetWorldState(new XElement("world", saved)).islandStates[0];
			Assert.Equal(new Vector3(1.5f, -2, 3.25f), island.obstacleStates[0].position);
			Assert.Equal(new Quaternion(0, 0.7071f, 0, 0.7071f), island.microBuildStates[0].rotation);

			Vector3 vector = new Vector3(-1.25f, 0, 1024.5f);
			// Even under de-DE, CommaSeparator writes numbers with a point and without trailing
			// zeros, so the commas between components stay unambiguous.
			Assert.Equal("-1.25,0,1024.5", CommaSeparator.Separate(vector));
			Assert.Equal(vector, CommaSeparator.AsVector3(CommaSeparator.Separate(vector)));
		}
		finally
		{
			// The culture is restored in finally so a failed assertion does not leak de-DE into
			// later tests.
			CultureInfo.CurrentCulture = culture;
		}
	}
}
