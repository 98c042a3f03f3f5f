/*
 * Holds a model's modules and camera data; bricks are not stored but rebuilt from the modules on
 * each read.
 */
using System.Collections.Generic;
using System.Linq;
using model.vo.camera;
using UnityEngine;

namespace model.vo.legomodel
{
	public class ModelBuildData
	{
		private ModuleData[] _modules;
		private BrickData[] _bricks;

		public ModelBuildData () {}

		public string id { get; set; }

		public CameraData camera { get; set; }

		public BrickData GetBrick (string id) 
		{
			// Rebuilds the whole brick list per call; First throws if no brick has the id.
			return bricks.Where (b => b.id == id).First ();
		}

		public ModuleData[] modules 
		{ 
			get { return this._modules; }
			set { this._modules = value; }
		}

		public List<BrickData> bricks 
		{
			get 
			{
				return _modules.Where (m => m != null).SelectMany (g => g.bricks).ToList (); 
			} 
		}

		public ModuleData GetModule (string id)
		{
			var modules = _modules.Where (m => m.id == id);
			// The error is only logged, and First still throws.
			if (modules.Count () == 0) 
			{
				Debug.LogError ("No ModuleData with id '" + id + "'");
			}

			return modules.First ();
		}

		public int GetMaxModulesBroken ()
		{
			return 4;
		}

		public List <string> GetModuleRepairOrder (int count)
		{
			// Takes up to count unlocked modules, highest localPosition.y first; with count 2 and
			// unlocked heights 1, 5 and 3, it returns the modules at 5 and 3.
			return _modules.Where (m => m.buildLocked == false).OrderByDescending (m => m.localPosition.y).Select (m => m.id).Take (count).ToList ();
		}

	}
}
