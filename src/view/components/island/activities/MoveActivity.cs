/*
 * Stores the ActivityData it is built with; the model argument is not kept.
 */
using UnityEngine;
using model.vo.island;

namespace view.components.island.activities
{
	public class MoveActivity
	{
		private ActivityData data;
		
		public MoveActivity(GameObject model,ActivityData data)
		{
			this.data = data;	
		}
	}
}
