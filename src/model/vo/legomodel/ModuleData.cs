/*
 * Holds one module of a model: id, final and build-start pose, build flags, dependencies and
 * bricks. ModelBuildData flattens these bricks and orders repairs among modules whose buildLocked
 * is false.
 */
using model.vo.legomodel;
using UnityEngine;

namespace model.vo.legomodel
{
	public class ModuleData
	{
		private BrickData[] _bricks;

		public ModuleData () {}

		public string id { get; set; }
		public Vector3 localPosition { get; set; }
		public Vector3 buildStartLocalPosition { get; set; }
		public Quaternion localRotation { get; set; } 
		public Quaternion buildStartLocalRotation { get; set; } 
		public bool buildMicrobuild {get; set;}
		public bool buildLocked {get; set;}
		public string[] buildGroupDependencies {get; set;}
		public BrickData[] bricks 
		{ 
			get { return this._bricks; }
			set { this._bricks = value; }
		}
	}
}
