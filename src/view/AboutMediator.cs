/*
 * Connects a scene GameObject to PureMVC notifications. On "onSceneChanged" it initializes the
 * About component and sends an "alert" notification. On "onSceneLoadComplete" it passes the loaded
 * XML data to that component.
 */
using model.vo;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using view.components.about;

namespace view
{
	public class AboutMediator : Mediator
	{
        public new const string NAME = "AboutMediator";

        /// <summary>
        /// The view component is expected to be a GameObject; with any other type, GetGameObject
        /// returns null.
        /// </summary>
        public AboutMediator(object viewComponent):base(NAME, viewComponent)
        {

        }

        public override void OnRegister()
        {
            base.OnRegister();
        }

        public override IList<string> ListNotificationInterests()
        {
            IList<string> notificationInterest = new List<string>();
            notificationInterest.Add("onSceneChanged");
            notificationInterest.Add("onSceneLoadComplete");

            return notificationInterest;
        }
        public override void HandleNotification(INotification note)
        {
            switch (note.Name)
            {
                case "onSceneChanged":
                    GetScriptComponent().InitializeScene();
                    SendNotification("alert", new AlertVO("This is a test alert message from AboutMediator, in SCENE_CHANGED handler"));
                    break;
                case "onSceneLoadComplete":
                    // The body is cast to SceneDataVO, so a body of any other type throws
                    // InvalidCastException here.
                    GetScriptComponent().SetData(((SceneDataVO)note.Body).XMLData);
                    break;
            }
        }

        /// <summary>
        /// The About component is looked up again on every call rather than cached.
        /// </summary>
        private ISceneRoot GetScriptComponent()
        {
            return GetGameObject().GetComponent<components.about.About>();
        }

        private GameObject GetGameObject()
        {
            return ViewComponent as GameObject;
        }
        public override void OnRemove()
        {
            ViewComponent = null;
        }
    }

}
