using UnityEngine;

namespace view.components.about {
	class About : SceneRoot, ISceneRoot {
		
		// Use this for initialization
		void Start () {	
			// Starts Main if this scene was opened directly.
			base.Init();
		}
		
		// Update is called once per frame
		void Update () {
		
		}
		
		public override void InitializeScene () {
			
		}		
		
		public override void SetData ( object data ) {
			
		}
	}
}
