/*
 * Stores a point to treat as the decoration's visual centre: the position of a child
 * DecorationCenter if one exists, otherwise the centre of ModelFactory bounds, taken once in
 * Awake.
 */
using UnityEngine;

namespace view.components.island
{
	public class Decoration : MonoBehaviour
	{
		public string id;
		[HideInInspector]
		public bool isActive { get;set; }
		public string areaId { get;set; }
		private Vector3 visualCenter;
		
		public void Awake(){
			var centertransform = GetComponentInChildren<DecorationCenter>();
			if( centertransform != null )
			{
				visualCenter = centertransform.transform.position;
			}
			else
			{
				visualCenter = ModelFactory.GetBounds( gameObject ).center;
			}
		}
		
		public Vector3 GetVisualCenter()
		{
			return visualCenter;
		}
	}
}
