using System.Collections.Generic;
using UnityEngine;
using PureMVC.Interfaces;
using model;
using view.components.island;
using view.components.sound;

namespace view
{
	/// <summary>
	/// Mediator of an island scene. Minimal: the island part writes the whole mediator; here only
	/// the island's music and ambience start, looping, once the scene is complete.
	/// </summary>
	public class IslandMediator : StandardMediator, IMediator
	{
		public new const string NAME = "IslandMediator";

		public IslandMediator(object viewComponent) : base(NAME, viewComponent)
		{
		}

		public override IList<string> ListNotificationInterests()
		{
			return new List<string> { "onSceneLoadComplete" };
		}

		public override void HandleNotification(INotification note)
		{
			switch (note.Name)
			{
				case "onSceneLoadComplete":
					string islandId = Facade.RetrieveProxy<WorldProxy>().currentIslandId;
					Island island = (ViewComponent as GameObject).GetComponent<Island>();
					island.PlaySound(SoundNames.GetIslandMusicName(islandId), 1f, true);
					island.PlaySound(SoundNames.GetIslandAmbienceName(islandId), 1f, true);
					SetSoundGroupVolume("ambience", 1f);
					break;
			}
		}

		public override void OnRemove()
		{
			ViewComponent = null;
		}
	}
}
