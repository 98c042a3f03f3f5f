using System.Collections.Generic;
using UnityEngine;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using model;
using model.vo;

namespace view {
    /**
	 * A Mediator is used to exchange data with the models, and communicate with other mediators in the application.
	 * Mediators can communicate through the mediator-name or/and derive from other mediators. 
	 **/
    public class MediatorTemplate : Mediator, IMediator {

        /// <summary>
        /// The new keyword hides the base NAME. PureMVC looks up mediators by name, so each
        /// subclass must declare its own value.
        /// </summary>
        public new const string NAME = "MediatorTemplate";

        /**
         * Constructor
         **/
        public MediatorTemplate(object viewComponent)
            : base(MediatorTemplate.NAME, viewComponent) {
            
        }
        
        /**
         * Called when the mediator is registered with the PureMVC API by the view it represents.
         **/
        public override void OnRegister() {
            base.OnRegister();
        }

        /**
        * PureMVC: returns a list of notification names the mediator about, so it can be called from the API.
        **/
        public override IList<string> ListNotificationInterests () {
            // An empty list means this mediator receives no notifications until names are added
            // here.
            IList<string> interests = new List<string>();
            return interests;
        }

		/**
		 * PureMVC: Handle all notifications this mediator is interested in.
		 **/
		public override void HandleNotification ( INotification note ) {
			switch ( note.Name )
			{
                default:
					break;
			}
		}

        // PRIVATE

        private ISceneRoot GetScriptComponent() {
            // If ViewComponent is not a GameObject, GetGameObject returns null and this call
            // throws. If the SceneRoot component is absent, the result is null.
            return GetGameObject().GetComponent<SceneRoot>();
        }

        private GameObject GetGameObject () {
            return this.ViewComponent as GameObject;
        }


        /**
		 * Called by the API when the associated view is removed from it.
         * Should dispose all references, to prevent memory leaks.
		 **/
        public override void OnRemove() {
            // After removal both getters return null, so no handler should use them once OnRemove
            // has run.
            this.ViewComponent = null;
        }
    }
}
