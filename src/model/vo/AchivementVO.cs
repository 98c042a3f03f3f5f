/*
 * Describes one achievement by category, count and id, and renders it as a sentence for the
 * player. The constructor starts count at 0 and id as empty. ToPrettyString uses only the fields
 * its category needs, so BRICKS_COLLECTED with count 50 gives "Collected 50 bricks!", and
 * NUM_MODEL_CATEGORY_BUILD prints modelCategory by its enum name.
 */
namespace model.vo
{
	public class AchivementVO
	{
		public AchivementVO(AchivementEnum.ACHIVEMENT_CATEGORY category)
		{
			this.category = category;
			this.count = 0;
			this.id = string.Empty;
		}
		
		public AchivementEnum.ACHIVEMENT_CATEGORY category { get; set; }
		public ModelEnum.CATEGORY modelCategory { get; set; }
		public int count { get; set; }
		public string id { get; set; }
		
		
		public string ToPrettyString()
		{
			switch(category)
			{
				case AchivementEnum.ACHIVEMENT_CATEGORY.BRICKS_COLLECTED:
					return "Collected " + count + " bricks!";
				case AchivementEnum.ACHIVEMENT_CATEGORY.MODEL_SKU_BUILD:
					return "Build all models in SKU " + id + "!";
				case AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_BUILD:
					return "Build " + count + " of model: " + id + "!";
				case AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD:
					return "Build " + count + " " + modelCategory + " models!";
				// Only an enum value outside the four declared members can reach this branch.
				default:
					return string.Empty;
			}
		}
	}
}
