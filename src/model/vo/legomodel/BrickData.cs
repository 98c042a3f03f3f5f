/*
 * Plain record for one brick: its ids, plus two local positions and rotations, one final and one
 * for the start of the build.
 */
using UnityEngine;

namespace model.vo.legomodel
{
	public class BrickData
	{
		public BrickData() {}

		public string id { get; set; }
		public string moduleId { get; set; }
		public string designId { get; set; }
		public string decoId { get; set; }
		public string materialId { get; set; }
		public Vector3 localPosition { get; set; }
		public Vector3 buildStartLocalPosition { get; set; }
		public Quaternion localRotation { get; set; } 
		public Quaternion buildStartLocalRotation { get; set; } 
	}
}
