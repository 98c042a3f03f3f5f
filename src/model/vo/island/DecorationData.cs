/*
 * Holds one decoration read from XML: its id, the ordered ids of its part elements, and a lock
 * flag that starts true. Only the lock flag is restored from a DecorationState; id and parts
 * always come from the XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using model.vo.state;

namespace model.vo.island {
	public class DecorationData {

		private XElement data;

		public DecorationData(XElement data) {
			this.data = data;
			id = data.AttributeValueOrDefault("id");
			parts = new List<string>();
			// Ordered by the index as a number, so "2" sorts before "10"; a part without one counts as 0.
			foreach (XElement p in data.Descendants("part").OrderBy(p => int.Parse(p.AttributeValueOrDefault("index", "0")))) {
				parts.Add(p.AttributeValueOrDefault("id"));
			}
			isLocked = true;
		}

		public DecorationState GetState() {
			DecorationState state = new DecorationState();
			state.id = id;
			state.isLocked = isLocked;
			return state;
		}
		
		public void SetState(DecorationState state) {
			isLocked = state.isLocked;
		}

		public string id { get; set; }

		public bool HasParts() {
			return parts.Count > 0;
		}
		
		public List<string> parts { get; set; }

		public bool isLocked { get; set; }

	}
}
