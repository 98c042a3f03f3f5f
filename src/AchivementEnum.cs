/*
 * Lists the achievement categories and turns their exact upper-case names into enum values.
 * Matching is case-sensitive, so "bricks_collected" or any unknown string falls back to
 * NUM_MODEL_CATEGORY_BUILD.
 */
using model.vo;

public class AchivementEnum
{
	public enum ACHIVEMENT_CATEGORY
	{
		NUM_MODEL_CATEGORY_BUILD,
		NUM_MODEL_BUILD, 
		MODEL_SKU_BUILD,
		BRICKS_COLLECTED
	}
	
	public AchivementEnum ()
	{
	}

	
	public static AchivementEnum.ACHIVEMENT_CATEGORY ParseAchivementCategory(string category)
	{
		switch(category)
		{

			case "NUM_MODEL_CATEGORY_BUILD":
				return AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD;
			case "NUM_MODEL_BUILD":
				return AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_BUILD;
			case "MODEL_SKU_BUILD":
				return AchivementEnum.ACHIVEMENT_CATEGORY.MODEL_SKU_BUILD;
			case "BRICKS_COLLECTED":
				return AchivementEnum.ACHIVEMENT_CATEGORY.BRICKS_COLLECTED;
			default:
				// A null category also ends up here, because a switch on a null string takes the
				// default branch.
				return AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD;
		}
	}
	
	
}
