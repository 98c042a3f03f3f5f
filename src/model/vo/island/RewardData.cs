/*
 * Holds one reward read from an XML element: the ids it grants, a brick amount, broken modules,
 * and flags for auto-building, auto-awarding and activation. The type property works out the
 * reward's kind from whichever of these is set and caches it. GetState and SetState copy the award
 * status, brick amount, model ids and reward targets to and from a RewardState; the other id
 * arrays are not part of that state.
 */
using System.Xml.Linq;
using System;
using UnityEngine;
using model.vo.state;

namespace model.vo.island
{

	public class RewardData
	{
		
		private string[] _modelId;
		private string[] _slotId;
		private string[] _obstacleId;
		private string[] _islandId;
		private string[] _decorationId;
		private string[] _exitId;

		/// <summary>
		/// NONE marks the type as not yet worked out; once the getter finds another kind it keeps
		/// it, so ids changed later do not change the type.
		/// </summary>
		private RewardEnum.REWARDTYPE _type = RewardEnum.REWARDTYPE.NONE;

		/// <summary>
		/// Empty arrays keep the Length checks in type from throwing; activate and autoAward are
		/// left false here.
		/// </summary>
		public RewardData()
		{
			this._modelId = new string[0];
			this._slotId = new string[0];
			this._obstacleId = new string[0];
			this._islandId = new string[0];
			this._exitId = new string[0];
			this._decorationId = new string[0];	
			this.brickAmount = 0;
			this.autoBuild = false;
		}

		public RewardData(XElement data)
		{
			this._modelId = data.AttributeValueOrDefault("model-id").AsStringArray();
			this._slotId = data.AttributeValueOrDefault("slot-id").AsStringArray();
			this._obstacleId = data.AttributeValueOrDefault("obstacle-id").AsStringArray();
			this._islandId = data.AttributeValueOrDefault("island-id").AsStringArray();
			this._decorationId = data.AttributeValueOrDefault("decoration-id").AsStringArray();
			this._exitId = data.AttributeValueOrDefault("exit-id").AsStringArray();
			// Int32.Parse throws FormatException when brick-amount or broken-modules holds text
			// that is not a whole number.
			this.brickAmount = Int32.Parse(data.AttributeValueOrDefault("brick-amount", "0"));
			this.autoBuild = data.AttributeValueAsBoolean("autobuild", false);
			this.autoAward = data.AttributeValueAsBoolean("auto-award", false);
			// Compared after ToLower, so "TRUE" gives true and "yes" gives false.
			this.activate = data.AttributeValueOrDefault("activate", "true").ToLower() == "true";
			this.autoBrokenModules = Int32.Parse(data.AttributeValueOrDefault("broken-modules", "0"));
		}

		public RewardState GetState()
		{
			return new RewardState()
			{
				hasBeenAwarded = this.hasBeenAwarded,
				type = this.type,
				brickAmount = this.brickAmount,
				modelId = this.modelId,
				rewardTargetBuildSlot = this.rewardTargetBuildSlot,
				rewardTargetObstacle = this.rewardTargetObstacle
			};
		}

		/// <summary>
		/// Type is not restored; the getter keeps any cached value or works it out again from the
		/// restored fields.
		/// </summary>
		public void SetState(RewardState state)
		{
			this.hasBeenAwarded = state.hasBeenAwarded;
			this.brickAmount = state.brickAmount;
			this.rewardTargetObstacle = state.rewardTargetObstacle;
			this.rewardTargetBuildSlot = state.rewardTargetBuildSlot;
			this._modelId = state.modelId;
		}

		public bool hasBeenAwarded
		{
			get;
			set;
		}

		public string missionId
		{
			get;
			set;
		}

		public string[] modelId
		{
			get{ return this._modelId;}
			set {this._modelId = value;}
		}

		public string[] slotId
		{
			get{ return this._slotId;}
		}

		public string[] obstacleId
		{
			get{ return this._obstacleId;}
		}

		public string[] exitId
		{
			get{ return this._exitId;}
		}

		public string[] islandId
		{
			get{ return this._islandId;}
		}

		public string[] decorationId
		{
			get{ return this._decorationId;}
			set{ this._decorationId = value;}
		}

		public int brickAmount
		{
			get;
			set;
		}

		public bool autoBuild
		{
			get;
			set;
		}

		public int autoBrokenModules
		{
			get;
			set;
		}
		
		public bool autoAward
		{
			get;
			set;
		}

		public bool activate
		{
			get;
			set;
		}

		public string rewardTargetBuildSlot
		{
			get;
			set;
		}

		public string rewardTargetObstacle
		{
			get;
			set;
		}

		/// <summary>
		/// Later checks overwrite earlier ones, so autoBuild outranks bricks, which outrank
		/// decoration and so on down to model ids; a reward with a slot id and brickAmount 5 is
		/// BRICKS. If nothing is set, NONE is returned and the type is worked out again on the next
		/// read.
		/// </summary>
		public RewardEnum.REWARDTYPE type
		{
			get
			{
				if (this._type == RewardEnum.REWARDTYPE.NONE)
				{
					if (this.modelId.Length > 0)
					{
						this._type = RewardEnum.REWARDTYPE.BLUEPRINT;
					}

					if (this.slotId.Length > 0)
					{
						this._type = RewardEnum.REWARDTYPE.SLOT;
					}

					if (this.obstacleId.Length > 0)
					{
						this._type = RewardEnum.REWARDTYPE.OBSTACLE;
					}

					if (this.islandId.Length > 0)
					{
						this._type = RewardEnum.REWARDTYPE.ISLAND;
					}

					if (this.exitId.Length > 0)
					{
						this._type = RewardEnum.REWARDTYPE.EXIT;
					}

					if (this.decorationId.Length > 0)
					{
						this._type = RewardEnum.REWARDTYPE.DECORATION;
					}
					
					if (this.brickAmount > 0)
					{
						this._type = RewardEnum.REWARDTYPE.BRICKS;
					}

					if (this.autoBuild)
					{
						this._type = RewardEnum.REWARDTYPE.AUTOBUILD;
					}
				}

				return this._type;
			}
		}
	}
}
