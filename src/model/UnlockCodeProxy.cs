using System;
using System.Collections.Generic;
using PureMVC.Patterns;
using UnityEngine;
using System.Xml.Linq;

namespace model
{
	public class UnlockCodeProxy : Proxy
	{
		public new const string NAME = "UnlockCodeProxy";
		
		private Dictionary<string, string> unlockCodes = new Dictionary<string, string>();
		
		public UnlockCodeProxy() : base(NAME) {}
		
		
		
		public bool HasCode(string code)
		{
			return unlockCodes.ContainsKey(code);
		}
		
		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for an absent code.
		/// </summary>
		public string GetModelId(string code)
		{
			// We really should have already checked if HasCode() returned true, but never hurts to be safe.
			return (unlockCodes[code]);
		}

		public void SetCodeData(XElement data)
		{
			IEnumerable<XElement> modelElements = data.Descendants("unlockcode");
			
			foreach(XElement modelElement in modelElements)
			{
				// The first entry for a code wins. Later duplicates are logged and skipped, so the
				// Add below never throws on a repeat.
				if(unlockCodes.ContainsKey(modelElement.AttributeValueOrDefault("code")) ){
					Debug.LogWarning("Error: Already has code: " + modelElement.AttributeValueOrDefault("code"));
					continue;
				}
				
				// An empty platform value gives an empty list, which the check below treats as
				// valid on every platform.
				List<string> platforms = CommaSeparator.AsStringList(modelElement.AttributeValueOrDefault("platform", string.Empty));
				
				// A code only applied if there is no platform indication or the platform matches the indicated platform.
				if(platforms.Count == 0
					|| ((Config.isAndroid && platforms.Contains("android")) 
					|| (Config.isiPhone && platforms.Contains("iphone")) 
					|| (Config.isWebPlayer && platforms.Contains("web")))
				)
				{
					// Codes meant only for other platforms are never stored, so HasCode returns
					// false for them here.
					unlockCodes.Add(modelElement.AttributeValueOrDefault("code"), modelElement.AttributeValueOrDefault("model-id"));
				}
			}
		}
	}
}
