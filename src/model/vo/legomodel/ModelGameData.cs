/*
 * Holds a model's game settings: ids, price, speed, yield timing, category, vehicle class and slot
 * category.
 */
using UnityEngine;

namespace model.vo.legomodel
{
	public class ModelGameData 
	{ 
		public ModelGameData () {}

		public string id { get; set; }
		public string sku { get; set; }
		public string baseplateId { get; set; }
		public int price { get; set; }
		public int speed { get; set; }
		public bool unlockable { get; set; }

		public bool canYield
		{
			// Both values must be above zero; either at zero turns yielding off.
			get { return this.yieldTime > 0 && this.yieldMax > 0; }
		}
		public int yieldTime { get; set; }
		public int yieldMax { get; set; }

		public bool canMove
		{
			// Only the VEHICLE category moves; vehicleClass is not checked.
			get { return this.category == ModelEnum.CATEGORY.VEHICLE; } 
		}
		public VehicleEnum.VEHICLE_CLASS vehicleClass { get; set; }
		public ModelEnum.CATEGORY category { get; set; }
		public BuildslotEnum.CATEGORY buildslotCategory { get; set; }
		public string autoGive { get; set; }
	}
}
