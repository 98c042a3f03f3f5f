/*
 * Inherits all SpeechBubble behavior unchanged, as a distinct component type.
 */
using UnityEngine;

namespace view.components.gui 
{
	public class SpeechBubbleSquare : SpeechBubble
	{

	}
}
