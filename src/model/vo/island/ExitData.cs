/*
 * Holds an exit with the id of an island, both read from XML and defaulting to empty strings. It
 * starts locked, and only the lock flag is restored through ExitState.
 */
using System.Xml.Linq;

using model.vo.state;

namespace model.vo.island {
	public class ExitData {

		private XElement data;

		public ExitData(XElement data) {
			id = data.AttributeValueOrDefault("id", string.Empty);
			islandId = data.AttributeValueOrDefault("island-id", string.Empty);
			isLocked = true;
		}

		public ExitState GetState() {
			ExitState state = new ExitState();
			state.id = id;
			state.isLocked = isLocked;
			return state;
		}
		
		public void SetState(ExitState state) {
			isLocked = state.isLocked;
		}

		public string id { get; set; }
		public string islandId { get; set; }
		public bool isLocked { get; set; }

	}
}
