/*
 * Declares ConfigGroup as a class with no members or behaviour.
 */
namespace helpers.configbuilder {
	using view.components.build;
	using model.vo.legomodel;
	using UnityEngine;

	public class ConfigGroup {
	}
}
