/*
 * Holds the player's unlocked model ids. SetAllowedModelIds replaces the list outright, AwardModel
 * adds one id and broadcasts "player_update" with the list, and HasModel answers membership
 * checks.
 */
using System.Collections.Generic;
using PureMVC.Patterns;
using model.vo;

namespace model
{
	public class PlayerProxy : Proxy
	{
		new public const string NAME = "PlayerProxy";
		private List<string> unlockedModels = new List<string>();

		public PlayerProxy() : base(NAME)
		{
		}
		
		public void SetPlayerData(string data)
		{
		}
		public List<string> GetUnlockedModelIds()
		{
			return unlockedModels;
		}
		public void SetAllowedModelIds(List<string> allowed)
		{

			// The caller's list is kept by reference, so later changes to it show here.
			unlockedModels = allowed;
		}

		public void AwardModel(string id) {
			
			// Duplicate ids and the empty id are ignored, and no notification goes out for them.
			if (!unlockedModels.Contains(id) && id != string.Empty) {
				unlockedModels.Add(id);
				SendUpdateNotification();
			}
		}
		public bool HasModel(string id) {
			return unlockedModels.Contains(id);
		}

		private void SendUpdateNotification() {
			PlayerVO vo = new PlayerVO();
			vo.allowedModels = GetUnlockedModelIds();
			SendNotification("player_update", vo);
		}
		
	}
}
